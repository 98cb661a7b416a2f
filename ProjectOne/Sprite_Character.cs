/*
 * Mirrors one Game_Character on screen. Each update refreshes the bitmap when tile id, name or
 * index changes, picks the frame from index, pattern and direction, and copies position, depth,
 * opacity, blend and bush depth. It also consumes the character's animation_id and balloon_id
 * requests by clearing them. Tile characters draw a 32x32 cell of a tileset, while others use a
 * sheet whose frame size comes from the name or the bitmap size. A balloon icon is a child sprite
 * with its own countdown, drawn after the character. For battle it also holds a battler, a
 * randomly sampled target list and timed handlers queued in the parallel timers and OnTimerEnd
 * lists.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RPG;
    using System;
    using System.Collections.Generic;

    internal class Sprite_Character : Sprite_Base
    {
        private int balloon_duration;
        public Game_Character character;
        public Game_Battler battler;
        public List<dealDamageDelegate> action2EffectsProc = new List<dealDamageDelegate>();
        public dealDamageDelegate action1EffectsProc;
        private static Texture2D shadow;
        private Vector2 shadowPos;
        private bool jumping;
        private Vector2 jumpstart;
        private Vector2 jumpend;
        private int cw;
        private int ch;
        private int tile_id;
        private string character_name;
        private int character_index;
        private bool isFullSize;
        private Sprite balloon_sprite;
        internal Vector3 originalPos = Vector3.Zero;
        protected Vector2 targetPos = Vector2.Zero;
        /// <summary>
        /// Parallel with timers: entry k of OnTimerEnd belongs to entry k of timers, and both lists
        /// are appended together by start_proc and the timed start_animation.
        /// </summary>
        protected List<EventHandler> OnTimerEnd = new List<EventHandler>();
        protected List<int> timers = new List<int>();
        /// <summary>
        /// Frames the last balloon frame is held on the map after its 64-frame animation.
        /// </summary>
        public static int BALLOON_WAIT = 12;
        private bool following_path;
        private float path_duration;
        private List<AnimationEvent> events;
        private List<Moving_Sprite> moving_sprites;
        private List<Sprite_BattleCharacter> _targets;
        private int[] _ranTargets;
        private int balloon_id;
        public string enemyName;
        protected int moveTime;
        protected bool goBack;
        protected bool attacking;

        public Sprite_Character(Rectangle viewport)
        {
            this.initialize(viewport, null);
        }

        public Sprite_Character(Rectangle viewport, Game_Character character)
        {
            this.initialize(viewport, character);
        }

        public void initialize(Rectangle viewport, Game_Character character)
        {
            base.initialize(viewport);
            this.character = character;
            this.balloon_duration = 0;
            this.moving_sprites = new List<Moving_Sprite>();
            // Running update here gives the sprite its bitmap, frame and position before it is
            // first drawn.
            this.update();
        }

        public override void dispose()
        {
            // Moving sprites are disposed one by one, while the event and target lists are only
            // emptied; then all three references are dropped and the balloon is released.
            if (this.events != null)
            {
                this.events.Clear();
            }
            if (this.moving_sprites != null)
            {
                foreach (Moving_Sprite sprite in this.moving_sprites)
                {
                    sprite.dispose();
                }
                this.moving_sprites.Clear();
            }
            if (this._targets != null)
            {
                this._targets.Clear();
            }
            this.events = null;
            this.moving_sprites = null;
            this._targets = null;
            this.dispose_balloon();
            base.dispose();
        }

        public static Texture2D tileset_bitmap(int tile_id)
        {
            // Each tileset holds 256 tile ids, so tile_id / 256 picks the set (560 gives set 2),
            // and Libraries.B is added to get the bitmap index; a negative result gives null.
            int set_number = tile_id / 0x100;
            int index = set_number + (int)Libraries.B;
            if (index >= 0)
            {
                return Spriteset_Map.get_bitmap(index);
            }
            return null;
        }

        public override void update()
        {
            base.update();
            this.update_bitmap();
            // The bitmap is refreshed before update_src_rect so the frame is cut with the current
            // cw and ch.
            base.visible = !this.character.transparent;
            this.update_src_rect();
            this.x = this.character.screen_x;
            this.y = this.character.screen_y;
            this.z = this.character.screen_z;
            base.opacity = this.character.opacity;
            base.blend_type = this.character.blend_type;
            base.bush_depth = this.character.bush_depth;
            this.update_balloon();
            // animation_id is 1-based; it is cleared after starting so the animation plays once.
            if (this.character.animation_id != 0)
            {
                base.animation = Globals.data_animations[this.character.animation_id - 1];
                base.start_animation(base.animation);
                this.character.animation_id = 0;
            }
            if (this.character.balloon_id != 0)
            {
                // balloon_id is copied before start_balloon because update_balloon reads it to
                // choose the icon row; clearing the character's copy makes the request fire once.
                this.balloon_id = this.character.balloon_id;
                this.start_balloon();
                this.character.balloon_id = 0;
            }
        }

        public void update_bitmap()
        {
            // The cached values change only when the character's graphic does, so Cache is asked
            // for a bitmap only on such a change.
            if (((this.tile_id != this.character.tile_id) || (this.character_name != this.character.character_name)) || (this.character_index != this.character.character_index))
            {
                this.tile_id = this.character.tile_id;
                this.character_name = this.character.character_name;
                this.character_index = this.character.character_index;
                if (this.tile_id > 0)
                {
                    // A tileset's 256 ids form two halves of 8 columns by 16 rows, with ids
                    // 128–255 in the right half. For example, tile_id 154 gives column 8 + 2 = 10
                    // (x 320) and row (154 / 8) % 16 = 3 (y 96).
                    int x = (((this.tile_id / 0x80) % 2) * 8) + (this.tile_id % 8);
                    x *= 0x20;
                    int y = (((this.tile_id % 0x100) / 8) % 0x10) * 0x20;
                    base.bitmap = tileset_bitmap(this.tile_id);
                    base.src_rect = new Rectangle(x, y, 0x20, 0x20);
                    // Origin (16, 28) sits near the bottom centre of the 32x32 cell. The early
                    // return leaves cw and ch untouched, which update_src_rect never reads for
                    // tile characters.
                    this.oPos.X = 16f;
                    this.oPos.Y = 28f;
                    return;
                }
                base.bitmap = Cache.Character(this.character_name, out this.isFullSize);
                if (base.bitmap != null)
                {
                    // Frame size comes from the name first: suffix 192x256 gives 64x64 frames,
                    // 96x128 gives 32x32 and 96x192 gives 32x48. A "$" name is one character of
                    // 3x4 frames, a full-size sheet is a single frame, and the default sheet has
                    // 12x8 frames (4x2 characters of 3x4 each). If Cache returns null, cw and ch
                    // keep their previous values.
                    if (this.character_name.EndsWith("192x256"))
                    {
                        this.cw = 0x40;
                        this.ch = 0x40;
                    }
                    else if (this.character_name.EndsWith("96x128"))
                    {
                        this.cw = 0x20;
                        this.ch = 0x20;
                    }
                    else if (this.character_name.EndsWith("96x192"))
                    {
                        this.cw = 0x20;
                        this.ch = 0x30;
                    }
                    else if (this.character_name.Contains("$"))
                    {
                        this.cw = base.bitmap.Width / 3;
                        this.ch = base.bitmap.Height / 4;
                    }
                    else if (this.isFullSize)
                    {
                        this.cw = base.bitmap.Width;
                        this.ch = base.bitmap.Height;
                    }
                    else
                    {
                        this.cw = base.bitmap.Width / 12;
                        this.ch = base.bitmap.Height / 8;
                    }
                }
                base.src_rect.Width = this.cw;
                base.src_rect.Height = this.ch;
                // Bottom-centre origin, so x and y mark the character's feet.
                this.oPos.X = this.cw / 2;
                this.oPos.Y = this.ch;
            }
        }

        public Vector2 GlobalPos
        {
            get
            {
                // real_x and real_y count 256 units per tile, so dividing gives tile units and
                // adding 0.5 moves to the tile centre; real_x 768 gives 3.5.
                return (new Vector2((this.character.real_x / 256f), (this.character.real_y / 256f)) + new Vector2(0.5f, 0.5f));
            }
        }

        public void update_src_rect()
        {
            if (this.tile_id == 0)
            {
                int index = this.character.character_index;
                // Pattern values of 3 or more show column 1, so a 0,1,2,3 cycle displays as
                // 0,1,2,1.
                int pattern = (this.character.pattern < 3) ? this.character.pattern : 1;
                // Characters are laid out 4 across and 2 down, each with 3 columns and 4 direction
                // rows, where direction 2, 4, 6, 8 gives row 0..3. Index 5, pattern 2, direction 6
                // and 32x32 frames give sx = (1*3 + 2)*32 = 160 and sy = (1*4 + 2)*32 = 192.
                int sx = (((index % 4) * 3) + pattern) * this.cw;
                int sy = (((index / 4) * 4) + ((this.character.direction - 2) / 2)) * this.ch;
                base.src_rect.X = sx;
                base.src_rect.Y = sy;
                base.src_rect.Width = this.cw;
                base.src_rect.Height = this.ch;
            }
        }

        public void start_balloon()
        {
            this.dispose_balloon();
            // With the default wait of 12 the balloon lasts 76 frames: 64 for eight frames of 8
            // updates each, then 12 holding the last one. Any existing balloon is disposed first.
            this.balloon_duration = 0x40 + BALLOON_WAIT;
            this.balloon_sprite = new Sprite(base.viewport);
            this.balloon_sprite.bitmap = Cache.System("Balloon");
            // Origin at the bottom centre of a 32x32 icon.
            this.balloon_sprite.oPos.X = 16f;
            this.balloon_sprite.oPos.Y = 32f;
            this.update_balloon();
        }

        public void update_balloon()
        {
            if (this.balloon_duration > 0)
            {
                this.balloon_duration--;
                // The balloon sprite is disposed on the update where its countdown reaches 0.
                if (this.balloon_duration == 0)
                {
                    this.dispose_balloon();
                }
                else
                {
                    this.balloon_sprite.x = this.x;
                    // Placed above the character by the sprite's height, at a fixed depth of 161.
                    this.balloon_sprite.y = this.y - base.height;
                    this.balloon_sprite.z = 0xa1;
                    int sx;
                    if (Globals.game_temp.in_battle)
                    {
                        // In battle the icon loops through columns 1–6, changing every 8 frames,
                        // and moves down 0–2 pixels with the character's current pattern column.
                        // Enemies get it on their left, mirrored; other battlers get it on their
                        // right.
                        sx = ((this.balloon_duration / 8) % 6) + 1;
                        sx *= 0x20;
                        this.balloon_sprite.y += (this.src_rect.X / this.cw) % 3;
                        if (this.battler is Game_Enemy)
                        {
                            this.balloon_sprite.x = this.x - (this.cw / 2);
                            this.balloon_sprite.mirror = true;
                        }
                        else
                        {
                            this.balloon_sprite.x = this.x + (this.cw / 2);
                        }
                    }
                    else if (this.balloon_duration < BALLOON_WAIT)
                    {
                        // During the final BALLOON_WAIT frames the last column (x 224) is held.
                        sx = 0xe0;
                    }
                    else
                    {
                        // Before that, columns step from 0 to 7 every 8 frames: duration 75 gives
                        // (75 - 12) / 8 = 7, so column 0, and duration 12 gives column 7.
                        sx = (7 - ((this.balloon_duration - BALLOON_WAIT) / 8)) * 0x20;
                    }
                    // Each balloon_id has its own 32-pixel row, starting with id 1 at row 0.
                    int sy = (this.balloon_id - 1) * 0x20;
                    this.balloon_sprite.src_rect = new Rectangle(sx, sy, 0x20, 0x20);
                }
            }
        }

        public void dispose_balloon()
        {
            if (this.balloon_sprite != null)
            {
                this.balloon_sprite.dispose();
                this.balloon_sprite = null;
            }
        }

        public int weapon_icon_index
        {
            get
            {
                // Actors report their first weapon slot, and any other battler is cast to
                // Game_Enemy; 0 means no weapon.
                if (this.battler.isActor)
                {
                    if (((Game_Actor) this.battler).weapons[0] != null)
                    {
                        return ((Game_Actor) this.battler).weapons[0].icon_index;
                    }
                }
                else if (((Game_Enemy) this.battler).weapon != null)
                {
                    return ((Game_Enemy) this.battler).weapon.icon_index;
                }
                return 0;
            }
        }

        private List<Sprite_BattleCharacter> targets
        {
            get
            {
                List<Sprite_BattleCharacter> list = new List<Sprite_BattleCharacter>();
                for (int i = 0; i < 10; i++)
                {
                    // Returns 10 entries picked by the stored random indices, so targets can
                    // repeat, and the same picks come back on every get until the list is set
                    // again.
                    list.Add(this._targets[this._ranTargets[i]]);
                }
                return list;
            }
            set
            {
                this._targets = value;
                // Ten indices in [0, Count) are drawn once per set; with an empty list they are
                // left at 0.
                this._ranTargets = new int[10];
                if (this._targets.Count > 0)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        this._ranTargets[i] = Globals.rangen.Next(this._targets.Count);
                    }
                }
            }
        }

        public override bool isAnimation
        {
            get
            {
                return (base.animation != null);
            }
        }

        public void start_proc(EventHandler handler, int timer)
        {
            this.timers.Add(timer);
            this.OnTimerEnd.Add(handler);
        }

        public override void Draw(int shake)
        {
            base.Draw(shake);
            if (this.balloon_sprite != null)
            {
                // Drawn after the character, so the balloon comes later in draw order.
                this.balloon_sprite.Draw(shake);
            }
        }

        public void start_animation(Animation animation, bool mirror, int timer)
        {
            this.timers.Add(timer);
            // The closure captures animation and mirror and calls the immediate two-argument
            // start_animation when the handler is invoked.
            this.OnTimerEnd.Add(delegate {
                this.start_animation(animation, mirror);
            });
        }

        public override string ToString()
        {
            return string.Format("{0} sprite of: {1}", base.ToString(), this.character);
        }
    }
}

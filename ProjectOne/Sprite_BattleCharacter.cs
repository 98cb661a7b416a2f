/*
 * Animates one battler's sprite in battle: it picks which cell of the character sheet to show and
 * plays scripted action paths built from a list of timed AnimationEvent entries. start_animation
 * prepares the events, resolving relative times, expanding explosion and whirlwind entries into
 * many StartAnimation entries and filling in weapon defaults. After that, each update runs
 * follow_events once, as one 1/60-second tick that moves the sprite by speed and rotSpeed and
 * starts or stops events as floatTime passes their times. Weapon icons and effects appear as
 * Moving_Sprite children, and damage delegates fire at DealDamage and StartEvade events, or at the
 * end of the path if no damage was dealt yet. Frame-delayed callbacks wait in the parallel timers
 * and OnTimerEnd lists, which update drains before it advances the path.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

using RPG;

namespace ProjectOne
{
  /// <summary>
  /// 戦闘キャラクタの画像アニメーションを処理するクラス
  /// </summary>
  class Sprite_BattleCharacter : Sprite_Base
  {
    #region 定義ブロック

    public static int BALLOON_WAIT = 12;

    //以下はバトルキャラが移動中のパラメータです
    public Game_BattleCharacter character;    //指定の戦闘キャラクタ
    /// <summary>
    /// The constructor sets battler.sprite to this sprite, so the battler and its sprite point at
    /// each other.
    /// </summary>
    public Game_Battler battler;              //対応するバトラー
    /// <summary>
    /// Called with battler at a StartEvade event and, if no damage has been dealt yet, when the
    /// path ends; reset to null at the end of every path.
    /// </summary>
    public dealDamageDelegate action1EffectsProc;
    /// <summary>
    /// One delegate per hit; in random or dual mode, entry j is paired by index with _targets[j];
    /// replaced by a new empty list at the end of every path.
    /// </summary>
    public List<dealDamageDelegate> action2EffectsProc = new List<dealDamageDelegate>();

    public string enemyName;                  //敵の名称

    /// <summary>
    /// Shared by every instance and read in initialize to place the shadow origin, so it must be
    /// loaded before the first sprite is built.
    /// </summary>
    public static Texture2D shadow;           //影用の画像データ

    /// <summary>
    /// Rebuilt every update: X follows the sprite plus screen shake, and Y follows the sprite
    /// except during a jump, when it is interpolated along the ground line.
    /// </summary>
    private Vector2 shadowPos;                //影のある位置（足元）

    #region Jumpの途中で使用

    /// <summary>
    /// Flipped by each Jump event, so Jump events come in pairs: the first starts the jump and the
    /// second ends it.
    /// </summary>
    private bool jumping;               //jumping for JUMP event
    /// <summary>
    /// Jump take-off point, recorded when the first Jump event of a pair starts.
    /// </summary>
    private Vector2 jumpstart;          //原点
    /// <summary>
    /// Landing point, taken from the end of the last Move event before the closing Jump event.
    /// </summary>
    private Vector2 jumpend;            //ゴール

    #endregion
    /// <summary>
    /// Cell size, set by update_bitmap from the file name suffix or the bitmap size; used for every
    /// source rectangle.
    /// </summary>
    private int cw;                           //キャラが１個セルのwidth
    private int ch;                           //キャラが１個セルのheight
    private string character_name;            //キャラ画像の名称
    private int character_index;              //キャラの画像のindex
    private bool isFullSize;                  //キャラが全身ピクチャです
    /// <summary>
    /// True from start_animation until end_animation; update only advances the path while it is
    /// set.
    /// </summary>
    private bool following_path;              //キャラが行くべきパスに従っている
    /// <summary>
    /// Largest endTime of all prepared events, in seconds; the path ends once floatTime passes it.
    /// </summary>
    private float path_duration;              //キャラが継続する時間（行動にかかる最大時間）
    /// <summary>
    /// The animation's own list: preparation changes its times and states in place and appends new
    /// events to it.
    /// </summary>
    private List<AnimationEvent> events;      //与えられているアニメーションのイベントのリスト

    /// <summary>
    /// Children created by weapon and animation events; each one gets floatTime in update, is drawn
    /// before the character and is removed by name when its event ends.
    /// </summary>
    private List<Moving_Sprite> moving_sprites;        //動くスプライトのリスト

    private List<GameplayMessage> gpm_list;            //メッセージのリスト

    /// <summary>
    /// ターゲットキャラクタのスプライトのリスト
    /// </summary>
    private List<Sprite_BattleCharacter> _targets;

    /// <summary>
    /// ターゲットキャラクタをランダムに挙げたいの順番を保存する配列
    /// </summary>
    private int[] _ranTargets;
    /// <summary>
    /// ターゲットキャラクタのスプライトのリスト（ランダムに取ります）
    /// </summary>
    private List<Sprite_BattleCharacter> targets
    {
      // Builds ten entries by reading _targets at the indices drawn in the setter, so one target
      // can appear several times and another not at all; with three targets the order might be
      // 2,0,0,1,2,...
      get
      {
        List<Sprite_BattleCharacter> result = new List<Sprite_BattleCharacter>();
        for (int i = 0; i < 10; i++)
        {
          result.Add(_targets[_ranTargets[i]]);
        }
        return result;
      }
      set
      {
        // Draws new indices only for a non-empty list, so an empty list leaves the previous draw
        // in place.
        _targets = value;
        if (_targets.Count > 0)
        {
          //10回が満遍なくランダムを取られてなければならない
          _ranTargets = new int[10];
          for (int i = 0; i < 10; i++)
          {
            // Next(Count) returns 0 to Count-1, so each index lands inside the list it was drawn
            // for.
            _ranTargets[i] = Globals.rangen.Next(_targets.Count);
          }
        }
      }
    }
    /// <summary>
    /// アニメーションを適用している時間
    /// </summary>
    protected int moveTime;

    /// <summary>
    /// 帰るかどうか
    /// </summary>
    protected bool goBack;
    /// <summary>
    /// 標準アニメーションのID
    /// </summary>
    private int standard_animation_id = 0;

    //攻撃中を表わす
    protected bool attacking;
    /// <summary>
    /// 経過時間（秒）
    /// </summary>
    private float floatTime = 0;
    /// <summary>
    /// Set by ProcessDealDamage and at the end of a path, so the end-of-path fallback never applies
    /// effects a second time.
    /// </summary>
    private bool damageDealed;
    /// <summary>
    /// Flipped by Change_Duration; when set at the end of a path, the sprite is not snapped back,
    /// and the next start_animation keeps the old origin and clears the flag.
    /// </summary>
    private bool staying;
    /// <summary>
    /// Velocity in pixels per second; follow_events applies 1/60 of it each tick.
    /// </summary>
    private Vector3 speed;
    /// <summary>
    /// Rotation per second, applied as a truncated 1/60 share each tick.
    /// </summary>
    private float rotSpeed;
    /// <summary>
    /// Stands in for an event's animationIndex of -3 (balloon) or -999 (thrown icon).
    /// </summary>
    public int inuse_icon_index;
    #endregion
    /// <summary>
    /// Set by setup_animation; when true, StartAnimation and DealDamage are spread over the targets
    /// 30 frames apart.
    /// </summary>
    private bool action_for_random = false;
    /// <summary>
    /// Set by setup_animation; dual hits pair each delegate with the target at the same index.
    /// </summary>
    private bool action_dual;
    //残像を描くかどうか
    private bool trailing;
    /// <summary>
    /// Shadow origin: horizontal middle less 2 pixels, and 5 pixels above its bottom edge.
    /// </summary>
    private Vector2 shadowCenter;

    /// <summary>
    /// Static, so every living sprite that is not full size shows the same sheet column in
    /// update_src.
    /// </summary>
    public static int walk_pattern;

    /// <summary>
    /// 元の位置
    /// </summary>
    internal Vector3[] originalPos = { new Vector3() };
    protected Vector2 targetPos = Vector2.Zero;
    /// <summary>
    /// Fraction of a pixel carried from tick to tick, so slow speeds still move; at 30 px/s each
    /// tick adds 0.5, so x grows by 1 every second tick.
    /// </summary>
    private Vector3 rem = Vector3.Zero;

    #region コールバック
    /// <summary>
    /// Runs in step with timers: OnTimerEnd[i] fires when timers[i] drops below zero, so both lists
    /// must always be added to and removed from together.
    /// </summary>
    protected List<EventHandler> OnTimerEnd = new List<EventHandler>();
    /// <summary>
    /// Frame countdowns matching the handlers at the same index.
    /// </summary>
    protected List<int> timers = new List<int>();
    #endregion


    /// <summary>
    /// Added to the screen center to place the balloon picture.
    /// </summary>
    public int event_x, event_y;//吹き出しの表示位置のずれ

    public Vector2 pointer_hook = Vector2.Zero;

    /// <summary>
    /// Afterimage positions, at most eight; once full, the newest goes in front, so index i ages
    /// with i.
    /// </summary>
    private List<Vector2> trailPos = new List<Vector2>();
    /// <summary>
    /// Rotations stored alongside trailPos, one for each position at the same index.
    /// </summary>
    private List<float> trailRot = new List<float>();
    /// <summary>
    /// Eight colors for the eight trail slots; each is dimmer and more transparent than the last,
    /// so older afterimages fade.
    /// </summary>
    static Color[] trailColors = {
                                   new Color( 200, 200, 200,200 ),
				   new Color( 175, 175, 175,175 ),
				   new Color( 150, 150, 150,150 ),
				   new Color( 125, 125, 125,125 ),
				   new Color( 100, 100, 100,100 ),
				   new Color( 75, 75, 75,75 ),
				   new Color( 50, 50, 50,50 ),
				   new Color( 25, 25, 25,25 ),
				 };
    #region コンストラクタ
    /// <summary>
    /// initialize runs update_basic, which reads character, so character must not be null; the
    /// battler is linked only after that.
    /// </summary>
    public Sprite_BattleCharacter(Rectangle viewport, Game_BattleCharacter character, Game_Battler battler) { initialize(viewport, character); this.battler = battler; battler.sprite = this; }
    public void initialize(Rectangle viewport, Game_BattleCharacter character)
    {
      base.initialize(viewport);
      this.character = character;
      moving_sprites = new List<Moving_Sprite>();
      gpm_list = new List<GameplayMessage>();
      // Reads the static shadow texture, which must already be loaded.
      shadowCenter = new Vector2(shadow.Width / 2 - 2, shadow.Height - 5);
      // Loads the bitmap and cell size at once, so the sprite can be drawn before its first
      // update.
      update_basic();
    }
    /// <summary>
    /// Disposes the child sprites and messages, then empties every list and sets it to null before
    /// base.dispose runs.
    /// </summary>
    public override void dispose()
    {
      if (events != null)
      {
        events.Clear();
      }
      if (moving_sprites != null)
      {
        foreach (Moving_Sprite sprite in moving_sprites)
        {
          sprite.dispose();
        }
        moving_sprites.Clear();
      }
      if (gpm_list != null)
      {
        foreach (GameplayMessage gpm in gpm_list)
        {
          gpm.dispose();
        }
        gpm_list.Clear();
      }
      if (_targets != null)
        _targets.Clear();
      events = null;
      moving_sprites = null;
      gpm_list = null;
      _targets = null;
      base.dispose();
    }
    #endregion
    /// <summary>
    /// Set number is tile_id / 256, plus the value of Libraries.B; tile_id 600 gives set 2. A
    /// negative result returns null.
    /// </summary>
    public static Texture2D tileset_bitmap(int tile_id)
    {
      int set_number = tile_id / 256;
      int index = set_number + (int)Libraries.B;
      if (index >= 0)
      {
        return Spriteset_Map.get_bitmap(index);
      }
      return null;
    }
    /// <summary>
    /// 文字画像に関するプロパティを更新します。
    /// </summary>
    public void update_bitmap()
    {
      // Reloads only when the name or index has changed, so running this every frame costs little.
      if (character_name != character.character_name || character_index != character.character_index)
      {
        character_name = character.character_name;
        character_index = character.character_index;
        bitmap = Cache.Battler(character_name, 0);
        if (bitmap != null)
        {
          // Name suffixes fix the cell size; names with "$" have one row of three cells, full-size
          // pictures use the whole bitmap, "H_" sheets are four by four, and any other sheet is
          // three columns by four rows, so a 96x128 sheet gives 32x32 cells.
          if (character_name.EndsWith("192x256"))
          {
            cw = 64; ch = 64;
          }
          else if (character_name.EndsWith("96x128"))
          {
            cw = 32; ch = 32;
          }
          else if (character_name.EndsWith("192x256"))
          {
            cw = 64; ch = 64;
          }
          else if (character_name.EndsWith("96x192"))
          {
            cw = 32; ch = 48;
          }
          else if (character_name.Contains("$"))
          {
            cw = bitmap.Width / 3;
            ch = bitmap.Height;
          }
          else if (isFullSize)
          {
            cw = bitmap.Width;
            ch = bitmap.Height;
          }
          else if (character_name.StartsWith("H_"))
          {
            cw = bitmap.Width / 4;
            ch = bitmap.Height / 4;
          }
          else
          {
            cw = bitmap.Width / 3;
            ch = bitmap.Height / 4;
          }
        }
        // With no bitmap found, cw and ch keep their earlier values.
        src_rect.Width = cw;
        src_rect.Height = ch;
        // Origin at bottom center, so x and y mark the character's feet.
        oPos.X = cw / 2;
        oPos.Y = ch;
      }
    }
    /// <summary>
    /// 文字画像に「表示する部分」を決めます。
    /// </summary>
    public void update_src_rect()
    {
      //通常のキャラの表示位置を計算です
      int index = character.character_index;
      // Pattern 3 and above falls back to column 1, so sx is 0, cw or 2*cw.
      int pattern = character.pattern < 3 ? character.pattern : 1;
      int sx = pattern * cw;
      // The row is chosen by character_index, one cell height per row.
      int sy = index * ch;
      src_rect.X = sx;
      src_rect.Y = sy;
      src_rect.Width = cw;
      src_rect.Height = ch;
    }
    /// <summary>
    /// 攻撃アニメーションに適合したように、src_rectを修改してください。
    /// </summary>
    public void update_src()
    {
      // Runs every update after the path tick and overrides the cell picked by update_src_rect.
      if (battler.dead)
      {
        //倒されたキャラの表示パターン
        if (!isFullSize)
        {
          int index = character.character_index;
          // A defeated character on a sheet that is not full size shows the fourth column (index
          // 3) of its row; full-size pictures keep their rectangle.
          int sx = 3 * cw;
          int sy = index * ch;
          src_rect.X = sx;
          src_rect.Y = sy;
        }
      }
      else
      {
        //通常のキャラの表示位置を計算です
        if (!isFullSize)
        {
          int index = character.character_index;
          // The column comes from the static walk_pattern, so all living battlers step together.
          int sx = walk_pattern * cw;
          int sy = index * ch;
          src_rect.X = sx;
          src_rect.Y = sy;
        }
        else if (isFullSize)
        {
          // A full-size picture always shows from its top-left corner.
          src_rect.X = 0; src_rect.Y = 0;
        }
      }
    }

    /// <summary>
    /// Icon of the first weapon slot for actors, of the weapon for enemies, or 0 with no weapon;
    /// the casts rely on isActor matching the battler's real type.
    /// </summary>
    public int weapon_icon_index
    {
      get
      {
        if (battler.isActor)
        {
          Game_Actor actor = (Game_Actor)battler;
          if (actor.weapons[0] != null)
            return actor.weapons[0].icon_index;
        }
        else
        {
          Game_Enemy actor = (Game_Enemy)battler;
          if (actor.weapon != null)
            return actor.weapon.icon_index;
        }
        return 0;
      }
    }

    #region アニメーション<非公開内容>
    #region アニメーションパラメータ初期化
    //域範囲エフェクトのために初期化用
    internal void start_animation(AnimatiOne animation, List<Sprite_BattleCharacter> targets, int animation_id)
    {
      // Stored so that events whose animationIndex is -2 use this animation.
      this.standard_animation_id = animation_id;
      this.start_animation(animation, targets);
    }
    /// <summary>
    /// アニメーションを適用し始めます
    /// </summary>
    /// <param name="animation">Animationは</param>
    internal void start_animation(AnimatiOne animation, List<Sprite_BattleCharacter> inputTargets)
    {
      // The list is shared with the animation object, so the changes made below stay in it.
      List<AnimationEvent> events = animation.events;
      // Does nothing while a path is running, since moveTime is 0 only before the first tick and
      // after end_animation.
      if (moveTime == 0)
      {
        // A null list keeps the previous targets; the evade animations pass null.
        if (inputTargets != null) targets = inputTargets;
        // Records the return point unless the last path left staying set, in which case the old
        // origin is kept and the flag is cleared.
        if (staying == false)
        {
          originalPos[0].X = this.x;
          originalPos[0].Y = this.y;
          originalPos[0].Z = this.z;
        }
        else
          staying = false;
        following_path = true;
        this.events = events;
        path_duration = 0;
        staying = false;
        // events.Count is read on every pass, so events appended while preparing (evade steps,
        // explosion pieces) are prepared too and count toward path_duration.
        for (int i = 0; i < events.Count; i++)
        {
          PrepareEvent(events, i);
        }
        damageDealed = false;
        // Runs the first tick at once, so moveTime becomes 1 and repeated calls are ignored until
        // the path ends.
        follow_events();
      }
    }
    /// <summary>
    /// アニメーションイベントを準備します
    /// </summary>
    /// <param name="events"></param>
    /// <param name="i"></param>
    private void PrepareEvent(List<AnimationEvent> events, int i)
    {
      // Every event starts the path unstarted, so earlier runs do not carry over.
      events[i].state = EventState.Nothing;
      // A start time of zero or less is taken as an offset from the previous event's end.
      if (events[i].startTime <= 0)
      {
        PrepareEventTiming(events, i);
      }
      if (events[i].type == EventType.DealDamage)
      {
        // Each DealDamage adds an Evade step 0.25 s earlier on the target; since it is appended,
        // the loop in start_animation prepares it later.
        events.Add(new AnimationEvent("Evade", events[i].startTime - 0.25f, 0,
          EventType.StartEvade, RelativeTo.Trg, RelativeTo.Trg, Vector3.Zero, Vector3.Zero, 0, 0, 0, 0, 0, new int[] { 100, 100 }));
      }
      else if (events[i].type == EventType.Change_Balloon)
      {
      }
      else if (events[i].type == EventType.StartAnimation)
      {
        PrepareAnimation(events, i);
      }
      else if (events[i].type == EventType.ExplosionWave || events[i].type == EventType.Whirlwind)
      {
        PrepareExplosionWave(events, i);
      }
      else if (events[i].type == EventType.WeaponDisplay || events[i].type == EventType.WeaponAttack
        || events[i].type == EventType.WeaponThrow)
      {
        PrepareWeaponDisplay(events, i);
      }
      // Keeps path_duration at the latest end time seen so far.
      if (events[i].endTime > path_duration)
      {
        path_duration = events[i].endTime;
      }
    }
    /// <summary>
    /// アニメーションで時間を記入した場合、前のステップで来るまで加える。
    /// </summary>
    /// <param name="events"></param>
    /// <param name="i"></param>
    private static void PrepareEventTiming(List<AnimationEvent> events, int i)
    {
      // The first event keeps its absolute times. Example: previous end 1.0, start -0.2, end 0.3
      // gives a duration of 0.5, a new start of 0.8 and a new end of 1.3.
      if (i > 0)
      {
        events[i].endTime -= events[i].startTime;
        events[i].startTime = events[i - 1].endTime + events[i].startTime;
        events[i].endTime += events[i].startTime;
      }
    }
    private void PrepareAnimation(List<AnimationEvent> events, int i)
    {
      // -1 means the weapon's animation: an actor's first weapon's animation_id, or 1 when there
      // is no weapon or the battler is not an actor; -2 means the standard animation.
      int animationIndex = events[i].animationIndex;
      if (animationIndex == -1)
      {
        if (battler.GetType() == typeof(Game_Actor))
        {
          Game_Actor actor = (Game_Actor)battler;
          if (actor.weapons[0] == null)
          {
            animationIndex = 1;
          }
          else
          {
            animationIndex = actor.weapons[0].animation_id;
          }
        }
        else
        {
          animationIndex = 1;
        }
      }
      if (animationIndex == -2)
      {
        animationIndex = standard_animation_id;
      }
      // Ids start at 1, hence the -1; the event lasts frame_max*4+3 frames at 60 fps, so 10 frames
      // gives 43/60, about 0.72 s. Ids of 0 or less last a single frame.
      if (animationIndex > 0)
      {
        Animation anim = Globals.data_animations[animationIndex - 1];
        events[i].endTime = events[i].startTime + ((anim.frame_max * 4) + 3) / 60.0f;
      }
      else
      {
        events[i].endTime = events[i].startTime + (1 / 60.0f);
      }
    }
    /// <summary>
    /// WeaponDisplay, WeaponAttack, WeaponThrow
    /// </summary>
    /// <param name="events"></param>
    /// <param name="i"></param>
    private static void PrepareWeaponDisplay(List<AnimationEvent> events, int i)
    {
      // A NaN start position is inherited from the end position of the nearest earlier weapon
      // event; if there is none it stays NaN.
      if (Single.IsNaN(events[i].startPos.X))
      {
        for (int j = i - 1; j >= 0; j--)
        {
          if (events[j].type == EventType.WeaponDisplay
              || events[j].type == EventType.WeaponAttack
              || events[j].type == EventType.WeaponThrow)
          {
            events[i].startPos = events[j].endPos;
            break;
          }
        }
      }
      // A NaN start rotation takes the end rotation of the nearest earlier weapon event.
      if (Single.IsNaN(events[i].startRot))
      {
        for (int j = i - 1; j >= 0; j--)
        {
          if (events[j].type == EventType.WeaponDisplay
                    || events[j].type == EventType.WeaponAttack
                    || events[j].type == EventType.WeaponThrow)
          {
            events[i].startRot = events[j].endRot;
            break;
          }
        }
      }
      // A NaN end position also takes the earlier weapon event's end position, so the weapon holds
      // still.
      if (Single.IsNaN(events[i].endPos.X))
      {
        for (int j = i - 1; j >= 0; j--)
        {
          if (events[j].type == EventType.WeaponDisplay
                  || events[j].type == EventType.WeaponAttack
                  || events[j].type == EventType.WeaponThrow)
          {
            events[i].endPos = events[j].endPos;
            break;
          }
        }
      }
      // A NaN end rotation takes the earlier weapon event's end rotation.
      if (Single.IsNaN(events[i].endRot))
      {
        for (int j = i - 1; j >= 0; j--)
        {
          if (events[j].type == EventType.WeaponDisplay
                   || events[j].type == EventType.WeaponAttack
                   || events[j].type == EventType.WeaponThrow)
          {
            events[i].endRot = events[j].endRot;
            break;
          }
        }
      }
      // A negative second zoom value means the zoom is inherited; if still negative after the
      // search, the first value becomes 100, and the second is set to 100 in either case.
      if (events[i].zoom[1] < 0)
      {
        for (int j = i - 1; j >= 0; j--)
        {
          if (events[j].type == EventType.WeaponDisplay
                    || events[j].type == EventType.WeaponAttack
                    || events[j].type == EventType.WeaponThrow)
          {
            events[i].zoom = events[j].zoom;
            break;
          }
        }
        if (events[i].zoom[1] < 0)
        {
          events[i].zoom[0] = 100;
        }
        events[i].zoom[1] = 100;
      }
    }
    /// <summary>
    /// 爆発・旋風を複数のアニメーションイベントに展開します
    /// </summary>
    /// <param name="events"></param>
    /// <param name="i"></param>
    private void PrepareExplosionWave(List<AnimationEvent> events, int i)
    {
      // Turns one explosion or whirlwind event into many StartAnimation events with absolute
      // positions, placed around the average position of _targets.
      AnimationEvent originalEvent = events[i];
      Vector3 relStart = originalEvent.startPos;
      Vector3 relEnd = originalEvent.endPos;
      // If the first target is mirrored, the X offsets are mirrored before the average target
      // position is added.
      if (_targets.Count > 0 && _targets[0].mirror)
      {
        relStart.X = -relStart.X;
        relEnd.X = -relEnd.X;
      }
      ChangeRef(ref relStart, originalEvent, _targets);
      ChangeRef(ref relEnd, originalEvent, _targets);
      float timeCombination = originalEvent.endTime - originalEvent.startTime;
      float timeInterval = timeCombination / 4;
      // Speed along X in the event's own offsets, in pixels per second, which sets how far pieces
      // spread as time grows.
      float speedInDisplay = (originalEvent.endPos - originalEvent.startPos).X / timeCombination;
      if (originalEvent.type == EventType.Whirlwind)
      {
        // Whirlwind: time steps of a quarter of the duration, and y runs from -39 to 39 in steps
        // of 78, so two pieces per time step, drifting along X by speed*time.
        int spriteHeight = 78;
        int yArrivalDistance = spriteHeight;
        for (float time = 0; time <= timeCombination; time += timeInterval)
        {
          for (int y = -spriteHeight / 2; y <= spriteHeight / 2; y += yArrivalDistance)
          {
            AnimationEvent vortexEffectEvent = new AnimationEvent(originalEvent);
            vortexEffectEvent.type = EventType.StartAnimation;
            vortexEffectEvent.startPosRelativeTo = RelativeTo.Not;
            vortexEffectEvent.endPosRelativeTo = RelativeTo.Not;
            vortexEffectEvent.startPos = relStart + Vector3.UnitY * y
                + Vector3.UnitX * speedInDisplay * time * (mirror ? 1 : -1);
            vortexEffectEvent.endPos = vortexEffectEvent.startPos;
            vortexEffectEvent.startTime = originalEvent.startTime + time;
            // Each piece ends at startTime + 2*time, so a piece at time t lasts t seconds; the
            // piece at time 0 lasts no time.
            vortexEffectEvent.endTime = originalEvent.startTime + 2 * time;
            events.Add(vortexEffectEvent);
          }
        }
      }
      else
      {
        // Explosion: the step is the whole duration, so only the time 0 and the full duration are
        // used.
        timeInterval = timeCombination;
        for (float time = 0; time <= timeCombination; time += timeInterval)
        {
          float circleSize = speedInDisplay * time;
          // About one piece per 200 pixels of circle length: radius 100 gives (int)(628/200)+1 = 4
          // pieces at 90-degree steps; radius 0 gives one piece at the center.
          int times = (int)(circleSize * 6.28f / 200f) + 1;
          for (int num = 0; num < times; num++)
          {
            AnimationEvent newEvent = new AnimationEvent(originalEvent);
            newEvent.type = EventType.StartAnimation;
            newEvent.startPosRelativeTo = RelativeTo.Not;
            newEvent.endPosRelativeTo = RelativeTo.Not;
            newEvent.startPos = relStart + circleSize *
                (Vector3.UnitY * (float)Math.Sin(num * 2 * Math.PI / times) +
                 Vector3.UnitX * (float)Math.Cos(num * 2 * Math.PI / times));
            newEvent.endPos = newEvent.startPos;
            // Pieces on one ring start one frame apart, so the ring appears in turn rather than
            // all at once.
            newEvent.startTime = originalEvent.startTime + time + num / 60f;
            newEvent.endTime = originalEvent.startTime + 2 * time + num / 60f;
            events.Add(newEvent);
          }
        }
      }
    }
    #endregion
    #region 画面の描き方
    /// <summary>
    /// One path tick: advances the 60 fps clock, moves the sprite, then either ends the path or
    /// steps each event's state.
    /// </summary>
    private void follow_events()
    {
      this.moveTime++;
      this.floatTime = moveTime / 60f;
      float intervalTime = 1 / 60f;
      // Adds the carried fraction so slow movement adds up; casting to int truncates toward zero
      // and rem keeps what is left, with its sign.
      Vector3 fullInterval = speed * intervalTime + rem;
      this.x += (int)fullInterval.X;
      this.y += (int)fullInterval.Y;
      this.z += (int)fullInterval.Z;
      // Rotation keeps no remainder, so less than 60 per second truncates to no turn at all.
      this.angle += (int)(rotSpeed * intervalTime);
      rem.X = fullInterval.X - (int)fullInterval.X;
      rem.Y = fullInterval.Y - (int)fullInterval.Y;
      rem.Z = fullInterval.Z - (int)fullInterval.Z;
      // Past the last event end: apply any effects not yet dealt, clear the delegates so they
      // cannot fire again, and reset the sprite.
      if (floatTime > path_duration)
      {
        //まだダメージを与えていなければ効果を発動します
        if (!damageDealed)
        {
          if (action1EffectsProc != null)
          {
            action1EffectsProc(battler);
          }
          if (action2EffectsProc.Count > 0)
          {
            foreach (dealDamageDelegate deleg in action2EffectsProc)
              deleg(battler);
          }
        }
        damageDealed = true;
        action1EffectsProc = null;
        action2EffectsProc = new List<dealDamageDelegate>();

        end_animation();
        return;
      }
      // Events go from Nothing to Start to Stop; an event whose start and end both pass in one
      // tick starts now and stops on the next tick, and Stop events are skipped.
      foreach (AnimationEvent eve in events)
      {
        switch (eve.state)
        {
          case EventState.Start:
            if (floatTime > eve.endTime)
            {
              end_animation_event(eve);
            }
            break;
          case EventState.Nothing:
            if (floatTime > eve.startTime)
            {
              start_animation_event(eve);
            }
            break;
        }
      }
    }

    /// <summary>
    /// Move and Return stop moving, Change_Mirror flips back so the facing returns to what it was,
    /// and weapon and animation events remove and dispose the first child with the same name.
    /// </summary>
    private void end_animation_event(AnimationEvent eve)
    {
      eve.state = EventState.Stop;
      switch (eve.type)
      {
        case EventType.Move:
          this.speed = Vector3.Zero;
          this.rotSpeed = 0;
          break;
        case EventType.Change_Mirror:
          this.mirror = !this.mirror;
          break;
        case EventType.Return:
          this.speed = Vector3.Zero;
          this.rotSpeed = 0;
          break;
        case EventType.WeaponDisplay:
        case EventType.WeaponAttack:
        case EventType.WeaponThrow:
        case EventType.StartAnimation:
          Moving_Sprite matchingSprite = moving_sprites.Find(m => m.name == eve.name);
          if (matchingSprite == null)
            break;
          moving_sprites.Remove(matchingSprite);
          matchingSprite.dispose();
          break;
        case EventType.Change_Balloon:
          int index = eve.animationIndex;
          // -3 stands for the icon in use, the same mapping that start_animation_event uses.
          if (index == -3)
          {
            index = inuse_icon_index;
          }
          Globals.game_battle.screen.pictures[index].fading_out = true;
          break;
      }
    }

    /// <summary>
    /// Change_Duration and Ready are toggles, so a second event of the same type undoes the first;
    /// turning Ready on starts a fresh afterimage history.
    /// </summary>
    private void start_animation_event(AnimationEvent eve)
    {
      eve.state = EventState.Start;
      switch (eve.type)
      {
        case EventType.Move:
          ProcessMove(eve);
          break;
        case EventType.Jump:
          ProcessJump(eve);
          break;
        case EventType.Change_Duration:
          this.staying = !this.staying;
          break;
        case EventType.Change_Mirror:
          this.mirror = !this.mirror;
          break;
        case EventType.Return:
          ProcessReturn(eve);
          break;
        case EventType.WeaponAttack:
          ProcessWeaponAttack(eve);
          break;
        case EventType.WeaponDisplay:
          ProcessWeaponDisplay(eve);
          break;
        case EventType.WeaponThrow:
          ProcessWeaponThrow(eve);
          break;
        case EventType.DealDamage:
          ProcessDealDamage();
          break;
        case EventType.StartEvade:
          ProcessStartEvade();
          break;
        case EventType.Ready:
          trailing = !trailing;
          if (trailing)
          {
            trailPos = new List<Vector2>();
            trailRot = new List<float>();
          }
          break;
        case EventType.StartAnimation:
          ProcessStartAnimation(eve);
          break;
        case EventType.Change_Balloon:
          {
            int index = eve.animationIndex;
            if (index == -3)
            {
              index = inuse_icon_index;
            }
            // Shows the picture named "S_" plus the index at the center of the render target,
            // moved by event_x and event_y, and fades it in.
            Globals.game_battle.screen.pictures[index].show("S_" + index, 0, Globals.renderTargetViewport.Width / 2 + event_x, (Globals.renderTargetViewport.Height / 2 + event_y), 100, 100, 0, 0);
            Globals.game_battle.screen.pictures[index].fading_in = true;
          }
          break;
        case EventType.StartShake:
          {
            // The event's start X and Y are passed as shake values, and its length becomes a frame
            // count: 0.5 s gives 30 frames.
            BattleScreenHelper.start_shake((int)eve.startPos.X, (int)eve.startPos.Y, (int)((eve.endTime - eve.startTime) * 60));
          }
          break;
        case EventType.Change_Blowup_Position:
          recPosition(eve.targetIndex);
          break;
      }
    }

    /// <summary>
    /// 現在位置を元の位置として記録します
    /// </summary>
    /// <param name="p"></param>
    internal void recPosition(int p)
    {
      // originalPos starts with a single element, so p must be 0 unless the array is replaced.
      originalPos[p] = new Vector3(x, y, z);
    }

    /// <summary>
    /// 使用しているアイテム/スキルから情報を取得するようにしてください
    /// </summary>
    /// <param name="usable"> 使用しているアイテム/スキル上</param>
    internal void setup_animation(UsableItem usable)
    {
      // A null item clears both flags, so the targets get ordinary animations and damage.
      if (usable != null)
      {
        action_dual = usable.dual;
        action_for_random = usable.for_random;
      }
      else
      {
        action_for_random = false;
        action_dual = false;
      }
    }

    /// <summary>
    /// -2 maps to the standard animation, and indices of 0 or less play nothing.
    /// </summary>
    private void ProcessStartAnimation(AnimationEvent eve)
    {
      int animationIndex = eve.animationIndex;
      if (animationIndex == -2)
      {
        animationIndex = standard_animation_id;
      }
      if (animationIndex > 0)
      {
        Animation anim = Globals.data_animations[animationIndex - 1];
        #region 範囲変更
        switch (eve.startPosRelativeTo)
        {
          // Plays on this sprite itself with its own facing.
          case RelativeTo.Trg:
            this.start_animation(anim, this.mirror);
            break;
          case RelativeTo.TargetGroup:
            // When the animation's position is 3, it plays on a free-floating child sprite instead
            // of on each target.
            if (anim.position == 3)
            {
              AnimationOnFakeTarget(eve, anim);
            }
            else
            {
              // Each target starts i*30 frames after the first, half a second apart at 60 fps.
              if (action_for_random)
              {
                //ランダムに選ばれた敵に順番に表示する
                for (int i = 0; i < _targets.Count; i++)
                  _targets[i].start_animation(anim, _targets[i].mirror, i * 30);
              }
              else if (action_dual)
              {
                //二回攻撃の対象に順番に表示する
                for (int i = 0; i < action2EffectsProc.Count; i++)
                {
                  // Dual mode loops once per hit delegate, so the number of hits decides how many
                  // of the first targets animate.
                  _targets[i].start_animation(anim, _targets[i].mirror, i * 30); ;
                }
              }
              else
              {
                //全ての対象に順番に表示する
                for (int i = 0; i < _targets.Count; i++)
                {
                  _targets[i].start_animation(anim, _targets[i].mirror, i * 30); ;
                }
              }
            }
            break;
          default:
            // Any other reference plays on a free-floating child sprite placed by the event's
            // positions.
            AnimationOnFakeTarget(eve, anim);
            break;
        }
        #endregion
      }
    }
    #region 演出 回避動作
    private void ProcessStartEvade()
    {
      // Applies action1EffectsProc to the battler first, then checks the targets' evaded flags.
      if (action1EffectsProc != null) action1EffectsProc(battler);
      //回避した対象に回避アニメーションを表示する
      foreach (Sprite_BattleCharacter target in this.targets)
      {
        if (target.battler.evaded == true)
        {
          // The ten-entry random list can hold a target more than once; later calls are ignored
          // while that target's evade path runs, because start_animation acts only while moveTime
          // is 0.
          AnimatiOne evade = Animations.Parse(Animations.DefAanimation["Evade"]);
          target.start_animation(evade, null, 0);
        }
      }
    }
    #endregion
    private void ProcessDealDamage()
    {
      // Random and dual modes give hit j to _targets[j] and delay it by j*30 frames on that
      // target's own timer queue; j and deleg are locals in the loop, so each closure keeps its
      // own pair.
      if (action_for_random)
      {
        for (int i = 0; i < action2EffectsProc.Count; i++)
        {
          int j = i;
          dealDamageDelegate deleg = action2EffectsProc[j];
          _targets[j].start_proc(delegate
          {
            deleg(battler);
          }, j * 30);
        }
      }
      else if (action_dual)
      {
        for (int i = 0; i < action2EffectsProc.Count; i++)
        {
          int j = i;
          dealDamageDelegate deleg = action2EffectsProc[j];
          _targets[j].start_proc(delegate
          {
            deleg(battler);
          }, j * 30);
        }
      }
      else
      {
        // Otherwise every hit is applied at once, in list order.
        for (int i = 0; i < action2EffectsProc.Count; i++)
        {
          action2EffectsProc[i](battler);
        }
      }
      // Marks the hits as dealt, so the end-of-path fallback does not apply them again.
      damageDealed = true;
    }
    /// <summary>
    /// A thrown icon: positions become absolute when the two references differ or use Target, a
    /// unit or Not; otherwise they stay relative to this sprite.
    /// </summary>
    private void ProcessWeaponThrow(AnimationEvent eve)
    {
      Moving_Sprite newSprite = new Moving_Sprite(eve.name,
        new Vector3(-8, -16, eve.startPos.Z),
        eve.startRot, eve.startTime);
      newSprite.moveType = MovementType.Uniform;
      Vector3 relStart = eve.startPos;
      Vector3 relEnd = eve.endPos;
      if (eve.startPosRelativeTo != eve.endPosRelativeTo ||
          eve.startPosRelativeTo == RelativeTo.Target
          || eve.startPosRelativeTo == RelativeTo.OpponentsUnit
          || eve.startPosRelativeTo == RelativeTo.FriendsUnit
          || eve.startPosRelativeTo == RelativeTo.Not)
      {
        newSprite.posType = PositionType.Absolute;
        ChangeRef(ref relStart, eve.startPosRelativeTo, eve);
        ChangeRef(ref relEnd, eve.endPosRelativeTo, eve);
      }
      newSprite.x = (int)relStart.X;
      newSprite.y = (int)relStart.Y;
      newSprite.z = (int)relStart.Z;
      // Mirroring turns the angle around to 180 minus the start rotation.
      newSprite.angle = this.mirror ? 180 - (int)eve.startRot : (int)eve.startRot;
      if (eve.startPosRelativeTo == eve.endPosRelativeTo &&
          eve.startPosRelativeTo != RelativeTo.Target
          && eve.startPosRelativeTo != RelativeTo.OpponentsUnit
          && eve.startPosRelativeTo != RelativeTo.FriendsUnit
          && eve.startPosRelativeTo != RelativeTo.Not)
      {
        newSprite.posType = PositionType.Relative;
      }
      // Constant speed that covers the path in exactly the event's length.
      newSprite.speed = (relEnd - relStart) / (eve.endTime - eve.startTime);
      newSprite.rotSpeed = (eve.endRot - eve.startRot) / (eve.endTime - eve.startTime);
      newSprite.zoom_x = eve.zoom[0];
      newSprite.zoom_y = eve.zoom[1];
      newSprite.parent = this;
      newSprite.bitmap = Cache.System("IconSet");
      // A negative index means the weapon icon, except -999, which means the icon in use; IconSet
      // has 16 cells of 24 px per row, so icon 35 is at (72, 48).
      int ic = eve.animationIndex < 0 ? (eve.animationIndex == -999 ? inuse_icon_index : weapon_icon_index) : eve.animationIndex;
      newSprite.src_rect = new Rectangle((ic % 16) * 24,
                                         ((ic / 16) * 24), 24, 24);
      newSprite.oPos = new Vector2(newSprite.width, newSprite.height) / 2f;
      // A negative damage multiplier adds a star trail, and its magnitude is passed to the
      // generator.
      if (eve.damageMultiplier < 0)
      {
        newSprite.trail = new StarTrailGenerator(newSprite, floatTime, (int)-eve.damageMultiplier);
      }
      moving_sprites.Add(newSprite);
    }

    /// <summary>
    /// Builds a free-floating child at absolute positions; a TargetGroup reference uses the average
    /// of all _targets instead of one indexed target.
    /// </summary>
    private Moving_Sprite PrepareSpriteFromAnimation(AnimationEvent eve)
    {
      AnimationEvent originalEvent = eve;
      Moving_Sprite newSprite = new Moving_Sprite(originalEvent.name,
                                                  new Vector3(0, 0, z + 1),
                                                  0, originalEvent.startTime);
      // Starts one layer above this sprite and shows the first IconSet cell.
      newSprite.moveType = MovementType.Uniform;
      Vector3 relStart = originalEvent.startPos;
      Vector3 relEnd = originalEvent.endPos;
      newSprite.posType = PositionType.Absolute;
      if (originalEvent.startPosRelativeTo == RelativeTo.TargetGroup)
      {
        ChangeRef(ref relStart, originalEvent, _targets);
      }
      else
      {
        ChangeRef(ref relStart, originalEvent.startPosRelativeTo, originalEvent);
      }
      if (originalEvent.endPosRelativeTo == RelativeTo.TargetGroup)
      {
        ChangeRef(ref relEnd, originalEvent, _targets);
      }
      else
      {
        ChangeRef(ref relEnd, originalEvent.endPosRelativeTo, originalEvent);
      }
      newSprite.x = (int)relStart.X;
      newSprite.y = (int)relStart.Y;
      newSprite.z = (int)relStart.Z;
      newSprite.angle = this.mirror ? 180 - (int)originalEvent.startRot : (int)originalEvent.startRot;
      newSprite.speed = (relEnd - relStart) / (originalEvent.endTime - originalEvent.startTime);
      newSprite.rotSpeed = (originalEvent.endRot - originalEvent.startRot)
          / (originalEvent.endTime - originalEvent.startTime);
      newSprite.zoom_x = originalEvent.zoom[0];
      newSprite.zoom_y = originalEvent.zoom[1];
      newSprite.parent = this;
      newSprite.bitmap = Cache.System("IconSet");
      newSprite.src_rect = new Rectangle(0, 0, 24, 24);
      newSprite.oPos = new Vector2(newSprite.width, newSprite.height) / 2f;
      if (originalEvent.damageMultiplier < 0)
      {
        newSprite.trail = new StarTrailGenerator(newSprite, floatTime, (int)-originalEvent.damageMultiplier);
      }
      return newSprite;
    }
    /// <summary>
    /// A held weapon: placed relative to this sprite, 8 px left and 16 px up, with X and rotation
    /// negated unless mirrored; it has no speed, so it stays fixed to the holder.
    /// </summary>
    private void ProcessWeaponDisplay(AnimationEvent eve)
    {
      int isMirrorInt = mirror ? 1 : -1;
      Moving_Sprite newSprite = new Moving_Sprite(eve.name,
                                              new Vector3(isMirrorInt * (-8 + eve.startPos.X), -16 + eve.startPos.Y, eve.startPos.Z),
                                              isMirrorInt * eve.startRot, eve.startTime);
      newSprite.moveType = MovementType.Uniform;
      newSprite.mirror = !mirror;
      newSprite.zoom_x = eve.zoom[0];
      newSprite.zoom_y = eve.zoom[1];
      newSprite.posType = PositionType.Relative;
      newSprite.parent = this;
      newSprite.bitmap = Cache.System("IconSet");
      newSprite.src_rect = new Rectangle((weapon_icon_index % 16) * 24, ((weapon_icon_index / 16) * 24), 24, 24);
      // The grip is 4 px in from the bottom corner, bottom-left when mirrored and bottom-right
      // otherwise, so the icon turns about the hand.
      newSprite.oPos = (mirror)
          ? new Vector2(0 + 4, newSprite.height - 4) : new Vector2(newSprite.width - 4, newSprite.height - 4);
      moving_sprites.Add(newSprite);
    }
    /// <summary>
    /// Like ProcessWeaponDisplay, but the icon also swings and moves.
    /// </summary>
    private void ProcessWeaponAttack(AnimationEvent eve)
    {
      int isMirrorInt = mirror ? 1 : -1;
      Moving_Sprite newSprite = new Moving_Sprite(eve.name,
                                                  new Vector3((isMirrorInt * (-8 + eve.startPos.X)), -16 + eve.startPos.Y,
                                                              eve.startPos.Z),
                                                  isMirrorInt * eve.startRot, eve.startTime);
      newSprite.moveType = MovementType.Uniform;
      newSprite.mirror = !mirror;
      // The motion uses the event length less 1/30 s (two frames) as its time, so a 0.5 s swing
      // divides by about 0.467 s and ends before its event does.
      newSprite.rotSpeed = (isMirrorInt * (eve.endRot - eve.startRot)) / (eve.endTime - eve.startTime - (1 / 30f));
      newSprite.speed = (eve.endPos - eve.startPos) / (eve.endTime - eve.startTime - (1 / 30f));
      newSprite.speed.X *= isMirrorInt;

      newSprite.zoom_x = eve.zoom[0];
      newSprite.zoom_y = eve.zoom[1];
      newSprite.posType = PositionType.Relative;
      newSprite.parent = this;
      newSprite.bitmap = Cache.System("IconSet");
      newSprite.src_rect = new Rectangle((weapon_icon_index % 16) * 24, ((weapon_icon_index / 16) * 24), 24, 24);
      newSprite.oPos = (mirror) ? new Vector2(0 + 4, newSprite.height - 4)
        : new Vector2(newSprite.width - 4, newSprite.height - 4);
      moving_sprites.Add(newSprite);
    }
    /// <summary>
    /// Starts from the current position, as a zero offset from this sprite, and heads for
    /// originalPos[targetIndex], arriving at endTime; end_animation_event then stops it.
    /// </summary>
    private void ProcessReturn(AnimationEvent eve)
    {
      Vector3 relStart = Vector3.Zero;
      Vector3 relEnd = new Vector3(originalPos[eve.targetIndex].X, originalPos[eve.targetIndex].Y, originalPos[eve.targetIndex].Z);
      ChangeRef(ref relStart, RelativeTo.Trg, eve);
      this.x = (int)relStart.X;
      this.y = (int)relStart.Y;
      this.z = (int)relStart.Z;
      this.angle = (int)eve.startRot;
      this.speed = (relEnd - relStart) / (eve.endTime - eve.startTime);
      this.rotSpeed = (eve.endRot - eve.startRot) / (eve.endTime - eve.startTime);
    }
    /// <summary>
    /// The opening Jump of a pair finds the next Jump event after it (or the end of the list), then
    /// searches back from there for the latest Move and takes its end point as the landing spot for
    /// the shadow.
    /// </summary>
    private Vector3 ProcessJump(AnimationEvent eve)
    {
      Vector3 endPos = Vector3.Zero;
      this.jumping = !this.jumping;
      if (jumping)
      {
        this.jumpstart = new Vector2(x, y);
        int i = 0;
        bool found = false;
        for (i = 0; i < events.Count; i++)
        {
          if (events[i] == eve)
          {
            found = true;
          }
          else if (found && events[i].type == EventType.Jump)
          {
            break;
          }
        }
        for (int j = i - 1; j >= 0; j--)
        {
          if (events[j].type == EventType.Move)
          {
            endPos = events[j].endPos;
            // This mirrors by this.mirror, while ProcessMove flips X by isRightUnit.
            endPos.X = mirror ? -endPos.X : endPos.X;
            ChangeRef(ref endPos, events[j].endPosRelativeTo, events[j]);
            break;
          }
        }
        jumpend = new Vector2(endPos.X, endPos.Y);
      }
      return endPos;
    }
    /// <summary>
    /// Puts the sprite at the resolved start and sets a velocity that reaches the end at endTime; X
    /// offsets are negated for a battler that is not on the right unit.
    /// </summary>
    private void ProcessMove(AnimationEvent eve)
    {
      Vector3 relStart = eve.startPos;
      //右側のユニットでなければ、X座標を反転する
      relStart.X = battler.isRightUnit ? relStart.X : -relStart.X;
      Vector3 relEnd = eve.endPos;
      relEnd.X = battler.isRightUnit ? relEnd.X : -relEnd.X;
      ChangeRef(ref relStart, eve.startPosRelativeTo, eve);
      ChangeRef(ref relEnd, eve.endPosRelativeTo, eve);
      this.x = (int)relStart.X;
      this.y = (int)relStart.Y;
      this.z = (int)relStart.Z;
      this.angle = (int)eve.startRot;
      this.speed = (relEnd - relStart) / (eve.endTime - eve.startTime);
      this.rotSpeed = (eve.endRot - eve.startRot) / (eve.endTime - eve.startTime);
    }
    /// <summary>
    /// The child plays the animation and is removed when its event ends, matched by name.
    /// </summary>
    private void AnimationOnFakeTarget(AnimationEvent eve, Animation ani)
    {
      Moving_Sprite newSprite = PrepareSpriteFromAnimation(eve);
      newSprite.start_animation(ani);
      moving_sprites.Add(newSprite);
    }
    /// <summary>
    /// Adds the average position of the list; targets at (100,50) and (200,70) add (150,60).
    /// </summary>
    private void ChangeRef(ref Vector3 pos, AnimationEvent eve, List<Sprite_BattleCharacter> targets)
    {
      Vector3 range_pos = Vector3.Zero;
      foreach (Sprite_BattleCharacter item in targets)
      {
        range_pos += item.x * Vector3.UnitX;
        range_pos += item.y * Vector3.UnitY;
        range_pos += item.z * Vector3.UnitZ;
      }
      range_pos /= targets.Count;
      pos += range_pos;
    }
    /// <summary>
    /// Offsets pos by a reference point; any reference not listed below, Not included, leaves pos
    /// unchanged.
    /// </summary>
    private void ChangeRef(ref Vector3 pos, RelativeTo PosRelativeTo, AnimationEvent eve)
    {
      Vector3 range_pos = Vector3.Zero;
      switch (PosRelativeTo)
      {
        case RelativeTo.Trg:
          pos += this.x * Vector3.UnitX;
          pos += this.y * Vector3.UnitY;
          pos += this.z * Vector3.UnitZ;
          break;
        case RelativeTo.TargetGroup:
          // targetIndex counts from 1 into the ten-entry random targets list.
          pos += this.targets[eve.targetIndex - 1].x * Vector3.UnitX;
          pos += this.targets[eve.targetIndex - 1].y * Vector3.UnitY;
          pos += this.targets[eve.targetIndex - 1].z * Vector3.UnitZ;
          break;
        case RelativeTo.OpponentsUnit:
          // targetIndex counts from 0 here, and the average is taken over that target's own
          // friends unit.
          List<Sprite_BattleCharacter> opponents = targets[eve.targetIndex].battler.friends_unit.sprite_members();
          foreach (Sprite_BattleCharacter sprite in opponents)
          {
            range_pos += sprite.x * Vector3.UnitX;
            range_pos += sprite.y * Vector3.UnitY;
            range_pos += sprite.z * Vector3.UnitZ;
          }
          range_pos /= opponents.Count;
          pos += range_pos;
          break;
        case RelativeTo.FriendsUnit:
          List<Sprite_BattleCharacter> friends = battler.friends_unit.sprite_members();
          foreach (Sprite_BattleCharacter sprite in friends)
          {
            range_pos += sprite.x * Vector3.UnitX;
            range_pos += sprite.y * Vector3.UnitY;
            range_pos += sprite.z * Vector3.UnitZ;
          }
          range_pos /= friends.Count;
          pos += range_pos;
          break;
        case RelativeTo.Target:
          // Averages every sprite of both sides, so the point is the middle of the battlefield.
          List<Sprite_BattleCharacter> friendsOfTarget = battler.friends_unit.sprite_members();
          List<Sprite_BattleCharacter> opponentOfTarget = battler.opponents_unit.sprite_members();
          foreach (Sprite_BattleCharacter sprite in friendsOfTarget)
          {
            range_pos += sprite.x * Vector3.UnitX;
            range_pos += sprite.y * Vector3.UnitY;
            range_pos += sprite.z * Vector3.UnitZ;
          }
          foreach (Sprite_BattleCharacter sprite in opponentOfTarget)
          {
            range_pos += sprite.x * Vector3.UnitX;
            range_pos += sprite.y * Vector3.UnitY;
            range_pos += sprite.z * Vector3.UnitZ;
          }
          range_pos /= friendsOfTarget.Count + opponentOfTarget.Count;
          pos += range_pos;
          break;
      }
    }
    /// <summary>
    /// Ends the path: snaps x, y and angle back to the origin unless staying (z is not reset), ends
    /// any events still running, and resets every state so the list can run again.
    /// </summary>
    private void end_animation()
    {
      following_path = false;
      moveTime = 0;
      if (staying == false)
      {
        this.x = (int)originalPos[0].X;
        this.y = (int)originalPos[0].Y;
        this.angle = 0;
      }
      foreach (AnimationEvent eve in events)
      {
        if (eve.state == EventState.Start)
        {
          // Running the end handlers flips back the mirror, stops motion, fades out balloons and
          // disposes matching children.
          end_animation_event(eve);
        }
        eve.state = EventState.Nothing;
      }
      // Any children still left are dropped from the list.
      moving_sprites.Clear();
    }
    #endregion

    internal void update_btl_move()
    {

    }
    #endregion
    /// <summary>
    /// アニメーション中かどうか
    /// </summary>
    public override bool isAnimation { get { return animation != null || following_path; } }
    /// <summary>
    /// 指定フレーム後に処理を呼びます
    /// </summary>
    /// <param name="handler">タイマー終了時に呼ぶ処理</param>
    /// <param name="timer">何フレーム後に呼ぶか</param>

    #region コールバック
    protected void start_proc(EventHandler handler, int timer)
    {
      // The handler runs once its countdown drops below zero, so a timer of 30 fires on the 31st
      // update.
      timers.Add(timer);
      OnTimerEnd.Add(handler);
    }
    /// <summary>
    /// 指定フレーム後にアニメーションを開始します
    /// </summary>
    public void start_animation(Animation animation, bool mirror, int timer)
    {
      timers.Add(timer);
      // Runs the two-argument start_animation after the delay; a timer of 0 fires on the next
      // update.
      OnTimerEnd.Add(delegate { start_animation(animation, mirror); });
    }
    /// <summary>基本の更新
    /// </summary>
    public void update_basic()
    {
      // Base update first, then the cell is refreshed from the character and its opacity and blend
      // type are copied.
      base.update();
      update_bitmap();
      update_src_rect();
      this.opacity = character.opacity;
      this.blend_type = character.blend_type;
    }
    #endregion
    /// <summary>
    /// フレームごとの更新
    /// </summary>
    public override void update()
    {
      //タイマーの処理
      update_timers();

      // Timers run before the path tick, so delayed hits and animations land before this frame's
      // movement.
      if (following_path)
      {
        follow_events();
      }
      update_src();
      shadowPos.X = x + Globals.game_set.screen.shake;
      if (!jumping)
      {
        shadowPos.Y = y;
      }
      else
      {
        // Moves the shadow's Y along the line from take-off to landing by horizontal progress:
        // take-off (100,200), landing (200,180) and shadow X 150 give Y 190; with no horizontal
        // distance, Y keeps its last value.
        if (jumpend.X - jumpstart.X != 0)
        {
          shadowPos.Y = MathHelper.Lerp(jumpstart.Y, jumpend.Y, (shadowPos.X - jumpstart.X) / (jumpend.X - jumpstart.X));
        }
      }
      #region Image
      foreach (Moving_Sprite sprite in moving_sprites)
      {
        // Children are driven by the path clock floatTime, not by a frame step.
        sprite.update(floatTime);
      }
      #endregion
      foreach (GameplayMessage gpm in gpm_list)
      {
        gpm.Update(1 / 60f);
      }
      if (battler != null)
      {
        // Actors are always shown; other battlers only while exist is true.
        visible = battler is Game_Actor || battler.exist == true;
      }
      base.update();
    }

    /// <summary>コールバック用のタイマーを進めます
    /// </summary>
    private void update_timers()
    {
      // Counts every timer down by one frame and fires and removes any that drop below zero; the
      // range check is there because a callback can change the lists.
      if (timers.Count > 0)
      {
        for (int i = 0; i < timers.Count; i++)
        {
          timers[i]--;
          if (timers[i] < 0)
          {
            OnTimerEnd[i](null, null);
            if (i < OnTimerEnd.Count)
            {
              OnTimerEnd.RemoveAt(i);
              timers.RemoveAt(i);
            }
          }
        }
      }
    }

    /// <summary>
    /// 描画します
    /// </summary>
    /// <param name="shake">　揺れ</param>
    public override void Draw(int shake)
    {
      // Children and messages are drawn whether or not the character is visible.
      foreach (Moving_Sprite sprite in moving_sprites)
      {
        sprite.Draw(shake);
      }
      foreach (GameplayMessage gpm in gpm_list)
      {
        gpm.Draw();
      }
      if (visible)
      {
        if (!battler.dead)
        {
          // The body is always drawn upright while alive.
          angle = 0;
          base.Draw(shake);
          if (trailing)
          {
            int i = 0;
            foreach (Vector2 pos in trailPos)
            {
              // Afterimage i uses trailColors[i], so older positions are dimmer.
              DrawAt(pos, trailRot[i], mirror, trailColors[i]);
              i++;
            }
            // The history grows to eight entries, then each new frame goes in front and the oldest
            // is dropped.
            if (trailPos.Count < 8)
            {
              trailPos.Add(new Vector2(x, y));
              trailRot.Add(rotation);
            }
            else
            {
              trailPos.Insert(0, new Vector2(x, y));
              trailPos.RemoveAt(8);
              trailRot.Insert(0, rotation);
              trailRot.RemoveAt(8);
            }
          }
          // Shadow is scaled by width/32 (a 32 px cell gives scale 1) and drawn one layer below
          // the sprite.
          Globals.SpriteBatch.Draw(shadow, shadowPos, null,
                                   Color.White, 0, shadowCenter,
                              width / 32f, SpriteEffects.None, (z - 1) / 200f);
        }
        else if (battler is Game_Actor)
        {
          // A defeated actor is drawn lying down: turned 90 degrees and moved 16 px lower for this
          // draw only, then y is restored.
          y += 16;
          angle = 90;
          base.Draw(shake);
          y -= 16;
          Globals.SpriteBatch.Draw(shadow, shadowPos, null,
                                   Color.White, 0, shadowCenter,
                                   width / 32f, SpriteEffects.None, (z - 1) / 200f);
        }
      }
    }

    #region コールバック2
    internal void cleanup()
    {
      // Drops every pending callback without running it.
      timers.Clear();
      OnTimerEnd.Clear();
    }
    #region 絵を引く
    #region 崩壊時のスプライトの効果
    /// <summary>
    /// 崩壊演出を開始します
    /// </summary>
    internal void Collapse()
    {
      ((Scene_Battle)Globals.scene).spriteset.Collapse(this);
    }
    /// <summary>
    /// 崩壊用のスプライトを戻す
    /// </summary>
    /// <returns>崩壊用のスプライト</returns>
    internal Sprite collapse_sprite()
    {
      Sprite result = new Sprite();
      // The target is three cells wide and one cell tall, so a 32x32 cell gives 96x32, and the
      // current cell is copied to its left end.
      RenderTarget2D t = TextureFactory.MakeRenderTarget(Globals.Device, src_rect.Width * 3, src_rect.Height, "Sprite.CollapseSprite");
      Globals.Graphics.SetRenderTarget(t);
      Globals.Device.Clear(Color.Transparent);
      Globals.SpriteBatch.Begin();
      Globals.SpriteBatch.Draw(bitmap, Vector2.Zero, src_rect, Color.White);
      Globals.SpriteBatch.End();
      // Drawing returns to the back buffer before the texture is used.
      Globals.Graphics.SetRenderTarget(null);
      result.bitmap = t;
      // The collapse sprite shows the whole target width at the same position, facing and origin
      // as this sprite.
      result.src_rect = new Rectangle(0, 0, t.Width, src_rect.Height);
      result.x = x;
      result.y = y;
      result.z = z;
      result.visible = true;
      result.mirror = mirror;
      result.oPos = oPos;
      result.update();
      return result;
    }
    #endregion
    #endregion
    #endregion
  }
}

/*
 * Holds the state and per-frame logic of one map sprite: its tile position, a sub-tile position in
 * 1/256 tile units, facing, animation and move route. update is called once per frame. It first
 * glides, jumps or idles toward the target tile, then runs a wait, a forced route or
 * self-movement. Finally it advances the walk pattern. Step methods change x/y at once and leave
 * real_x/real_y behind, so the glide in update_move closes the gap over later frames. Passability
 * and collision checks read the shared map, player, boat and ship through Globals, and the whole
 * state round-trips through binary_read/binary_write in one fixed order.
 */
using System;
using RPG;

namespace ProjectOne {
	public class Game_Character: IBinarizable {
		/// <summary>
		/// x and y are the logical tile; real_x and real_y trail them during a glide or jump, and
		/// the two pairs agree only when the character is at rest. overrideZ replaces the default
		/// draw depth of 103 in screen_z when non-zero.
		/// </summary>
		public int id, x, y, overrideZ, real_x, real_y, tile_id;
		public string character_name;
		public int character_index;
		public byte opacity;
		public int blend_type, direction, pattern;
		public bool move_route_forcing;
		public int priority_type;
		public bool through;
		public int bush_depth, animation_id, balloon_id;
		public virtual bool transparent { get; set; }
		/// <summary>
		/// The pattern that update_animation and update_stop return to when the character is not
		/// stepping.
		/// </summary>
		internal int original_direction = 2; // direction fix判定用
		internal int original_pattern = 1;  // anim fix用
		internal int move_type;
		internal int move_speed = 4;
		internal int move_frequency = 6;
		/// <summary>
		/// When a route is forced, move_route holds the forced list and original_move_route holds
		/// the list it replaced until end code 0 restores it.
		/// </summary>
		internal RPG.MoveRoute move_route;
		internal int move_route_index;
		internal RPG.MoveRoute original_move_route;
		internal int original_move_route_index;
		internal bool walk_anime = true;
		internal bool step_anime;
		internal bool direction_fix;
		/// <summary>
		/// A double because walking adds 1.5 per frame while stepping in place adds 1.
		/// </summary>
		internal double anime_count;
		/// <summary>
		/// Counts idle frames while unlocked. Any step or turn resets it, and update_self_movement
		/// compares it with a threshold built from move_frequency.
		/// </summary>
		internal int stop_count;
		internal int jump_count;
		/// <summary>
		/// Half the total jump length in frames, which is also the frame where screen_y lifts the
		/// sprite highest.
		/// </summary>
		internal int jump_peak;	// ジャンプの最高到達点
		internal int wait_count;
		internal bool locked;	// イベント起動中にロックする為のフラグ
		internal int prelock_direction;
		internal bool move_failed;	// 移動失敗のフラグ
		/// <summary>
		/// Every character draws from the one shared Globals generator, so random moves depend on
		/// call order across all characters.
		/// </summary>
		internal System.Random rand { get { return Globals.rangen; } }
		public int deltaZ;
		/// <summary>
		/// Set by each cardinal step attempt to its direction, 2, 4, 6 or 8, whether or not the
		/// step succeeds.
		/// </summary>
		protected int next_dir;
		public Game_Character() {}
		public Game_Character(Game_EnemyCharacter enemyChar) {
			this.character_name = enemyChar.name;
			this.character_index = enemyChar.index;
		}
		/// <summary>
		/// initialize must run first because it clears character_name to empty; assigning the name
		/// before it would be overwritten.
		/// </summary>
		public Game_Character(string name, int index) {
			this.initialize();
			this.character_name = name;
			this.character_index = index;
		}
		public Game_Character(Game_Actor game_Actor) {
			this.initialize();
			this.character_name = game_Actor.character_name;
			this.character_index = game_Actor.character_index;
		}
		public void initialize() {
			this.id = 0;				// キャラクターID
			this.x = 0;					// マップ X 座標
			this.y = 0;					// マップ Y 座標
			this.real_x = 0;			// X 座標 (実数値、1 = 256)
			this.real_y = 0;			// Y 座標 (実数値、1 = 256)
			this.tile_id = 0;			// タイル ID
			this.character_name = "";	// キャラ名
			this.character_index  = 0;	// キャラ ID
			this.opacity = 255;			// 不透明度
			this.blend_type = 0;		// 合成方法
			this.direction = 2;			// 向き
			this.pattern = 1;			// パターン
			this.move_route_forcing = false;		// 動作の強制
			this.priority_type = 1;			// 重ね合わせ種別
			this.through = false;			// すり抜けフラグ
			this.bush_depth = 0;		// 茂み深さ
			this.animation_id = 0;		// アニメーション ID
			this.balloon_id = 0;		// 風船 ID
			this.transparent = false;	// 透明フラグ
			this.original_direction = 2;	// 元の向き
			this.original_pattern = 1;	// 元のパターン
			this.move_type = 0;			// 移動種別
			this.move_speed = 4;		// 移動速度
			this.move_frequency = 6;	// 移動頻度
			this.move_route = null;		// 移動ルート
			this.move_route_index = 0;	// 移動ルートインデックス
			this.original_move_route = null;			// 移動ルート (記憶用)
			this.original_move_route_index = 0;    // 移動ルートインデックス (記憶用)
			this.walk_anime = true;		// 歩行アニメフラグ
			this.step_anime = false;	// 足踏みアニメフラグ
			this.direction_fix = false;	// 向き固定フラグ
			this.anime_count = 0;  		// アニメカウンタ
			this.stop_count = 0;   		// 停止カウンタ
			this.jump_count = 0;   		// ジャンプカウンタ
			this.jump_peak = 0;			// ジャンプの最高到達点 (実数値、1 = 256)
			this.wait_count = 0;		// ウェイトカウンタ
			this.locked = false;		// イベント起動中にロックする為のフラグ
			this.prelock_direction = 0;		// ロックの直前の向き
			this.move_failed = false;		// 移動の失敗フラグ
		}
		/// <summary>
		/// Compares the exact sub-tile position with tile*256, so any leftover glide distance
		/// counts as moving.
		/// </summary>
		public bool moving { get { return this.real_x != this.x * 256 || this.real_y != this.y * 256; } }	// 移動中
		public bool jumping { get { return this.jump_count > 0; } }		// ジャンプ中
		public virtual bool stopping { get {	// 停止中
			return !this.moving && !this.jumping;
		} }
		public virtual bool dash { get { return false; } }	// 移動速度アップフラグ
		public virtual bool debug_through { get { return false; } }
		public void straighten() {	// アニメ・パターンを直立に
			// Only animated sprites snap to the upright frame 1; a sprite with both animations off
			// keeps its current frame.
			if (this.walk_anime || this.step_anime) this.pattern = 1;
			this.anime_count = 0;
		}
		/// <summary>
		/// Saves the current route only when nothing is saved yet, so a route forced on top of
		/// another forced route still returns to the first, unforced one. The move_type_custom call
		/// at the end runs the first command in this same frame when the character is standing
		/// still.
		/// </summary>
		public void force_move_route(RPG.MoveRoute move_route) {	// 移動ルート強制
			if (this.original_move_route == null) {
				this.original_move_route = this.move_route;
				this.original_move_route_index = this.move_route_index;
			}
			this.move_route = move_route;
			this.move_route_index = 0;
			this.move_route_forcing = true;
			this.prelock_direction = 0;
			this.wait_count = 0;
			this.move_type_custom();
		}
		public virtual bool pos(int x, int y) {	// 座標チェック
			return this.x == x && this.y == y;
		}
		/// <summary>
		/// Used by collision checks so a player, boat or ship with through set never blocks anyone.
		/// </summary>
		public bool pos_nt(int x, int y) { // バグ直し用追加メソッド Ruby 版なし
			return this.pos(x, y) && this.through == false;
		}
		/// <summary>
		/// Coordinates are wrapped first, so on a looping map a step off one edge is tested against
		/// the tile on the opposite edge. Order of tests: off-map always fails, through always
		/// passes, then map tiles, then other characters.
		/// </summary>
		public bool passable(int x, int y) {	// 通行可能判定
			x = Globals.game_map.round_x(x);
			y = Globals.game_map.round_y(y);
			if (!Globals.game_map.valid(x, y)) return false;
			if (this.through || this.debug_through) return true;
			if (!this.map_passable(x, y)) return false;
			if (this.collide_with_characters(x, y)) return false;
			return true;
		}
		public virtual bool map_passable(int x, int y) {
			return Globals.game_map.passable(x, y);
		}
		/// <summary>
		/// An event on the target tile blocks unless it has through set. It blocks when this
		/// character is an event not under player control, or when the other event has priority 1.
		/// Otherwise only a priority-1 mover is blocked, and only by the player, boat or ship
		/// standing there.
		/// </summary>
		public bool collide_with_characters(int x, int y) {	// キャラクターとの接触判定
			foreach (Game_Event ev in Globals.game_map.events_xy(x, y))
				if (!ev.through &&
						(this is Game_Event && !(this as Game_Event).controlledByPlayer || ev.priority_type == 1))
					return true;
			if (this.priority_type == 1 &&
					(Globals.game_player.pos_nt(x, y) ||
					 Globals.game_map.boat.pos_nt(x, y) ||
					 Globals.game_map.ship.pos_nt(x, y))) return true;
			return false;
		}
		/// <summary>
		/// Guarded so a second lock does not overwrite the saved facing with the already turned
		/// one.
		/// </summary>
		public void lock_() { // ロック ( 向きを固定する )
			if (!this.locked) {
				this.prelock_direction = this.direction;
				this.turn_toward_player();
				this.locked = true;
			}
		}
		public void unlock() { // ロック解除
			if (this.locked) {
				this.locked = false;
				// Goes through set_direction, so a prelock_direction of 0 (set by moveto or
				// force_move_route) leaves the facing as it is, and direction_fix also blocks the
				// restore.
				this.set_direction(this.prelock_direction);
			}
		}
		public virtual void moveto(int x, int y) {	// 指定位置へ移動
			// Battle and map have separate grid sizes, so the wrap uses whichever is active;
			// real_x/real_y use the unwrapped input.
			if (Globals.game_temp.in_battle) {
				this.x = x % Globals.game_battle.width;
				this.y = y % Globals.game_battle.height;
			}
			else {
				this.x = x % Globals.game_map.width;
				this.y = y % Globals.game_map.height;
			}
			this.real_x = x * 256;
			this.real_y = y * 256;
			this.prelock_direction = 0;
			this.straighten();
			this.update_bush_depth();
		}
		public void set_direction(int direction) {	// 向き変更
			// 0 means no direction and is ignored; a real turn also restarts the idle counter.
			if (!this.direction_fix && direction != 0) {
				this.direction = direction;
				this.stop_count = 0;
			}
		}
		/// <summary>
		/// Objects are tile graphics or names starting with '!'. For these, screen_y skips its
		/// 4-unit raise and update_bush_depth never sinks the feet.
		/// </summary>
		public bool object_ { get {	// タイル、!， _つきのスプライトは動かさない
			if (string.IsNullOrEmpty(this.character_name)) return false;
			return this.tile_id > 0 || this.character_name[0] == '!';
		} }
		public int screen_x { get {	// 画面表示座標 X 取得
			// Divides the adjusted sub-tile value by 8, so one tile spans 32 screen units. Adding
			// 8007 before the division and subtracting 1000 after it rounds up for inputs above
			// -8007. For example, adjust 256 gives 8263/8 = 1032, minus 1000 is 32, plus 16 is 48.
			return (Globals.game_set.adjust_x(this.real_x)+8007)/8-1000+16;
		} }
		public virtual int screen_y { get {	// 画面表示座標 Y取得
			int n = (Globals.game_set.adjust_y(this.real_y)+8007)/8-1000+32;
			if (!this.object_) n = n - 4;
			// Subtracts a parabola of jump height: (peak² − |count − peak|²) / 2. With peak 10,
			// count 20 gives 0, count 15 gives 75/2 = 37 and count 10 gives 50. The lift is 0 at
			// both ends and greatest at mid-jump.
			return n - (this.jump_peak*this.jump_peak - (this.jump_count >= this.jump_peak?this.jump_count - this.jump_peak:this.jump_peak - this.jump_count)*(this.jump_count >= this.jump_peak?this.jump_count - this.jump_peak:this.jump_peak - this.jump_count)) / 2;
		} }
		public virtual int screen_z { get {	// 画面表示座標 Z 取得
			int n;
			// Priority 2 draws at 160 and priority 0 at 60. Tile graphics take 150 or 40 from bit
			// 0x0010 of their passage data. Everything else uses 103 unless overrideZ is set.
			// deltaZ is added in every case.
			if (this.priority_type == 2) n = 160;
			else if (this.priority_type == 0) n = 60;
			else if (this.tile_id > 0) {
				int pas = Globals.game_map.passages.data[this.tile_id];
				if ((pas & 0x0010) == 0x0010) n = 150;
				else n = 40;
			} else if (this.overrideZ == 0) n = 103;
			else n = this.overrideZ;
			return n + deltaZ;
		} }
		public virtual void update() {	// フレーム更新
			// Exactly one motion phase runs per frame. A jump takes precedence over a glide, and
			// the idle count only rises when neither is active.
			if (this.jumping) this.update_jump();
			else if (this.moving) this.update_move();
			else this.update_stop();
			// ウェイトカウントが 0 より大きい
			if (this.wait_count > 0) {
				// ガンガン減らす
				this.wait_count--;
			}
			else if (move_route_forcing) {
				// それ以外で移動ルートが設定、動作の強制が有効
				this.move_type_custom();
			}
			else if (!this.locked) {
				// それ以外でロック中でない
				this.update_self_movement();
			}
			// Runs after the route or self-movement, so a step taken this frame already counts
			// toward the next pattern change.
			this.update_animation();
		}
		public void update_jump() {
			this.jump_count--;
			// After the decrement, count frames remain, so this moves 1/(count+1) of the remaining
			// gap each frame and lands exactly on x*256 at count 0. From 0 toward 512 with count
			// now 19, real_x becomes 512/20 = 25.
			this.real_x = (this.real_x * this.jump_count + this.x * 256) / (this.jump_count + 1);
			this.real_y = (this.real_y * this.jump_count + this.y * 256) / (this.jump_count + 1);
			this.update_bush_depth();
		}
		public void update_move() {
			// Speed is 2^move_speed sub-units per frame. At the default 4 that is 16, so a
			// 256-unit tile takes 16 frames, or 8 when dash doubles it.
			int move_speed = (int)Math.Pow(2, this.move_speed);
			if (this.dash) move_speed *= 2;
			// Each axis is clamped to its target with Math.Max/Math.Min so the glide never
			// overshoots. Diagonal steps move both axes in the same frame.
			if (this.x*256 < this.real_x) // 左に移動中
				this.real_x = Math.Max(this.real_x-move_speed, this.x * 256);
			if (this.x*256 > this.real_x)	// 右に移動中
				this.real_x = Math.Min(this.real_x+move_speed, this.x * 256);
			if (this.y*256 < this.real_y) // 上に移動中
				this.real_y = Math.Max(this.real_y-move_speed, this.y * 256);
			if (this.y*256 > this.real_y)	// 下に移動中
				this.real_y = Math.Min(this.real_y+move_speed, this.y * 256);
			// Bush depth is only recomputed on arrival, which is when update_bush_depth lets the
			// feet sink.
			if (!this.moving) this.update_bush_depth(); // 現在位置に基づいて、
			if (this.walk_anime) {	// 歩行アニメあり
				this.anime_count += 1.5;
			}
			else if (this.step_anime) { // 足踏みアニメあり
				this.anime_count += 1;
			}
		}
		public void update_stop() {
			if (this.step_anime) {	// 足踏みアニメあり
				this.anime_count += 1;
			}
			else if (this.pattern != this.original_pattern) {
				// A stopped sprite still counts toward the next frame change when it is off its
				// rest pattern, so update_animation can return it to original_pattern.
				this.anime_count += 1.5;
			}
			if (!this.locked) this.stop_count += 1;
		}
		public void update_self_movement() {
			// The wait grows as frequency drops: frequency 3 needs more than 60 idle frames and 4
			// needs more than 30. At the default 6 the limit is −30, so a stopped character moves
			// every frame. move_type 0 or any value past 3 never self-moves.
			if (this.stop_count > 30 * (5 - this.move_frequency)) {
				switch (this.move_type) {
					case 1: this.move_type_random(); break;		// ランダム
					case 2: this.move_type_toward_player(); break;	// プレイヤーに近づく
					case 3: this.move_type_custom(); break;		// カスタム
				}
			}
		}
		public void update_animation() {	// アニメを１づつずらして四つ前まで表示
			int speed = this.move_speed + (this.dash?1:0);
			// Threshold is 18 − 2×speed, so at speed 4 the frame changes once the counter passes
			// 10, which is 7 walking frames at 1.5 each. Higher speed or dash shortens it.
			if (this.anime_count > 18 - speed * 2) {
				// Standing still without step_anime snaps back to the rest pattern; otherwise the
				// frame cycles 0, 1, 2, 3, 0.
				if (!this.step_anime && this.stop_count > 0)
					this.pattern = this.original_pattern;
				else
					this.pattern = (this.pattern + 1) % 4;
				this.anime_count = 0;
			}
		}
		public virtual void update_bush_depth() {
			// Objects, tile graphics, characters on a non-default layer and characters mid-jump
			// never show bush depth.
			if (this.object_ || this.tile_id > 0 || this.priority_type != 1 || this.jump_count > 0) {
				this.bush_depth = 0;
				return;
			}
			bool on_bush = Globals.game_temp.in_battle ?
				Globals.game_battle.bush(this.x, this.y) : Globals.game_map.bush(this.x, this.y);
			// 足が茶色(草むら)
			if (on_bush && !this.moving) this.bush_depth = 8;
			// 足が茶色でない
			else if (!on_bush)this.bush_depth = 0;
		}
		public void move_type_random() {
			// Of six outcomes, 0–1 take a random step, 2 and 4 step forward, and 5 resets the idle
			// counter so the full delay runs again. 3 does nothing, so the next frame tries again.
			switch (this.rand.Next(6)) {
				case 0:
				case 1: this.move_random(); break;
				case 2: case 4: this.move_forward(); break;
				case 5: this.stop_count = 0; break;
			}
		}
		public void move_type_toward_player() {
			// プレイヤーとの距離が 20 以上
			int sx = this.x - Globals.game_player.x;
			int sy = this.y - Globals.game_player.y;
			// Uses plain tile differences, not the loop-aware distance properties. At a Manhattan
			// distance of 20 or more the character only wanders.
			if (Math.Abs(sx) + Math.Abs(sy) >= 20) {
				this.move_random();
				return;
			}
			// Near the player: 4 in 6 approach, 1 in 6 random step, 1 in 6 forward step.
			switch (this.rand.Next(6)) {
				case 0:
				case 1:
				case 2:
				case 3: this.move_toward_player(); break;  // プレイヤーに近づく
				case 4: this.move_random(); break;
				case 5: this.move_forward(); break;
			}
		}
		public void move_type_custom() {  // 移動ルート強制
			// ジャンプやウェイト中断
			if (this.stopping) {
				// Each route is expected to end with code 0. A non-repeating, unforced route stays
				// parked on that command, and every later call returns here doing nothing.
				MoveCommand command = this.move_route.list[this.move_route_index];
				// Cleared before each command, so only a step method that fails can set it.
				// Non-movement commands therefore never hold the route.
				this.move_failed = false;
				// コマンド番号０（ルート終了）の処理
				if (command.code == 0) {
					// 繰り返しを実行すべき場合
					if (this.move_route.repeat) {
						// 移動ルートのインデックスを 0 に戻す
						this.move_route_index = 0;
						return;
					}
					// 強制動作を実行中
					if (this.move_route_forcing) {
						// 移動ルートを元に戻す
						this.move_route_forcing = false;
						this.move_route = this.original_move_route;
						this.move_route_index = this.original_move_route_index;
						this.original_move_route = null;
						return;
					}
				}
				else {
					// 移動に関わるコマンドだった場合はそれに応じたメソッドを呼び出す
					switch (command.code) {
						case 1: this.move_down(); break;
						case 2: this.move_left(); break;
						case 3: this.move_right(); break;
						case 4: this.move_up(); break;
						case 5: this.move_lower_left(); break;
						case 6: this.move_lower_right(); break;
						case 7: this.move_upper_left(); break;
						case 8: this.move_upper_right(); break;
						case 9: this.move_random(); break;
						case 10: this.move_toward_player(); break;
						case 11: this.move_away_from_player(); break;
						case 12: this.move_forward(); break;
						case 13: this.move_backward(); break;
						case 14: this.jump((int)command.parameters[0], (int)command.parameters[1]); break;
						// Stores one less than the parameter because this frame already counts.
						// update then decrements it once per frame before the route continues.
						case 15: this.wait_count = (int)command.parameters[0] - 1; break;
						case 16: this.turn_down(); break;
						case 17: this.turn_left(); break;
						case 18: this.turn_right(); break;
						case 19: this.turn_up(); break;
						case 20: this.turn_right_90(); break;
						case 21: this.turn_left_90(); break;
						case 22: this.turn_180(); break;
						case 23: this.turn_right_or_left_90(); break;
						case 24: this.turn_random(); break;
						case 25: this.turn_toward_player(); break;
						case 26: this.turn_away_from_player(); break;
						case 27:
							// Changing a switch marks the map for refresh, since event pages can
							// depend on switches.
							Globals.game_switches[(int)command.parameters[0]] = true;
							Globals.game_map.need_refresh = true;
							break;
						case 28:
							Globals.game_switches[(int)command.parameters[0]] = false;
							Globals.game_map.need_refresh = true;
							break;
						case 29: this.move_speed = (int)command.parameters[0]; break;
						case 30: this.move_frequency = (int)command.parameters[0]; break;
						case 31: this.walk_anime = true; break;
						case 32: this.walk_anime = false; break;
						case 33: this.step_anime = true; break;
						case 34: this.step_anime = false; break;
						case 35: this.direction_fix = true; break;
						case 36: this.direction_fix = false; break;
						case 37: this.through = true; break;
						case 38: this.through = false; break;
						case 39: this.transparent = true; break;
						case 40: this.transparent = false; break;
						case 41: this.set_graphic((string)command.parameters[0], (int)command.parameters[1]); break;
						case 42: this.opacity = (byte)(int)command.parameters[0]; break;
						case 43: this.blend_type = (int)command.parameters[0]; break;
						case 44: ((SE)command.parameters[0]).play(); break;
						case 45: eval((string)command.parameters[0]); break;
					}
					// 移動に失敗した場合で［移動が出来るまで待つ］がオフの場合
					if (!this.move_route.skippable && this.move_failed) {
						return;
					}
					// 移動ルートのインデックスを１つ進める
					this.move_route_index++;
				}
			}
		}
		void eval(string parameters) {
		}
		/// <summary>
		/// Every successful step restarts the idle timer that update_self_movement waits on.
		/// </summary>
		public virtual void increase_steps() {	// 足踏みカウント設定
			this.stop_count = 0;
			this.update_bush_depth();
		}
		public int distance_x_from_player { get { // プレイヤーとの X 距離計算
			int sx = this.x - Globals.game_player.x;
			// On a looping map a difference larger than half the width is shifted by one width.
			// For example, width 20 and sx 15 become −5, the shorter way round.
			if (Globals.game_map.loop_horizontal) {
				if (Math.Abs(sx) > Globals.game_map.width/2) // マップループあり
					sx = sx - Globals.game_map.width;
			}
			return sx;
		} }
		public int distance_y_from_player { get { // プレイヤーとの Y 距離計算
			int sy = this.y - Globals.game_player.y;
			if (Globals.game_map.loop_vertical) {
				if (Math.Abs(sy) > Globals.game_map.height/2) // マップループあり
					sy = sy - Globals.game_map.height;
			}
			return sy;
		} }
		public virtual void move_down() {
			this.move_down(true);
		}
		public virtual void move_down(bool turn_ok) {
			this.next_dir = 2;
			// Cardinal step pattern: the tile moves at once and wraps on looping maps. real_y is
			// placed one tile back from the new tile, so update_move glides into it. Wrapping from
			// the bottom row to y 0 puts real_y at −256, just above the top edge.
			if (this.passable(this.x, this.y + 1)) {  // 下端でない & 通過可能
				this.turn_down();
				this.y  = Globals.game_map.round_y(this.y + 1);
				this.real_y = (this.y - 1) * 256;
				this.increase_steps();
				this.move_failed = false;
			}
			else {
				// turn_ok is false for random, forward and backward steps, so a blocked step there
				// keeps the facing. Either way, the blocked tile is offered to
				// check_event_trigger_touch.
				if (turn_ok) this.turn_down();
				this.check_event_trigger_touch(this.x, this.y + 1);
				this.move_failed = true;
			}
		}
		/// <summary>
		/// Base characters never trigger touch events; the result is ignored by the step methods.
		/// </summary>
		public virtual bool check_event_trigger_touch(int x, int y) {return false;}
		public virtual void move_left() {
			this.move_left(true);
		}
		public virtual void move_left(bool turn_ok) {
			this.next_dir = 4;
			if (this.passable(this.x - 1, this.y)) {
				this.turn_left();
				this.x  = Globals.game_map.round_x(this.x - 1);
				this.real_x = (this.x + 1) * 256;
				this.increase_steps();
				this.move_failed = false;
			}
			else {
				if (turn_ok) this.turn_left();
				this.check_event_trigger_touch(this.x - 1, this.y);
				this.move_failed = true;
			}
		}
		public virtual void move_right() {
			this.move_right(true);
		}
		public virtual void move_right(bool turn_ok) {
			this.next_dir = 6;
			if (this.passable(this.x + 1, this.y)) {
				this.turn_right();
				this.x  = Globals.game_map.round_x(this.x + 1);
				this.real_x = (this.x - 1) * 256;
				this.increase_steps();
				this.move_failed = false;
			}
			else {
				if (turn_ok) this.turn_right();
				this.check_event_trigger_touch(this.x + 1, this.y);
				this.move_failed = true;
			}
		}
		public virtual void move_up() {
			this.move_up(true);
		}
		public virtual void move_up(bool turn_ok) {
			this.next_dir = 8;
			if (this.passable(this.x, this.y - 1)) {
				this.turn_up();
				this.y  = Globals.game_map.round_y(this.y - 1);
				this.real_y = (this.y + 1) * 256;
				this.increase_steps();
				this.move_failed = false;
			}
			else {
				if (turn_ok) this.turn_up();
				this.check_event_trigger_touch(this.x, this.y - 1);
				this.move_failed = true;
			}
		}
		public virtual void move_lower_left() {
			// A horizontal facing pointing the wrong way is swapped (right becomes left), and a
			// facing up becomes down. Any facing already on one of the two movement axes is kept.
			if (!this.direction_fix)
				this.direction = this.direction == 6 ? 4 : this.direction == 8 ? 2 : this.direction;
			// The diagonal is allowed when either L-shaped route is open: down then left, or left
			// then down. Both routes need the diagonal tile itself. Tile coordinates change but
			// real_x/real_y do not, so the sprite glides diagonally.
			if (this.passable(this.x, this.y + 1) && this.passable(this.x - 1, this.y + 1) ||
				 this.passable(this.x - 1, this.y) && this.passable(this.x - 1, this.y + 1)) {
				this.x--;
				this.y++;
				this.increase_steps();
				this.move_failed = false;
			}
			else {this.move_failed = true; return;}
		}
		public virtual void move_lower_right() {
			if (!this.direction_fix)
				this.direction = this.direction == 4 ? 6 : this.direction == 8 ? 2 : this.direction;
			if (this.passable(this.x, this.y + 1) && this.passable(this.x + 1, this.y + 1) ||
				 this.passable(this.x + 1, this.y) && this.passable(this.x + 1, this.y + 1)) {
				this.x++;
				this.y++;
				this.increase_steps();
				this.move_failed = false;
			}
			else {this.move_failed = true; return;}
		}
		public virtual void move_upper_left() {
			if (!this.direction_fix)
				this.direction = this.direction == 6 ? 4 : this.direction == 2 ? 8 : this.direction;
			if (this.passable(this.x, this.y - 1) && this.passable(this.x - 1, this.y - 1) ||
				 this.passable(this.x - 1, this.y) && this.passable(this.x - 1, this.y - 1)) {
				this.x--;
				this.y--;
				this.increase_steps();
				this.move_failed = false;
			}
			else {this.move_failed = true; return;}
		}
		public virtual void move_upper_right() {
			if (!this.direction_fix)
				this.direction = this.direction == 4 ? 6 : this.direction == 2 ? 8 : this.direction;
			if (this.passable(this.x, this.y - 1) && this.passable(this.x + 1, this.y - 1) ||
				 this.passable(this.x + 1, this.y) && this.passable(this.x + 1, this.y - 1)) {
				this.x++;
				this.y--;
				this.increase_steps();
				this.move_failed = false;
			}
			else {this.move_failed = true; return;}
		}
		public void move_random() {
			// Each of the four directions has equal odds; turn_ok is false, so a blocked random
			// step does not turn the character.
			switch (this.rand.Next(4)) {
				case 0: this.move_down(false); break;
				case 1: this.move_left(false); break;
				case 2: this.move_right(false); break;
				case 3: this.move_up(false); break;
			}
		}
		public void move_toward_player() {
			int sx = this.distance_x_from_player;
			int sy = this.distance_y_from_player;
			if (sx != 0 || sy != 0) {
				// sx > 0 means this character is to the right of the player, so moving left closes
				// the gap. The longer axis is tried first and the other axis only if that step
				// fails. Equal distances take the vertical branch.
				if (Ext_Generic.abs(sx) > Ext_Generic.abs(sy)) {
					if (sx > 0) {this.move_left();}
					else {this.move_right();}
					if (this.move_failed && sy != 0) {
						if (sy > 0) {this.move_up();}
						else {this.move_down();}
					}
				}
				else {
					if (sy > 0) {this.move_up();}
					else {this.move_down();}
					if (this.move_failed && sx != 0) {
						if (sx > 0) {this.move_left();}
						else {this.move_right();}
					}
				}
			}
		}
		public void move_away_from_player() {
			int sx = this.distance_x_from_player;
			int sy = this.distance_y_from_player;
			// Mirror of move_toward_player with every direction reversed.
			if (sx != 0 || sy != 0) {
				if (Ext_Generic.abs(sx) > Ext_Generic.abs(sy)) {
					if (sx > 0) {this.move_right();}
					else {this.move_left();}
					if (this.move_failed && sy != 0) {
						if (sy > 0) {this.move_down();}
						else {this.move_up();}
					}
				}
				else {
					if (sy > 0) {this.move_down();}
					else {this.move_up();}
					if (this.move_failed && sx != 0) {
						if (sx > 0) {this.move_right();}
						else {this.move_left();}
					}
				}
			}
		}
		public void move_forward() {
			switch (this.direction) {
				case 2: this.move_down(false); break;
				case 4: this.move_left(false); break;
				case 6: this.move_right(false); break;
				case 8: this.move_up(false); break;
			}
		}
		public void move_backward() {
			// direction_fix is forced on for the step so the character moves away from its facing
			// without turning round. The previous setting is put back afterwards.
			bool last_direction_fix = this.direction_fix;
			this.direction_fix = true;
			switch (this.direction) {
				case 2: this.move_up(false); break;
				case 4: this.move_right(false); break;
				case 6: this.move_left(false); break;
				case 8: this.move_down(false); break;
			}
			this.direction_fix = last_direction_fix;
		}
		public virtual void jump(int[] plus) {this.jump(plus[0], plus[1]);}
		public virtual void jump(int x_plus, int y_plus) {
			// Faces the axis with the larger offset. Equal offsets, including a jump in place,
			// keep the current facing.
			if (Ext_Generic.abs(x_plus) > Ext_Generic.abs(y_plus)) {
				if (x_plus < 0) {this.turn_left();}
				else {this.turn_right();}
			}
			else if (Ext_Generic.abs(x_plus) < Ext_Generic.abs(y_plus)) {
				if (y_plus < 0) {this.turn_up();}
				else {this.turn_down();}
			}
			// The landing tile is set directly, with no passability check and no wrapping.
			// update_jump then carries real_x/real_y there.
			this.x += x_plus;
			this.y += y_plus;
			var distance = Ext_Generic.round(Math.Sqrt(x_plus * x_plus + y_plus * y_plus));
			// Longer jumps and slower characters stay airborne longer. An offset of (2, 0) at
			// speed 4 gives a distance of 2, a peak of 8 and 16 frames in the air. A jump in place
			// at speed 4 gives a peak of 6.
			this.jump_peak = 10 + distance - this.move_speed;
			// The count starts at twice the peak, so the highest point in screen_y falls exactly
			// halfway.
			this.jump_count = this.jump_peak * 2;
			this.stop_count = 0;
			this.straighten();
		}
		public void turn_down() {this.set_direction(2);}
		public void turn_left() {this.set_direction(4);}
		public void turn_right() {this.set_direction(6);}
		public void turn_up() {this.set_direction(8);}
		public void turn_right_90() {
			// Each mapping rotates the facing one quarter turn among 2, 4, 6 and 8; any other
			// value leaves the facing as it is.
			switch (this.direction) {
				case 2: this.turn_left(); break;
				case 4: this.turn_up(); break;
				case 6: this.turn_down(); break;
				case 8: this.turn_right(); break;
			}
		}
		public void turn_left_90() {
			switch (this.direction) {
				case 2: this.turn_right(); break;
				case 4: this.turn_down(); break;
				case 6: this.turn_up(); break;
				case 8: this.turn_left(); break;
			}
		}
		public void turn_180() {
			switch (this.direction) {
				case 2: this.turn_up(); break;
				case 4: this.turn_right(); break;
				case 6: this.turn_left(); break;
				case 8: this.turn_down(); break;
			}
		}
		public void turn_right_or_left_90() {
			switch (this.rand.Next(2)) {
				case 0: this.turn_right_90(); break;
				case 1: this.turn_left_90(); break;
			}
		}
		public void turn_random() {
			switch (this.rand.Next(4)) {
				case 0: this.turn_up(); break;
				case 1: this.turn_right(); break;
				case 2: this.turn_left(); break;
				case 3: this.turn_down(); break;
			}
		}
		public void turn_toward_player() {
			int sx = this.distance_x_from_player;
			int sy = this.distance_y_from_player;
			// Faces the axis with the larger distance, using the same sign convention as
			// move_toward_player. Equal distances, including standing on the player, leave the
			// facing unchanged.
			if (Ext_Generic.abs(sx) > Ext_Generic.abs(sy)) {
				if (sx > 0) {this.turn_left();}
				else {this.turn_right();}
			}
			else if (Ext_Generic.abs(sx) < Ext_Generic.abs(sy)) {
				if (sy > 0) { this.turn_up(); }
				else { this.turn_down(); }
			}
		}
		public void turn_away_from_player() {
			int sx = this.distance_x_from_player;
			int sy = this.distance_y_from_player;
			if (Ext_Generic.abs(sx) > Ext_Generic.abs(sy)) {
				if (sx > 0) {this.turn_right();}
				else {this.turn_left();}
			}
			else if(Ext_Generic.abs(sx) < Ext_Generic.abs(sy)) {
				if (sy > 0) {this.turn_down();}
				else {this.turn_up();}
			}
		}
		public void set_graphic(string character_name, int character_index) {
			// Clears tile_id so object_, screen_z and bush depth are decided by the sprite name
			// again.
			this.tile_id = 0;
			this.character_name = character_name;
			this.character_index = character_index;
		}
		/// <summary>
		/// Reads the exact field order that binary_write writes; any change to one must be matched
		/// in the other or later fields shift. A route is read only when its presence flag is true,
		/// otherwise the field keeps its current value.
		/// </summary>
		public virtual void binary_read(System.IO.BinaryReader br) {
			this.id=br.ReadInt32();
			this.x=br.ReadInt32();
			this.y=br.ReadInt32();
			this.overrideZ=br.ReadInt32();
			this.real_x=br.ReadInt32();
			this.real_y=br.ReadInt32();
			this.tile_id=br.ReadInt32();
			this.character_name=br.ReadString();
			this.character_index=br.ReadInt32();
			this.opacity=br.ReadByte();
			this.blend_type=br.ReadInt32();
			this.direction=br.ReadInt32();
			this.pattern=br.ReadInt32();
			this.move_route_forcing=br.ReadBoolean();
			this.priority_type=br.ReadInt32();
			this.through=br.ReadBoolean();
			this.bush_depth=br.ReadInt32();
			this.animation_id=br.ReadInt32();
			this.balloon_id=br.ReadInt32();
			this.transparent=br.ReadBoolean();
			this.original_direction=br.ReadInt32();
			this.original_pattern=br.ReadInt32();
			this.move_type=br.ReadInt32();
			this.move_speed=br.ReadInt32();
			this.move_frequency=br.ReadInt32();
			if (br.ReadBoolean())
				this.move_route = new MoveRoute(br);
			this.move_route_index=br.ReadInt32();
			if (br.ReadBoolean())
				this.original_move_route = new MoveRoute(br);
			this.original_move_route_index=br.ReadInt32();
			this.walk_anime=br.ReadBoolean();
			this.step_anime=br.ReadBoolean();
			this.direction_fix=br.ReadBoolean();
			this.anime_count=br.ReadDouble();
			this.stop_count=br.ReadInt32();
			this.jump_count=br.ReadInt32();
			this.jump_peak=br.ReadInt32();
			this.wait_count=br.ReadInt32();
			this.locked=br.ReadBoolean();
			this.prelock_direction=br.ReadInt32();
			this.move_failed=br.ReadBoolean();
		}
		public virtual void binary_write(System.IO.BinaryWriter bw) {
			bw.Write(this.id);
			bw.Write(this.x);
			bw.Write(this.y);
			bw.Write(this.overrideZ);
			bw.Write(this.real_x);
			bw.Write(this.real_y);
			bw.Write(this.tile_id);
			bw.Write(this.character_name);
			bw.Write(this.character_index);
			bw.Write(this.opacity);
			bw.Write(this.blend_type);
			bw.Write(this.direction);
			bw.Write(this.pattern);
			bw.Write(this.move_route_forcing);
			bw.Write(this.priority_type);
			bw.Write(this.through);
			bw.Write(this.bush_depth);
			bw.Write(this.animation_id);
			bw.Write(this.balloon_id);
			bw.Write(this.transparent);
			bw.Write(this.original_direction);
			bw.Write(this.original_pattern);
			bw.Write(this.move_type);
			bw.Write(this.move_speed);
			bw.Write(this.move_frequency);
			// A boolean presence flag precedes each route so that a null route can be written and
			// read back.
			if (this.move_route == null)
				bw.Write(false);
			else {
				bw.Write(true);
				this.move_route.binary_write(bw);
			}
			bw.Write(this.move_route_index);
			if (this.original_move_route == null)
				bw.Write(false);
			else {
				bw.Write(true);
				this.original_move_route.binary_write(bw);
			}
			bw.Write(this.original_move_route_index);
			bw.Write(this.walk_anime);
			bw.Write(this.step_anime);
			bw.Write(this.direction_fix);
			bw.Write(this.anime_count);
			bw.Write(this.stop_count);
			bw.Write(this.jump_count);
			bw.Write(this.jump_peak);
			bw.Write(this.wait_count);
			bw.Write(this.locked);
			bw.Write(this.prelock_direction);
			bw.Write(this.move_failed);
		}
	}
}

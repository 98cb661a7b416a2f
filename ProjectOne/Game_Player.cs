/*
 * The player-controlled map character. Each frame it reads directional input, moves the player and
 * party followers, scrolls the map display, handles boarding and leaving the boat, ship and
 * airship, starts map events by overlap, touch or the accept button, and counts steps down toward
 * random encounters. A transfer takes two calls: reserve_transfer records the destination and
 * perform_transfer applies it later. Boarding and leaving span several frames through the
 * getting_on/getting_off flags, which update_vehicle clears once the step or landing ends.
 * binary_write and binary_read handle the same fields in the same order and must be changed
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RPG;
namespace ProjectOne
{
	public class Game_Player : Game_Character, IBinarizable
	{
		private static bool TEST = false;

		/// <summary>
		/// -1 means on foot, and 0, 1 and 2 are boat, ship and airship. A non-negative value also
		/// indexes Globals.game_map.vehicles.
		/// </summary>
		public int vehicle_type;
		private bool vehicle_getting_on;
		private bool vehicle_getting_off;
		private bool transferring;
		private int new_map_id;
		private int new_x;
		private int new_y;
		private int new_direction;
		/// <summary>
		/// Holds the BGM that was playing at boarding, so get_off_vehicle can play it again. It is
		/// null when none was captured and is saved behind a presence flag.
		/// </summary>
		private BGM walking_bgm;

		/// <summary>
		/// Steps left before an encounter. update_encounter lowers it, and make_encounter_count
		/// refills it once it reaches zero or below.
		/// </summary>
		private int _encounter_count;

		/// <summary>
		/// The centre offset is half the screen width minus half a 32-pixel tile, times 8, in
		/// display units of 256 per tile. For example, a 544-pixel width would give (272-16)*8 =
		/// 2048, which is 8 tiles.
		/// </summary>
		static int CENTER_X
		{
			get
			{
				return (Globals.mapMaxWidth / 2 - 16) * 8;
			}
		}

		static int CENTER_Y
		{
			get
			{
				return (Globals.mapMaxHeight / 2 - 16) * 8;
			}
		}

		/// <summary>
		/// Holds the map's encounter_step as of the last count made, so a later call can rescale
		/// the remaining count when that step value changes.
		/// </summary>
		int last_time_encounter_step = 30;
		/// <summary>
		/// The id of the event last started by the here or touch checks. That event is skipped
		/// until a successful move resets this to -1, which means none.
		/// </summary>
		int last_triggered_event_id = -1;

		/// <summary>
		/// The trigger-code sets passed to the event checks. overlap is used when stepping onto a
		/// tile, ok1 for the accept button on the player's tile, and ok2 for the accept button on
		/// the tile in front.
		/// </summary>
		int[] triggers_overlap = { 1, 2 }; // 接触
		int[] triggers_ok1 = new int[1] { 0 };  // プレイヤーの場所
		int[] triggers_ok2 = new int[3]{ 
			0, // 決定ボタン
			1, // 接触(前方直前タイルごしにも決定ボタンで発動)
			2  // 接触(プレイヤーの場所限定)
		}; // プレイヤーの前

		public Game_Player()
		{
			initialize();
		}

		/// <summary>
		/// Reads base state and then these fields in exactly the order binary_write writes them. If
		/// the BGM presence flag is false, walking_bgm keeps its current value.
		/// </summary>
		public override void binary_read(System.IO.BinaryReader br)
		{
			base.binary_read(br);
			vehicle_type = br.ReadInt32();
			vehicle_getting_on = br.ReadBoolean();
			vehicle_getting_off = br.ReadBoolean();
			transferring = br.ReadBoolean();
			new_map_id = br.ReadInt32();
			new_x = br.ReadInt32();
			new_y = br.ReadInt32();
			new_direction = br.ReadInt32();
			if (br.ReadBoolean())
			{
				walking_bgm = new BGM(br);
			}
			this._encounter_count = br.ReadInt32();
			last_time_encounter_step = br.ReadInt32();
			
			this.last_triggered_event_id = br.ReadInt32();
		}

		/// <summary>
		/// Resets only the vehicle, transfer and BGM state. The encounter counters and
		/// last_triggered_event_id keep their current values.
		/// </summary>
		public void initialize()
		{
			base.initialize();
			vehicle_type = -1;
			vehicle_getting_on = false;
			vehicle_getting_off = false;
			transferring = false;
			new_map_id = 0;
			new_x = 0;
			new_y = 0;
			new_direction = 0;
			walking_bgm = null;
		}

		/// <summary>
		/// While the player is boarding or leaving a vehicle, it never counts as stopped.
		/// </summary>
		public override bool stopping
		{
			get
			{
				if (vehicle_getting_on) return false;
				if (vehicle_getting_off) return false;
				return base.stopping;
			}
		}

		/// <summary>
		/// Only records the destination. Nothing moves until perform_transfer runs, and transfer
		/// reports true in the meantime.
		/// </summary>
		public void reserve_transfer(int map_id, int x, int y, int direction)
		{
			transferring = true;
			new_map_id = map_id;
			new_x = x;
			new_y = y;
			new_direction = direction;
		}

		public bool transfer
		{
			get { return transferring; }
		}

		public void perform_transfer()
		{
			// Does nothing unless a transfer is reserved. The flag is cleared first, so a repeated
			// call does not repeat the transfer.
			if (!transferring) return;
			transferring = false;
			set_direction(new_direction);
			foreach (Game_Follower follower in Globals.game_party.followers)
			{
				// Followers copy the player's direction after set_direction has applied the new
				// one.
				follower.set_direction(direction);
			}
			// Map setup, the ad scene check and Globals.Initialize(false) run only when the map id
			// actually changes. A transfer within the same map just repositions the player.
			if (Globals.game_map.map_id != new_map_id)
			{ // マップが切り替わった時には
				Globals.game_map.setup(new_map_id); // マップ設定
				Globals.AdProvider.Check_And_Launch_Scene();
				Globals.Initialize(false);
			}

			// Map ids at or past the length of the unlocks array are skipped, so only known areas
			// are marked unlocked.
			if (new_map_id < Globals.game_party.unlocks.areas.Length)
				Globals.game_party.unlocks.areas[new_map_id] = true;

			// moveto also moves the party, recentres the display and remakes the encounter count.
			moveto(new_x, new_y);
		}

		// 通行可能判定 : 座標指定
		public override bool map_passable(int x, int y)
		{
			// The passability rule depends on the vehicle. The airship ignores terrain, and on
			// foot the base character's rule applies.
			switch (vehicle_type)
			{
				case 0: // boat
					return Globals.game_map.boat_passable(x, y);
				case 1: // ship
					return Globals.game_map.ship_passable(x, y);
				case 2: // airship
					return true;
				default: // not boarded
					return base.map_passable(x, y);
			}
		}
		public bool can_walk(int x, int y)
		{
			// Sets vehicle_type to -1 for the moment, so passable uses on-foot rules, then
			// restores it. get_off_vehicle uses this to test the tile it would step onto.
			int last_vehicle_type = this.vehicle_type;
			this.vehicle_type = -1;
			bool result = this.passable(x, y);
			this.vehicle_type = last_vehicle_type;
			return result;
		}

		// 飛行船着陸判定 : 飛行船着陸OK + イベント重なりチェック
		public bool airship_land_ok(int x, int y)
		{
			if (!Globals.game_map.airship_land_ok(x, y)) return false;
			// Landing also fails if any event stands on the tile.
			if (Globals.game_map.events_xy(x, y).Count != 0) return false;
			return true;
		}

		public bool in_vehicle
		{
			get { return vehicle_type >= 0; }
		}

		public bool in_airship
		{
			get { return vehicle_type == 2; }
		}

		public override bool dash
		{
			get
			{
				if (this.move_route_forcing) return false;
				if (Globals.game_map.disable_dash) return false;
				if (in_vehicle) return false;
				// Dash is true when Input.run() reports false. Forced routes, maps with dash
				// disabled and riding a vehicle all turn it off.
				return !Globals.Input.run();
			}
		}

		public override bool debug_through
		{
			get { return false; }
		}

		// 中央座標設定
		public void center(int x, int y)
		{
			// Converts the tile to display units (256 per tile) and subtracts the centre offset,
			// so the display's left edge lands where the player appears centred.
			int new_x = x * 256 - CENTER_X; // マス目 → 4倍座標
			int new_y = y * 256 - CENTER_Y; // マス目 → 4倍座標
			// mapMaxWidth/32 is integer division, so w and h are whole tiles on screen.
			double w = Math.Floor((double)(Globals.mapMaxWidth / 32)); // 横マス数
			double h = Math.Floor((double)(Globals.mapMaxHeight / 32)); // 縦マス数
			if (Globals.game_map.width < w)
			{ // 横幅がマップの表示サイズより狭い場合
				// A map narrower than the screen is centred with a negative offset. For example,
				// with w=17 and a width of 10, the offset is -(7/2*256) = -896.
				new_x = -(int)((w - Globals.game_map.width) / 2.0 * 256.0);
			}
			else if (!Globals.game_map.loop_horizontal)
			{ // 横方向にループしない場合
				int right = (int)((Globals.game_map.width - w) * 256.0);
				// Non-looping maps are clamped to [0, right]. For example, with a width of 40 and
				// w=17, right is 5888, and a player at x=2 with CENTER_X 2048 gives -1536, which
				// is clamped to 0. Looping maps are not clamped.
				new_x = Math.Max(0, Math.Min(new_x, right));
			}
			if (Globals.game_map.height < h)
			{ // 縦幅がマップの表示サイズより狭い場合
				new_y = -(int)((h - Globals.game_map.height) / 2.0 * 256.0);
			}
			else if (!Globals.game_map.loop_vertical)
			{ // 縦方向にループしない場合
				int bottom = (int)((Globals.game_map.height - h) * 256.0);
				new_y = Math.Max(0, Math.Min(new_y, bottom));
			}
			Globals.game_map.set_display_pos(new_x, new_y);
		}

		// 移動
		public override void moveto(int x, int y)
		{
			// Followers are placed first, then the player, then the view, then the encounter
			// count. A vehicle being ridden is refreshed last so it follows to the new spot.
			Globals.game_party.moveto_party(x, y); // 隊列を 4人対応へ拡張
			base.moveto(x, y);
			center(x, y); // 中央に位置させる
			make_encounter_count(); // エンカウントカウント作成
			if (in_vehicle)
			{ // 飛行船に乗っている場合
				Game_Vehicle vehicle = Globals.game_map.vehicles[vehicle_type];
				vehicle.refresh();
			}
		}

		// 歩数増加
		public override void increase_steps()
		{
			// Base step counting always runs. Party steps and walk effects count only on foot and
			// outside forced move routes.
			base.increase_steps();
			if (move_route_forcing) return;
			if (in_vehicle) return;
			Globals.game_party.increase_steps(); // 歩数増加
			Globals.game_party.on_player_walk();
		}

		// エンカウントカウント
		public int encounter_count
		{
			get { return this._encounter_count; }
			set { this._encounter_count = value; }
		}

		// エンカウントカウント作成
		public void make_encounter_count()
		{
			// Refills only when the count has run out and the map id is not 0. The sum of ten
			// uniform values in [0,1) averages 5, so n*sum/5 falls in [0, 2n) with mean n, and the
			// cast truncates before +1. For example, n=30 and sum=5.0 give 31.
			if (this.encounter_count <= 0)
			{
				// マップにエンカウントリストが存在する場合
				if (Globals.game_map.map_id != 0)
				{
					int n = Globals.game_map.encounter_step;
					this.last_time_encounter_step = n;
					this.encounter_count = (int)(n * (rand.NextDouble() + rand.NextDouble() + rand.NextDouble() + rand.NextDouble() + rand.NextDouble() + rand.NextDouble() + rand.NextDouble() + rand.NextDouble() + rand.NextDouble() + rand.NextDouble()) / 5) + 1;
				}
			}
			else
			{
				// 16倍速の大きいエンカウント歩数だったら歩きやすさ調整しなくてバトル発生しちゃう。
				this.encounter_count = Math.Max(this.encounter_count + Globals.game_map.encounter_step - last_time_encounter_step, 5);
				last_time_encounter_step = Globals.game_map.encounter_step;
			}
		}

		/// <summary>
		/// True when the player is on the area's map and inside its tile rectangle. The right and
		/// bottom edges are excluded, and a null area gives false.
		/// </summary>
		public bool in_area(Area area)
		{
			if (area == null) return false;
			// 今のマップじゃない
			if (Globals.game_map.map_id != area.map_id) return false;

			if (this.x < area.rect.X) return false;
			if (this.y < area.rect.Y) return false;
			if (this.x >= area.rect.X + area.rect.Width) return false;
			if (this.y >= area.rect.Y + area.rect.Height) return false;
			return true;
		}

		/// <summary>
		/// Pools the map's encounter list with the list of every area containing the player, then
		/// picks an entry uniformly. Duplicates raise the odds: for [3,3] plus [5], troop 3 has a
		/// 2/3 chance.
		/// </summary>
		public int make_encounter_troop_id()
		{
			var troops = new List<int>();

			// マップのエンカウント情報を追加
			troops.AddRange(Globals.game_map.encounter_list);

			foreach (var area in Globals.data_areas)
			{
				if (!in_area(area)) continue;
				// マップとxyが一致するかチェック
				troops.AddRange(area.encounter_list);
			}

			// With no candidates, the count is remade and 0 is returned as no encounter.
			if (troops.Count == 0)
			{
				// エンカウントカウントを再度作成し、エンカウント無しとする
				this.make_encounter_count();
				return 0;
			}
			return troops[rand.Next(troops.Count)]; // エンカウントリストから決定
		}

		// リフレッシュ
		public void refresh()
		{
			// Takes the sprite from the first party member. An empty party gives a blank sprite.
			if (Globals.game_party.members().Count == 0)
			{
				this.character_name = "";
				this.character_index = 0;
			}
			else
			{
				Game_Actor actor = (Game_Actor)Globals.game_party.members()[0];
				this.character_name = actor.character_name;
				this.character_index = actor.character_index;
			}
		}

		// イベント起動判定 : プレイヤーの場所
		public bool check_event_trigger_here(int[] triggers)
		{
			// Only events on the player's tile whose trigger is in the set and whose priority_type
			// is not 1 qualify. Several may start in one call, and last_triggered_event_id ends as
			// the last one started. The result is true only if a started event reports starting.
			if (Globals.game_map.interpreter.running()) return false; // インタプリタが実行中
			bool result = false;
			// 同場所にアクティブなイベントが存在し、
			List<Game_Event> events = Globals.game_map.events_xy(this.x, this.y);
			if (events != null)
			{
				foreach (Game_Event event_ in events)
				{
					if (!triggers.Contains(event_.trigger)) continue;
					if (event_.priority_type == 1) continue;
					// 起動条件通り → 起動
					if (this.last_triggered_event_id == event_.id) continue;
					// 一回起動したイベントからは再度起動しない
					event_.start();
					this.last_triggered_event_id = event_.id;
					if (event_.starting) result = true;
				}
			}
			return result;
		}

		// イベント起動判定 : プレイヤーの前
		public bool check_event_trigger_there(int[] triggers)
		{
			if (Globals.game_map.interpreter.running()) return false; // インタプリタが実行中
			bool result = false;
			// Checks the tile in front for priority_type 1 events. Unlike the here check, this
			// does not consult or update last_triggered_event_id.
			int new_x = Globals.game_map.x_with_direction(this.x, this.direction); // 向いてる方向の座標算出
			int new_y = Globals.game_map.y_with_direction(this.y, this.direction); // 向いてる方向の座標算出
			// 向いてる方向の同場所にアクティブなイベントが存在し、
			foreach (var event_ in Globals.game_map.events_xy(new_x, new_y))
			{
				if (!triggers.Contains(event_.trigger)) continue;
				if (event_.priority_type != 1) continue;
				// 起動条件通り → 起動
				event_.start();
				result = true;
			}
			// If nothing started and the front tile is a counter, the tile one step further is
			// checked the same way, which reaches events across a counter.
			if (!result && Globals.game_map.counter(new_x, new_y))
			{ // カウンター判定用
				new_x = Globals.game_map.x_with_direction(new_x, this.direction); // 向いてる方向の座標算出
				new_y = Globals.game_map.y_with_direction(new_y, this.direction); // 向いてる方向の座標算出
				// 向いてる方向の同場所にアクティブなイベントが存在し、
				foreach (var event_ in Globals.game_map.events_xy(new_x, new_y))
				{
					if (!triggers.Contains(event_.trigger)) continue;
					if (event_.priority_type != 1) continue;
					// 起動条件通り → 起動
					event_.start();
					result = true;
				}
			}
			return result;
		}

		// イベント起動判定 : プレイヤーと接触
		public override bool check_event_trigger_touch(int x, int y)
		{
			if (Globals.game_map.interpreter.running()) return false; // インタプリタが実行中
			bool result = false;
			// 同場所にアクティブなイベントが存在し、
			foreach (Game_Event event_ in Globals.game_map.events_xy(x, y)) // 指定座標のイベント取得
			{
				// Only trigger codes 1 and 2 with priority_type 1 qualify. The last triggered
				// event is skipped, so it does not fire again before the player moves.
				if (event_.trigger != 2 && event_.trigger != 1) continue;
				if (event_.priority_type != 1) continue;
				if (event_.id != this.last_triggered_event_id)
				{
					// 起動条件通り → 起動
					event_.start();
					this.last_triggered_event_id = event_.id;
					result = true;
				}
			}
			return result;
		}

		// 移動中でなければ入力に応じて移動方向を決める
		public void move_by_input()
		{
			if (!movable) return;
			if (Globals.game_map.interpreter.running()) return;
			// Input codes follow the numpad layout: 2 down, 4 left, 6 right, 8 up, and 0 for no
			// input. In multiplayer no input is read, and move_failed keeps its previous value.
			if (!Globals.game_temp.isMultiplayer)
			{
				switch (Globals.Input.GetMoveDir())
				{
					case (0):
						this.move_failed = true;
						break;
					case (2):
						move_down();
						break;
					case (4):
						move_left();
						break;
					case (6):
						move_right();
						break;
					case (8):
						move_up();
						break;
				}
			}
			if (!this.move_failed)
			{
				// A move attempt that left move_failed false clears the re-trigger guard, so the
				// same event can fire again on the next contact.
				this.last_triggered_event_id = -1; // スライド移動可能
			}

		}

		// 移動中でなければ入力に応じて移動方向を決める
		public bool movable
		{
			get
			{
				if (moving) return false;
				if (this.move_route_forcing) return false;
				if (vehicle_getting_on) return false;
				if (vehicle_getting_off) return false;
				if (Globals.game_message.visible) return false; // メッセージ表示中
				// While riding the airship, the player can move only when the airship itself is
				// movable.
				if (in_airship && !Globals.game_map.airship.movable) return false;
				return true;
			}
		}

		// リフレッシュ
		public override void update()
		{
			Globals.game_party.update_followers(); // 隊列の各キャラクター歩数反映
			// Position and moving state are captured before input and base.update, so the scroll
			// and non-moving checks compare this frame's before and after.
			int last_real_x = this.real_x; // 移動する前のリアル座標
			int last_real_y = this.real_y; // 移動する前のリアル座標
			bool last_moving = this.moving; // 移動 → 停止判定用
			move_by_input();
			base.update();
			update_scroll(last_real_x, last_real_y); // 前の座標と次の座標を比較して必要なら画面スクロール
			update_vehicle(); // 乗り物用 処理
			update_nonmoving(last_moving); // マップイベントと重なった時用
		}

		// 前の座標と次の座標を比較して必要なら画面スクロール
		public void update_scroll(int last_real_x, int last_real_y)
		{
			// Scrolls only by the distance moved, and only once the player's screen position is
			// past the centre in that direction. Until then the camera holds still.
			int last_sx = Globals.game_map.adjust_x(last_real_x);
			int last_sy = Globals.game_map.adjust_y(last_real_y);
			int sx = Globals.game_map.adjust_x(this.real_x);
			int sy = Globals.game_map.adjust_y(this.real_y);
			if (sy > last_sy && sy > CENTER_Y)
				Globals.game_map.scroll_down(sy - last_sy);
			if (sx < last_sx && sx < CENTER_X)
				Globals.game_map.scroll_left(last_sx - sx);
			if (sx > last_sx && sx > CENTER_X)
				Globals.game_map.scroll_right(sx - last_sx);
			if (sy < last_sy && sy < CENTER_Y)
				Globals.game_map.scroll_up(last_sy - sy);
		}

		// 乗り物用 処理
		public void update_vehicle()
		{
			// Boarding completes when the forward step ends: the player takes the vehicle's
			// direction and speed and becomes invisible. Leaving completes only once the player
			// has stopped and the vehicle's altitude is 0.
			if (!in_vehicle) return;
			Game_Vehicle vehicle = Globals.game_map.vehicles[vehicle_type];
			if (vehicle_getting_on)
			{ // 乗る場合
				if (!moving)
				{ // 移動中でなければ
					direction = vehicle.direction; // 向きを乗り物に合わせる
					move_speed = vehicle.speed; // 移動速度を乗り物に合わせる
					vehicle_getting_on = false; // 輸送機関 乗船判定 解除
					transparent = true; // プレイヤー透明化
				}
			}
			else if (vehicle_getting_off)
			{ // 降りる場合
				if (!moving && vehicle.altitude == 0)
				{ // 移動中でなく、高度 0 なら
					vehicle_getting_off = false; // 輸送機関 降車判定 解除
					vehicle_type = -1; // 輸送機関 代入: なし
					transparent = false; // プレイヤー透明解除
				}
			}
			else
			{ // 乗っているなら
				vehicle.sync_with_player(); // プレイヤーと位置を同期
				move_speed = vehicle.speed; // 移動速度を乗り物に合わせる
			}
		}

		// マップイベントと重なった時用
		public void update_nonmoving(bool last_moving)
		{
			// Runs only while the player is standing still and no event interpreter is running.
			if (Globals.game_map.interpreter.running()) return; // インタプリタが実行中
			if (this.moving) return;
			if (this.check_touch_event())
			{ // マップイベント起動判定
				// If a touch event started on the frame a step ended, the method returns early, so
				// no encounter step is counted.
				if (last_moving) return; // エンカウントは発生しない
			}
			// On accept, vehicle boarding or leaving takes precedence over action events, and
			// either one ends this frame's checks.
			if (!Globals.game_message.visible && Globals.Input.click(Command.ACCEPT))
			{ // 自発アクションのイベント起動判定' : 乗物昇降の判定
				if (this.get_on_off_vehicle()) // 乗物昇降の判定
					return;
				if (this.check_action_event()) // 自発アクションと発生しないイベント
					return;
			}
			// 歩いて移動したら エンカウントダウンカウント追加
			if (last_moving)
			{
				// The encounter count drops only on the frame a step finishes.
				this.update_encounter();
			}
		}

		// エンカウントダウンカウント追加
		public void update_encounter()
		{
			if (this.in_vehicle) return; // 乗物に乗っている
			if (Globals.game_map.map_id == 444)
			{
				// On map 444, the third layer of the world encounter grid at the player's tile is
				// read. Values of 768 or more, minus 768, index data_areas. That area's encounter
				// list and expected level then replace the map's, and out-of-range indexes are
				// ignored.
				Int16 v = Globals.data_world_encounters.data[this.x, this.y, 2];
				if (v >= 768) // エリアのエンカウントだった
				{
					int area_index = Globals.data_world_encounters.data[this.x, this.y, 2] - 768;
					if (area_index < Globals.data_areas.Length)
					{
						Globals.game_map.encounter_list = Globals.data_areas[area_index].encounter_list;
						Globals.game_variables.expected_level_for_battles =
							Globals.data_areas[area_index].expected_level;
					}
				}
			}
			if (Globals.game_map.encounter_list.Length != 0 && !Globals.game_system.encounter_disabled)
			{ // マップにエンカウントリストが存在する場合
				// Nothing is lowered when the map has no encounter list or encounters are
				// disabled.
				if (Globals.game_map.bush(this.x, this.y))
					this._encounter_count -= 2; // ブッシ上なら減算量2倍 : エンカウント発生しやすい
				else
					this._encounter_count--;
			}
		}

		// マップイベント起動判定
		public bool check_touch_event()
		{
			if (this.in_airship) return false; // 飛行船の場合、起動しない
			return this.check_event_trigger_here(this.triggers_overlap);
		}

		// 自発アクションと発生しないイベントがあるか
		public bool check_action_event()
		{
			// The player's own tile is tried before the tile in front. Neither is tried while
			// riding the airship.
			if (this.in_airship) return false; // 飛行船の場合、起動しない
			// プレイヤーの場所にあるイベントで発動する場合
			if (this.check_event_trigger_here(this.triggers_ok1)) return true;
			// プレイヤーの前にあるイベントで発動する場合
			if (this.check_event_trigger_there(this.triggers_ok2)) return true;
			return false;
		}

		// 乗物昇降の判定
		public bool get_on_off_vehicle()
		{
			if (!movable) return false; // 移動できない
			if (this.in_vehicle) // 乗り物に乗っている
				return get_off_vehicle(); // 降りる
			else
				return get_on_vehicle(); // 乗る
		}

		// 乗る
		public bool get_on_vehicle()
		{
			// The airship is boarded from its own tile, while the ship and boat are boarded from
			// the tile in front. When several match, the check order is airship, ship, boat.
			int new_x = Globals.game_map.x_with_direction(this.x, this.direction); // 向いている方向の座標取得
			int new_y = Globals.game_map.y_with_direction(this.y, this.direction); // 向いている方向の座標取得
			if (Globals.game_map.airship.pos(this.x, this.y))
			{ // 飛行船と同じ位置の場合
				this.get_on_airship(); // 移動処理
				return true;
			}
			if (Globals.game_map.ship.pos(new_x, new_y))
			{ // 向いている方向の座標が船と同じ位置の場合
				this.get_on_ship(); // 移動処理
				return true;
			}
			if (Globals.game_map.boat.pos(new_x, new_y))
			{ // 向いている方向の座標が小船と同じ位置の場合
				this.get_on_boat(); // 移動処理
				return true;
			}
			return false;
		}

		// 小船 搭乗
		public void get_on_boat()
		{
			// The flag and type are set before the forced step, so stopping stays false and
			// update_vehicle can finish boarding when the step ends.
			vehicle_getting_on = true; // 輸送機関 搭乗判定 開始
			vehicle_type = 0; // 輸送機関 代入: 小船
			force_move_forward(); // プレイヤー前進
			this.walking_bgm = Globals.Sound.LastBGM;
			Globals.game_map.boat.get_on();
		}

		// 船 搭乗
		public void get_on_ship()
		{
			vehicle_getting_on = true; // 輸送機関 搭乗判定 開始
			vehicle_type = 1; // 輸送機関 代入: 船
			force_move_forward(); // プレイヤー前進
			this.walking_bgm = Globals.Sound.LastBGM;
			Globals.game_map.ship.get_on();
		}

		// 飛行船 搭乗
		public void get_on_airship()
		{
			vehicle_getting_on = true; // 輸送機関 搭乗判定 開始
			vehicle_type = 2; // 輸送機関 代入: 飛行船
			// No step is taken. Through stays on while flying and is cleared by get_off_vehicle.
			through = true; // スルー状態に設定
			this.walking_bgm = Globals.Sound.LastBGM;
			Globals.game_map.airship.get_on();
		}

		// 降りる
		public bool get_off_vehicle()
		{
			if (in_airship)
			{ // 飛行船に乗ってる場合
				// The airship lands on the player's own tile. The boat and ship instead need a
				// walkable, event-free tile in front to step onto.
				if (!airship_land_ok(x, y)) return false; // プレイヤー座標 + 着陸不可 + 着陸OKイベント無し
			}
			else
			{ // 飛行船に乗ってない
				int new_x = Globals.game_map.x_with_direction(x, direction); // 向いる方向の座標
				int new_y = Globals.game_map.y_with_direction(y, direction); // 向いる方向の座標
				if (!can_walk(new_x, new_y) || Globals.game_map.events_xy(new_x, new_y).Count > 0)
				{ // 歩行不可 or イベントが存在（向いる方向の座標）
					return false;
				}
			}
			// This runs only after the landing or exit tile has passed its check. The getting_off
			// flag then lets update_vehicle finish once the player stops and the vehicle reaches
			// altitude 0.
			Globals.game_map.vehicles[vehicle_type].get_off();
			if (in_airship)
			{
				direction = 2; // 向きを 下方向
			}
			else
			{
				force_move_forward(); // プレイヤー前進
				transparent = false; // プレイヤー出現
			}
			vehicle_getting_off = true; // 輸送機関 降車判定 開始
			// Walking speed is set back to 4. The saved BGM plays if one was captured, and the
			// encounter count is remade, refilling only if it had run out.
			move_speed = 4; // 移動速度を 4 に設定
			through = false; // スルー状態解除
			if (this.walking_bgm != null)
				this.walking_bgm.play();
			make_encounter_count(); // エンカウントカウント作成
			return true;
		}

		// スクリーン Z の取得 : プレイヤーの場合主人公レイヤー専用の z を返す
		public override int screen_z
		{
			get
			{
				// 常に最前面に表示
				if (this.priority_type == 2) return 200;
				// 常に最背面に表示
				if (this.priority_type == 0) return 60;
				// タイル ID が 0 以外の場合 (通常処理)
				if (this.tile_id > 0)
				{
					int key = Globals.game_map.passages.data[tile_id];
					if ((key & 0x10) == 0x10)
					{ // ☆ 通行設定が [☆] の場合
						return 160; // プレイヤーより前に表示
					}
					return 40; // プレイヤーより後ろに表示
				}
				return 103; // 通常
			}
		}

		// プレイヤー前進
		public void force_move_forward()
		{
			// Through is enabled only for this one step, so the move ignores passability.
			// Afterwards it is always false, whatever it was before.
			through = true; // スルー状態に設定
			move_forward(); // プレイヤー前進
			through = false; // スルー状態解除
		}
		public override void move_down() { move_down(true); }
		public override void move_down(bool turn_enabled)
		{
			// next_dir records the intended direction. Followers get the move first, and only when
			// the target tile is passable.
			next_dir = 2;
			if (passable(x, y + 1))
				Globals.game_party.update_move(2, turn_enabled);
			base.move_down(turn_enabled);
		}
		public override void move_left() { move_left(true); }
		public override void move_left(bool turn_enabled)
		{
			next_dir = 4;
			if (passable(x - 1, y))
				Globals.game_party.update_move(4, turn_enabled);
			base.move_left(turn_enabled);
		}
		public override void move_right() { move_right(true); }
		public override void move_right(bool turn_enabled)
		{
			next_dir = 6;
			if (passable(x + 1, y))
				Globals.game_party.update_move(6, turn_enabled);
			base.move_right(turn_enabled);
		}
		public override void move_up() { move_up(true); }
		public override void move_up(bool turn_enabled)
		{
			next_dir = 8;
			if (passable(x, y - 1))
				Globals.game_party.update_move(8, turn_enabled);
			base.move_up(turn_enabled);
		}
		public override void move_lower_left()
		{
			// A diagonal move reaches the followers only if both orthogonal neighbours are
			// passable. Codes 1, 3, 7 and 9 are the numpad diagonals.
			if (passable(x - 1, y) && passable(x, y + 1))
				Globals.game_party.update_move(1, true);
			base.move_lower_left();
		}
		public override void move_lower_right()
		{
			if (passable(x + 1, y) && passable(x, y + 1))
				Globals.game_party.update_move(3, true);
			base.move_lower_right();
		}
		public override void move_upper_left()
		{
			if (passable(x - 1, y) && passable(x, y - 1))
				Globals.game_party.update_move(7, true);
			base.move_upper_left();
		}
		public override void move_upper_right()
		{
			if (passable(x + 1, y) && passable(x, y - 1))
				Globals.game_party.update_move(9, true);
			base.move_upper_right();
		}
		public override void jump(int x_plus, int y_plus)
		{
			int new_x = this.x + x_plus;
			int new_y = this.y + y_plus;
			// Followers receive code 5 with the offsets. A jump in place is always passed on.
			if ((x_plus == 0 && y_plus == 0) || passable(new_x, new_y))
				Globals.game_party.update_move(5, new int[] { x_plus, y_plus });
			base.jump(x_plus, y_plus);
		}

		/// <summary>
		/// The order here must match binary_read exactly. walking_bgm is preceded by a bool saying
		/// whether it is present.
		/// </summary>
		public override void binary_write(System.IO.BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(vehicle_type);
			bw.Write(vehicle_getting_on);
			bw.Write(vehicle_getting_off);
			bw.Write(transferring);
			bw.Write(new_map_id);
			bw.Write(new_x);
			bw.Write(new_y);
			bw.Write(new_direction);
			if (this.walking_bgm != null)
			{
				bw.Write(true);
				this.walking_bgm.binary_write(bw);
			}
			else
			{
				bw.Write(false);
			}
			bw.Write(_encounter_count);
			bw.Write(last_time_encounter_step);
			
			bw.Write(this.last_triggered_event_id);
		}
	}
}

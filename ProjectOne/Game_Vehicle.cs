// Game_Vehicle: the boat, ship and airship (Game_Map.vehicles 0, 1, 2), in the manner of RPG Maker VX:
// each starts where Globals.data_system's boat/ship/airship puts it, shows only on its own map, and
// Game_Player boards it (get_on), drives it (sync_with_player) and leaves it (get_off).
using RPG;

namespace ProjectOne {
	/// <summary>
	/// Keeps the boat, ship or airship on the map. Its map and tile come from the database by type,
	/// and map_id decides on which map it shows; pos and transparency only count it on the current
	/// map. While driven, refresh carries it to the current map and onto the player, while get_on
	/// starts its BGM and animation, and get_off stops them. update raises a driven airship by one
	/// each frame up to 32 and lowers it otherwise, putting it below normal characters once landed.
	/// An airship can't move until fully raised.
	/// </summary>
	public class Game_Vehicle: Game_Character, IBinarizable {
		const int MAX_ALTITUDE = 32;	// 飛行船の高さ
		int type;		// 0: 小型船 1: 大型船 2: 飛行船
		public int altitude { get; private set; }	// 高度 (飛行船用)
		bool driving;	// 運転中フラグ
		int map_id;		// 乗り物のいるマップ ID
		BGM bgm;		// 運転中の BGM
		public Game_Vehicle() {
			this.initialize();
		}
		public Game_Vehicle(int type) {
			this.initialize();
			this.type = type;
			this.altitude = 0;
			this.driving = false;
			this.direction = 4;
			this.walk_anime = false;
			this.step_anime = false;
			// Graphic, BGM and start position are read from the database by type.
			this.load_system_settings();
		}
		void load_system_settings() {	// システム設定のロード
			RPG.System.Vehicle sys_vehicle;
			switch (this.type) {
				case 0: sys_vehicle = Globals.data_system.boat; break;
				case 1: sys_vehicle = Globals.data_system.ship; break;
				// Any type other than 0 or 1 uses the airship settings.
				default: sys_vehicle = Globals.data_system.airship; break;
			}
			this.character_name = sys_vehicle.character_name;
			this.character_index = sys_vehicle.character_index;
			this.bgm = sys_vehicle.bgm;
			this.map_id = sys_vehicle.start_map_id;
			this.x = sys_vehicle.start_x;
			this.y = sys_vehicle.start_y;
		}
		public void refresh() {	// リフレッシュ
			if (this.driving) {
				// A driven vehicle always follows the player to the current map.
				this.map_id = Globals.game_map.map_id;
				this.sync_with_player();
			}
			else if (this.map_id == Globals.game_map.map_id)
				this.moveto(this.x, this.y);
			switch (this.type) {
				case 0: this.priority_type = 1; this.move_speed = 4; break;
				case 1: this.priority_type = 1; this.move_speed = 5; break;
				// The airship is drawn above characters only while driven; boat and ship stay at
				// priority 1.
				default: this.priority_type = this.driving ? 2 : 0; this.move_speed = 6; break;
			}
			this.walk_anime = this.driving;
			this.step_anime = this.driving;
			this.transparent = this.map_id != Globals.game_map.map_id;	// 別のマップにいる乗り物は見えない
		}
		public void set_location(int map_id, int x, int y) {	// 位置の変更
			this.map_id = map_id;
			this.x = x;
			this.y = y;
			// refresh applies the new map's visibility at once.
			this.refresh();
		}
		public override bool pos(int x, int y) {	// 座標一致判定: 今のマップにいる時だけ
			return this.map_id == Globals.game_map.map_id && base.pos(x, y);
		}
		public void get_on() {	// 乗る
			this.driving = true;
			this.walk_anime = true;
			this.step_anime = true;
			if (this.type == 2) this.priority_type = 2;	// 飛行船は通常キャラの上へ
			this.bgm.play();
		}
		public void get_off() {	// 降りる
			this.driving = false;
			this.walk_anime = false;
			this.step_anime = false;
			// Leaving always turns the vehicle to direction 4, as at creation.
			this.direction = 4;
		}
		public void sync_with_player() {	// プレイヤーとの同期
			this.x = Globals.game_player.x;
			this.y = Globals.game_player.y;
			this.real_x = Globals.game_player.real_x;
			this.real_y = Globals.game_player.real_y;
			this.direction = Globals.game_player.direction;
			this.update_bush_depth();
		}
		public int speed { get { return this.move_speed; } }	// 速度
		/// <summary>
		/// The vehicle is drawn higher on screen by its altitude, so a raised airship appears 32
		/// above its tile.
		/// </summary>
		public override int screen_y { get { return base.screen_y - this.altitude; } }
		public bool movable { get {	// 移動可能判定: 飛行船は上昇し切るまで動けない
			if (this.type == 2 && this.altitude < MAX_ALTITUDE) return false;
			return !this.moving;
		} }
		public override void update() {	// フレーム更新
			base.update();
			if (this.type == 2) {
				if (this.driving) {
					if (this.altitude < MAX_ALTITUDE) this.altitude++;	// 上昇
				}
				else if (this.altitude > 0) {
					this.altitude--;	// 下降
					if (this.altitude == 0) this.priority_type = 0;	// 通常キャラの下へ
				}
			}
		}
		public override void binary_read(System.IO.BinaryReader br) {
			base.binary_read(br);
			this.type = br.ReadInt32();
			this.altitude = br.ReadInt32();
			this.driving = br.ReadBoolean();
			this.map_id = br.ReadInt32();
			// A flag tells whether a BGM follows, matching binary_write.
			if (br.ReadBoolean())
				this.bgm = new BGM(br);
		}
		public override void binary_write(System.IO.BinaryWriter bw) {
			base.binary_write(bw);
			bw.Write(this.type);
			bw.Write(this.altitude);
			bw.Write(this.driving);
			bw.Write(this.map_id);
			if (this.bgm != null) {
				bw.Write(true);
				this.bgm.binary_write(bw);
			}
			else
				bw.Write(false);
		}
	}
}

// Game_Follower: a party member walking behind the player on the map (Game_Party.followers).
// Game_Party sets its actor, speed and visibility each frame and makes it replay the player's
// moves from its move list (Game_MoveListElement); it walks through everything, as the player's
// path was already passable.
using RPG;

namespace ProjectOne {
	public class Game_Follower: Game_Character, IBinarizable {
		int actor_id;
		/// <summary>
		/// The graphic is copied from the actor when this is set. A later change to the actor's
		/// graphic needs the setter again.
		/// </summary>
		public int actor { get { return this.actor_id; } set {	// アクター ID: 歩行グラフィックはそのアクターのもの
			this.actor_id = value;
			Game_Actor game_actor = Globals.game_actors[value];
			this.character_name = game_actor.character_name;
			this.character_index = game_actor.character_index;
		} }
		public Game_Follower() {
			this.initialize();
			this.through = true;
		}
		public Game_Follower(int actor_id) {
			this.initialize();
			this.through = true;
			this.actor = actor_id;
			Game_Player player = Globals.game_player;
			// Without a player the follower stays where initialize put it.
			if (player != null) {	// joins where the player stands
				this.x = player.x;
				this.y = player.y;
				this.real_x = player.real_x;
				this.real_y = player.real_y;
				this.direction = player.direction;
			}
		}
		public override void binary_read(System.IO.BinaryReader br) {
			base.binary_read(br);
			// This sets the field, not the setter, so no actor lookup happens while loading.
			this.actor_id = br.ReadInt32();
		}
		public override void binary_write(System.IO.BinaryWriter bw) {
			base.binary_write(bw);
			bw.Write(this.actor_id);
		}
	}
}

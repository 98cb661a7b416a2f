// Game_MoveListElement: one move of the player, recorded by Game_Party.update_move and replayed by
// the followers (Game_Party.move_party): the first follower makes the player's last move, each next
// follower the move before that.
using System.IO;

namespace ProjectOne {
	public class Game_MoveListElement: IBinarizable {
		public int type;		// 2 4 6 8: down left right up, 1 3 7 9: diagonal, 5: jump
		public object args;		// 1-4 6-9: bool turn_ok; 5: int[] { x_plus, y_plus }
		public Game_MoveListElement() {}
		public Game_MoveListElement(int type, object args) {
			this.type = type;
			this.args = args;
		}
		/// <summary>
		/// The shape of args depends on type: type 5 holds an int array, every other type a bool.
		/// binary_write must follow the same rule.
		/// </summary>
		public void binary_read(BinaryReader br) {
			this.type = br.ReadInt32();
			if (this.type == 5)
				this.args = br.ReadArrayInt32();
			else
				this.args = br.ReadBoolean();
		}
		public void binary_write(BinaryWriter bw) {
			bw.Write(this.type);
			if (this.type == 5)
				((int[])this.args).binary_write(bw);
			else
				bw.Write((bool)this.args);
		}
	}
}

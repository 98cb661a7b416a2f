/*
 * Holds a movement route: three flags and a list of move commands. They are stored as the flags
 * followed by a count-prefixed MoveCommand sequence, and digest calls are forwarded to each
 * command. binary_read and binary_write must keep the same field order.
 */
using System;
using System.IO;

namespace RPG
{
	[Serializable]
	public class MoveRoute : IBinarizable
	{
		public bool repeat = true;
		public bool skippable;
		public bool wait;
		/// <summary>
		/// A new route holds one default command. binary_read replaces this array with the stream's
		/// count, which may be zero.
		/// </summary>
		public MoveCommand[] list = { new MoveCommand() };

		#region ファイルからのロード

		public MoveRoute() { }

		public MoveRoute(BinaryReader br)
		{
			binary_read(br);
		}

		public void binary_read(BinaryReader br)
		{
			this.repeat = br.ReadBoolean();
			this.skippable = br.ReadBoolean();
			this.wait = br.ReadBoolean();

			// The count sizes the array, then each MoveCommand constructor reads its own record in
			// sequence.
			int num = br.ReadInt32();
			this.list = new MoveCommand[num];
			for (var i = 0; i < num; i++)
			{
				this.list[i] = new MoveCommand(br);
			}
		}
		#endregion

		#region パラメータ ダイジェスト

		public void DigestParameters()
		{
			foreach (MoveCommand ev in list)
				ev.DigestParameters();
		}

		internal void ReverseDigest()
		{
			foreach (MoveCommand ev in list)
				ev.ReverseDigest();
		}
		#endregion

		#region ファイルへの書き出し
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(repeat);
			bw.Write(skippable);
			bw.Write(wait);

			bw.Write(list.Length);
			for (int i = 0; i < list.Length; i++)
			{
				list[i].binary_write(bw);
			}
		}
		#endregion
	}
}

/*
 * Reads and writes map events as a nested binary stream and passes parameter digesting down the
 * same tree. An Event writes its id, position and two flags, then a count-prefixed run of Pages,
 * then its name. Each Page writes its own settings, a count-prefixed EventCommand list, then its
 * MoveRoute, Graphic and Condition. Every binary_read consumes fields in exactly the order the
 * matching binary_write emits them, so a field added or moved on one side must be mirrored on the
 * other, or every later value is misread. DigestParameters and ReverseDigest walk from Event to
 * Page to its MoveRoute and each command.
 */
using System;
using System.IO;

namespace RPG
{
	[Serializable]
	public class Event : IBinarizable
	{
		public int id;
		public string name = "";
		public int x;
		public int y;

		/// <summary>
		/// A new Event starts with one default Page. binary_read replaces this array with whatever
		/// count the stream holds, which may be zero.
		/// </summary>
		public Page[] pages = { new Page() };
		public bool isFixed; //〈イベントの位置を固定

		/// <summary>解釈するかしないか！（パフォーマンス向上用）</summary>
		public bool toDraw = true;

		#region ファイルからのロード

		public Event(BinaryReader br)
		{
			this.binary_read(br);
		}
		/// <summary>
		/// The name is read last, after all pages, to match binary_write. If the stream ends early,
		/// BinaryReader throws EndOfStreamException partway through, and the fields read before
		/// that point are already overwritten.
		/// </summary>
		public void binary_read(BinaryReader br)
		{
			this.id = br.ReadInt32();
			this.x = br.ReadInt32();
			this.y = br.ReadInt32();
			this.isFixed = br.ReadBoolean();
			this.toDraw = br.ReadBoolean();

			// The page count comes before the pages. Each Page constructor consumes its whole
			// record, including commands, route, graphic and condition, before the next page
			// begins.
			int numPages = br.ReadInt32();
			this.pages = new Page[numPages];
			for (var i = 0; i < this.pages.Length; i++)
			{
				this.pages[i] = new Page(br);
			}

			this.name = br.ReadString();
		}
		#endregion
		public Event() { }

		#region パラメータ ダイジェスト

		/// <summary>
		/// Each page is digested in array order, and ReverseDigest below walks the same pages in
		/// the same order.
		/// </summary>
		public void DigestParameters()
		{
			foreach (var p in pages)
				p.DigestParameters();
		}
		public void ReverseDigest()
		{
			foreach (var p in pages)
				p.ReverseDigest();
		}

		#endregion

		#region ファイルへの書き出し
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(x);
			bw.Write(y);
			bw.Write(isFixed);
			bw.Write(toDraw);

			bw.Write(pages.Length);
			for (int i = 0; i < pages.Length; i++)
			{
				pages[i].binary_write(bw);
			}

			bw.Write(name);

		}
		#endregion

		/// <summary>
		/// Holds one page of an event: its movement and animation settings, followed in the stream
		/// by the command list, route, sprite and activation condition.
		/// </summary>
		[Serializable]
		public class Page
		{
			public int trigger;
			public int move_frequency = 3;
			public bool step_anime;
			public int priority_type;
			public bool walk_anime = true;
			public int move_speed = 3;
			public bool through;
			public int move_type;
			public bool direction_fix;

			public EventCommand[] list = new EventCommand[0];
			public MoveRoute move_route = new MoveRoute();
			public Graphic graphic = new Graphic();
			public Condition condition = new Condition();

			#region ファイルからのロード

			public Page(){}
			public Page(BinaryReader br)
			{
				binary_read(br);
			}

			public void binary_read(BinaryReader br)
			{
				// Stream order differs from declaration order: step_anime is read before
				// move_frequency, and binary_write uses this same order.
				this.trigger = br.ReadInt32();
				this.step_anime = br.ReadBoolean();
				this.move_frequency = br.ReadInt32();
				this.priority_type = br.ReadInt32();
				this.walk_anime = br.ReadBoolean();
				this.move_speed = br.ReadInt32();
				this.through = br.ReadBoolean();
				this.move_type = br.ReadInt32();
				this.direction_fix = br.ReadBoolean();

				int numcmd = br.ReadInt32();
				this.list = new EventCommand[numcmd];
				for (int i = 0; i < list.Length; i++)
				{
					list[i] = new EventCommand(br);
				}

				// These three are read after the command list. Each replaces the default instance
				// created by the field initializers.
				this.move_route = new MoveRoute(br);
				this.graphic = new Graphic(br);
				this.condition = new Condition(br);
			}
			#endregion

			#region パラメータ ダイジェスト

			/// <summary>
			/// The route is digested before the commands, and ReverseDigest keeps that same order.
			/// </summary>
			public void DigestParameters()
			{
				move_route.DigestParameters();
				foreach (EventCommand ev in list)
					ev.DigestParameters();
			}
			public void ReverseDigest()
			{
				move_route.ReverseDigest();
				foreach (EventCommand ev in list)
					ev.ReverseDigest();
			}
			#endregion

			#region ファイルへの書き出し
			internal void binary_write(BinaryWriter bw)
			{
				bw.Write(trigger);
				bw.Write(step_anime);
				bw.Write(move_frequency);
				bw.Write(priority_type);
				bw.Write(walk_anime);
				bw.Write(move_speed);
				bw.Write(through);
				bw.Write(move_type);
				bw.Write(direction_fix);

				bw.Write(list.Length);
				for (int i = 0; i < list.Length; i++)
				{
					list[i].binary_write(bw);
				}

				move_route.binary_write(bw);
				graphic.binary_write(bw);
				condition.binary_write(bw);
			}
			#endregion

			/// <summary>
			/// Has no separate binary_read. The stream constructor reads all six validity flags
			/// first, then the ids, the variable value and the self-switch character, and
			/// binary_write mirrors this order. The character goes through
			/// BinaryWriter.Write(char), so the number of bytes it takes depends on the writer's
			/// encoding.
			/// </summary>
			[Serializable]
			public class Condition
			{
				public bool switch1_valid;
				public int switch1_id = 1;
				public bool switch2_valid;
				public int switch2_id = 1;
				public bool variable_valid;
				public int variable_id = 1;
				public int variable_value;
				public bool self_switch_valid;
				public char self_switch_ch = 'A';
				public bool item_valid;
				public int item_id = 1;
				public bool actor_valid;
				public int actor_id = 1;

				#region ファイルからのロード

				public Condition() { }
				public Condition(BinaryReader br)
				{
					switch1_valid = br.ReadBoolean();
					switch2_valid = br.ReadBoolean();
					variable_valid = br.ReadBoolean();
					self_switch_valid = br.ReadBoolean();
					item_valid = br.ReadBoolean();
					actor_valid = br.ReadBoolean();

					switch1_id = br.ReadInt32();
					switch2_id = br.ReadInt32();
					variable_id = br.ReadInt32();
					variable_value = br.ReadInt32();
					self_switch_ch = br.ReadChar();
					item_id = br.ReadInt32();
					actor_id = br.ReadInt32();
				}
				#endregion

				#region ファイルへの書き出し
				internal void binary_write(BinaryWriter bw)
				{
					bw.Write(switch1_valid);
					bw.Write(switch2_valid);
					bw.Write(variable_valid);
					bw.Write(self_switch_valid);
					bw.Write(item_valid);
					bw.Write(actor_valid);

					bw.Write(switch1_id);
					bw.Write(switch2_id);
					bw.Write(variable_id);
					bw.Write(variable_value);
					bw.Write(self_switch_ch);
					bw.Write(item_id);
					bw.Write(actor_id);
				}
				#endregion
			}

			[Serializable]
			public class Graphic : IBinarizable
			{
				public int tile_id;
				public int direction = 2;
				public int pattern;

				public string character_name = "";
				public int character_index;

				#region ファイルからのロード

				public Graphic() { }
				public Graphic(BinaryReader br)
				{
					binary_read(br);
				}

				/// <summary>
				/// Stream order is tile_id, character_name, character_index, direction, pattern,
				/// which is not the declaration order.
				/// </summary>
				public void binary_read(BinaryReader br)
				{
					this.tile_id = br.ReadInt32();
					this.character_name = br.ReadString();
					this.character_index = br.ReadInt32();
					this.direction = br.ReadInt32();
					this.pattern = br.ReadInt32();
				}
				#endregion

				#region ファイルへの書き出し
				public void binary_write(BinaryWriter bw)
				{
					bw.Write(this.tile_id);
					bw.Write(this.character_name);
					bw.Write(this.character_index);
					bw.Write(this.direction);
					bw.Write(this.pattern);
				}
				#endregion
			}
		}
	}
}

/*
 * Holds troop data (an id, a name, member placements and event pages) and reads and writes it in a
 * fixed binary layout. Each class reads fields in exactly the order its binary_write writes them.
 * A Troop is its id, its name, a member count with the members, then a page count with the pages;
 * a Page is its Condition, its span, then a command count with its EventCommands. LoadArray reads
 * a count followed by that many troops, and DigestParameters passes from each page down to every
 * EventCommand.
 */
using System;
using System.IO;
using RPG;

namespace RPG
{
    [Serializable]
    [Preserve(AllMembers = true)]
    public class Troop : IBinarizable
    {
        public int	id;
        public string name = "";
        public Member[] members;
        public Page[]	pages = new Page[1];

        public Troop()
        {
        }

        /// <summary>
        /// Reads from the stream's current position, which must be at a Troop laid out as
        /// binary_write produces it.
        /// </summary>
        public Troop(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();

            // Counts come from the stream unchecked: a negative count makes the array allocation
            // throw, and zero gives an empty array.
            int i = br.ReadInt32();
            members = new Member[i];
            for (int ii = 0; ii < i; ++ii)
            {
                members[ii] = new Member(br);
            }

            i = br.ReadInt32();
            pages = new Page[i];
            for (int ii = 0; ii < i; ++ii)
            {
                pages[ii] = new Page(br);
            }
        }

        /// <summary>
        /// Requires every page and command to be non-null. The default constructor leaves pages as
        /// one null slot, so this suits loaded or fully filled troops.
        /// </summary>
        public void DigestParameters()
        {
            foreach (var page in pages)
            {
                page.DigestParameters();
            }
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            // members must be non-null here; the default constructor leaves it null, so writing an
            // unfilled Troop throws.
            bw.Write(members.Length);
            for (int ii = 0; ii < members.Length; ++ii)
            {
                members[ii].binary_write(bw);
            }
            bw.Write(pages.Length);
            for (int ii = 0; ii < pages.Length; ++ii)
            {
                pages[ii].binary_write(bw);
            }
        }

        /// <summary>
        /// Reads an Int32 count, then that many troops back to back, each starting where the
        /// previous one ended.
        /// </summary>
        public static Troop[] LoadArray(BinaryReader br)
        {
            int i = br.ReadInt32();
            Troop[] t = new Troop[i];
            for (int ii = 0; ii < i; ++ii)
            {
                t[ii] = new Troop(br);
            }
            return t;
        }
    }

    [Serializable]
    public class Member
    {
        /// <summary>
        /// enemy_id defaults to 1 for new members. The layout is enemy_id, x and y as Int32 values,
        /// then hidden and immortal as booleans.
        /// </summary>
        public int	enemy_id = 1;
        public int	x;
        public int 	y;
        public bool 	hidden;
        public bool 	immortal;

        public Member()
        {
        }

        /// <summary>
        /// Field order must match binary_write exactly, or every later value in the stream is
        /// misread.
        /// </summary>
        public Member(BinaryReader br)
        {
            enemy_id 	= br.ReadInt32();
            x			= br.ReadInt32();
            y 			= br.ReadInt32();
            hidden 		= br.ReadBoolean();
            immortal 	= br.ReadBoolean();
        }

        internal void binary_write(BinaryWriter bw)
        {
            bw.Write(enemy_id);
            bw.Write(x);
            bw.Write(y);
            bw.Write(hidden);
            bw.Write(immortal);
        }
    }

    [Serializable]
    public class Page
    {
		[Serializable]
        public class Condition
        {
            /// <summary>
            /// The layout is these five flags as booleans, then the seven integers below, in
            /// declaration order. The reading constructor and binary_write must stay in step.
            /// </summary>
            public bool		turn_ending = false;
            public bool 	turn_valid = false;
            public bool 	enemy_valid = false;
            public bool 	actor_valid = false;
            public bool 	switch_valid = false;

            public int 		turn_a = 0;
            public int 		turn_b = 1;
            public int 		enemy_index = 0;
            public int 		enemy_hp = 50;
            public int 		actor_id = 1;
            public int 		actor_hp = 50;
            public int 		switch_id = 1;

            public Condition()
            {
            }

            public Condition(BinaryReader br)
            {
                turn_ending 	= br.ReadBoolean();
                turn_valid 		= br.ReadBoolean();
                enemy_valid 	= br.ReadBoolean();
                actor_valid 	= br.ReadBoolean();
                switch_valid 	= br.ReadBoolean();
                turn_a 			= br.ReadInt32();
                turn_b 			= br.ReadInt32();
                enemy_index 	= br.ReadInt32();
                enemy_hp 		= br.ReadInt32();
                actor_id 		= br.ReadInt32();
                actor_hp 		= br.ReadInt32();
                switch_id 		= br.ReadInt32();
            }

	        internal void binary_write(BinaryWriter bw)
	        {
	            bw.Write(turn_ending);
	            bw.Write(turn_valid);
	            bw.Write(enemy_valid);
	            bw.Write(actor_valid);
	            bw.Write(switch_valid);
	            bw.Write(turn_a);
	            bw.Write(turn_b);
	            bw.Write(enemy_index);
	            bw.Write(enemy_hp);
	            bw.Write(actor_id);
	            bw.Write(actor_hp);
	            bw.Write(switch_id);
	        }
        }

        public Condition 		condition = new Condition();
        /// <summary>
        /// A new Page has one null command slot, so list must be filled before binary_write or
        /// DigestParameters.
        /// </summary>
        public EventCommand[] 	list = new EventCommand[1];
        public int				span = 0;

        //コンストラクタ
        public Page()
        {
        }

        public Page(BinaryReader br)
        {
            // span sits between the Condition and the command count in the stream, matching the
            // order in binary_write.
            condition = new Condition(br);
            span = br.ReadInt32();
            int i = br.ReadInt32();
            list = new EventCommand[i];
            for (int ii = 0; ii < i; ++ii)
            {
                list[ii] = new EventCommand(br);
            }
        }

        internal void binary_write(BinaryWriter bw)
        {
            condition.binary_write(bw);
            bw.Write(span);
            // The count is written before the commands so the reading constructor can size list
            // before reading them.
            int i = list.Length;
            bw.Write(i);
            for (int ii = 0; ii < i; ++ii)
            {
                list[ii].binary_write(bw);
            }
        }

        public void DigestParameters()
        {
            foreach (var cmd in list)
            {
                cmd.DigestParameters();
            }
        }
    }
}

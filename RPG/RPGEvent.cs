/*
 * Loads and saves common events, their command lists and the move commands nested in them, and
 * converts each command's arguments between two forms. On disk a command keeps its arguments in
 * one list per value kind, plus a types array that says, for each argument position, which list
 * the next value comes from. DigestParameters walks types and pulls values from those lists into
 * the ordered parameters array. ReverseDigest goes the other way, rebuilding the lists and types
 * from parameters before a write. CommonEvent.DigestParameters runs this conversion over every
 * command.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RPG {
    /// <summary>
    /// A named event with a trigger, a switch id and a list of commands. The field initializer
    /// gives a fresh instance one empty command, which binary_read replaces entirely.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class CommonEvent : IBinarizable {
        public int id;
        public int trigger;
        public string name = "";
        public int switch_id = 1;
        public EventCommand[] list = new EventCommand[] { new EventCommand() };

        public CommonEvent(BinaryReader br) {
            binary_read(br);
        }

        public void binary_read(BinaryReader br) {
            id = br.ReadInt32();
            name = br.ReadString();
            trigger = br.ReadInt32();
            switch_id = br.ReadInt32();
            // The command list is a count followed by that many command records, each of variable
            // length, so commands can only be read in sequence.
            int length = br.ReadInt32();
            list = new EventCommand[length];
            for (int i = 0; i < length; i++) {
                list[i] = new EventCommand(br);
            }
        }

        public CommonEvent() {
        }

        /// <summary>
        /// Reads a count and then that many events; each event uses up its full command list before
        /// the next begins.
        /// </summary>
        public static CommonEvent[] LoadArray(BinaryReader br) {
            int length = br.ReadInt32();
            CommonEvent[] objects = new CommonEvent[length];
            for (int i = 0; i < length; i++) {
                objects[i] = new CommonEvent(br);
            }
            return objects;
        }

        public void binary_write(BinaryWriter bw) {
            bw.Write(id);
            bw.Write(name);
            bw.Write(trigger);
            bw.Write(switch_id);
            int length = list.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++) {
                list[i].binary_write(bw);
            }
        }

        /// <summary>
        /// Commands whose types array is null end with an empty parameters array.
        /// </summary>
        public void DigestParameters() {
            foreach (EventCommand e in list)
                e.DigestParameters();
        }
    }

    /// <summary>
    /// A single event command: its code and indent, with its arguments split across typed lists.
    /// After binary_read the lists are filled but parameters is still empty, so callers need
    /// DigestParameters to get the ordered arguments.
    /// </summary>
    public class EventCommand : IBinarizable {
        public int code;
        public int indent;

        public List<int> ints;
        public List<long> int64s;

        public List<string> strings;

        public List<bool> bools;

        public List<SE> sEs;
        public List<BGM> bGMs;
        public List<BGS> bGSs;
        public List<ME> mEs;
        public List<MoveCommand> moveCommands;
        public List<MoveRoute> moveRoutes;
        public List<string[]> arrays;
        public List<MyColor> colors;
        public List<MyTone> tones;

        /// <summary>
        /// One entry per argument, in argument order, naming its source list: 0 int, 1 long, 2
        /// string, 3 bool, 4 SE, 5 BGM, 6 MoveCommand, 7 MoveRoute, 8 string array, 9 ME, 10 BGS,
        /// 11 MyColor, 12 MyTone.
        /// </summary>
        public int[] types;

        /// <summary>
        /// The ordered argument values built by DigestParameters; ReverseDigest reads this array to
        /// rebuild the typed lists and types.
        /// </summary>
        public object[] parameters = new object[0];

        public EventCommand() {
        }

        public EventCommand(BinaryReader br) {
            binary_read(br);
        }

        public void binary_read(BinaryReader br) {
            code = br.ReadInt32();
            indent = br.ReadInt32();
            // Each section is a count followed by that many values. The sections come in a fixed
            // order: ints, longs, strings, bools, SE, BGM, BGS, ME, move commands, move routes,
            // string arrays, colours, tones, then types. This order does not follow the type-code
            // numbering, so binary_write must list them in exactly this sequence.
            int length = br.ReadInt32();
            ints = new List<int>();
            for (int i = 0; i < length; i++) {
                ints.Add(br.ReadInt32());
            }
            length = br.ReadInt32();
            int64s = new List<long>();
            for (int i = 0; i < length; i++) {
                int64s.Add(br.ReadInt64());
            }
            length = br.ReadInt32();
            strings = new List<string>();
            for (int i = 0; i < length; i++) {
                strings.Add(br.ReadString());
            }
            length = br.ReadInt32();
            bools = new List<bool>();
            for (int i = 0; i < length; i++) {
                bools.Add(br.ReadBoolean());
            }
            length = br.ReadInt32();
            sEs = new List<SE>();
            for (int i = 0; i < length; i++) {
                sEs.Add(new SE(br));
            }
            length = br.ReadInt32();
            bGMs = new List<BGM>();
            for (int i = 0; i < length; i++) {
                bGMs.Add(new BGM(br));
            }
            length = br.ReadInt32();
            bGSs = new List<BGS>();
            for (int i = 0; i < length; i++) {
                bGSs.Add(new BGS(br));
            }
            length = br.ReadInt32();
            mEs = new List<ME>();
            for (int i = 0; i < length; i++) {
                mEs.Add(new ME(br));
            }
            length = br.ReadInt32();
            moveCommands = new List<MoveCommand>();
            for (int i = 0; i < length; i++) {
                moveCommands.Add(new MoveCommand(br));
            }
            length = br.ReadInt32();
            moveRoutes = new List<MoveRoute>();
            for (int i = 0; i < length; i++) {
                moveRoutes.Add(new MoveRoute(br));
            }
            // String arrays are nested: an outer count, then for each array its own length and
            // strings, so an empty array still takes its zero length.
            length = br.ReadInt32();
            arrays = new List<string[]>();
            for (int i = 0; i < length; i++) {
                int length2 = br.ReadInt32();
                string[] array = new string[length2];
                for (int j=0; j<length2; j++) {
                    array[j] = br.ReadString();
                }
                arrays.Add(array);
            }
            length = br.ReadInt32();
            colors = new List<MyColor>();
            for (int i = 0; i < length; i++) {
                colors.Add(new MyColor(br));
            }
            length = br.ReadInt32();
            tones = new List<MyTone>();
            for (int i = 0; i < length; i++) {
                tones.Add(new MyTone(br));
            }
            length = br.ReadInt32();
            types = new int[length];
            for (int i = 0; i < types.Length; i++) {
                types[i] = br.ReadInt32();
            }
        }

        /// <summary>
        /// Needs every list and types to be non-null. That holds after binary_read or
        /// ReverseDigest, but not for a command built with the parameterless constructor.
        /// </summary>
        public void binary_write(BinaryWriter bw) {
            bw.Write(code);
            bw.Write(indent);
            bw.Write(ints.Count);
            for (int i = 0; i < ints.Count; i++) {
                bw.Write(ints[i]);
            }
            bw.Write(int64s.Count);
            for (int i = 0; i < int64s.Count; i++) {
                bw.Write(int64s[i]);
            }
            bw.Write(strings.Count);
            for (int i = 0; i < strings.Count; i++) {
                bw.Write(strings[i]);
            }
            bw.Write(bools.Count);
            for (int i = 0; i < bools.Count; i++) {
                bw.Write(bools[i]);
            }
            bw.Write(sEs.Count);
            for (int i = 0; i < sEs.Count; i++) {
                sEs[i].binary_write(bw);
            }
            bw.Write(bGMs.Count);
            for (int i = 0; i < bGMs.Count; i++) {
                bGMs[i].binary_write(bw);
            }
            bw.Write(bGSs.Count);
            for (int i = 0; i < bGSs.Count; i++) {
                bGSs[i].binary_write(bw);
            }
            bw.Write(mEs.Count);
            for (int i = 0; i < mEs.Count; i++) {
                mEs[i].binary_write(bw);
            }
            bw.Write(moveCommands.Count);
            for (int i = 0; i < moveCommands.Count; i++) {
                moveCommands[i].binary_write(bw);
            }
            bw.Write(moveRoutes.Count);
            for (int i = 0; i < moveRoutes.Count; i++) {
                moveRoutes[i].binary_write(bw);
            }
            bw.Write(arrays.Count);
            for (int i = 0; i < arrays.Count; i++) {
                bw.Write(arrays[i].Length);
                for (int j = 0; j < arrays[i].Length; j++) {
                    bw.Write(arrays[i][j]);
                }
            }
            bw.Write(colors.Count);
            for (int i = 0; i < colors.Count; i++) {
                colors[i].binary_write(bw);
            }
            bw.Write(tones.Count);
            for (int i = 0; i < tones.Count; i++) {
                tones[i].binary_write(bw);
            }
            bw.Write(types.Length);
            for (int i = 0; i < types.Length; i++) {
                bw.Write(types[i]);
            }
        }

        /// <summary>
        /// Returns the first element and moves it to the back of the list. When types names each
        /// element of a list exactly once, the list ends up in its original order, so digesting
        /// again gives the same parameters. An empty list makes list[0] throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private T rotate<T>(List<T> list, bool front_to_back) {
            T o = list[0];
            list.RemoveAt(0);
            list.Add(o);
            return o;
        }

        public void DigestParameters() {
            List<object> p = new List<object>();
            // A command with no types array, such as one from the parameterless constructor, gets
            // an empty parameters array.
            if (types != null) {
                // Example: types [0, 2, 0] with ints [5, 7] and strings ["a"] gives parameters [5,
                // "a", 7]. ints becomes [7, 5] after the first take and [5, 7] after the second,
                // and strings stays ["a"].
                for (int i = 0; i < types.Length; i++) {
                    // Codes outside 0 to 12 match no case and add nothing, so parameters can then
                    // be shorter than types.
                    switch (types[i]) {
                        case 0:
                            p.Add(rotate<int>(ints, true));
                            break;
                        case 1:
                            p.Add(rotate<long>(int64s, true));
                            break;
                        case 2:
                            p.Add(rotate<string>(strings, true));
                            break;
                        case 3:
                            p.Add(rotate<bool>(bools, true));
                            break;
                        case 4:
                            p.Add(rotate<SE>(sEs, true));
                            break;
                        case 5:
                            p.Add(rotate<BGM>(bGMs, true));
                            break;
                        case 6:
                            p.Add(rotate<MoveCommand>(moveCommands, true));
                            break;
                        case 7:
                            // A nested move route is digested as it is taken, so its own commands
                            // also get ordered parameters.
                            MoveRoute mv = rotate<MoveRoute>(moveRoutes, true);
                            mv.DigestParameters();
                            p.Add(mv);
                            break;
                        case 8:
                            p.Add(rotate<string[]>(arrays, true));
                            break;
                        case 9:
                            p.Add(rotate<ME>(mEs, true));
                            break;
                        case 10:
                            p.Add(rotate<BGS>(bGSs, true));
                            break;
                        case 11:
                            p.Add(rotate<MyColor>(colors, true));
                            break;
                        case 12:
                            p.Add(rotate<MyTone>(tones, true));
                            break;
                    }
                }
            }
            // Replaces any earlier parameters array; the typed lists keep their values, so the
            // digest can be run again.
            parameters = p.ToArray();
        }

        /// <summary>
        /// Supports only int, long, string and string[] values; any other value, including bool,
        /// SE, BGM or null, throws NotSupportedException.
        /// </summary>
        public void ReverseDigest() {
            // All lists are replaced before the loop, so values from binary_read are dropped. If
            // an unsupported value throws partway, the lists are filled only up to that argument
            // and the rest of types stays 0.
            types = new int[parameters.Length];
            ints = new List<int>();
            int64s = new List<long>();
            strings = new List<string>();
            bools = new List<bool>();
            sEs = new List<SE>();
            bGMs = new List<BGM>();
            moveCommands = new List<MoveCommand>();
            moveRoutes = new List<MoveRoute>();
            arrays = new List<string[]>();
            mEs = new List<ME>();
            bGSs = new List<BGS>();
            colors = new List<MyColor>();
            tones = new List<MyTone>();
            int i = 0;
            foreach (object o in parameters) {
                // Example: parameters [3, "x", 9L] gives ints [3], strings ["x"], int64s [9] and
                // types [0, 2, 1], which DigestParameters turns back into the same sequence.
                if (o is int) {
                    ints.Add((int)o);
                    types[i] = 0;
                } else if (o is long) {
                    int64s.Add((long)o);
                    types[i] = 1;
                } else if (o is string) {
                    strings.Add((string)o);
                    types[i] = 2;
                } else if (o is string[]) {
                    arrays.Add((string[])o);
                    types[i] = 8;
                } else {
                    throw new NotSupportedException("Please implement method as needed");
                }
                i++;
            }
        }
    }

    /// <summary>
    /// A movement command using the same split-argument scheme as EventCommand, but with no indent
    /// and only type codes 0 to 7. It can hold further move commands and move routes, which are
    /// read and written recursively in place.
    /// </summary>
    [Serializable]
    public class MoveCommand : IBinarizable {
        public int code;

        public List<int> ints;
        public List<long> int64s;

        public List<string> strings;

        public List<bool> bools;

        public List<SE> sEs;
        public List<BGM> bGMs;
        public List<MoveCommand> moveCommands;
        public List<MoveRoute> moveRoutes;

        public int[] types;

        /// <summary>
        /// Takes values the same way as EventCommand: it returns the head and appends it again, so
        /// the list keeps its contents and an empty list throws.
        /// </summary>
        private T rotate<T>(List<T> list, bool front_to_back) {
            T o = list[0];
            list.RemoveAt(0);
            list.Add(o);
            return o;
        }

        public object[] parameters = new object[0];


        public MoveCommand(BinaryReader br) {
            binary_read(br);
        }

        public void binary_read(BinaryReader br) {
            code = br.ReadInt32();
            // Sections come in the order ints, longs, strings, bools, SE, BGM, nested move
            // commands, move routes, then types, each as a count and its values; binary_write
            // keeps this order.
            int length = br.ReadInt32();
            ints = new List<int>();
            for (int i = 0; i < length; i++) {
                ints.Add(br.ReadInt32());
            }
            length = br.ReadInt32();
            int64s = new List<long>();
            for (int i = 0; i < length; i++) {
                int64s.Add(br.ReadInt64());
            }
            length = br.ReadInt32();
            strings = new List<string>();
            for (int i = 0; i < length; i++) {
                strings.Add(br.ReadString());
            }
            length = br.ReadInt32();
            bools = new List<bool>();
            for (int i = 0; i < length; i++) {
                bools.Add(br.ReadBoolean());
            }
            length = br.ReadInt32();
            sEs = new List<SE>();
            for (int i = 0; i < length; i++) {
                sEs.Add(new SE(br));
            }
            length = br.ReadInt32();
            bGMs = new List<BGM>();
            for (int i = 0; i < length; i++) {
                bGMs.Add(new BGM(br));
            }
            length = br.ReadInt32();
            moveCommands = new List<MoveCommand>();
            for (int i = 0; i < length; i++) {
                // Nested move commands are read by recursion into this same method, so each one
                // uses up its whole record before the next section starts.
                moveCommands.Add(new MoveCommand(br));
            }
            length = br.ReadInt32();
            moveRoutes = new List<MoveRoute>();
            for (int i = 0; i < length; i++) {
                moveRoutes.Add(new MoveRoute(br));
            }
            length = br.ReadInt32();
            types = new int[length];
            for (int i = 0; i < types.Length; i++) {
                types[i] = br.ReadInt32();
            }
        }

        public MoveCommand() {
        }

        public void binary_write(BinaryWriter bw) {
            bw.Write(code);
            bw.Write(ints.Count);
            for (int i = 0; i < ints.Count; i++) {
                bw.Write(ints[i]);
            }
            bw.Write(int64s.Count);
            for (int i = 0; i < int64s.Count; i++) {
                bw.Write(int64s[i]);
            }
            bw.Write(strings.Count);
            for (int i = 0; i < strings.Count; i++) {
                bw.Write(strings[i]);
            }
            bw.Write(bools.Count);
            for (int i = 0; i < bools.Count; i++) {
                bw.Write(bools[i]);
            }
            bw.Write(sEs.Count);
            for (int i = 0; i < sEs.Count; i++) {
                sEs[i].binary_write(bw);
            }
            bw.Write(bGMs.Count);
            for (int i = 0; i < bGMs.Count; i++) {
                bGMs[i].binary_write(bw);
            }
            bw.Write(moveCommands.Count);
            for (int i = 0; i < moveCommands.Count; i++) {
                moveCommands[i].binary_write(bw);
            }
            bw.Write(moveRoutes.Count);
            for (int i = 0; i < moveRoutes.Count; i++) {
                moveRoutes[i].binary_write(bw);
            }
            bw.Write(types.Length);
            for (int i = 0; i < types.Length; i++) {
                bw.Write(types[i]);
            }
        }

        /// <summary>
        /// Builds parameters from types as EventCommand does, but only for codes 0 to 7. Higher
        /// codes add nothing, and a null types leaves parameters empty.
        /// </summary>
        public void DigestParameters() {
            List<object> p = new List<object>();
            if (types != null) {
                for (int i = 0; i < types.Length; i++) {
                    switch (types[i]) {
                        case 0:
                            p.Add(rotate<int>(ints, true));
                            break;
                        case 1:
                            p.Add(rotate<long>(int64s, true));
                            break;
                        case 2:
                            p.Add(rotate<string>(strings, true));
                            break;
                        case 3:
                            p.Add(rotate<bool>(bools, true));
                            break;
                        case 4:
                            p.Add(rotate<SE>(sEs, true));
                            break;
                        case 5:
                            p.Add(rotate<BGM>(bGMs, true));
                            break;
                        case 6:
                            p.Add(rotate<MoveCommand>(moveCommands, true));
                            break;
                        case 7:
                            // Move routes are digested as they are taken. Nested move commands are
                            // added without their own DigestParameters call, so their parameters
                            // stay as they were.
                            MoveRoute mv = rotate<MoveRoute>(moveRoutes, true);
                            mv.DigestParameters();
                            p.Add(mv);
                            break;
                    }
                }
            }
            parameters = p.ToArray();
        }

        /// <summary>
        /// Works on a copy of parameters and accepts only int, long and string. String arrays and
        /// every other value throw NotSupportedException, leaving the lists rebuilt only up to that
        /// argument.
        /// </summary>
        public void ReverseDigest() {
            List<object> p = new List<object>(parameters);
            types = new int[p.Count];
            ints = new List<int>();
            int64s = new List<long>();
            strings = new List<string>();
            bools = new List<bool>();
            sEs = new List<SE>();
            bGMs = new List<BGM>();
            moveCommands = new List<MoveCommand>();
            moveRoutes = new List<MoveRoute>();
            int i = 0;
            // Example: parameters [4, "up"] gives ints [4], strings ["up"] and types [0, 2].
            foreach (object o in p) {
                if (o is int) {
                    ints.Add((int)o);
                    types[i] = 0;
                } else if (o is long) {
                    int64s.Add((long)o);
                    types[i] = 1;
                } else if (o is string) {
                    strings.Add((string)o);
                    types[i] = 2;
                } else {
                    throw new NotSupportedException("Please implement method as needed");
                }
                i++;
            }
        }
    }
}

/*
 * Comparison functions for sorting lists. Most of them order ids or objects by their priority
 * field and return the sign that CompareTo gives. The id-based ones look the id up in a global
 * data table. Some index that table by the id as passed and others by id minus one, so callers
 * must pass ids in the base each method expects.
 */
using System;
using ProjectOne;
using RPG;

namespace ProjectOne
{
    static class Comparers
    {
        public static int dateTimeCompare(DateTimeOffset a, DateTimeOffset b)
        {
            // The arguments are swapped, so later times sort first.
            return b.CompareTo(a);
        }
        public static int EnemyIdPriorityOp(int a, int b)
        {
            // The id is used as the index directly, with no minus one, and the four methods below
            // work the same way.
            int res = Globals.data_enemies[a].priority.CompareTo(Globals.data_enemies[b].priority);
            return res;
        }
        public static int ItemIdPriorityOp(int a, int b)
        {
            int res = Globals.data_items[a].priority.CompareTo(Globals.data_items[b].priority);
            return res;
        }
        public static int ArmorIdPriorityOp(int a, int b)
        {
            int res = Globals.data_armors[a].priority.CompareTo(Globals.data_armors[b].priority);
            return res;
        }
        public static int WeaponIdPriorityOp(int a, int b)
        {
            int res = Globals.data_weapons[a].priority.CompareTo(Globals.data_weapons[b].priority);
            return res;
        }
        public static int SkillIdPriorityOp(int a, int b)
        {
            int res = Globals.data_skills[a].priority.CompareTo(Globals.data_skills[b].priority);
            return res;
        }

        public static int AreaIdSorter(Area a, Area b)
        {
            return a.id.CompareTo(b.id);
        }
        public static int skillPriorityComparer(int a, int b)
        {
            // Ids here are one-based: id 1 reads data_skills[0].
            int res = Globals.data_skills[a - 1].priority.CompareTo(Globals.data_skills[b - 1].priority);
            return res;
        }
        public static int skillPriorityComparer(Skill a, Skill b)
        {
            int res = a.priority.CompareTo(b.priority);
            // Equal priorities fall back to the name, so ties still sort in a fixed order.
            if (res == 0)
                res = a.name.CompareTo(b.name);
            return res;
        }
        public static int stateComparer(int a, int b)
        {
            var s_a = Globals.data_states[a - 1];
            var s_b = Globals.data_states[b - 1];
            if (s_a.priority != s_b.priority)
            {
                // Swapped, so a higher priority comes first. Equal priorities go by state id
                // ascending; for example, ids 3 and 5 put 3 first.
                return s_b.priority.CompareTo(s_a.priority);
            }
            else
            {
                return a.CompareTo(b);
            }
        }
        public static int itemPriorityComparer(BaseItem a, BaseItem b)
        {
            int res = a.priority.CompareTo(b.priority);
            return res;
        }
        public static int skillMenuComparer(Skill a, Skill b)
        {
            // When both skills share the same menu_ok value they sort by priority; otherwise the
            // menu_ok skill goes first.
            if ((a.menu_ok && b.menu_ok)
                || (!a.menu_ok && !b.menu_ok))
            {
                return a.priority.CompareTo(b.priority);
            }
            if (a.menu_ok)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        public static int QuestStepsComparer(Quest_Step a, Quest_Step b)
        {
            return a.priority.CompareTo(b.priority);
        }

        public static int shopPriorityComparer(int[] a, int[] b)
        {
            BaseItem a_item;
            // a[0] selects the table (0 items, 1 weapons, 2 armors, 3 skills) and a[1] is a
            // one-based id; for example, {2, 4} reads data_armors[3].
            switch (a[0])
            {
                case 0:
                    a_item = Globals.data_items[a[1] - 1];
                    break;
                case 1:
                    a_item = Globals.data_weapons[a[1] - 1];
                    break;
                case 2:
                    a_item = Globals.data_armors[a[1] - 1];
                    break;
                case 3:
                    a_item = Globals.data_skills[a[1] - 1];
                    break;
                default:
                    a_item = null;
                    break;
            }
            BaseItem b_item;
            switch (b[0])
            {
                case 0:
                    b_item = Globals.data_items[b[1] - 1];
                    break;
                case 1:
                    b_item = Globals.data_weapons[b[1] - 1];
                    break;
                case 2:
                    b_item = Globals.data_armors[b[1] - 1];
                    break;
                case 3:
                    b_item = Globals.data_skills[b[1] - 1];
                    break;
                default:
                    b_item = null;
                    break;
            }
            int res = a_item.priority.CompareTo(b_item.priority);
            return res;
        }
    }
}

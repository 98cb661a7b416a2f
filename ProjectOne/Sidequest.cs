/*
 * Defines sidequests. Each objective turns its type and target into localized text and reads live
 * progress from the party (kill counts, inventory or explored areas), capped at its required
 * count. A Game_Sidequest bundles objectives and rewards, and quests can be chained into a linked
 * list where each link's level is one above its parent's. A quest is enabled only while the
 * party's quest level for it equals its level minus one, and getCompletion combines its objectives
 * into one fraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RPG;

namespace ProjectOne
{
    internal class Sidequest_Objective
    {
        internal enum Objective_Type { kill_tag, kill, item, weapon, armor , explore }
        internal Objective_Type type;
        /// <summary>
        /// For kill_tag and explore, target indexes data_tags or data_mapinfo directly. For kill,
        /// item, weapon and armor, it is a 1-based database id.
        /// </summary>
        internal int target;
        internal int count;

        internal Sidequest_Objective( Objective_Type type , int target , int count) { this.type = type; this.target = target; this.count = count; }



        public override string ToString()
        {
            string descr = "";

            switch (type)
            {
                case Objective_Type.kill_tag:
                    // The tag is translated through Vocab.tagdic when a translation exists;
                    // otherwise the raw tag string is shown.
                    string tag = Globals.data_tags[target];
                    if (Vocab.tagdic.ContainsKey(tag)) tag = Vocab.tagdic[tag];
                    tag = tag.pluralize(count);
                    descr = String.Format(Vocab.quest_defeat, count, tag);
                    break;

                case Objective_Type.kill:
                    descr = String.Format(Vocab.quest_defeat, count, Globals.data_enemies[target-1].loc_name.pluralize(count));
                    break;

                case Objective_Type.item:
                    descr = String.Format(Vocab.quest_recover, count, Globals.data_items[target-1].loc_name.pluralize(count));
                    break;

                case Objective_Type.weapon:
                    descr = String.Format(Vocab.quest_recover, count, Globals.data_weapons[target - 1].loc_name.pluralize(count));
                    break;

                case Objective_Type.armor:
                    descr = String.Format(Vocab.quest_recover, count, Globals.data_armors[target - 1].loc_name.pluralize(count));
                    break;

                case Objective_Type.explore:
                    descr = String.Format(Vocab.quest_discover, Globals.data_mapinfo[target].name);
                    break;
            }

            return descr;
        }


        internal string CompletionString()
        {
            return done.ToString() + "/" + count.ToString();
        }

        /// <summary>
        /// Uses done, which is capped at count, so the result stays at most 1. With count 0, the
        /// float division gives NaN.
        /// </summary>
        internal float RelativeCompletion()
        {
            return ((float)done / (float)count);
        }

        internal int done
        {
            get
            {
                int val = 0;
                switch (type)
                {
                    case Objective_Type.kill:
                        // Kills are looked up by the enemy's name, not its loc_name, while
                        // kill_tag looks up the tag string itself.
                        val = Globals.game_party.unlocks.get_kills(Globals.data_enemies[target-1].name);
                        break;

                    case Objective_Type.kill_tag:
                        val = Globals.game_party.unlocks.get_kills(Globals.data_tags[target]);
                        break;

                    case Objective_Type.item:
                        // Inventory dictionaries are keyed by the id itself, with no 1-based
                        // adjustment, and a missing key counts as 0.
                        val = Globals.game_party._items.ContainsKey(target) ? Globals.game_party._items[target] : 0;
                        break;

                    case Objective_Type.weapon:
                        val = Globals.game_party._weapons.ContainsKey(target) ? Globals.game_party._weapons[target] : 0;
                        break;

                    case Objective_Type.armor:
                        val = Globals.game_party._armors.ContainsKey(target) ? Globals.game_party._armors[target] : 0;
                        break;

                    case Objective_Type.explore:
                        val = Globals.game_party.unlocks.areas[target] ? 1 : 0 ;
                        break;

                    default:
                        val = 0;
                        break;
                }
                // The cap hides overshoot: holding 7 of 5 required items reports 5.
                return Math.Min(val, count);
            }
        }
    }
    internal struct Sidequest_Reward
    {
        internal enum RewardType { gold, item, weapon, armor }
        internal RewardType type;
        internal int count;
        internal int id;
        internal int icon_id;

        internal Sidequest_Reward(RewardType type, int id,int icon_id, int count)
        {
            this.type = type;
            this.count = count;
            this.id = id;
            this.icon_id = icon_id;
        }
    }
    
    
    internal class Game_Sidequest
    {
        bool active = false;
        public bool completed = false;
        public List<Sidequest_Objective> goals;
        public List<Sidequest_Reward> rewards;

        public Game_Sidequest child;
        public Game_Sidequest parent;

        int _id = 1;

        public int level = 1;

        public string description;
        public string description_loc;

        static int progressive_id;

        public Game_Sidequest() { _id = progressive_id++; }
        public Game_Sidequest(string eng_name , string description , List<Sidequest_Objective> goals , List<Sidequest_Reward> rewards) : base()
        {
            this.goals = goals;
            this.rewards = rewards;
            this.description = eng_name;
            description_loc = description;
        }
        
        
        /// <summary>
        /// Completion is weighted by count, not averaged per objective: goals at 3 of 5 and 1 of 1
        /// give 4 of 6, about 0.67. A completed quest reports 1 and a disabled one reports 0,
        /// without reading any progress.
        /// </summary>
        public float getCompletion()
        {
            if (completed)
            {
                return 1f;
            }
            else if (!this.isEnabled)
            {
                return 0f;
            }
            else
            {
                int goals = 0;
                int completion = 0;
                foreach (Sidequest_Objective o in this.goals)
                {
                    goals += o.count;
                    completion += o.done;
                }
                return Math.Min((float)completion / (float)goals , 1f);
            }

        }

        /// <summary>
        /// Walks to the end of the chain recursively, so each new quest is attached after the last
        /// one. Example: A at level 1 chains B, giving B level 2; chaining C onto A then reaches B
        /// and gives C level 3.
        /// </summary>
        public void Chain(Game_Sidequest sq)
        {
            if (this.child == null)
            {
                sq.level = level + 1;
                sq.parent = this;
                this.child = sq;
                return;
            }
            else
            {
                this.child.Chain(sq);
            }

        }

        /// <summary>
        /// A quest at level 3 is enabled only while get_quest_level returns 2 for it.
        /// </summary>
        public bool isEnabled
        {
            get
            {
                return this.level - 1 == Globals.game_party.unlocks.get_quest_level(this);
            }
        }

    }
}

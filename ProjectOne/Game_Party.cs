/*
 * Holds the player's party state: member actor ids, followers, inventory counts, gold, quest logs,
 * sidequest progress and stats, and serializes it all to a binary stream. The actor list is the
 * hub: member, sprite, leader-bonus, experience and follower logic all index into
 * Globals.game_actors through it, and slot 0 is treated as the leader. Inventory is three
 * id-to-count maps kept in step with the unlock counters whenever items are gained. Followers
 * trail the player by replaying a queue of moves, where update_move runs the queued steps and then
 * pushes the player's newest move onto the front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectOne;
using System.IO;
using RPG;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
namespace ProjectOne
{
    /// <summary>
    /// Party of actors on the left side; Game_Follower is registered for XML serialization of the
    /// followers list.
    /// </summary>
    [XmlInclude(typeof(Game_Follower))]
	public class Game_Party : Game_Unit,IBinarizable
	{
		public override Side side
		{
			get
			{
				return Side.Left;
			}
		}
		/// <summary>
		/// Lifetime statistics (gold earned and spent, steps), kept separately from the working
		/// counters below.
		/// </summary>
		public Party_Stats stats = new Party_Stats();
        public Party_Unlocks unlocks = new Party_Unlocks();
        public List<Quest_Log> quest_logs = new List<Quest_Log>();
        public List<Game_Follower> followers;
        /// <summary>
        /// One completion value per entry of Globals.game_sidequests, in the same order; rebuilt by
        /// update_sidequest_state.
        /// </summary>
        public List<float> sidequest_state = new List<float>();
        /// <summary>
        /// Previous snapshot of sidequest_state, padded with zeros so the two lists can be compared
        /// index by index.
        /// </summary>
        public List<float> old_sidequest_state = new List<float>();
		public int gold;            // gold
		public int steps;								// number of steps
		public int last_item_id;								// last used item ID
		public int last_actor_index;							// last actor ID
		public int last_target_index;							// last target ID
		public List<int> actors;							// actors in party
		/// <summary>
		/// Keys are 1-based item ids (lookups into Globals.data_items use id - 1); values are owned
		/// counts, clamped to 0..999 by gain_item.
		/// </summary>
		public SDictionary<int,int> _items;						// possedute oggetti
		public SDictionary<int,int> _weapons;					// weapone possedute
		public SDictionary<int,int> _armors;						// armatura posseduta
        /// <summary>
        /// Upper bound applied by gain_gold; the lower bound is 0.
        /// </summary>
        public int max_gold = int.MaxValue;
        /// <summary>
        /// Pending moves for followers: entry i is the next step follower i will replay; null means
        /// no move pending.
        /// </summary>
        public List<Game_MoveListElement> move_list;
        private bool tempo_scaduto = false;
        /// <summary>
        /// Cap enforced by add_actor; extra ids are silently ignored.
        /// </summary>
        public static int MAX_MEMBERS = 5;

        public Game_Party()
        {
            initialize();
        }
		
        /// <summary>
        /// Must read fields in exactly the order binary_write writes them. initialize runs first so
        /// anything the stream does not overwrite starts from defaults. Each object list is stored
        /// as a count followed by, per element, a presence flag and then the element, so null
        /// entries survive a round trip.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            initialize();
            stats = new Party_Stats(br);
            unlocks = new Party_Unlocks(br);
            int count = br.ReadInt32();
            followers = new List<Game_Follower>(count);
            for (int i = 0; i < count; i++)
            {

                if (br.ReadBoolean())
                {
                    Game_Follower gb = new Game_Follower();
                    gb.binary_read(br);
                    followers.Add(gb);
                }
                else
                    followers.Add(null);
            }
            count = br.ReadInt32();
            quest_logs = new List<Quest_Log>(count);
            for (int i = 0; i < count; i++)
            {
                if (br.ReadBoolean())
                {
                    Quest_Log qb = new Quest_Log();
                    qb.binary_read(br);
                    quest_logs.Add(qb);
                }
                else
                    quest_logs.Add(null);
            }
            sidequest_state = br.ReadListSingle();
            old_sidequest_state = br.ReadListSingle();
            gold = br.ReadInt32();
            steps = br.ReadInt32();
            last_item_id = br.ReadInt32();
            last_actor_index = br.ReadInt32();
            last_target_index = br.ReadInt32();
            actors = br.ReadListInt32();
            _items = br.ReadDictionaryInt32Int32();
            _weapons = br.ReadDictionaryInt32Int32();
            _armors = br.ReadDictionaryInt32Int32();
            count = br.ReadInt32();
            move_list = new List<Game_MoveListElement>(count);
            for (int i = 0; i < count; i++)
            {
                if (br.ReadBoolean())
                {
                    Game_MoveListElement mb = new Game_MoveListElement();
                    mb.binary_read(br);
                    move_list.Add(mb);
                }
                else
                    move_list.Add(null);
            }
        }

        /// <summary>
        /// Field order here is the save format; any change must be mirrored in binary_read or old
        /// saves will be misread.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            stats.binary_write(bw);
            unlocks.binary_write(bw);
            followers.binary_write(bw);
            quest_logs.binary_write(bw);
            sidequest_state.binary_write(bw);
            old_sidequest_state.binary_write(bw);
            bw.Write(gold);
            bw.Write(steps);
            bw.Write(last_item_id);
            bw.Write(last_actor_index);
            bw.Write(last_target_index);
            actors.binary_write(bw);
            _items.binary_write(bw);
            _weapons.binary_write(bw);
            _armors.binary_write(bw);
            move_list.binary_write(bw);
        }

		// initialize
		public override void initialize()
		{
			gold = 0;
			steps = 0;// number of steps
			last_item_id = 0;// last used item ID
			last_actor_index = 0;// last actor ID
			last_target_index = 0;
			actors = new List<int>();// actors in this party
			_items = new SDictionary<int,int>();// possessed items/number
			_weapons = new SDictionary<int,int>();// possessed items/number
			_armors = new SDictionary<int,int>();// possessed items/number
            followers = new List<Game_Follower>(3);
            move_list = new List<Game_MoveListElement>(3);
		}

		// get actor index i (custom added)
		public Game_Actor actor(int i)
		{
			if(i < actors.Count)
				return Globals.game_actors[actors[i]];
			return null;
        }

		/// <summary>
		/// No bounds check; i must be a valid index into actors.
		/// </summary>
		public override Game_Battler member(int i)
		{
			return Globals.game_actors[actors[i]];
        }



        /// <summary>
        /// Actor members come first, in party order, followed by any battlers held by the base
        /// unit, so index i below actors.Count is always actors[i].
        /// </summary>
        public override List<Game_Battler> members()
		{
			List<Game_Battler> ret = actors.Select(id => Globals.game_actors[id]).ToList<Game_Battler>();
			ret.AddRange(base.members());
			return ret;
		}

        /// <summary>
        /// Same ordering as members, so sprite i matches battler i.
        /// </summary>
        internal override List<Sprite_BattleCharacter> sprite_members()
        {
            List<Sprite_BattleCharacter> ret = actors.Select(id => Globals.game_actors[id].sprite).ToList<Sprite_BattleCharacter>();
            ret.AddRange(base.sprite_members());
            return ret;
        }

        // get all possessed items
		internal List<BaseItem> items
		{
			get
			{
                List<BaseItem> list = new List<BaseItem>();
                foreach (int i in _items.Keys)
                    if (_items[i] > 0)
                        list.Add(Globals.data_items[i - 1]);
                foreach (int i in _weapons.Keys)
                    if (_weapons[i] > 0)
                        list.Add(Globals.data_weapons[i - 1]);
                foreach (int i in _armors.Keys)
                    if (_armors[i] > 0)
                        list.Add(Globals.data_armors[i - 1]);
                return list;
			}
		}

		/// <summary>
		/// Copies the starting roster from system data; every member after the first gets a
		/// follower. Requires at least one starting member since actors[0] becomes the party leader
		/// variable. Unlocks are reset to a new record.
		/// </summary>
		public void setup_starting_members()
		{
			actors = new List<int>(Globals.data_system.party_members);
            for(int i = 1; i < actors.Count; i++)
                followers.Add(new Game_Follower(actors[i]));
            Globals.game_variables.party_leader = actors[0];
            unlocks = new Party_Unlocks();
		}

        /// <summary>
        /// Empty party gives an empty string, one member gives that actor's name, and larger
        /// parties format Vocab.PartyName with the leader's name.
        /// </summary>
        public string name
		{
			get
			{
                if (actors.Count == 0)
                    return "";
				else if(actors.Count == 1)
					return members()[0].loc_name;
				else
                    return string.Format(Vocab.PartyName, members()[0].loc_name);
			}
		}

		/// <summary>
		/// Highest level among actors; 0 for an empty party.
		/// </summary>
		public override int max_level
		{
			get
			{
				int max = 0;
				foreach (var i in actors)
				{
					Game_Actor actor = Globals.game_actors[i];
					if(max < actor.level)
						max = actor.level;
				}
				return max;
			}
		}

        /// <summary>
        /// Sums each level divided by the member count; e.g. levels 4 and 7 give 2 + 3.5 = 5.5.
        /// Returns 0 for an empty party.
        /// </summary>
        public float avg_level
        {
            get
            {
                float av = 0;
                foreach (var i in actors)
                {
                    Game_Actor actor = Globals.game_actors[i];
                    av += ((float)actor.level)/((float)actors.Count);
                }
                return av;
            }
        }

        public int min_level
        {
            get
            {
                // Starting value returned unchanged when the party is empty.
                int min = 1000;
                foreach (var i in actors)
                {
                    Game_Actor actor = Globals.game_actors[i];
                    if (min > actor.level)
                        min = actor.level;
                }
                return min;
            }
        }

        /// <summary>
        /// Keeps the prior snapshot, then recomputes completion for every sidequest. Newly added
        /// sidequests get a 0 in the old snapshot so both lists share a length.
        /// </summary>
        public void update_sidequest_state()
        {
            old_sidequest_state = new List<float>(sidequest_state);
            sidequest_state.Clear();
            foreach (var sidequest in Globals.game_sidequests)
            {
                sidequest_state.Add(sidequest.getCompletion());
            }
            while (sidequest_state.Count > old_sidequest_state.Count)
                old_sidequest_state.Add(0);
        }

		/// <summary>
		/// Adds only if below MAX_MEMBERS and not already present. The leader variable is set only
		/// when the party has exactly one member afterward, so later additions never change the
		/// leader.
		/// </summary>
		public void add_actor(int actor_id)
		{
			if((actors.Count < MAX_MEMBERS) && !actors.Contains(actor_id))
			{
				actors.Add(actor_id);
				Globals.game_player.refresh();
			}
            if (actors.Count == 1)
            {
                Globals.game_variables.party_leader = actors[0];
            }
		}

		/// <summary>
		/// The leader variable follows slot 0 after removal, or becomes 0 when the party is empty.
		/// </summary>
		public void remove_actor(int actor_id)
		{
			actors.Remove(actor_id);
			Globals.game_player.refresh();
            if (actors.Count == 0)
                Globals.game_variables.party_leader = 0;
            else
                Globals.game_variables.party_leader = actors[0];
		}
		
		// gain gold
		public void gain_gold(int n)
		{
			gold = Math.Min(Math.Max(gold + n, 0), max_gold);
            if (n > 0)
            {
                if (Globals.scene is Scene_Map)
                {
                    Scene_Map sm = Globals.scene as Scene_Map;
                    sm.show_gold_change(n);
                }
                stats.gold_earned += n;
            }
            else
                stats.gold_spent -= n;
		}
		
		// lose gold
		public void lose_gold(int n)
		{
			gain_gold(-n);
		}
		
		// increase steps
		public void increase_steps()
		{
			// Updates both the working counter and the lifetime statistic on the global party.
			steps += 1;
            Globals.game_party.stats.steps++;
		}
		
		// gets the number of the selected item possessed from the party
		public int item_number(BaseItem item)
		{
			if(item != null)
			{
				if(item.GetType() == typeof(Item))
				{
					if(_items.ContainsKey(item.id))
						return _items[item.id];
				}
				else if(item.GetType() == typeof(Weapon))
				{
					if(_weapons.ContainsKey(item.id))
						return _weapons[item.id];
				}
				else if(item.GetType() == typeof(Armor))
				{
					if(_armors.ContainsKey(item.id))
						return _armors[item.id];
				}
			}
			return 0;
		}
		
		// returns how many instances of selected equipment are compied by actors
		public int equipped_number(BaseItem item)
		{
			if(item != null)
			{
				if(item is Item);
				else
				{
					int num = 0;
					if (item is Weapon)
					{
						for (int i = 0; i < actors.Count; i++)
						{
							if (actor(i).weapon_id == item.id)
								num++;
						}
						return num;
					}
					if (item is Armor)
					{
						for (int i = 0; i < actors.Count; i++)
						{
							Game_Actor a = actor(i);
							if (a.armor1_id == item.id || a.armor2_id == item.id ||
								a.armor3_id == item.id || a.armor4_id == item.id)
								num++;
						}
						return num;
					}
				}
			}
			return 0;
		}
		
		// object possession decision method
		public bool has_item(BaseItem item)
		{
			return has_item(item, false);
		}
		
		// object possession decision method (considering equipment flag)
		public bool has_item(BaseItem item, bool include_equip)
		{
            if (item_number(item) > 0)
                return true;
            if (include_equip)
            {
                foreach (Game_Actor actor in members())
                {
                    if (actor.equips.Contains(item))
                        return true;
                }
            }
            return false;
		}
		
		// gain item
		public void gain_item(BaseItem item, int n)
		{
			gain_item(item, n, false);
        }
		
		// lose item
		public void lose_item(BaseItem item, int n)
		{
			lose_item(item, n, false);
		}
		
		// object gain
		public void gain_item(BaseItem item, int n, bool include_equip)
		{
			int number = item_number(item);
            if (item == null)
                return;
            if (item.GetType() == typeof(Item))
            {
                _items[item.id] = Math.Min(Math.Max(number + n, 0), 999);
                if (n > 0)
                    Globals.game_party.unlocks.items[item.id-1]++;
            }
            else if (item is Weapon)
            {
                _weapons[item.id] = Math.Min(Math.Max(number + n, 0), 999);
                if (n > 0)
                    Globals.game_party.unlocks.weapons[item.id-1]++;
            }
            else if (item is Armor)
            {
                _armors[item.id] = Math.Min(Math.Max(number + n, 0), 999);
                if (n > 0)
                    Globals.game_party.unlocks.armors[item.id-1]++;
            }
            // n becomes the unclamped total; a negative value is the shortfall the inventory could
            // not cover. Example: owning 1 and losing 3 with include_equip gives n = -2, so up to
            // two equipped copies are discarded across members.
            n += number;
			if (include_equip && n < 0)
			{
				foreach (Game_Actor actor in members())
				{
					while (n < 0 && actor.equips.Contains(item))
					{
						actor.discard_equip(item);
						n++;
					}
				}
			}
		}
		
		// lose item
		public void lose_item(BaseItem item, int n, bool include_equip)
		{
			// Losing is gaining a negated amount, so clamping and equipment handling are shared.
			gain_item(item, -n, include_equip);
		}
		
		// consume item
		public void consume_item(BaseItem item)
		{
			// Only consumable Items are used up; weapons, armors and non-consumables are left in
			// the inventory.
			if(item.GetType() == typeof(Item) && (item as Item).consumable)
			{
				lose_item(item, 1);
			}
		}
		
		// object use decision method
		public override bool item_can_use(BaseItem item)
		{
			if(item == null)
				return false;
			if(!(item is Item))
				return false;
			if(item_number(item) == 0)
				return false;
			if((item as Item).for_dead_friend && dead_members.Count == 0)
				return false;
			if(Globals.game_temp.in_battle)
				return (item as Item).battle_ok;
			return (item as Item).menu_ok;
		}
		
		// act decision method
		public bool inputable
		{
			get
			{
				foreach (Game_Actor actor in members())
				{
					if (actor.inputable)
						return true;
				}
				return false;
			}
		}
		
		// process when the player moves the map
		public void on_player_walk()
		{
			// Each member with slip damage loses 1 HP, never dropping below 1, and triggers its
			// own short red flash on the map screen.
			foreach (Game_Actor actor in members())
			{
				if(actor.slip_damage_ratio > 0)
				{
					if(actor.hp > 1)
						actor.hp -= 1;
					Globals.game_map.screen.start_flash(new MyColor(1.0f, 0.0f, 0.0f, 64.0f / 255.0f), 4);
				}
			}
        }

		// reset the status on battle
		public void remove_states_battle()
		{
			foreach (Game_Actor actor in members())
			{
				actor.remove_states_battle();
			}
        }

        /// <summary>
        /// Order matters: bonuses are computed from whoever is in slot 0, so the old leader's bonus
        /// must be removed before the swap and the new one added after. The player's map sprite is
        /// then taken from the new leader's data entry (ids are 1-based).
        /// </summary>
        internal void select_leader(int p)
        {
            remove_leader_bonus();
            int temp = actors[0];
            actors[0] = actors[p];
            actors[p] = temp;
            add_leader_bonus();
            Globals.game_player.character_index = Globals.data_actors[actors[0] - 1].character_index;
            Globals.game_player.character_name = Globals.data_actors[actors[0] - 1].character_name;
        }

        /// <summary>
        /// Leader bonuses are only touched when slot 0 is part of the swap; swapping two non-leader
        /// slots changes no stats.
        /// </summary>
        internal void switch_order(int first, int second)
        {
            if (first == 0 || second == 0)
            {
                remove_leader_bonus();
            }
            int temp = actors[first];
            actors[first] = actors[second];
            actors[second] = temp;
            if (first == 0 || second == 0)
            {
                add_leader_bonus();
                Globals.game_player.character_index = Globals.game_actors[actors[0]].character_index;
                Globals.game_player.character_name = Globals.game_actors[actors[0]].character_name;
                Globals.game_variables.party_leader = actors[0];
            }
        }

        /// <summary>
        /// Applies the leader's bonuses to every member according to that member's position. Each
        /// entry pairs a stat code in element[0] with an amount in element[1]; unknown codes are
        /// ignored. HP and MP keep their previous ratio: at 50/100 HP a +20 max HP bonus gives
        /// round(0.5 * 120) = 60.
        /// </summary>
        internal void add_leader_bonus()
        {
            for (int i = 0; i < actors.Count; i++)
            {
                // Cast relies on members listing actors first, so index i is actors[i].
                Game_Actor act = (Game_Actor)members()[i];
                float old_h_perc = ((float)act.hp )/((float)act.maxhp ), old_m_perc = ((float)act.mp )/((float)act.maxmp );
                List<int[]> bonus = Globals.game_actors[actors[0]].leader_bonuses(act.position);
                foreach (int[] element in bonus)
                {
                    switch (element[0])
                    {
                        case 1:
                            act.maxhp_plus += element[1];
                            act.hp = Math.Min(act.hp, act.maxhp);
                            break;
                        case 2:
                            act.maxmp_plus += element[1];
                            act.mp = Math.Min(act.mp, act.maxmp);
                            break;
                        case 3:
                            act.spi_plus += element[1];
                            break;
                        case 4:
                            act.eva_plus += element[1];
                            break;
                        case 5:
                            act.atk_plus += element[1];
                            break;
                        case 6:
                            act.def_plus += element[1];
                            break;
                        case 7:
                            act.agi_plus += element[1];
                            break;
                        case 8:
                            act.dmg_plus += element[1];
                            break;
                        case 9:
                            act.cri_plus += element[1];
                            break;
                        case 10:
                            act.mdmg_plus += element[1];
                            break;
                        case 11:
                            act.ini_plus += element[1];
                            break;
                        case 12:
                            act.xpbon_plus += element[1];
                            break;
                        case 13:
                            act.res_plus += element[1];
                            break;
                    }
                }
                // Adding 0.5 before truncating rounds the restored value to the nearest whole
                // point.
                act.hp = (int)(old_h_perc * (float)act.maxhp + .5f);
                act.mp = (int)(old_m_perc * (float)act.maxmp + .5f);
            }
        }

        /// <summary>
        /// Exact inverse of add_leader_bonus, using the same leader and positions; it must run
        /// while the leader whose bonus was added is still in slot 0, or the wrong amounts are
        /// subtracted.
        /// </summary>
        internal void remove_leader_bonus()
        {
            
            for (int i = 0; i < actors.Count; i++)
            {
                Game_Actor act = (Game_Actor)members()[i];
                float old_h_perc = ((float)act.hp) / ((float)act.maxhp), old_m_perc = ((float)act.mp) / ((float)act.maxmp);
                List<int[]> bonus = Globals.game_actors[actors[0]].leader_bonuses(act.position);
                foreach (int[] element in bonus)
                {
                    switch (element[0])
                    {
                        case 1:
                            act.maxhp_plus -= element[1];
                            act.hp = Math.Min(act.hp, act.maxhp);
                            break;
                        case 2:
                            act.maxmp_plus -= element[1];
                            act.mp = Math.Min(act.mp, act.maxmp);
                            break;
                        case 3:
                            act.spi_plus -= element[1];
                            break;
                        case 4:
                            act.eva_plus -= element[1];
                            break;
                        case 5:
                            act.atk_plus -= element[1];
                            break;
                        case 6:
                            act.def_plus -= element[1];
                            break;
                        case 7:
                            act.agi_plus -= element[1];
                            break;
                        case 8:
                            act.dmg_plus -= element[1];
                            break;
                        case 9:
                            act.cri_plus -= element[1];
                            break;
                        case 10:
                            act.mdmg_plus -= element[1];
                            break;
                        case 11:
                            act.ini_plus -= element[1];
                            break;
                        case 12:
                            act.xpbon_plus -= element[1];
                            break;
                        case 13:
                            act.res_plus -= element[1];
                            break;
                    }
                }
                act.hp = (int)(old_h_perc * (float)act.maxhp + .5f);
                act.mp = (int)(old_m_perc * (float)act.maxmp + .5f);
            }
        }

        /// <summary>
        /// Picks the member with the highest hate value; hate is indexed in the same order as
        /// members. The scan starts at a random offset and only a strictly greater value replaces
        /// the best, so ties go to a random one of the tied members. With no hate entries it falls
        /// back to random_target.
        /// </summary>
        internal override Game_Battler smart_target(Game_Enemy enemy)
        {
            List<Game_Battler> active_members = members();
            float max_taunt = float.MinValue;
            int max_taunt_i = -1;
            if (enemy.hate.Length > 0)
            {
                int ist = rand.Next(enemy.hate.Length);
                int i = 0;
                for (int j = 0; j < enemy.hate.Length; j++)
                {
                    i = (j + ist) % enemy.hate.Length;
                    if (enemy.hate[i] > max_taunt)
                    {
                        max_taunt = enemy.hate[i];
                        max_taunt_i = i;
                    }
                }
            }
            if (max_taunt_i < 0)
                return random_target;
            return active_members[max_taunt_i];
        }

        /// <summary>
        /// Pool is four times the troop's experience. Each actor below the level cap gets (def /
        /// 100 + 1.05 for the leader, or + 1 otherwise) times the pool divided by party size;
        /// capped actors get 0. Example: exp_total 50 and two members gives pool 200, and a leader
        /// with def 20 gets (0.2 + 1.05) * 200 / 2 = 125.
        /// </summary>
        internal int[] make_exp()
        {
            int exp = Globals.game_troop.exp_total*4;
            int count = actors.Count();
            int[] ret = new int[count];
            for (int i = 0; i < actors.Count; i++)
            {
                if (Globals.game_actors[actors[i]].level < Game_Actor.max_level)
                    ret[i] = (int)(((float)Globals.game_actors[actors[i]].def / 100f + 1f * (i == 0 ? 1.05f : 1f)) * exp / count);
            }
            return ret;
        }

        /// <summary>
        /// Revives dead actors at 1 HP, clears actions and battle states for every result; rations
        /// are only applied when battle_result is 0.
        /// </summary>
        internal void battle_recovery(int battle_result)
        {
            // at the end of the battle ability wears off and, if defeat resurrects back to 1hp
            for (int i = 0; i < actors.Count; i++)
                if (Globals.game_actors[actors[i]].dead)
                    Globals.game_actors[actors[i]].hp = 1;
            Globals.game_party.clear_actions();
            // remove all the states that wears off in battle.
            remove_states_battle();
            if (battle_result == 0)
            {
                foreach (BaseItem item in items)
                {
                    if (item is Item)
                    {
                        Item item1 = item as Item;
                        if (item1.isRation)
                        {
                            foreach (Game_Actor actor in members())
                            {
                                // Rechecked per actor since earlier actors may have used up the
                                // last ration.
                                if (_items[item1.id] > 0)
                                {
                                    // A ration is used only if the missing HP is larger than what
                                    // it heals, otherwise the same test is tried on MP. Example:
                                    // 40/100 HP with a 30 HP ration gives 60 > 30, so it is eaten;
                                    // at 80/100 the HP test fails and MP is checked. Each actor
                                    // uses at most one ration of each kind.
                                    int diff = actor.maxhp - actor.hp;
                                    int diff1 = actor.calc_hp_recovery(actor, item1);
                                    //if maxhp - hp > ration healing > 0, recover HP and lose ration
                                    if (diff > diff1 && diff1 > 0)
                                    {
                                        actor.item_effect(actor, item1);
                                        _items[item.id]--;
                                    }
                                    else
                                    {
                                        diff = actor.maxmp - actor.mp;
                                        diff1 = actor.calc_mp_recovery(actor, item1);
                                        if (diff > diff1 && diff1 > 0)
                                        {
                                            actor.item_effect(actor, item1);
                                            _items[item.id]--;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tint colors indexed by actor id - 1, so the four entries cover actor ids 1 to 4;
        /// def_color is used for empty slots.
        /// </summary>
        Color[] colors = new Color[]{new Color(0,74,128,128), new Color(128,128,32,128), new Color(128,32,32,128),new Color(32,128,32,128)};
        Color def_color = new Color(0,128,128,128);
        Color[] fcolors = new Color[] { new Color(0, 148,255,255), new Color(255,255,64,255),  new Color(255, 64,64,255),new Color(64,255,64,255) };
        Color def_fcolor = new Color(0, 0, 0, 255);
        /// <summary>
        /// p is a party slot; slots beyond the party size get the default color.
        /// </summary>
        internal Color player_color(int p)
        {
            if (p < actors.Count)
            {
                return colors[actors[p] - 1];
            }
            return def_color;
        }

        internal Color player_fcolor(int p)
        {
            if (p < actors.Count)
            {
                return fcolors[actors[p] - 1];
            }
            return def_fcolor;
        }

        /// <summary>
        /// Casts member(p), so p must be an actor slot within the party.
        /// </summary>
        internal string player_name(int p)
        {
            Game_Actor actor = (Game_Actor)member(p);
            return actor.loc_name;
        }

        /// <summary>
        /// When the unlock record fails its isLegal check, its contents are copied into a freshly
        /// built record that replaces it.
        /// </summary>
        internal void reset_onepedia()
        {
            if (!unlocks.isLegal)
            {
                Party_Unlocks new_unlocks = new Party_Unlocks();
                unlocks.CopyTo(ref new_unlocks);
                unlocks = new_unlocks;
            }
        }

        /// <summary>
        /// True when any skill of any actor member has the Hiding special effect.
        /// </summary>
        public bool hiding
        {
            get
            {
                foreach (var skill in equipped_skills)
                {
                    if (skill.SpecialEffect == SkillSpecialEffect.Hiding)
                        return true;
                }
                return false;
            }
        }

        public bool hunting
        {
            get
            {
                foreach (var skill in equipped_skills)
                {
                    if (skill.SpecialEffect == SkillSpecialEffect.Hunting)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Concatenates the skill lists of actor members only, in party order; duplicates are kept.
        /// </summary>
        public List<Skill> equipped_skills
        {
            get
            {
                List<Skill> ret = new List<Skill>();
                for (int i = 0; i < actors.Count; i++)
                    ret.AddRange(member(i).skills);
                return ret;
            }
        }

        /// <summary>
        /// Brings the follower count to calc_follower_count, adds or removes moves one at a time,
        /// then syncs each follower's actor, speed and transparency.
        /// </summary>
        public void update_followers()
        {
            int followers_count = calc_follower_count();
            while (followers.Count < followers_count)
            {
                // The actor id given here is overwritten below for the first three followers,
                // which take actors[i + 1]; beyond the actor list, the extra follower id is used.
                if (followers.Count < Globals.game_party.actors.Count - 1)
                    followers.Add(new Game_Follower(Globals.game_party.actors[followers.Count]));
                else
                    followers.Add(new Game_Follower(Globals.game_variables.extra_follower));
                // Any size change snaps every follower onto the player and replaces move_list with
                // an empty list, dropping stale moves that no longer fit the new formation.
                foreach (Game_Follower follower in followers)
                {
                    follower.x = Globals.game_player.x;
                    follower.y = Globals.game_player.y;
                }
                move_list = new List<Game_MoveListElement>(followers_count);
            }
            while (followers.Count > followers_count)
            {
                followers.RemoveAt(followers.Count - 1);
                foreach (Game_Follower follower in followers)
                {
                    follower.x = Globals.game_player.x;
                    follower.y = Globals.game_player.y;
                }
                move_list = new List<Game_MoveListElement>(followers_count);
            }

            // Adjusts move_list by at most one entry per call, so after a reset it regains length
            // one null per update.
            if (move_list.Count != followers.Count)
            {
                if (move_list.Count < followers.Count)
                    move_list.Add(null);
                else if (move_list.Count > followers.Count)
                    move_list.RemoveAt(move_list.Count - 1);
            }

            // Every follower copies this flag: the player's transparency or the show_followers
            // switch.
            bool transparent = Globals.game_player.transparent || Globals.game_switches.show_followers;
            {
                for (int i = 0; i < followers.Count; i++)
                {
                    var follower = followers[i];
                    if (i < 3 && i + 1 < actors.Count)
                        follower.actor = actors[i + 1];
                    // Followers match the player's speed, plus one while dashing, so they keep
                    // pace.
                    follower.move_speed = Globals.game_player.move_speed;
                    if (Globals.game_player.dash)
                        follower.move_speed += 1;
                    follower.update();
                    follower.transparent = transparent;
                }
            }
        }

        /// <summary>
        /// One follower per actor after the leader, plus one if an extra follower id is set.
        /// </summary>
        private int calc_follower_count()
        {
            int followers_count = Globals.game_party.actors.Count - 1;
            if (Globals.game_variables.extra_follower > 0)
                followers_count++;
            return followers_count;
        }

        /// <summary>
        /// Places all non-null followers at one tile and clears pending moves so they do not replay
        /// steps from the old location.
        /// </summary>
        public void moveto_party(int x, int y)
        {
            foreach (Game_Follower follower in followers)
                if (follower != null)
                    follower.moveto(x, y);
            move_list.Clear();
            update_followers();

        }

        /// <summary>
        /// Follower i replays move_list[i]. Move types follow numeric-keypad directions: 2, 4, 6
        /// and 8 are straight steps, 1, 3, 7 and 9 diagonals, and 5 a jump whose args are an int
        /// array. A null follower clears its own and all later pending moves.
        /// </summary>
        public void move_party()
        {
            for (
                int i = 0;
                i < Math.Min(followers.Count, move_list.Count);
                i++)
            {
                if (followers[i] == null)
                {
                    for (int j = i; j < move_list.Count; j++)
                        move_list[j] = null;
                }
                else if (move_list[i] != null)
                {
                    switch (move_list[i].type)
                    {
                        case 2:
                            followers[i].move_down((bool)move_list[i].args);
                            break;
                        case 4:
                            followers[i].move_left((bool)move_list[i].args);
                            break;
                        case 6:
                            followers[i].move_right((bool)move_list[i].args);
                            break;
                        case 8:
                            followers[i].move_up((bool)move_list[i].args);
                            break;
                        case 1:
                            followers[i].move_lower_left();
                            break;
                        case 3:
                            followers[i].move_lower_right();
                            break;
                        case 7:
                            followers[i].move_upper_left();
                            break;
                        case 9:
                            followers[i].move_upper_right();
                            break;
                        case 5:
                            followers[i].jump((int[])move_list[i].args);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the queued moves first, then places the player's new move at the front, so on the
        /// next call follower 0 repeats it while older moves move toward later followers. With no
        /// followers (empty list) nothing is queued.
        /// </summary>
        public void update_move(int type, object args)
        {
            move_party();
            if (move_list.Count > 0)
                move_list.unshift(new Game_MoveListElement(type, args));
        }

        /// <summary>
        /// Dispatches each reward by type; item, weapon and armor ids are 1-based into their data
        /// arrays.
        /// </summary>
        internal void gain_rewards(List<Sidequest_Reward> list)
        {
            foreach (Sidequest_Reward i in list)
            {
                switch (i.type)
                {
                    case Sidequest_Reward.RewardType.gold:
                        Globals.game_party.gain_gold(i.count);
                        break;
                    case Sidequest_Reward.RewardType.item:
                        Globals.game_party.gain_item(Globals.data_items[i.id - 1], i.count);
                        break;
                    case Sidequest_Reward.RewardType.weapon:
                        Globals.game_party.gain_item(Globals.data_weapons[i.id - 1], i.count);
                        break;
                    case Sidequest_Reward.RewardType.armor:
                        Globals.game_party.gain_item(Globals.data_armors[i.id - 1], i.count);
                        break;
                }
            }
        }

        /// <summary>
        /// Tokens are stored as inventory item 116. Reading creates a zero entry if missing;
        /// writing clamps to 0..999 like other items.
        /// </summary>
        public int tokens
        {
            get
            {
                if (!_items.ContainsKey(116))
                    _items[116] = 0;
                return _items[116];
            }
            set { _items[116] = Math.Max(0, Math.Min(999, value)); }
        }

        /// <summary>
        /// Rebuilds each actor's secondary bonuses from scratch and reapplies passive skills before
        /// the leader bonus is added on top.
        /// </summary>
        internal void actor_reset_leader_passive()
        {
            foreach (var id in actors)
            {
                var actor = Globals.game_actors[id];
                actor.clear_secondary_bonuses();
                actor.apply_passive_skill_effects();
            }
            add_leader_bonus();
        }

        /// <summary>
        /// An empty party outside battle is not treated as defeated. Otherwise true when no
        /// existing member is an actor; non-actor battlers in the unit do not count.
        /// </summary>
        public override bool all_dead
        {
            get
            {
                if (actors.Count == 0 && !Globals.game_temp.in_battle)
                    return false;
                return existing_members.Count(m => m is Game_Actor) == 0;
            }
        }

        /// <summary>
        /// For saves with game_version below 4, quest titles matching an English title are replaced
        /// by that title's dictionary key, and every step description is overwritten with a fixed
        /// placeholder. Then any sidequest whose recorded unlock level reaches its own level is
        /// marked completed.
        /// </summary>
        internal void fix_quests()
        {
            if (Globals.game_variables.game_version < 4)
            {
                LocalDictionary ld = Cache.LoadDictionary("Data/QuestLog_eng");
                string[][] eng_titles = ld.Values.ToArray();
                string[] eng_keys = ld.Keys.ToArray();
                foreach (var log in quest_logs)
                {
                    for (int i = 0; i < eng_titles.Length; i++)
                        if (log.title == eng_titles[i][0])
                        {
                            log.title = eng_keys[i];
                        }
                    foreach (var step in log.steps)
                    {
                        step.description = "lullabulla";
                    }
                }
            }
            foreach (var sq in Globals.game_sidequests)
            {
                if (unlocks.quests.ContainsKey(sq.description))
                {
                    if (unlocks.quests[sq.description] >= sq.level)
                    {
                        sq.completed = true;
                    }
                }
            }
        }
    }
}

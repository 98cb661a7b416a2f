/*
 * Holds the shared combat state of one battle participant, meaning HP and MP, derived stats,
 * active states and the results of the last action taken against it, for concrete subclasses to
 * build on. Each stat getter starts from a base value plus a stored offset, multiplies by every
 * active state's rate, adds every state's flat bonus and clamps the result, so changing states
 * changes stats without touching stored fields. States are held as 1-based ids into
 * Globals.data_states, and state 1 is tied to HP reaching zero through the hp setter. Attacks,
 * skills and items resolve in two phases: part1 clears the results and decides skip or evasion,
 * then part2 computes damage, applies it and changes states. The result fields stay set until the
 * next clear, so UI and scene code can read them after resolution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using RPG;

namespace ProjectOne
{
	public abstract class Game_Battler : IBinarizable
	{
		/// <summary>
		/// Conversion factors shared by every battler; atk_to_dmg and spi_to_matk multiply into
		/// base_dmg and base_mdmg, def_to_res multiplies into base_res, and ini_to_agi divides agi
		/// to give base_ini.
		/// </summary>
		public static int atk_to_hp = 5;
		public static int atk_to_dmg = 1;
		public static int eva_to_agi = 2;
		public static int ini_to_agi = 1;
		public static int spi_to_mp = 5;
		public static int spi_to_matk = 1;
		public static int cri_to_def = 2;
		public static int def_to_res = 1;
		/// <summary>
		/// Chooses which global unit friends_unit returns; the opponents_unit property uses
		/// enemy_unit_type the same way, and any value other than Party or Troop yields null.
		/// </summary>
		public Unit_Type friendly_unit_type;
		public Unit_Type enemy_unit_type;
		/// <summary>
		/// Subtracted from ini inside turn_red before the table lookup.
		/// </summary>
		public int ini_penality;
		/// <summary>
		/// Grows when this battler is hit by an object with stun, scaled down by res in
		/// make_obj_damage_value.
		/// </summary>
		public int turn;
		public string battler_name;
		public int battler_hue;
		public bool hidden;
		public bool immortal;
		public int animation_id;
		public bool animation_mirror;
		public bool white_flash;
		public bool blink;
		public bool collapse;
		public bool skipped;
		public bool missed;
		public bool evaded;
		public bool critical;
		public bool absorbed;
		/// <summary>
		/// A positive value is a loss and a negative value is healing; make_*_damage_value fills
		/// these and execute_damage applies them to hp and mp.
		/// </summary>
		public int hp_damage;
		public int mp_damage;
		public int _index;
		/// <summary>
		/// Additive offsets to the base stats; stat setters and item_growth_effect change them, and
		/// clear_extra_values resets only maxhp, maxmp, atk, def, spi and agi offsets.
		/// </summary>
		public int maxhp_plus;
		public int maxmp_plus;
		public int cp_plus;
		public bool guarding;
		public int atk_plus;
		public int dmg_plus;
		public int def_plus;
		public int cri_plus;
		public int xpbon_plus;
		public int res_plus;
		public int spi_plus;
		public int mdmg_plus;
		public int agi_plus;
		public int eva_plus;
		public int ini_plus;
		/// <summary>
		/// Pending changes that fix_changes clamps to what hp and mp can still absorb.
		/// </summary>
		internal int hp_change;
		internal int mp_change;
		/// <summary>
		/// Raw storage; the hp and mp properties clamp and trigger death handling, while
		/// binary_read and recover_all write these directly and skip that logic.
		/// </summary>
		public int _hp;
		public int _mp;
		protected List<int> _skills;
		public List<int> _states;
		public int last_skill_id;
		/// <summary>
		/// Remaining hold turns per state id; add_state sets an entry, remove_states_auto counts it
		/// down and remove_state deletes it.
		/// </summary>
		public SDictionary<int, int> _state_turns;
		/// <summary>
		/// Per-action state results, recreated by clear_action_results; apply_state_changes and the
		/// hp setter append to them.
		/// </summary>
		public List<int> _added_states;
		public List<int> _removed_states;
		public List<int> _remained_states;
		public int screen_x;
		public int screen_y;
		public static int[] tred = { 0 };   // turn reduction by initiative: nothing fills the table, so no reduction
		public bool extra_turn;
		/// <summary>
		/// Written as a side effect each time maxhp or maxmp is read.
		/// </summary>
		internal int cached_maxhp;
		internal int cached_maxmp;
		internal Game_BattleAction action;
		public int tempV;
		internal Sprite_BattleCharacter sprite;
		public bool acted;
		public bool isRightUnit;
		/// <summary>
		/// -1 means the displayed value has not been seeded yet; Update snaps it on the first call
		/// and then steps it toward hp or mp.
		/// </summary>
		internal int slow_hp = -1;
		internal int slow_mp = -1;

		public Game_Unit friends_unit
		{
			get
			{
				switch (friendly_unit_type)
				{
					default:
						return null;
					case Unit_Type.Party:
						return Globals.game_party;
					case Unit_Type.Troop:
						return Globals.game_troop;
				}
			}
		}

		public Game_Unit opponents_unit
		{
			get
			{
				switch (enemy_unit_type)
				{
					default:
						return null;
					case Unit_Type.Party:
						return Globals.game_party;
					case Unit_Type.Troop:
						return Globals.game_troop;
				}
			}
		}

		public abstract string loc_name { get; }
		public virtual bool hiddenHp
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// All rolls draw from the one global generator, so every battler shares a single random
		/// sequence.
		/// </summary>
		public System.Random rand
		{
			get
			{
				return Globals.rangen;
			}
		}
		
		public virtual List<int> skills_id
		{
			get
			{
				return this._skills;
			}
			protected set
			{
				this._skills = value;
			}
		}

		/// <summary>
		/// initialize does not create _skills; skills_id stays null until a subclass or binary_read
		/// assigns it.
		/// </summary>
		public Game_Battler()
		{
			initialize();
		}

		/// <summary>
		/// Must read exactly the sequence binary_write produces: fifteen ints for index and
		/// offsets, then _hp, _mp, and the skill and state id lists.
		/// </summary>
		public void binary_read(BinaryReader br)
		{
			_index = br.ReadInt32();
			maxhp_plus = br.ReadInt32();
			maxmp_plus = br.ReadInt32();
			cp_plus = br.ReadInt32();
			atk_plus = br.ReadInt32();
			dmg_plus = br.ReadInt32();
			def_plus = br.ReadInt32();
			cri_plus = br.ReadInt32();
			xpbon_plus = br.ReadInt32();
			res_plus = br.ReadInt32();
			spi_plus = br.ReadInt32();
			mdmg_plus = br.ReadInt32();
			agi_plus = br.ReadInt32();
			eva_plus = br.ReadInt32();
			ini_plus = br.ReadInt32();
			_hp = br.ReadInt32();
			_mp = br.ReadInt32();
			_skills = br.ReadListInt32();
			_states = br.ReadListInt32();
		}

		/// <summary>
		/// Virtual so subclasses can extend it; the base part of the order has to stay matched with
		/// binary_read.
		/// </summary>
		public virtual void binary_write(BinaryWriter bw)
		{
			bw.Write(_index);
			bw.Write(maxhp_plus);
			bw.Write(maxmp_plus);
			bw.Write(cp_plus);
			bw.Write(atk_plus);
			bw.Write(dmg_plus);
			bw.Write(def_plus);
			bw.Write(cri_plus);
			bw.Write(xpbon_plus);
			bw.Write(res_plus);
			bw.Write(spi_plus);
			bw.Write(mdmg_plus);
			bw.Write(agi_plus);
			bw.Write(eva_plus);
			bw.Write(ini_plus);
			bw.Write(_hp);
			bw.Write(_mp);
			_skills.binary_write(bw);
			_states.binary_write(bw);
		}

		/// <summary>
		/// clear_action_results at the end creates the result lists, so they exist before any hp
		/// change can append to them.
		/// </summary>
		internal void initialize()
		{
			battler_name = "";
			battler_hue = 0;
			_hp = 0;
			_mp = 0;
			action = new Game_BattleAction(this);
			_states = new List<int>();
			_state_turns = new SDictionary<int, int>();
			hidden = false;
			immortal = false;
			clear_extra_values();
			clear_sprite_effects();
			clear_action_results();
		}

		public void clear_extra_values()
		{
			maxhp_plus = 0;
			maxmp_plus = 0;
			atk_plus = 0;
			def_plus = 0;
			spi_plus = 0;
			agi_plus = 0;
		}

		public void clear_sprite_effects()
		{
			animation_id = 0;
			animation_mirror = false;
			white_flash = false;
			blink = false;
			collapse = false;
		}

		public void clear_action_results()
		{
			skipped = false;
			missed = false;
			evaded = false;
			critical = false;
			absorbed = false;
			hp_damage = 0;
			mp_damage = 0;
			_added_states = new List<int>();
			_removed_states = new List<int>();
			_remained_states = new List<int>();
		}

		/// <summary>
		/// Builds a fresh list on each read by mapping each id to data_states[id - 1], so callers
		/// can remove states while looping over the result.
		/// </summary>
		internal List<State> states
		{
			get
			{
				List<State> states = new List<State>();
				foreach (int state_id in _states)
				{
					states.Add(Globals.data_states[state_id - 1]);
				}
				return states;
			}
		}

		internal List<State> added_states
		{
			get
			{
				List<State> states = new List<State>();
				foreach (int state_id in _added_states)
				{
					states.Add(Globals.data_states[state_id - 1]);
				}
				return states;
			}
		}

		internal List<State> removed_states
		{
			get
			{
				List<State> states = new List<State>();
				foreach (int state_id in _removed_states)
				{
					states.Add(Globals.data_states[state_id - 1]);
				}
				return states;
			}
		}

		internal List<State> remained_states
		{
			get
			{
				List<State> states = new List<State>();
				foreach (int state_id in _remained_states)
				{
					states.Add(Globals.data_states[state_id - 1]);
				}
				return states;
			}
		}

		/// <summary>
		/// True when the last action added, removed or kept any state, which tells display code
		/// there is something to report.
		/// </summary>
		internal bool states_active
		{
			get
			{
				if (added_states.Count != 0)
				{
					return true;
				}
				if (removed_states.Count != 0)
				{
					return true;
				}
				if (remained_states.Count != 0)
				{
					return true;
				}
				return false;
			}
		}

		internal virtual int maxhp_limit
		{
			get
			{
				return 999999;
			}
		}
		internal virtual int base_maxhp
		{
			get
			{
				return 100;
			}
		}
		/// <summary>
		/// Example: base 100 plus 20 gives 120, a state with hp_rate 50 makes 60, a state with
		/// hp_plus 10 makes 70, and the result is then clamped to 1..maxhp_limit; every rate step
		/// is truncated to an int.
		/// </summary>
		internal int maxhp
		{
			get
			{
				double maxhp = (double)Math.Min(this.maxhp_limit, Math.Max(base_maxhp + maxhp_plus, 1));
				foreach (State state in this.states)
				{
					maxhp *= (double)state.hp_rate / 100.0;
					maxhp = Math.Min(Math.Max((int)maxhp, 1), this.maxhp_limit);
				}
				foreach (State state in this.states)
				{
					maxhp += (double)state.hp_plus;
				}
				maxhp = Math.Min(Math.Max((int)maxhp, 1), maxhp_limit);
				this.cached_maxhp = (int)maxhp;
				return this.cached_maxhp;
			}
			set
			{
				// Moves the offset by the gap between the requested value and the current computed
				// one, so states still apply on top; if current is 70 and 100 is requested,
				// maxhp_plus rises by 30, is clamped to ±9999, and hp is trimmed to fit.
				maxhp_plus += value - this.maxhp;
				this.maxhp_plus = Math.Min(Math.Max(this.maxhp_plus, -9999), 9999);
				this.hp = Math.Min(this.hp, this.maxhp);
			}
		}
		internal int maxmp
		{
			get
			{
				// The base is clamped at 0, but the last clamp raises it to 1, so with base 100
				// and maxmp_plus -150 maxmp still reads 1.
				double maxmp = (double)Math.Min(9999, Math.Max(base_maxmp + maxmp_plus, 0));
				foreach (State state in this.states)
				{
					maxmp *= (double)state.mp_rate / 100.0;
					maxmp = Math.Min(Math.Max((int)maxmp, 1), 9999);
				}
				foreach (State state in this.states)
				{
					maxmp += (double)state.mp_plus;
				}
				maxmp = Math.Min(Math.Max((int)maxmp, 1), 9999);
				this.cached_maxmp = (int)maxmp;
				return this.cached_maxmp;
			}
			set
			{
				this.maxmp_plus += value - this.maxmp;
				this.maxmp_plus = Math.Min(Math.Max(this.maxmp_plus, -9999), 9999);
				this.mp = Math.Min(this.mp, this.maxmp);
			}
		}
		internal virtual int base_maxmp
		{
			get
			{
				return 100;
			}
		}
		internal int atk
		{
			get
			{
				// Same pipeline as maxhp with a 999 cap; offsets set through the setter are
				// clamped to ±999.
				double atk = (double)Math.Min(999, Math.Max(this.base_atk + this.atk_plus, 0));
				foreach (State state in this.states)
				{
					atk *= (double)state.atk_rate / 100.0;
					atk = Math.Min(Math.Max((int)atk, 1), 999);
				}
				foreach (State state in this.states)
				{
					atk += (double)state.atk_plus;
				}
				atk = Math.Min(Math.Max((int)atk, 1), 999);
				return (int)atk;
			}
			set
			{
				this.atk_plus += value - this.atk;
				this.atk_plus = Math.Min(Math.Max(this.atk_plus, -999), 999);
			}
		}
		internal virtual int base_atk
		{
			get
			{
				return 100;
			}
		}
		internal int dmg
		{
			get
			{
				// base_dmg comes from the already state-adjusted atk, so atk rates feed into dmg
				// before the dmg rates multiply again.
				double dmg = (double)Math.Min(999, Math.Max(this.base_dmg + this.dmg_plus, 0));
				foreach (State state in this.states)
				{
					dmg *= (double)state.dmg_rate / 100.0;
					dmg = Math.Min(Math.Max((int)dmg, 1), 999);
				}
				foreach (State state in this.states)
				{
					dmg += (double)state.dmg_plus;
				}
				dmg = Math.Min(Math.Max((int)dmg, 1), 999);
				return (int)dmg;
			}
			set
			{
				this.dmg_plus += value - this.dmg;
				this.dmg_plus = Math.Min(Math.Max(this.dmg_plus, -999), 999);
			}
		}
		internal virtual int base_dmg
		{
			get
			{
				return this.atk * atk_to_dmg;
			}
		}
		internal int def
		{
			get
			{
				// Unlike the other stats, def has only the multiplicative state pass and no flat
				// state bonus.
				double def = (double)Math.Min(999, Math.Max(this.base_def + this.def_plus, 0));
				foreach (State state in this.states)
				{
					def *= (double)state.def_rate / 100.0;
					def = Math.Min(Math.Max((int)def, 1), 999);
				}
				return (int)def;
			}
			set
			{
				this.def_plus += value - this.def;
				this.def_plus = Math.Min(Math.Max(this.def_plus, -999), 999);
			}
		}
		internal virtual int base_def
		{
			get
			{
				return 100;
			}
		}
		internal virtual int res
		{
			get
			{
				double res = (double)Math.Min(999, Math.Max(this.base_res + this.res_plus, 0));
				foreach (State state in this.states)
				{
					res *= (double)state.res_rate / 100.0;
					res = Math.Min(Math.Max((int)res, 1), 999);
				}
				foreach (State state in this.states)
				{
					res += (double)state.res_plus;
				}
				res = Math.Min(Math.Max((int)res, 1), 999);
				return (int)res;
			}
			set
			{
				this.res_plus += value - this.res;
				// The res offset is clamped to ±100, narrower than the ±999 used for the other
				// stats.
				this.res_plus = Math.Min(Math.Max(this.res_plus, -100), 100);
			}
		}
		internal virtual int base_res
		{
			get
			{
				return this.def * def_to_res;
			}
		}
		internal int xpbon
		{
			get
			{
				// xpbon ignores states entirely; its base is the current def.
				double xpbon = (double)Math.Min(999, Math.Max(this.base_xpbon + this.xpbon_plus, 0));
				return (int)xpbon;
			}
			set
			{
				this.xpbon_plus += value - this.xpbon;
				this.xpbon_plus = Math.Min(Math.Max(this.xpbon_plus, -999), 999);
			}
		}
		internal virtual int base_xpbon
		{
			get
			{
				return this.def;
			}
		}
		internal int spi
		{
			get
			{
				double spi = (double)Math.Min(999, Math.Max(this.base_spi + this.spi_plus, 0));
				foreach (State state in this.states)
				{
					spi *= (double)state.spi_rate / 100.0;
					spi = Math.Min(Math.Max((int)spi, 1), 999);
				}
				foreach (State state in this.states)
				{
					spi += (double)state.spi_plus;
				}
				spi = Math.Min(Math.Max((int)spi, 1), 999);
				return (int)spi;
			}
			set
			{
				this.spi_plus += value - this.spi;
				this.spi_plus = Math.Min(Math.Max(this.spi_plus, -999), 999);
			}
		}
		internal virtual int base_spi
		{
			get
			{
				return 100;
			}
		}
		internal int mdmg
		{
			get
			{
				double mdmg = (double)Math.Min(999, Math.Max(this.base_mdmg + this.mdmg_plus, 0));
				foreach (State state in this.states)
				{
					mdmg *= (double)state.mdmg_rate / 100.0;
					mdmg = Math.Min(Math.Max((int)mdmg, 1), 999);
				}
				foreach (State state in this.states)
				{
					mdmg += (double)state.mdmg_plus;
				}
				mdmg = Math.Min(Math.Max((int)mdmg, 1), 999);
				return (int)mdmg;
			}
			set
			{
				this.mdmg_plus += value - this.mdmg;
				this.mdmg_plus = Math.Min(Math.Max(this.mdmg_plus, -999), 999);
			}
		}
		internal virtual int base_mdmg
		{
			get
			{
				return this.spi * spi_to_matk;
			}
		}
		internal int agi
		{
			get
			{
				double agi = (double)Math.Min(999, Math.Max(this.base_agi + this.agi_plus, 0));
				foreach (State state in this.states)
				{
					agi *= (double)state.agi_rate / 100.0;
					agi = Math.Min(Math.Max((int)agi, 1), 999);
				}
				foreach (State state in this.states)
				{
					agi += (double)state.agi_plus;
				}
				agi = Math.Min(Math.Max((int)agi, 1), 999);
				return (int)agi;
			}
			set
			{
				this.agi_plus += value - this.agi;
				this.agi_plus = Math.Min(Math.Max(this.agi_plus, -999), 999);
			}
		}
		internal virtual int base_agi
		{
			get
			{
				return 100;
			}
		}
		internal int ini
		{
			get
			{
				double ini = (double)Math.Min(999, Math.Max(this.base_ini + this.ini_plus, 0));
				foreach (State state in this.states)
				{
					ini *= (double)state.ini_rate / 100.0;
					ini = Math.Min(Math.Max((int)ini, 1), 999);
				}
				foreach (State state in this.states)
				{
					ini += (double)state.ini_plus;
				}
				ini = Math.Min(Math.Max((int)ini, 1), 999);
				return (int)ini;
			}
			set
			{
				this.ini_plus += value - this.ini;
				this.ini_plus = Math.Min(Math.Max(this.ini_plus, -999), 999);
			}
		}
		internal virtual int base_ini
		{
			get
			{
				// Integer division: with agi 101 and ini_to_agi 2, base_ini would be 50.
				return this.agi / ini_to_agi;
			}
		}
		public int turn_red
		{
			get
			{
				// With a one-entry table, any non-negative value reads tred[0]; a negative one
				// gives -2 plus a fifth of it, for example ini 1 and penalty 12 give i = -11 and
				// -2 + (-2) = -4.
				int i = Math.Min(this.ini - this.ini_penality, tred.Length - 1);
				if (i < 0)
				{
					return -2 + i / 5;
				}
				return tred[i];
			}
		}

		internal abstract int eva
		{
			get;
			set;
		}

		internal bool super_guard
		{
			get
			{
				return false;
			}
		}
		internal bool fast_attack
		{
			get
			{
				return false;
			}
		}
		internal bool dual_attack
		{
			get
			{
				return false;
			}
		}
		internal bool prevent_critical
		{
			get
			{
				return false;
			}
		}
		internal bool half_mp_cost
		{
			get
			{
				return false;
			}
		}

		internal int hp
		{
			get
			{
				return _hp;
			}
			set
			{
				// Clamps to 0..maxhp; reaching 0 adds state 1 unless the battler is immortal, so
				// an immortal battler can sit at 0 HP with no death state.
				_hp = Math.Max(Math.Min(value, maxhp), 0);
				if (_hp == 0 && !state(1) && !immortal)
				{
					// add_state(1) sets hp to 0 again, but state 1 is already present by then, so
					// this branch does not re-enter.
					add_state(1, null);
					_added_states.Add(1);
					sprite?.cleanup();   // no battle sprite before the first battle
					if (Globals.scene is Scene_Battle)
					{
						(Globals.scene as Scene_Battle).on_battler_death(this);
					}
				}
				else if (_hp > 0 && state(1))
				{
					// Leaving 0 HP while state 1 is present lifts it and records the removal for
					// display.
					remove_state(1, null);
					_removed_states.Add(1);
					if (Globals.scene is Scene_Battle)
					{
						(Globals.scene as Scene_Battle).on_battler_resurrection(this);
					}
				}
			}
		}
		internal int mp
		{
			get
			{
				return _mp;
			}
			set
			{
				_mp = Math.Max(Math.Min(value, maxmp), 0);
			}
		}

		public void recover_all()
		{
			// Sets the raw fields first, so no death or resurrection hooks fire, then removes
			// states over a copy because remove_state edits _states.
			_hp = maxhp;
			_mp = maxmp;
			foreach (int state_id in new List<int>(_states))
			{
				remove_state(state_id, null);
			}
		}

		internal bool dead
		{
			get
			{
				// Hidden battlers never count as dead or existing; immortal ones at 0 HP do not
				// count as dead either.
				return !hidden && hp == 0 && !immortal;
			}
		}
		internal bool exist
		{
			get
			{
				return !hidden && !dead;
			}
		}
		internal bool inputable
		{
			get
			{
				// Thresholds on the highest restriction: above 1 blocks input, 4 or more blocks
				// moving, 5 or more blocks parrying, and 1, 2 and 3 mark silence, berserk and
				// confusion.
				return !hidden && !(restriction > 1);
			}
		}
		internal bool movable
		{
			get
			{
				return !hidden && restriction < 4;
			}
		}
		internal bool parriable
		{
			get
			{
				return !hidden && restriction < 5;
			}
		}
		internal bool silent
		{
			get
			{
				return !hidden && restriction == 1;
			}
		}
		internal bool berserker
		{
			get
			{
				return !hidden && restriction == 2;
			}
		}
		internal bool confusion
		{
			get
			{
				return !hidden && restriction == 3;
			}
		}

		/// <summary>
		/// The defaults give neutral element rates, no chance to inflict states and no resistance;
		/// subclasses override them.
		/// </summary>
		public virtual int element_rate(int element_id)
		{
			return 100;
		}

		public virtual int state_probability(int state_id)
		{
			return 0;
		}

		public virtual bool state_resist(int state_id)
		{
			return false;
		}

		internal virtual List<int> element_set
		{
			get
			{
				return new List<int>();
			}
		}
		internal virtual List<int> plus_state_set
		{
			get
			{
				return new List<int>();
			}
		}
		internal int[] minus_state_set
		{
			get
			{
				return new int[0];
			}
		}

		public bool state(int state_id)
		{
			return _states.Contains(state_id);
		}

		public bool hasStatesToShow
		{
			get
			{
				return _states.Count > 0;
			}
		}

		/// <summary>
		/// True while the remaining turns still equal the state's hold_turn, so a state added by
		/// the battler itself, which gets one extra turn, is not full until it has been counted
		/// down once.
		/// </summary>
		public bool state_full(int state_id)
		{
			if (!this.state(state_id))
			{
				return false;
			}
			return this._state_turns[state_id] == Globals.data_states[state_id - 1].hold_turn;
		}

		/// <summary>
		/// Blocks a new state when a current state lists it in its state_set but the new state does
		/// not list that current one back; if the relation is mutual, add_state proceeds and
		/// removes the old state instead.
		/// </summary>
		public bool state_ignore(int state_id)
		{
			foreach (State state in states)
			{
				if (state.state_set.Contains(state_id) && !Globals.data_states[state_id - 1].state_set.Contains(state.id))
				{
					return true;
				}
			}
			return false;
		}

		public bool state_offset(int state_id)
		{
			// When the new state is offset by opposites and any current state is in its set,
			// add_state does not add it, but it still removes those opposing states.
			if (!Globals.data_states[state_id - 1].offset_by_opposite)
			{
				return false;
			}
			foreach (int state2_id in _states)
			{
				if (Globals.data_states[state_id - 1].state_set.Contains(state2_id))
				{
					return true;
				}
			}
			return false;
		}

		public void sort_states()
		{
			_states.Sort(Comparers.stateComparer);
		}

		internal virtual bool skill_can_acquire(RPG.Skill skill_)
		{
			return false;
		}
		public void add_state(int state_id, Game_Battler user = null)
		{
			// The unlock counter is bumped before the null and ignore checks, so it counts
			// attempts as well as successes.
			Globals.game_party.unlocks.states[state_id - 1] += 1;
			State data_state = Globals.data_states[state_id - 1];
			if (data_state == null)
			{
				return;
			}
			if (state_ignore(state_id))
			{
				return;
			}
			// If the state is already present, only its turn counter is refreshed at the end.
			if (!state(state_id))
			{
				if (!state_offset(state_id))
				{
					_states.Add(state_id);
					if (this is Game_Actor)
					{
						(this as Game_Actor).stats.statuses_gotten += 1;
						if (_states.Count > (this as Game_Actor).stats.max_statuses_gotten)
						{
							(this as Game_Actor).stats.max_statuses_gotten = _states.Count;
						}
					}
					if (user != null && user is Game_Actor)
					{
						(user as Game_Actor).stats.statuses_inflicted += 1;
					}
					add_state_effect(state_id);
				}
				// State 1 forces HP to zero through the hp setter even when the state was offset
				// rather than added.
				if (state_id == 1)
				{
					this.hp = 0;
				}
				// A state that stops input also discards the queued action.
				if (!this.inputable)
				{
					this.action.clear();
				}
				// Adding a state clears every state listed in its state_set.
				for (int i = 0; i < data_state.state_set.Length; i++)
				{
					this.remove_state(data_state.state_set[i], user);
					this._removed_states.Remove(i);
				}
				this.sort_states();
			}
			// A state the battler puts on itself gets hold_turn plus one, so it lasts one more
			// countdown in remove_states_auto.
			this._state_turns[state_id] = data_state.hold_turn + ((user == this) ? 1 : 0);
		}

		private void add_state_effect(int state_id)
		{
			// Scales current values by the state's rates after the id is already in _states, so
			// maxhp already reflects the state; 80 HP with hp_rate 50 becomes 40.
			hp = (int)(Globals.data_states[state_id - 1].hp_rate / 100.0 * this.hp);
			mp = (int)(Globals.data_states[state_id - 1].mp_rate / 100.0 * this.mp);
		}

		public void remove_state(int state_id, Game_Battler user = null)
		{
			if (!state(state_id))
			{
				return;
			}
			// Setting hp to 1 goes through the hp setter, which itself removes state 1, records it
			// and notifies the battle scene before this method continues.
			if (state_id == 1 && hp == 0)
			{
				hp = 1;
			}
			_states.Remove(state_id);
			if (user != null && user is Game_Actor)
			{
				(user as Game_Actor).stats.statuses_removed += 1;
				if (state_id == 1)
				{
					(user as Game_Actor).stats.party_members_resurrected += 1;
				}
			}
			_state_turns.Remove(state_id);
			remove_state_effect(state_id);
		}

		private void remove_state_effect(int state_id)
		{
			// Undoes add_state_effect by dividing by the rate; truncation can lose a point over
			// the round trip, for example 81 to 40 and back to 80.
			hp = (int)(100.0 / Globals.data_states[state_id - 1].hp_rate * hp);
			mp = (int)(100.0 / Globals.data_states[state_id - 1].mp_rate * mp);
		}

		internal int restriction
		{
			get
			{
				// The highest restriction among active states, or 0 with none; ties keep the same
				// value.
				int max = 0;
				foreach (State state in this.states)
				{
					if (state.restriction >= max)
					{
						max = state.restriction;
					}
				}
				return max;
			}
		}
		internal int slip_damage_ratio
		{
			get
			{
				// Sums the ratios of all slip-damage states, so two 5% poisons give 10%.
				int ratio = 0;
				foreach (State state in this.states)
				{
					if (state.slip_damage)
					{
						ratio += state.slip_damage_ratio;
					}
				}
				return ratio;
			}
		}
		internal int slip_damage_fixed
		{
			get
			{
				int fixednum = 0;
				foreach (State state in this.states)
				{
					if (state.slip_damage)
					{
						fixednum += state.slip_damage_fixed;
					}
				}
				return fixednum;
			}
		}
		internal bool reduce_hit_ratio
		{
			get
			{
				foreach (State state in states)
				{
					if (state.reduce_hit_ratio)
					{
						return true;
					}
				}
				return false;
			}
		}
		internal string most_important_state_text
		{
			get
			{
				// Returns the first non-empty message3 in _states order, which sort_states sets.
				foreach (State state in states)
				{
					if (state.message3 != "")
					{
						return state.message3;
					}
				}
				return "";
			}
		}

		public void remove_states_battle()
		{
			// states is a fresh list, so removing from _states inside this loop is fine.
			foreach (State state in states)
			{
				if (state.battle_only)
				{
					remove_state(state.id, null);
				}
			}
		}

		public void remove_states_auto()
		{
			clear_action_results();
			// The keys are copied because remove_state deletes from _state_turns during the loop.
			int[] keys = new int[_state_turns.Count];
			_state_turns.Keys.CopyTo(keys, 0);
			foreach (int key in keys)
			{
				if (_state_turns[key] > 0)
				{
					// While turns remain, each tick rolls an early release; with res 30 a normal
					// state has -15 + 30 = 15, or 15%, while a nonresistance state gets -45 and
					// never passes a 1..100 roll.
					if (rand.Next(100) + 1 <= modify_release_chance(-15, Globals.data_states[key - 1].nonresistance))
					{
						_state_turns[key] = 0;
						remove_state(key, null);
						_removed_states.Add(key);
					}
					else
					{
						// Otherwise one turn is used up; at zero the next ticks switch to the
						// state's own auto_release_prob.
						_state_turns[key]--;
					}
				}
				else
				{
					if (rand.Next(100) + 1 <= modify_release_chance(Globals.data_states[key - 1].auto_release_prob, Globals.data_states[key - 1].nonresistance))
					{
						remove_state(key, null);
						_removed_states.Add(key);
					}
				}
			}
		}

		/// <summary>
		/// Resistance makes normal states more likely to end and nonresistance states less likely.
		/// </summary>
		protected virtual int modify_release_chance(int release_ch, bool positive)
		{
			if (positive)
			{
				return release_ch - res;
			}
			return release_ch + res;
		}

		public void remove_states_shock(Game_Battler user)
		{
			foreach (State state in states)
			{
				if (state.release_by_damage)
				{
					remove_state(state.id, user);
					_removed_states.Add(state.id);
				}
			}
		}

		public int calc_mp_cost(Skill skill)
		{
			if (half_mp_cost)
			{
				// Integer halving, so a cost of 7 becomes 3.
				return skill.mp_cost / 2;
			}
			return skill.mp_cost;
		}

		public virtual bool skill_can_use(Skill skill)
		{
			if (skill == null)
			{
				return false;
			}
			if (!movable)
			{
				return false;
			}
			if (silent && skill.spi_f > 0.0f)
			{
				return false;
			}
			if (calc_mp_cost(skill) > mp)
			{
				return false;
			}
			// Revival skills need at least one dead member in the battler's own side.
			if (skill.for_dead_friend && unit.dead_members.Count == 0)
			{
				return false;
			}
			// The final gate depends on context: battle_ok inside battle, menu_ok outside.
			if (Globals.game_temp.in_battle)
			{
				return skill.battle_ok;
			}
			return skill.menu_ok;
		}

		/// <summary>
		/// Chosen by class, unlike friends_unit, which follows friendly_unit_type.
		/// </summary>
		private Game_Unit unit
		{
			get
			{
				if (this is Game_Actor)
				{
					return Globals.game_party;
				}
				return Globals.game_troop;
			}
		}

		public virtual int calc_eva(Game_Battler user)
		{
			return calc_eva(user, null);
		}
		/// <summary>
		/// Evasion drops to 0 for defense-ignoring objects and when restriction is 5 or more.
		/// </summary>
		public virtual int calc_eva(Game_Battler user, UsableItem obj)
		{
			int eva = this.eva;
			if (obj != null && obj.ignore_defense)
			{
				eva = 0;
			}
			if (!parriable)
			{
				eva = 0;
			}
			return eva;
		}
		internal virtual int cri
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}
		internal virtual int critical_chance
		{
			get
			{
				return cri;
			}
		}

		public void make_attack_damage_value(Game_Battler attacker)
		{
			// Example: dmg 50 plus retribution 10 is 60; an average element rate of 150 gives 90;
			// a critical with factor 2 gives 180; then variance of ±20% and guarding apply.
			float damage = attacker.dmg + attacker.retribution;
			if (damage < 0f)
			{
				damage = 0f;
			}
			damage *= elements_max_rate(attacker.element_set);
			damage /= 100f;
			if (damage == 0)
			{
				// Zero damage becomes 0 or 1 at random, so a hit can still deal a point.
				damage = rand.Next(2);
			}
			else if (damage > 0)
			{
				// The crit roll is the attacker's critical_chance minus this battler's eva; 30
				// against 10 gives a 20% chance.
				critical = rand.Next(100) + 1 <= attacker.critical_chance - eva;
				if (prevent_critical)
				{
					critical = false;
				}
				if (critical)
				{
					damage *= attacker.critical_factor;
				}
			}
			damage = apply_variance(damage, 20);
			damage = apply_guard(damage);
			hp_damage = (int)damage;
			Store_Action_Results(attacker);
		}

		/// <summary>
		/// Called before execute_damage, so hp is still the value before the hit, and damage
		/// exactly equal to remaining hp does not count as a kill or a death.
		/// </summary>
		private void Store_Action_Results(Game_Battler attacker)
		{
			if (attacker is Game_Actor)
			{
				if ((attacker as Game_Actor).stats == null)
				{
					return;
				}
				if (hp_damage > 0)
				{
					(attacker as Game_Actor).stats.damage_dealt += hp_damage;
				}
				else if (hp_damage < 0)
				{
					(attacker as Game_Actor).stats.damage_healed -= hp_damage;
				}
				if (mp_damage > 0)
				{
					(attacker as Game_Actor).stats.mp_damage += mp_damage;
				}
				else if (mp_damage < 0)
				{
					(attacker as Game_Actor).stats.mp_healed -= mp_damage;
				}
				if (hp_damage > hp)
				{
					(attacker as Game_Actor).stats.enemies_killed += 1;
				}
			}
			else if (this is Game_Actor)
			{
				(this as Game_Actor).stats.damage_taken += hp_damage;
				(this as Game_Actor).stats.mp_damage_taken += mp_damage;
				if (hp_damage > hp)
				{
					(this as Game_Actor).stats.deaths += 1;
				}
			}
		}

		public virtual void make_obj_damage_value(Game_Battler user, UsableItem obj)
		{
			// The sign of base_damage picks the direction: positive adds the user's scaled stats,
			// negative subtracts them for more healing, and zero gets no stat scaling.
			float damage = obj.base_damage;
			if (damage > 0)
			{
				if (obj.atk_f != 0)
				{
					damage += user.dmg * obj.atk_f / 100f + user.retribution;
				}
				// Example: base 20 plus mdmg 100 times spi_f 50 / 100 gives 70; an element rate of
				// 100 makes 7000, and the later division by 100 brings it back to 70.
				damage += user.mdmg * obj.spi_f / 100f;
				damage += user.agi * obj.agi_f / 100f;
				damage += user.def * obj.def_f / 100f;
				if (damage < 0f)
				{
					damage = 0f;
				}
			}
			else if (damage < 0)
			{
				if (obj.atk_f != 0)
				{
					damage -= user.dmg * obj.atk_f / 100f + user.retribution;
				}
				damage -= user.mdmg * obj.spi_f / 100f;
				damage -= user.agi * obj.agi_f / 100f;
				damage -= user.def * obj.def_f / 100f;
			}
			damage *= elements_max_rate(new List<int>(obj.element_set));
			if (!obj.ignore_defense)
			{
				critical = rand.Next(100) + 1 <= user.critical_chance - eva;
			}
			else
			{
				critical = rand.Next(100) + 1 <= user.critical_chance;
			}
			if (prevent_critical)
			{
				critical = false;
			}
			if (critical)
			{
				damage *= user.critical_factor;
			}
			if (obj.stun > 0)
			{
				// Stun pushes this battler's turn back, scaled down by res; stun 10 with res 30
				// adds 7, and at least 1 is added even when res is 100 or more.
				this.turn += Math.Max((int)(obj.stun * (100f - this.res) / 100f), 1);
			}
			damage /= 100f;
			damage = apply_variance(damage, obj.variance);
			damage = apply_guard(damage);
			if (obj.damage_to_mp)
			{
				mp_damage = (int)damage;
			}
			else
			{
				hp_damage = (int)damage;
			}
			Store_Action_Results(user);
		}

		public void make_obj_absorb_effect(Game_Battler user, UsableItem obj)
		{
			if (obj.absorb_damage)
			{
				// Caps absorbed amounts at what the target actually has, so draining 500 from 120
				// HP gives only 120.
				hp_damage = Math.Min(hp, hp_damage);
				mp_damage = Math.Min(mp, mp_damage);
				if (hp_damage > 0 || mp_damage > 0)
				{
					absorbed = true;
				}
			}
		}

		internal virtual bool pharmacology
		{
			get
			{
				return false;
			}
		}

		public int calc_hp_recovery(Game_Battler user, Item item)
		{
			// Example: maxhp 500 with rate 10 and flat 50 gives 100, or 200 when the user has
			// pharmacology.
			int hp_recovery = maxhp * item.hp_recovery_rate / 100 + item.hp_recovery;
			if (user.pharmacology)
			{
				hp_recovery *= 2;
			}
			return hp_recovery;
		}

		public int calc_mp_recovery(Game_Battler user, Item item)
		{
			int mp_recovery = maxmp * item.mp_recovery_rate / 100 + item.mp_recovery;
			if (user.pharmacology)
			{
				mp_recovery *= 2;
			}
			return mp_recovery;
		}

		/// <summary>
		/// Returns the integer average of the element rates, not the maximum; rates 200 and 50 give
		/// 125, and an empty set gives neutral 100.
		/// </summary>
		public int elements_max_rate(List<int> element_set)
		{
			if (element_set.Count == 0)
			{
				return 100;
			}
			List<int> all_res = new List<int>();
			foreach (int element in element_set)
			{
				all_res.Add(element_rate(element));
			}
			return (int)((float)all_res.sum() / (float)all_res.Count);
		}

		public float apply_variance(float damage, float variance)
		{
			if (damage != 0)
			{
				// The amplitude is truncated to an int; the sum of two rolls from 0..amp minus amp
				// spreads damage across ±amp, most often near 0, so 90 with 20% gives 72..108.
				int amp = (int)Math.Max(damage.abs() * variance / 100f, 0f);
				damage += rand.Next(amp + 1) + rand.Next(amp + 1) - amp;
			}
			return damage;
		}

		public float apply_guard(float damage)
		{
			// Only positive damage is reduced, so healing is never cut by guarding.
			if (damage > 0 && guarding)
			{
				damage /= super_guard ? 4 : 2;
			}
			return damage;
		}

		public virtual void execute_damage(Game_Battler user)
		{
			if (hp_damage > 0)
			{
				// Shock-released states are removed before HP drops.
				remove_states_shock(user);
			}
			int old_hp = hp;
			hp -= hp_damage;
			// Counts a resurrection when an actor's action lifts this battler from 0 HP.
			if (old_hp == 0 && hp > 0 && user != null && user.isActor)
			{
				(user as Game_Actor).stats.party_members_resurrected += 1;
			}
			mp -= mp_damage;
			if (this.absorbed)
			{
				// The drained amount is given to the user as negative damage, capped at what the
				// user is missing, and applied through the same method.
				user.hp_damage = -Math.Min(hp_damage, user.maxhp - user.hp);
				user.mp_damage = -Math.Min(mp_damage, user.maxmp - user.mp);
				user.execute_damage(this);
			}
		}

		public void apply_state_changes(UsableItem obj, Game_Battler user)
		{
			List<int> plus_state_set;
			List<int> minus_state_set;
			// With no object, this is a plain attack using the attacker's own state sets.
			if (obj == null)
			{
				plus_state_set = new List<int>(user.plus_state_set);
				minus_state_set = new List<int>(user.minus_state_set);
			}
			else
			{
				plus_state_set = new List<int>(obj.plus_state_set);
				minus_state_set = new List<int>(obj.minus_state_set);
			}
			foreach (int i in plus_state_set)
			{
				if (!state_resist(i) && !dead)
				{
					// An immortal target never receives state 1.
					if (i == 1 && immortal)
					{
					}
					else
					{
						// States already present are reported as remained without re-rolling; new
						// ones roll against state_probability.
						if (state(i))
						{
							_remained_states.Add(i);
						}
						else if (rand.Next(100) + 1 <= state_probability(i))
						{
							add_state(i, user);
							_added_states.Add(i);
						}
					}
				}
			}
			foreach (int j in minus_state_set)
			{
				if (state(j))
				{
					remove_state(j, user);
					_removed_states.Add(j);
				}
			}
			// A state both added and removed in the same action is dropped from both lists;
			// stepping i back keeps the loop on the entry that moved into place.
			for (int i = 0; i < _added_states.Count; i++)
			{
				int added_state_id = _added_states[i];
				if (_removed_states.Contains(added_state_id))
				{
					_added_states.Remove(added_state_id);
					_removed_states.Remove(added_state_id);
					i -= 1;
				}
			}
		}

		public bool attack_effective(Game_Battler attacker)
		{
			if (dead)
			{
				return false;
			}
			return true;
		}
    
		public void attack_effect_part1(Game_Battler attacker)
		{
			clear_action_results();
			if (!attack_effective(attacker))
			{
				skipped = true;
				return;
			}
			// Evasion chance is calc_eva minus the attacker's cri; 20 against 5 gives 15%.
			if (rand.Next(100) + 1 <= calc_eva(attacker) - attacker.cri)
			{
				evaded = true;
			}
		}
    
		public void attack_effect_part2(Game_Battler attacker)
		{
			if (skipped || missed || evaded)
			{
				return;
			}
			make_attack_damage_value(attacker);
			execute_damage(attacker);
			// Attacks that deal no damage skip state changes.
			if (hp_damage == 0)
			{
				return;
			}
			apply_state_changes(null, attacker);
		}

		public bool skill_effective(Game_Battler user, Skill skill)
		{
			if (skill.for_dead_friend != dead)
			{
				return false;
			}
			// The target's dead flag must match the skill's target type; out of battle, friendly
			// skills also need a trial on a copy to show an effect.
			return Globals.game_temp.in_battle || !skill.for_friend || skill_test(user, skill);
		}

		private Game_Battler clone_for_test()
		{
			// Shallow copy with its own state collections and action, so a trial can add or remove
			// states without changing the real lists.
			Game_Battler copy = (Game_Battler)this.MemberwiseClone();
			copy._states = new List<int>(_states);
			copy._state_turns = new SDictionary<int, int>();
			foreach (int key in _state_turns.Keys)
			{
				copy._state_turns[key] = _state_turns[key];
			}
			copy._added_states = new List<int>(_added_states);
			copy._removed_states = new List<int>(_removed_states);
			copy._remained_states = new List<int>(_remained_states);
			copy.action = new Game_BattleAction(copy);
			return copy;
		}

		public bool skill_test(Game_Battler user, Skill skill)
		{
			Game_Battler target_battler = clone_for_test();
			target_battler.make_obj_damage_value(user, skill);
			target_battler.apply_state_changes(skill, user);
			// Worthwhile when the trial heals missing HP or MP, or changes any state.
			if (target_battler.hp_damage < 0 && target_battler.hp < target_battler.maxhp)
			{
				return true;
			}
			if (target_battler.mp_damage < 0 && target_battler.mp < target_battler.maxmp)
			{
				return true;
			}
			if (target_battler.added_states.Count != 0)
			{
				return true;
			}
			if (target_battler.removed_states.Count != 0)
			{
				return true;
			}
			return false;
		}

		public void skill_effect_part1(Game_Battler user, Skill skill)
		{
			clear_action_results();
			if (!skill_effective(user, skill))
			{
				skipped = true;
				return;
			}
			if (!skill.ignore_defense && rand.Next(100) + 1 <= calc_eva(user, skill) - user.cri)
			{
				evaded = true;
			}
		}

		public void skill_effect_part2(Game_Battler user, Skill skill)
		{
			if (skipped || missed || evaded)
			{
				return;
			}
			make_obj_damage_value(user, skill);
			make_obj_absorb_effect(user, skill);
			execute_damage(user);
			if (skill.physical_attack && hp_damage == 0)
			{
				return;
			}
			apply_state_changes(skill, user);
		}

		public void item_effect_part1(Game_Battler user, Item item)
		{
			clear_action_results();
			if (!item_effective(user, item))
			{
				skipped = true;
				return;
			}
			if (!item.ignore_defense && rand.Next(100) + 1 <= calc_eva(user, item) - user.cri)
			{
				evaded = true;
			}
		}

		public void item_effect_part2(Game_Battler user, Item item)
		{
			int hp_recovery = calc_hp_recovery(user, item);
			int mp_recovery = calc_mp_recovery(user, item);
			make_obj_damage_value(user, item);
			// Recovery is folded into the damage value, so 0 damage with 100 recovery gives
			// hp_damage -100, which execute_damage treats as healing.
			hp_damage -= hp_recovery;
			if (hp_recovery > 0 && this is Game_Actor)
			{
				(this as Game_Actor).stats.damage_healed += hp_recovery;
			}
			if (mp_recovery > 0 && this is Game_Actor)
			{
				(this as Game_Actor).stats.mp_healed += mp_recovery;
			}
			mp_damage -= mp_recovery;
			make_obj_absorb_effect(user, item);
			execute_damage(user);
			item_growth_effect(user, item);
			if (item.physical_attack && hp_damage == 0)
			{
				return;
			}
			apply_state_changes(item, user);
		}

		public void item_effect(Game_Battler user, Item item)
		{
			// Single-call variant that merges both phases and returns early on skip or evasion.
			clear_action_results();
			if (!item_effective(user, item))
			{
				skipped = true;
				return;
			}
			if (rand.Next(100) + 1 <= calc_eva(user, item) - user.cri)
			{
				evaded = true;
				return;
			}
			int hp_recovery = calc_hp_recovery(user, item);
			int mp_recovery = calc_mp_recovery(user, item);
			make_obj_damage_value(user, item);
			hp_damage -= hp_recovery;
			if (this is Game_Actor)
			{
				if ((this as Game_Actor).stats != null)
				{
					if (hp_recovery > 0)
					{
						(this as Game_Actor).stats.damage_healed += hp_recovery;
					}
					if (mp_recovery > 0)
					{
						(this as Game_Actor).stats.mp_healed += mp_recovery;
					}
				}
			}
			mp_damage -= mp_recovery;
			make_obj_absorb_effect(user, item);
			execute_damage(user);
			item_growth_effect(user, item);
			if (item.physical_attack && hp_damage == 0)
			{
				return;
			}
			apply_state_changes(item, user);
		}

		public bool item_effective(Game_Battler user, Item item)
		{
			if (item.for_dead_friend != dead)
			{
				return false;
			}
			return Globals.game_temp.in_battle || !item.for_friend || item_test(user, item);
		}

		public bool item_test(Game_Battler user, Item item)
		{
			Game_Battler target_battler = clone_for_test();
			target_battler.make_obj_damage_value(user, item);
			target_battler.apply_state_changes(item, user);
			if (target_battler.hp_damage < 0 || target_battler.calc_hp_recovery(user, item) > 0)
			{
				if (target_battler.hp < target_battler.maxhp)
				{
					return true;
				}
			}
			if (target_battler.mp_damage < 0 || target_battler.calc_mp_recovery(user, item) > 0)
			{
				if (target_battler.mp < target_battler.maxmp)
				{
					return true;
				}
			}
			if (target_battler.added_states.Count != 0)
			{
				return true;
			}
			if (target_battler.removed_states.Count != 0)
			{
				return true;
			}
			// Stat-growth items count as effective even when nothing else would change.
			if (item.parameter_type > 0)
			{
				return true;
			}
			return false;
		}

		public void item_growth_effect(Game_Battler user, Item item)
		{
			if (item.parameter_type > 0 && item.parameter_points != 0)
			{
				// Growth goes into the permanent offset fields; type 1 raises atk, def, spi and
				// agi together, and types 2 to 6 raise one stat each.
				switch (item.parameter_type)
				{
					case 1:
						this.atk_plus += item.parameter_points;
						this.def_plus += item.parameter_points;
						this.spi_plus += item.parameter_points;
						this.agi_plus += item.parameter_points;
						return;
					case 2:
						this.maxmp_plus += item.parameter_points;
						return;
					case 3:
						this.atk_plus += item.parameter_points;
						return;
					case 4:
						this.def_plus += item.parameter_points;
						return;
					case 5:
						this.spi_plus += item.parameter_points;
						return;
					case 6:
						this.agi_plus += item.parameter_points;
						return;
					default:
						return;
				}
			}
		}

		public void slip_damage_effect()
		{
			// Example: maxhp 500, ratio 10 and fixed 5 give 55, then ±10% variance with amp 5.
			int slip_damage = (int)apply_variance(maxhp * (slip_damage_ratio / 100f) + slip_damage_fixed, 10f);
			if (slip_damage != 0 && hp > 0)
			{
				hp_damage = slip_damage;
				// Slip damage cannot kill; it stops at 1 HP, and negative slip values heal.
				if (hp_damage >= this.hp)
				{
					hp_damage = this.hp - 1;
				}
				hp -= this.hp_damage;
				Sprite_BattleCharacter sprite = this.sprite;
				GameplayMessage dMessage = new GameplayMessage(Math.Abs(hp_damage).ToString(), 1f, new Vector2(sprite.x + 32, sprite.y + 24)
					, this.hp_damage < 0 ? 0 : 1, MessageBehaviour.StayFade);
				if (Globals.scene is Scene_Battle)
				{
					(Globals.scene as Scene_Battle).spriteset.addMessage(dMessage);
				}
			}
		}

		public virtual void perform_collapse()
		{
		}
		
		/// <summary>
		/// Maps each id in skills_id to data_skills[id - 1], building a new list each time.
		/// </summary>
		internal virtual List<Skill> skills
		{
			get
			{
				List<Skill> _skills = new List<Skill>();
				foreach (int id in skills_id)
				{
					_skills.Add(Globals.data_skills[id - 1]);
				}
				return _skills;
			}
		}

		public void Update()
		{
			if (slow_hp != hp)
			{
				if (slow_hp == -1)
				{
					slow_hp = hp;
				}
				else
				{
					int dif = hp - slow_hp;
					int inc = (dif > 0) ? 1 : -1;
					dif = Math.Abs(dif);
					// Steps the shown HP toward real HP by at most maxhp/42 per call, at least 1;
					// with maxhp 420 that is 10 per call.
					this.slow_hp += inc * Math.Min(dif, Math.Max(maxhp / 42, 1));
				}
			}
			// MP uses a slower step of maxmp/62; unlike HP, MP's first-call seeding returns early.
			if (slow_mp == mp) { return; }
			if (slow_mp == -1)
			{
				slow_mp = mp;
				return;
			}
			int dif2 = mp - slow_mp;
			int inc2 = (dif2 > 0) ? 1 : -1;
			dif2 = Math.Abs(dif2);
			this.slow_mp += inc2 * Math.Min(dif2, Math.Max(maxmp / 62, 1));
		}

		public virtual int retribution_factor
		{
			get
			{
				return 0;
			}
		}
		public int retribution
		{
			get
			{
				if (retribution_factor != 0)
				{
					// Missing HP divided by the factor: maxhp 200, hp 50 and factor 5 give 30
					// bonus damage.
					return (maxhp - hp) / retribution_factor;
				}
				return 0;
			}
		}
		public virtual float syphon_factor
		{
			get
			{
				return 0f;
			}
		}
		public float syphon
		{
			get
			{
				// The reciprocal of the factor, so a factor of 4 gives 0.25, and a factor of 0
				// gives 0.
				if (syphon_factor != 0f)
				{
					return 1f / syphon_factor;
				}
				return 0f;
			}
		}
		public virtual int critical_factor
		{
			get
			{
				return 2;
			}
		}
		public virtual bool counter_attack
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Clamps pending changes so applying them keeps values in range; hp 90 of 100 turns +30
		/// into +10, and -200 into -90.
		/// </summary>
		internal void fix_changes()
		{
			if (this.mp_change > 0)
			{
				this.mp_change = Math.Min(this.maxmp - this.mp, this.mp_change);
			}
			else
			{
				this.mp_change = Math.Max(-this.mp, this.mp_change);
			}
			if (this.hp_change > 0)
			{
				this.hp_change = Math.Min(this.maxhp - this.hp, this.hp_change);
				return;
			}
			this.hp_change = Math.Max(-this.hp, this.hp_change);
		}

		public virtual int index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
			}
		}

		public virtual void make_action()
		{
		}

		internal virtual Actor actor
		{
			get
			{
				return null;
			}
		}
		internal virtual bool isActor
		{
			get
			{
				return false;
			}
		}
		internal virtual int odds
		{
			get
			{
				return 1;
			}
		}
		public virtual bool auto_battle
		{
			get
			{
				return false;
			}
		}
		internal virtual bool use_sprite
		{
			get
			{
				return false;
			}
		}
		internal virtual int screen_z
		{
			get
			{
				return 100;
			}
		}
		internal virtual string name
		{
			get
			{
				return "Game_Battler";
			}
			set
			{
			}
		}

		public virtual void escape()
		{
		}

		public virtual void attack_effect()
		{
		}
	}
}

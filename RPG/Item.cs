/*
 * Defines the item, weapon, armor and skill records and their binary layout. BaseItem reads and
 * writes a shared header: id, two names, icon, description, note, kind, priority and tokens. Each
 * subclass override calls the base method first and then adds its own fields, so a record is the
 * base block followed by each derived block in inheritance order. The constructors that take a
 * BinaryReader call the virtual binary_read, so the most-derived override runs and consumes the
 * whole record. Integer arrays are stored as a length followed by the elements. The LoadArray
 * helpers read an int count followed by that many records.
 */
using System;
using System.IO;
using System.Linq;

namespace RPG
{
	/// <summary>
	/// Root of the stored records. Its fields form the first block of every Item, Weapon, Armor and
	/// Skill record.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class BaseItem : IBinarizable
	{
		public int id;
		public string name = "";
		public string loc_name = "";
		/// <summary>
		/// Neither written nor read. binary_read sets it only for display names longer than 20
		/// characters, so on a freshly loaded object with a shorter name it stays null.
		/// </summary>
		public string loc_name_short;
		public int icon_index;
		public string description = "";
		public string note = "";
		public int kind;
		public int priority;
		public int tokens;

		/// <summary>
		/// Repeats the defaults the field initializers already give. loc_name_short, kind, priority
		/// and tokens keep their null or zero defaults.
		/// </summary>
		public BaseItem()
		{
			id = 0;
			name = "";
			loc_name = "";
			icon_index = 0;
			description = "";
			note = "";
		}

		/// <summary>
		/// Builds a plain BaseItem from the header block alone. The derived reader constructors
		/// chain to the parameterless base constructor, not to this one.
		/// </summary>
		public BaseItem(BinaryReader br)
		{
			binary_read(br);
		}

		public virtual void binary_read(BinaryReader br)
		{
			this.id = br.ReadInt32();
			this.name = br.ReadString();
			this.loc_name = br.ReadString();
			// For example, a 25-character loc_name gets a shortened copy through
			// Extensions.LimitLength with 16 and true, while a 20-character name leaves
			// loc_name_short untouched.
			if (loc_name.Length > 20)
			{
				loc_name_short = Extensions.LimitLength(loc_name, 16, true);
			}
			this.icon_index = br.ReadInt32();
			this.description = br.ReadString();
			this.note = br.ReadString();
			this.kind = br.ReadInt32();
			this.priority = br.ReadInt32();
			this.tokens = br.ReadInt32();
		}
		#region ファイルへの書き出し
		/// <summary>
		/// Writes loc_name but never loc_name_short, which is derived again on read.
		/// </summary>
		public virtual void binary_write(BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(name);
			bw.Write(loc_name);
			bw.Write(icon_index);
			bw.Write(description);
			bw.Write(note);
			bw.Write(kind);
			bw.Write(priority);
			bw.Write(tokens);
		}
		#endregion
	}

	/// <summary>
	/// Shared block for Item and Skill: scope, occasion, speed, damage factors and the element and
	/// state id lists, all placed after the BaseItem header.
	/// </summary>
	public class UsableItem : BaseItem, IBinarizable
	{
		public int rage_all;
		public int rage_target;
		public int scope;
		public int occasion;
		public int speed;
		public int animation_id;
		public int common_event_id;
		public int base_damage;
		/// <summary>
		/// Stored as a float through ReadSingle and Write(float), as are the four factors below.
		/// </summary>
		public float variance = 20;
		public float atk_f;
		public float spi_f;
		public float def_f;
		public float agi_f;
		public bool physical_attack;
		public bool damage_to_mp;
		public bool absorb_damage;
		public bool ignore_defense;
		public int[] element_set = new int[0];
		public int[] plus_state_set = new int[0];
		public int[] minus_state_set = new int[0];
		public int stun;

		public UsableItem()
		{
		}

		public UsableItem(BinaryReader br)
		{
			this.binary_read(br);
		}

		/// <summary>
		/// These properties map scope codes onto target categories. The code sets overlap, so
		/// several can be true at once. For example, scope 3 makes for_opponent, for_one, dual and
		/// need_selection true. Scope 5 makes for_opponent, for_two and for_random true. Scope 0,
		/// or anything above 11, makes every one of them false. Each call builds a new array to
		/// test membership.
		/// </summary>
		public bool for_opponent { get { return new[] { 1, 2, 3, 4, 5, 6 }.Contains(this.scope); } }

		public bool for_friend { get { return new[] { 7, 8, 9, 10, 11 }.Contains(this.scope); } }

		public bool for_dead_friend { get { return new[] { 9, 10 }.Contains(this.scope); } }

		public bool for_user { get { return new[] { 11 }.Contains(this.scope); } }

		public bool for_one { get { return new[] { 1, 3, 4, 7, 9, 11 }.Contains(this.scope); } }

		public bool for_two { get { return new[] { 5 }.Contains(this.scope); } }

		public bool for_three { get { return new[] { 6 }.Contains(this.scope); } }

		public bool for_random { get { return new[] { 4, 5, 6 }.Contains(this.scope); } }

		public bool for_all { get { return new[] { 2, 8, 10 }.Contains(this.scope); } }

		public bool dual { get { return new[] { 3 }.Contains(this.scope); } }

		public bool need_selection { get { return new[] { 1, 3, 7, 9 }.Contains(this.scope); } }

		/// <summary>
		/// An occasion of 0 allows both battle and menu, 1 allows battle only, and 2 allows menu
		/// only. Any other value allows neither.
		/// </summary>
		public bool battle_ok { get { return new[] { 0, 1 }.Contains(this.occasion); } }

		public bool menu_ok { get { return new[] { 0, 2 }.Contains(this.occasion); } }

		#region ファイルへの書き出し

		/*
		 仕様書：
1	int	アイテムID
2	String	アイテム名
3	String	表示名
4	int	アイコンのインデックス
5	String	説明
6	String	注釈
7	int	範囲
8	int	使用可能
9	int	速度補正値
10	int	アニメーションID
11	int	コモンイベントID
12	int	価格
13	bool	消費アイテム
14	int	基礎威力
15	int	分散
16	bool	物理攻撃属性
17	bool	対MPダメージ
18	bool	HP吸収属性
19	bool	防御無効属性
20	int	ATKの影響値
21	int	DEFの影響値
22	int	SPIの影響値
23	int	AGIの影響値
24	int[]	属性IDの配列
25	int[]	追加ステート配列 
26	int[]	解除ステート配列
27	int	HP回復量（使用可能アイテムの時のみ）
28	int	MP回復量（使用可能アイテムの時のみ）
29	int	能力上昇量
30	int	上昇パラメータ
31	int	最大攻撃回数
32	bool	戦闘不能者復活属性
33	bool	HP回復属性
34	bool	MP回復属性
35	bool	MP吸収属性
36	int	たじろぎ強さ

		 */

		public override void binary_write(BinaryWriter bw)
		{
			// The base header is written first, and binary_read consumes that same block before
			// reading these fields.
			base.binary_write(bw);
			bw.Write(this.rage_all);
			bw.Write(this.rage_target);
			bw.Write(this.scope);
			bw.Write(this.occasion);
			bw.Write(this.speed);
			bw.Write(this.animation_id);
			bw.Write(this.common_event_id);
			bw.Write(this.base_damage);
			bw.Write(this.variance);
			bw.Write(this.atk_f);
			bw.Write(this.spi_f);
			bw.Write(this.def_f);
			bw.Write(this.agi_f);
			bw.Write(this.physical_attack);
			bw.Write(this.damage_to_mp);
			bw.Write(this.absorb_damage);
			bw.Write(this.ignore_defense);

			// Each id array is a length prefix followed by its elements, so an empty array writes
			// only a zero.
			int l;
			l = this.element_set.Length;
			bw.Write(l);
			for (int i = 0; i < l; i++)
			{
				bw.Write(element_set[i]);
			}
			l = this.plus_state_set.Length;
			bw.Write(l);
			for (int i = 0; i < l; i++)
			{
				bw.Write(plus_state_set[i]);
			}
			l = this.minus_state_set.Length;
			bw.Write(l);
			for (int i = 0; i < l; i++)
			{
				bw.Write(minus_state_set[i]);
			}
			bw.Write(this.stun);
		}
		#endregion

		#region ファイルからのロード
		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			this.rage_all = br.ReadInt32();
			this.rage_target = br.ReadInt32();
			this.scope = br.ReadInt32();
			this.occasion = br.ReadInt32();
			this.speed = br.ReadInt32();
			this.animation_id = br.ReadInt32();
			this.common_event_id = br.ReadInt32();
			this.base_damage = br.ReadInt32();
			this.variance = br.ReadSingle();
			this.atk_f = br.ReadSingle();
			this.spi_f = br.ReadSingle();
			this.def_f = br.ReadSingle();
			this.agi_f = br.ReadSingle();
			this.physical_attack = br.ReadBoolean();
			this.damage_to_mp = br.ReadBoolean();
			this.absorb_damage = br.ReadBoolean();
			this.ignore_defense = br.ReadBoolean();
			// The length prefixes size the arrays. A negative length makes the array allocation
			// throw OverflowException.
			int l = br.ReadInt32();
			this.element_set = new int[l];
			for (var i = 0; i < l; i++)
			{
				this.element_set[i] = br.ReadInt32();
			}
			l = br.ReadInt32();
			this.plus_state_set = new int[l];
			for (var i = 0; i < l; i++)
			{
				this.plus_state_set[i] = br.ReadInt32();
			}
			l = br.ReadInt32();
			this.minus_state_set = new int[l];
			for (var i = 0; i < l; i++)
			{
				this.minus_state_set[i] = br.ReadInt32();
			}
			this.stun = br.ReadInt32();
		}

		#endregion
	}

	/// <summary>
	/// Holds a consumable item. Its block, from price through animation_type, follows the
	/// UsableItem block.
	/// </summary>
	public class Item : UsableItem, IBinarizable
	{
		/*
		 アイテム

1	int	アイテムID
2	String	アイテム名
3	String	表示名
4	int	アイコンのインデックス
5	String	説明
6	String	注釈
7	int	範囲
8	int	使用可能
9	int	速度補正値
10	int	アニメーションID
11	int	コモンイベントID
12	int	価格
13	bool	消費アイテム
14	int	基礎威力
15	int	分散
16	bool	物理攻撃属性
17	bool	対MPダメージ
18	bool	HP吸収属性
19	bool	防御無効属性
20	int	ATKの影響値
21	int	DEFの影響値
22	int	SPIの影響値
23	int	AGIの影響値
24	int[]	属性IDの配列
25	int[]	追加ステート配列 アクターに作用させるステート変更のID
26	int[]	解除ステート配列 アクターに作用させるステート変更のID
27	int	HP回復量（使用可能アイテムの時のみ）
28	int	MP回復量（使用可能アイテムの時のみ）
29	int	能力上昇量
30	int	上昇パラメータ
31	int	最大攻撃回数
32	bool	戦闘不能者復活属性
33	bool	HP回復属性
34	bool	MP回復属性
35	bool	MP吸収属性
36	int	たじろぎ強さ

		 */
		public int price;
		public bool consumable = true;
		public int hp_recovery_rate;
		public int hp_recovery;
		public int mp_recovery_rate;
		public int mp_recovery;
		public int parameter_type;
		public int parameter_points;
		public bool isRation;

		public AnimationType animation_type = AnimationType.Throw;

		/// <summary>
		/// The default scope of 7 makes a new item friend-targeted, single-target and in need of
		/// selection, according to the UsableItem properties. The stream constructor does not run
		/// this constructor, so loaded items take every value from the stream.
		/// </summary>
		public Item()
		{
			scope = 7;
			price = 0;
			this.consumable = true;
			this.hp_recovery_rate = 0;
			this.hp_recovery = 0;
			this.mp_recovery_rate = 0;
			this.mp_recovery = 0;
			this.parameter_type = 0;
			this.parameter_points = 0;
		}

		#region ファイルへの書き出し
		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(price);
			bw.Write(consumable);
			bw.Write(hp_recovery_rate);
			bw.Write(hp_recovery);
			bw.Write(mp_recovery_rate);
			bw.Write(mp_recovery);
			bw.Write(parameter_type);
			bw.Write(parameter_points);
			bw.Write(isRation);

			// The enum is stored as its int value. binary_read casts it back without checking that
			// the value names a defined member.
			bw.Write((int)animation_type);
		}
		#endregion

		#region ファイルからのロード
		public Item(BinaryReader br)
		{
			this.binary_read(br);
		}

		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			this.price = br.ReadInt32();
			this.consumable = br.ReadBoolean();
			this.hp_recovery_rate = br.ReadInt32();
			this.hp_recovery = br.ReadInt32();
			this.mp_recovery_rate = br.ReadInt32();
			this.mp_recovery = br.ReadInt32();
			this.parameter_type = br.ReadInt32();
			this.parameter_points = br.ReadInt32();
			this.isRation = br.ReadBoolean();

			this.animation_type = (AnimationType)br.ReadInt32();

		}
		#endregion

		/// <summary>
		/// Reads an int count, then that many Item records back to back. A count of zero gives an
		/// empty array, and a negative count throws during allocation.
		/// </summary>
		public static Item[] LoadArray(BinaryReader br)
		{
			int num = br.ReadInt32();
			Item[] arr = new Item[num];
			for (var i = 0; i < num; i++)
			{
				arr[i] = new Item(br);
			}
			return arr;
		}
	}

	/// <summary>
	/// Derives from BaseItem directly, so its record is the header followed only by weapon fields,
	/// with no UsableItem block in between.
	/// </summary>
	public class Weapon : BaseItem, IBinarizable
	{
		/*
		 武器

1	int	武器ID
2	String	武器名
3	String	表示名
4	int	アイコンのインデックス
5	String	説明
6	String	注釈
7	int	アニメーションID
8	int	価格
9	int	命中率
10	int	ATK
11	int	DEF
12	int	SPI
13	int	AGI
14	int	最大HP増加
15	int	最大MP増加
16	int	回避修正
17	int	命中修正
18	int	会心率補正
19	int	与ダメージ増幅値
20	int	被ダメージ軽減値
21	int	魔法ダメージ増幅値
22	int	魔法被ダメージ軽減値
23	int	行動速度補正
24	int	状態異常耐性補正
25	bool	両手持ち武器
26	bool	高速攻撃可能
27	bool	2回攻撃可能
28	bool	クリティカル時会心+5%
29	int[]	属性IDの配列
30	int[]	状態異常IDの配列
31	int	遠距離攻撃弾アイコンのインデックス
32   int 攻撃アニメーション区分

		 */
		public int animation_id;
		public int price;
		/// <summary>
		/// Hit defaults to 95, unlike Skill.hit, which defaults to 100.
		/// </summary>
		public int hit = 95;
		public int atk;
		public int def;
		public int spi;
		public int agi;
		public int maxhp_plus;
		public int maxmp_plus;
		public int eva_plus;
		public int dmg_plus;
		public int cri_plus;
		public int mdmg_plus;
		public int ini_plus;
		public int res_plus;
		public bool two_handed;
		public bool fast_attack;
		public bool dual_attack;
		public bool critical_bonus;
		public int[] element_set = new int[0];
		public int[] state_set = new int[0];
		public int ranged_bullet_icon;

		public AnimationType animation_type = AnimationType.Attack;

		public Weapon()
		{
		}

		#region ファイルへの書き出し
		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(this.animation_id);
			bw.Write(this.price);
			bw.Write(this.hit);
			bw.Write(this.atk);
			bw.Write(this.def);
			bw.Write(this.spi);
			bw.Write(this.agi);
			bw.Write(this.maxhp_plus);
			bw.Write(this.maxmp_plus);
			bw.Write(this.eva_plus);
			bw.Write(this.dmg_plus);
			bw.Write(this.cri_plus);
			bw.Write(this.mdmg_plus);
			bw.Write(this.ini_plus);
			bw.Write(this.res_plus);
			bw.Write(this.two_handed);
			bw.Write(this.fast_attack);
			bw.Write(this.dual_attack);
			bw.Write(this.critical_bonus);

			// 属性IDの配列
			int l;
			l = this.element_set.Length;
			bw.Write(l);
			for (int i = 0; i < l; i++)
			{
				bw.Write(element_set[i]);
			}

			// 状態異常IDの配列
			l = this.state_set.Length;
			bw.Write(l);
			for (int i = 0; i < l; i++)
			{
				bw.Write(state_set[i]);
			}
			bw.Write(this.ranged_bullet_icon);

			// The animation type is the last field. LoadArray relies on each record ending here so
			// the next record starts at the right byte.
			bw.Write((int)animation_type);
		}
		#endregion

		#region ファイルからのロード
		public Weapon(BinaryReader br)
		{
			this.binary_read(br);
		}

		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			this.animation_id = br.ReadInt32();
			this.price = br.ReadInt32();
			this.hit = br.ReadInt32();
			this.atk = br.ReadInt32();
			this.def = br.ReadInt32();
			this.spi = br.ReadInt32();
			this.agi = br.ReadInt32();
			this.maxhp_plus = br.ReadInt32();
			this.maxmp_plus = br.ReadInt32();
			this.eva_plus = br.ReadInt32();
			this.dmg_plus = br.ReadInt32();
			this.cri_plus = br.ReadInt32();
			this.mdmg_plus = br.ReadInt32();
			this.ini_plus = br.ReadInt32();
			this.res_plus = br.ReadInt32();
			this.two_handed = br.ReadBoolean();
			this.fast_attack = br.ReadBoolean();
			this.dual_attack = br.ReadBoolean();
			this.critical_bonus = br.ReadBoolean();
			int l = br.ReadInt32();
			this.element_set = new int[l];
			for (var i = 0; i < l; i++)
			{
				this.element_set[i] = br.ReadInt32();
			}
			l = br.ReadInt32();
			this.state_set = new int[l];
			for (var i = 0; i < l; i++)
			{
				this.state_set[i] = br.ReadInt32();
			}
			this.ranged_bullet_icon = br.ReadInt32();

			this.animation_type = (AnimationType)br.ReadInt32();
		}


		#endregion

		/// <summary>
		/// Uses the same layout as Item.LoadArray: a count, then Weapon records read one after
		/// another.
		/// </summary>
		public static Weapon[] LoadArray(BinaryReader br)
		{
			int num = br.ReadInt32();
			Weapon[] arr = new Weapon[num];
			for (var i = 0; i < num; i++)
			{
				arr[i] = new Weapon(br);
			}
			return arr;
		}
	}

	/// <summary>
	/// Like Weapon, it extends BaseItem directly. Its block begins with price and eva and ends with
	/// the two id arrays, with no animation type or bullet icon.
	/// </summary>
	public class Armor : BaseItem, IBinarizable
	{
		/*防具
		1	int	防具ID
		2	String	防具名
		3	String	表示名
		4	int	アイコンのインデックス
		5	String	説明
		6	String	注釈
		7	int	種類
		8	int	価格
		9	int	回避修正
		10	int	ATK
		11	int	DEF
		12	int	SPI
		13	int	AGI
		14	int	最大HP増加
		15	int	最大MP増加
		16	int	命中率補正
		17	int	会心率補正
		18	int	与ダメージ増幅値
		19	int	被ダメージ軽減値
		20	int	魔法ダメージ増幅値
		21	int	魔法被ダメージ軽減値
		22	int	行動速度補正
		23	int	状態異常耐性補正
		24	bool	会心無効
		25	bool	消費MP半減
		26	bool	獲得経験値2倍
		27	bool	HP常時自動回復(果実の樹。敵は常時回復）b
		28	int[]	属性IDの配列
		29	int[]	状態異常IDの配列
		*/

		public int price;
		public int eva; // 回避率補正
		public int atk;
		public int def;
		public int spi;
		public int agi;
		public int maxhp_plus;
		public int maxmp_plus;
		public int dmg_plus;
		public int cri_plus;
		public int mdmg_plus;
		public int ini_plus;
		public int res_plus;
		public bool prevent_critical;
		public bool half_mp_cost;
		public bool double_exp_gain;
		public bool auto_hp_recover;
		public int[] element_set = new int[0];
		public int[] state_set = new int[0];

		#region ファイルへの書き出し
		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(this.price);
			bw.Write(this.eva);
			bw.Write(this.atk);
			bw.Write(this.def);
			bw.Write(this.spi);
			bw.Write(this.agi);
			bw.Write(this.maxhp_plus);
			bw.Write(this.maxmp_plus);
			bw.Write(this.dmg_plus);
			bw.Write(this.cri_plus);
			bw.Write(this.mdmg_plus);
			bw.Write(this.ini_plus);
			bw.Write(this.res_plus);
			bw.Write(this.prevent_critical);
			bw.Write(this.half_mp_cost);
			bw.Write(this.double_exp_gain);
			bw.Write(this.auto_hp_recover);
			// 属性IDの配列
			int l;
			l = this.element_set.Length;
			bw.Write(l);
			for (int i = 0; i < l; i++)
			{
				bw.Write(element_set[i]);
			}

			// 状態異常IDの配列
			l = this.state_set.Length;
			bw.Write(l);
			for (int i = 0; i < l; i++)
			{
				bw.Write(state_set[i]);
			}
		}
		#endregion

		public Armor() { }

		#region ファイルからのロード
		public Armor(BinaryReader br)
		{
			this.binary_read(br);
		}
		/// <summary>
		/// Must stay field-for-field in step with binary_write above, including the two
		/// length-prefixed arrays at the end.
		/// </summary>
		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			this.price = br.ReadInt32();
			this.eva = br.ReadInt32();
			this.atk = br.ReadInt32();
			this.def = br.ReadInt32();
			this.spi = br.ReadInt32();
			this.agi = br.ReadInt32();
			this.maxhp_plus = br.ReadInt32();
			this.maxmp_plus = br.ReadInt32();
			this.dmg_plus = br.ReadInt32();
			this.cri_plus = br.ReadInt32();
			this.mdmg_plus = br.ReadInt32();
			this.ini_plus = br.ReadInt32();
			this.res_plus = br.ReadInt32();
			this.prevent_critical = br.ReadBoolean();
			this.half_mp_cost = br.ReadBoolean();
			this.double_exp_gain = br.ReadBoolean();
			this.auto_hp_recover = br.ReadBoolean();

			int l = br.ReadInt32();
			this.element_set = new int[l];
			for (var i = 0; i < l; i++)
			{
				this.element_set[i] = br.ReadInt32();
			}
			l = br.ReadInt32();
			this.state_set = new int[l];
			for (var i = 0; i < l; i++)
			{
				this.state_set[i] = br.ReadInt32();
			}
		}
		#endregion

		/// <summary>
		/// Reads a count, then that many Armor records. The count sizes the array before any record
		/// is read.
		/// </summary>
		public static Armor[] LoadArray(BinaryReader br)
		{
			int num = br.ReadInt32();
			Armor[] arr = new Armor[num];
			for (var i = 0; i < num; i++)
			{
				arr[i] = new Armor(br);
			}
			return arr;
		}
	}
	/// <summary>
	/// Extends UsableItem, so a skill record is the header, then the usable block, then the skill
	/// fields below, ending with the effect icon list.
	/// </summary>
	public class Skill : UsableItem, IBinarizable
	{ 
		/*スキル【戦闘時】

		항목	내용
		1	int	スキルID
		2	String	スキル名
		3	String	表示名
		4	int	アイコンのインデックス
		5	String	説明
		6	String	注釈
		7	int	範囲
		8	int	使用可能
		9	int	速度補正値
		10	int	アニメーションID
		11	int	コモンイベントID
		12	int	FP
		13	int	MP消費
		14	int	命中率
		15	String	戦闘メッセージ1行目
		16	String	戦闘メッセージ2行目
		17	int	価格
		18	int	基礎威力
		19	int	分散
		20	bool	物理攻撃属性
		21	bool	対MPダメージ
		22	bool	HP吸収属性
		23	bool	防御無効属性
		24	int	ATKの影響値
		25	int	DEFの影響値
		26	int	SPIの影響値
		27	int	AGIの影響値
		28	int[]	属性IDの配列
		29	int[]	追加ステート配列
		30	int[]	解除ステート配列
		31	//
		32   スキル発動時のエフェクトのID
		*/
		public int pp ;
		public int mp_cost ;
		public int price;
		public bool isPassive;
		public int maxhp_plus;
		public int maxmp_plus;
		public int spi_plus;
		public int eva_plus;
		public int atk_plus;
		public int def_plus;
		public int agi_plus;
		public int dmg_plus;
		public int cri_plus;
		public int mdmg_plus;
		public int ini_plus;
		public int res_plus;
		public bool no_hate;
		public int summon_index;
		/// <summary>召喚するモンスター（TroopID)</summary>
		public int summon_x;
		/// <summary>何体？</summary>
		public int summon_y;
		public string message1 = "";
		public string message2 = "";
		public int ranged_bullet_icon;
		public int hit = 100;

		public AnimationType animation_type;
		public SkillSpecialEffect SpecialEffect;

		public int[] effect_icons = new int[0];

		public Skill() { }

		/// <summary>
		/// Uses one string for both name and loc_name. It does not derive loc_name_short the way
		/// binary_read does.
		/// </summary>
		public Skill(string name, int icon_indx)
		{
			this.name = name;
			this.loc_name = name;
			this.icon_index = icon_indx;
		}

		#region ファイルからのロード
		public Skill(BinaryReader br) { this.binary_read(br); }
		/// <summary>
		/// Stream order differs from declaration order: hit and both messages are read right after
		/// mp_cost, before price.
		/// </summary>
		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);
			this.pp = br.ReadInt32();
			this.mp_cost = br.ReadInt32();
			this.hit = br.ReadInt32();
			this.message1 = br.ReadString();
			this.message2 = br.ReadString();
			this.price = br.ReadInt32();
			this.isPassive = br.ReadBoolean();
			this.maxhp_plus = br.ReadInt32();
			this.maxmp_plus = br.ReadInt32();
			this.spi_plus = br.ReadInt32();
			this.eva_plus = br.ReadInt32();
			this.atk_plus = br.ReadInt32();
			this.def_plus = br.ReadInt32();
			this.agi_plus = br.ReadInt32();
			this.dmg_plus = br.ReadInt32();
			this.cri_plus = br.ReadInt32();
			this.mdmg_plus = br.ReadInt32();
			this.ini_plus = br.ReadInt32();
			this.res_plus = br.ReadInt32();
			this.no_hate = br.ReadBoolean();
			this.summon_index = br.ReadInt32();
			this.summon_x = br.ReadInt32();
			this.summon_y = br.ReadInt32();
			this.ranged_bullet_icon = br.ReadInt32();

			this.animation_type = (AnimationType)br.ReadInt32();
			this.SpecialEffect = (SkillSpecialEffect)br.ReadInt32();

			// The effect icons are a length-prefixed int list and the last part of the record.
			int l;
			l = br.ReadInt32();
			this.effect_icons = new int[l];
			for (var i = 0; i < l; i++)
			{
				this.effect_icons[i] = br.ReadInt32();
			}
		}
		#endregion

		public static Skill[] LoadArray(BinaryReader br)
		{
			int num = br.ReadInt32();
			Skill[] arr = new Skill[num];
			for (var i = 0; i < num; i++)
			{
				arr[i] = new Skill(br);
			}
			return arr;
		}

		#region ファイルへの書き出し
		/// <summary>
		/// Mirrors binary_read field for field. effect_icons is written with foreach but keeps the
		/// same length-then-elements layout.
		/// </summary>
		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);
			bw.Write(this.pp);
			bw.Write(this.mp_cost);
			bw.Write(this.hit);
			bw.Write(this.message1);
			bw.Write(this.message2);
			bw.Write(this.price);
			bw.Write(this.isPassive);
			bw.Write(this.maxhp_plus);
			bw.Write(this.maxmp_plus);
			bw.Write(this.spi_plus);
			bw.Write(this.eva_plus);
			bw.Write(this.atk_plus);
			bw.Write(this.def_plus);
			bw.Write(this.agi_plus);
			bw.Write(this.dmg_plus);
			bw.Write(this.cri_plus);
			bw.Write(this.mdmg_plus);
			bw.Write(this.ini_plus);
			bw.Write(this.res_plus);
			bw.Write(this.no_hate);
			bw.Write(this.summon_index);
			bw.Write(this.summon_x);
			bw.Write(this.summon_y);
			bw.Write(this.ranged_bullet_icon);

			bw.Write((int)animation_type);
			bw.Write((int)SpecialEffect);

			bw.Write(this.effect_icons.Length);
			foreach (var i in effect_icons)
			{
				bw.Write(i);
			}
		}
		#endregion

		/// <summary>
		/// True for the placeholder name " - EMPTY - " or an empty name. The non-short-circuit |
		/// evaluates both comparisons, and a null name returns false.
		/// </summary>
		public bool isEmptySkill()
		{
			return name == " - EMPTY - "
				| name == "";
		}
	}
}

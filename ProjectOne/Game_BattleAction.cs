/*
 * Records one battler's chosen battle action as a kind code (0 basic, 1 skill, 2 item), a basic
 * sub-code, ids and a target index. It turns that choice into a target list and an AI score. The
 * set_ methods pick the action, decide_random_target or decide_last_target resolve the target,
 * valid checks that it can run, and make_targets lists the battlers it affects. evaluate scores
 * attacks and skills by the fraction of hp damaged or healed. A second type holds the serializable
 * sprite name, index, opacity, blend and pattern of a battle character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RPG;
namespace ProjectOne
{
    public class Game_BattleAction : IBinarizable
    {
        public Game_Battler battler;
        public Game_Battler target;
        public int speed;
        public int kind;
        public int basic;
        public int skill_id;
        public int item_id;
        public int target_index;
        public bool forcing;
        public float value;
        public Random rand { get { return Globals.rangen; } }
        public Game_BattleAction()
        {
            battler = null;
            clear();
        }
        public Game_BattleAction(Game_Battler battler)
        {
            this.battler = battler;
            clear();
        }
        /// <summary>
        /// Resets to the "nothing" state: kind 0 with basic -1 and no target index. set_skill and
        /// set_item leave basic as it was, which is harmless because every check tests kind first.
        /// </summary>
        public void clear()
        {
            speed = 0;
            kind = 0;
            basic = -1;
            skill_id = 0;
            item_id = 0;
            target_index = -1;
            forcing = false;
            value = 0f;
        }
        public Game_Unit friends_unit { get { return battler.friends_unit; } }
        public Game_Unit opponents_unit { get { return battler.opponents_unit; } }

        public void set_attack()
        {
            kind = 0;
            basic = 0;
        }
        public void set_guard()
        {
            kind = 0;
            basic = 1;
        }
        public void set_skill(int skill_id)
        {
            kind = 1;
            this.skill_id = skill_id;
        }
        public void set_item(int item_id)
        {
            kind = 2;
            this.item_id = item_id;
        }
        public bool attack
        {
            get { return kind == 0 && basic == 0; }
        }
        public bool guard
        {
            get { return kind == 0 && basic == 1; }
        }
        public bool nothing
        {
            get { return kind == 0 && basic < 0; }
        }
        public bool isSkill
        {
            get { return kind == 1; }
        }
        public RPG.Skill skill
        {
            // Skill and item ids are 1-based indexes into the data arrays. An item id of 0 yields
            // null.
            get { return isSkill ? Globals.data_skills[skill_id - 1] : null; }
        }
        public bool isItem
        {
            get { return kind == 2; }
        }
        public RPG.Item item
        {
            get { return (isItem && item_id > 0) ? Globals.data_items[item_id - 1] : null; }
        }
        public bool for_friend
        {
            get
            {
                if (isSkill && skill.for_friend) { return true; }
                if (isItem && item.for_friend) { return true; }
                return false;
            }
        }
        public bool for_dead_friend
        {
            get
            {
                if (isSkill && skill.for_dead_friend) { return true; }
                if (isItem && item.for_dead_friend) { return true; }
                return false;
            }
        }
        /// <summary>
        /// A friendly action picks a random living friend, and a dead-friend action picks a random
        /// dead friend. A player-side battler picks a random opponent, and any other battler uses
        /// smart_target, which casts it to Game_Enemy. When no target is found the action is
        /// cleared and becomes nothing.
        /// </summary>
        public void decide_random_target(RPG.Enemy.Action action = null)
        {
            if (for_friend) { target = friends_unit.random_target; }
            else if (for_dead_friend) { target = friends_unit.random_dead_target; }
            else if (battler.friendly_unit_type == Game_BattlerBase.UnitType.Player) { target = opponents_unit.random_target; }
            else { target = opponents_unit.smart_target((Game_Enemy)battler); }
            if (target == null) { clear(); }
            else { target_index = target.index; }
        }
        /// <summary>
        /// Re-resolves the stored index against the current members. The action is cleared when no
        /// index is stored or the battler found no longer exists.
        /// </summary>
        public void decide_last_target()
        {
            if (target_index == -1) { target = null; }
            else if (for_friend) { target = friends_unit.members()[target_index]; }
            else { target = opponents_unit.members()[target_index]; }
            if (target == null || !target.exist) { clear(); }

        }
        public void prepare()
        {
            // A berserk or confused battler is switched to a plain attack, whatever it had chosen.
            if (battler.berserker || battler.confusion) { set_attack(); }
        }
        public bool valid
        {
            get
            {
                // The checks run in order: nothing is never valid, and forcing skips the
                // movability and usability checks.
                if (nothing) { return false; }
                if (forcing) { return true; }
                if (!battler.movable) { return false; }
                if (isSkill && !battler.skill_can_use(skill)) { return false; }
                if (isItem && !friends_unit.item_can_use(item)) { return false; }
                return true;
            }
        }
        public List<Game_Battler> make_targets()
        {
            if (attack) { return make_attack_targets(); }
            else if (isSkill) { return make_obj_targets(skill); }
            else if (isItem) { return make_obj_targets(item); }
            else { return new List<Game_Battler>(); }
        }
        public List<Game_Battler> make_attack_targets()
        {
            List<Game_Battler> targets = new List<Game_Battler>();
            // A confused battler hits a random friend, a berserk one a random opponent, and
            // otherwise the indexed opponent is used. With dual_attack, AddRange on the list
            // itself duplicates it, so [A] becomes [A, A].
            if (battler.confusion) { targets.Add(friends_unit.random_target); }
            else if (battler.berserker) { targets.Add(opponents_unit.random_target); }
            else { targets.Add(opponents_unit.smooth_target(target_index)); }
            if (battler.dual_attack) { targets.AddRange(targets); }
            return targets;
        }
        public List<Game_Battler> make_obj_targets(RPG.UsableItem obj)
        {
            List<Game_Battler> targets = new List<Game_Battler>();
            if (obj.for_opponent)
            {
                // Random opponent actions add 1, 2 or 3 random targets, with 3 whenever neither
                // for_one nor for_two is set, and repeats are possible. Dual adds the indexed
                // target twice, and any other non-single scope hits all existing opponents. A
                // scope that matches no branch gives an empty list.
                if (obj.for_random)
                {
                    int count;
                    if (obj.for_one) { count = 1; }
                    else if (obj.for_two) { count = 2; }
                    else { count = 3; }
                    for(int i=0;i<count; i++)
                    {
                        targets.Add(opponents_unit.random_target);
                    }
                } else if (obj.dual)
                {
                    targets.Add(opponents_unit.smooth_target(target_index));
                    targets.AddRange(targets);
                } else if (obj.for_one)
                {
                    targets.Add(opponents_unit.smooth_target(target_index));
                }else
                {
                    targets.AddRange(opponents_unit.existing_members);
                }
            }else if(obj.for_user)
            {
                targets.Add(battler);
            } else if (obj.for_dead_friend)
            {
                if (obj.for_one) {
                    targets.Add(friends_unit.smooth_dead_target(target_index));
                } else {
                    targets.AddRange(friends_unit.dead_members);
                }
            } else if (obj.for_friend)
            {
                if (obj.for_one)
                {
                    targets.Add(friends_unit.smooth_target(target_index));
                }
                else
                {
                    targets.AddRange(friends_unit.existing_members);
                }
            }
            return targets;
        }
        public void evaluate()
        {
            if (attack) { evaluate_attack(); }
            else if (isSkill) { evaluate_skill(); }
            else { value = 0f; }
            // Adds a random value in [0, 1) only to positive scores, so two actions with equal
            // positive scores still differ.
            if (value > 0f) { value += (float)rand.NextDouble(); }
        }
        public void evaluate_attack()
        {
            // Keeps the best damage ratio and points target_index at that target. 30 damage on a
            // 60-hp target scores 0.5, which beats 40 damage on a 100-hp target at 0.4.
            value = 0f;
            foreach (Game_Battler target in opponents_unit.existing_members)
            {
                float v = evaluate_attack_with_target(target);
                if (v > value) { value = v; target_index = target.index; }
            }
        }
        public float evaluate_attack_with_target(Game_Battler target)
        {
            // Simulates the attack by writing the damage results onto the target itself. Math.Max
            // stops a division by zero when hp is 0.
            target.clear_action_results();
            target.make_attack_damage_value(battler);
            return ((float)target.hp_damage / (float)Math.Max(target.hp, 1));
        }
        public void evaluate_skill()
        {
            float v = 0f;
            // An unusable skill returns here and leaves value as it was.
            if (!battler.skill_can_use(skill)) { return; }//Zero value
            List<Game_Battler> targets;
            if (skill.for_opponent) { targets = opponents_unit.existing_members; }
            else if (skill.for_user) { targets = new List<Game_Battler>() { battler }; }
            else if (skill.for_dead_friend) { targets = friends_unit.dead_members; }
            else { targets = friends_unit.existing_members; }
            foreach (Game_Battler target in targets)
            {
                v = evaluate_skill_with_target(target);
                // An all-target skill sums the scores, so 0.3 and 0.5 give 0.8, and it never sets
                // target_index. A single-target skill keeps the best score and its target's index.
                if (skill.for_all) { value += v; }
                else if (v > value) { value = v; target_index = target.index; }
            }
        }
        public float evaluate_skill_with_target(Game_Battler target)
        {
            target.clear_action_results();
            target.make_obj_damage_value(battler, skill);
            if (skill.for_opponent)
            {
                return ((float)target.hp_damage / (float)Math.Max(target.hp, 1));
            }
            else
            {
                // Healing shows as a negative hp_damage, so the score is the heal capped at the
                // missing hp, divided by maxhp. A 50-point heal on a target at 80 of 100 hp gives
                // min(50, 20) / 100 = 0.2.
                int heal_amnt = Math.Min(-target.hp_damage, target.maxhp - target.hp);
                return (float)heal_amnt / target.maxhp;
            }
        }
        public bool no_hate { get { return skill != null && skill.no_hate; } }
        /// <summary>
        /// Only the scalar fields are written. battler and target are not written, so binary_read
        /// leaves them as the constructor set them.
        /// </summary>
        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(speed);
            bw.Write(kind);
            bw.Write(basic);
            bw.Write(skill_id);
            bw.Write(item_id);
            bw.Write(target_index);
            bw.Write(forcing);
            bw.Write(value);
        }
        public void binary_read(System.IO.BinaryReader br)
        {
            speed = br.ReadInt32();
            kind = br.ReadInt32();
            basic = br.ReadInt32();
            skill_id = br.ReadInt32();
            item_id = br.ReadInt32();
            target_index = br.ReadInt32();
            forcing = br.ReadBoolean();
            value = br.ReadSingle();
        }
    }


    /// <summary>
    /// This constructor does not call initialize, so opacity, blend_type and pattern stay at 0.
    /// deltaZ is never serialized by this type.
    /// </summary>
    class Game_BattleCharacter : IBinarizable
    {
        public string character_name;
        public int character_index;
        public byte opacity;
        public int blend_type;
        public int pattern;
        
        /// <summary>
        /// fades the enemy into existance via deltaZ, -255 to 0,
        /// and allows some items to
        ///decrease deltaZ
        /// </summary>
        public int deltaZ;
        internal Random rand { get { return Globals.rangen;} }
        public Game_BattleCharacter()
        { }
        public Game_BattleCharacter(Game_EnemyCharacter enemyChar)
        {
            this.character_name = enemyChar.name;
            this.character_index = enemyChar.index;
        }
        public Game_BattleCharacter(string name, int index)
        {
            initialize();
            this.character_name = name;
            this.character_index = index;
        }
        public Game_BattleCharacter(Game_Actor game_Actor)
        {
            initialize();
            this.character_name = game_Actor.character_name;
            this.character_index = game_Actor.character_index;
        }
        /// <summary>
        /// Setups character image defaults
        /// </summary>
        public void initialize()
        {
            this.opacity = 255;
            this.blend_type = 0;
            this.pattern = 1;
        }
        /// <summary>
        /// Must read in the same order that binary_write writes: string, int, byte, int, int.
        /// </summary>
        public void binary_read(System.IO.BinaryReader br)
        {
            character_name=br.ReadString();
            character_index=br.ReadInt32();
            opacity=br.ReadByte();
            blend_type=br.ReadInt32();
            pattern=br.ReadInt32();
        }
        public virtual void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(character_name);
            bw.Write(character_index);
            bw.Write(opacity);
            bw.Write(blend_type);
            bw.Write(pattern);
        }
    }
}

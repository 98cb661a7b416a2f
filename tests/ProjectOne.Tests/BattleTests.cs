// BattleTests: the battle (Scene_Battle) in the real Game1 over the built content, started as the map starts it and
// fought to victory with the accept key, lost, and refused an escape, its level up raising the stat chosen, a hero's
// actions counted in the stats; then the rules it rests on (BattleRuleTests):
// the guard, and a state a power adds and a hit takes off.
using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    [Collection("Game")]
    public class BattleTests
    {
        private readonly GameHost host;

        public BattleTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>On the map of a new game, troop 1 (two slimes) set up as the map's encounter does; the battle it calls.</summary>
        private Scene_Battle Encounter(bool can_escape, bool can_lose)
        {
            host.NewGame();
            Globals.game_troop.setup(1);
            Globals.game_troop.can_escape = can_escape;
            Globals.game_troop.can_lose = can_lose;
            // Setting next_scene hands the transition to the map, as a map encounter would, and
            // the frames then run until the battle becomes the scene.
            Globals.game_temp.next_scene = "battle";
            host.RunUntil(() => Globals.scene is Scene_Battle);
            return Assert.IsType<Scene_Battle>(Globals.scene);
        }

        /// <summary>Frames with the accept key pressed every other frame, while the battle is the scene.</summary>
        private void Play(Scene_Battle battle, int frames)
        {
            // The loop also stops once the battle is no longer the scene, so a battle that ends
            // early does not carry accept presses into the next scene.
            for (int i = 0; i < frames && Globals.scene == battle; i++)
            {
                // The key is pressed on even frames and released on odd ones, so each press is a
                // fresh one rather than a key held down.
                Globals.Input.delayedAccept = i % 2 == 0;
                host.Frames(1);
            }
            // The key is released at the end so later frames or tests do not see it still pressed.
            Globals.Input.delayedAccept = false;
        }

        [Fact]
        public void AWeakTroopAttackedUntilItFallsIsWonWithItsExperienceGoldAndSidequest()
        {
            Scene_Battle battle = Encounter(true, false);
            int gold = Globals.game_party.gold;
            int exp = 0;
            foreach (Game_Actor actor in Globals.game_party.members())
                exp += actor.exp;
            int troop_gold = 0;
            foreach (Game_Enemy enemy in Globals.game_troop.members())
                troop_gold += enemy.gold;

            // With 20000 frames of alternating accepts, the attacks continue until the troop falls
            // and the victory windows close.
            Play(battle, 20000);

            Assert.IsType<Scene_Map>(Globals.scene);
            Assert.False(Globals.game_temp.in_battle);
            Assert.Same(Globals.game_map, Globals.game_set);
            Game_Sidequest hunt = Globals.game_sidequests[0];   // its two slimes are the slime hunt's first level
            Assert.True(hunt.completed);
            int reward = hunt.rewards.Where(r => r.type == Sidequest_Reward.RewardType.gold).Sum(r => r.count);
            // The expected gold is the starting gold plus each enemy's gold plus the hunt's gold
            // rewards; item rewards are filtered out by the Where.
            Assert.Equal(gold + troop_gold + reward, Globals.game_party.gold);
            // Starting at minus the party's experience before battle and adding each member's
            // experience afterwards leaves the total gained.
            int gained = -exp;
            foreach (Game_Actor actor in Globals.game_party.members())
                gained += actor.exp;
            Assert.True(gained > 0);
        }

        [Fact]
        public void AtTheLevelUpAfterAVictoryDownMovesTheCursorToSpiritAndAcceptRaisesIt()
        {
            Scene_Battle battle = Encounter(true, false);
            Game_Actor hero = Globals.game_party.actor(0);
            // The hero is left one point of experience short of the next level, so the battle's
            // experience is enough to level him up.
            hero.change_exp(hero.exp_list[hero.level + 1] - 1, false);   // the battle's experience levels him up
            Window_Victory victory = battle.all_windows.OfType<Window_Victory>().Single();
            for (int i = 0; i < 20000 && !victory.active; i++)
            {
                // Accept is pressed only while battle_state is below 2, so once the level-up stage
                // is reached no press can spend a point before the test reads the stats.
                Globals.Input.delayedAccept = i % 2 == 0 && victory.battle_state < 2;
                host.Frames(1);
            }
            Globals.Input.delayedAccept = false;
            // Three unspent points are expected, and one of them is spent below.
            Assert.Equal(3, hero.levelup_points);
            int atk = hero.atk;
            int spi = hero.spi;

            host.Press(Keys.Down);
            GameHost.Accept();

            // One press of Down moves the cursor from index 0 to 1, and the accept raises spi by
            // exactly one while atk stays unchanged and one point is used up.
            Assert.Equal(1, victory.index);
            Assert.Equal(atk, hero.atk);
            Assert.Equal(spi + 1, hero.spi);
            Assert.Equal(2, hero.levelup_points);
        }

        [Fact]
        public void AHerosAttackGuardItemAndPowerInBattleAndAPurchaseAtTheShopAreCountedInTheStats()
        {
            Scene_Battle battle = Encounter(true, false);
            Game_Actor hero = Globals.game_party.actor(0);
            // With every other member at zero hp, only the hero gets turns, so each stat counted
            // below comes from his four actions.
            foreach (Game_Battler actor in Globals.game_party.members())
                if (actor != hero)
                    actor.hp = 0;                                    // the hero acts alone
            Item potion = Globals.data_items[0];
            Globals.game_party.gain_item(potion, 1);
            Skill guard_up = Globals.data_skills.First(s => s != null && s.name == "Guard Up");
            hero.learn_skill(guard_up.id);
            Window_ActorCommand commands = battle.all_windows.OfType<Window_ActorCommand>().Single();
            Window_Item items = battle.all_windows.OfType<Window_Item>().Single();

            foreach (int command in new[] { 2, 3, 1, 0 })                // Guard, Items, the powers, Attack
            {
                // The loop waits, up to 5000 frames, until the command window is active again for
                // the hero's next action.
                for (int i = 0; i < 5000 && !commands.active; i++)
                    host.Frames(1);                                  // the hero's turn
                commands.index = command;
                // Accept is repeated while the window stays active, which covers frames where the
                // first press lands before the window takes input.
                for (int i = 0; i < 100 && commands.active; i++)
                    GameHost.Accept();                               // once the shown state changes have had their wait
                if (command == 3)
                {
                    // The item list is scanned from the last entry back to the potion, so the hero
                    // can choose it wherever it sits in the list.
                    items.index = items.item_max - 1;
                    while (items.item != potion)
                        items.index--;
                    GameHost.Accept();                               // the potion
                }
                GameHost.Accept();                                   // the guard's turns, the hero, Guard Up, the first slime
            }
            // Waiting until another battler acts lets the final attack resolve before the stats
            // are read.
            host.RunUntil(() => battle.active_battler != hero);

            Assert.Equal(1, hero.stats.attacks_performed);
            Assert.Equal(1, hero.stats.guards_performed);
            Assert.Equal(1, hero.stats.items_used);
            Assert.Equal(1, hero.stats.skills_used);
            // The mp spent is expected to equal exactly one Guard Up cost, which is the only power
            // used.
            Assert.Equal(hero.calc_mp_cost(guard_up), hero.stats.mp_spent);

            // Zeroing every enemy's hp ends the battle, so the shop purchase below runs from the
            // map.
            foreach (Game_Battler enemy in Globals.game_troop.members())
                enemy.hp = 0;
            Play(battle, 20000);
            // The gold is set so the party can always afford one potion, whatever the battle left
            // them.
            Globals.game_party.gold = 1000;
            int spent = Globals.game_party.stats.gold_spent;
            // A two-command list is run on the map's interpreter: command 302 with the potion's
            // id, then an empty end command. The test expects it to open the shop.
            Globals.game_map.interpreter.setup(new[] { new EventCommand() { code = 302, parameters = new object[] { 0, potion.id, false } }, new EventCommand() });
            // Keys are sent only after the shop has finished its transition in.
            host.RunUntil(() => Globals.scene is Scene_Shop && !Globals.scene.transitioning);
            GameHost.Accept();                                       // Buy
            GameHost.Accept();                                       // the potion
            GameHost.Accept();                                       // one
            // The potion's price is added to gold_spent for a single purchase.
            Assert.Equal(spent + potion.price, Globals.game_party.stats.gold_spent);
        }

        [Fact]
        public void TheWholePartyKnockedOutLosesAnEventBattleThatMayBeLost()
        {
            int result = -1;
            Scene_Battle battle = Encounter(true, true);
            // The delegate records the result value the battle reports back when it ends.
            Globals.game_temp.battle_proc = delegate(int n) { result = n; };
            foreach (Game_Battler actor in Globals.game_party.members())
                actor.hp = 0;

            host.RunUntil(() => Globals.scene != battle);

            // The lost battle reports 2 to battle_proc, returns to the map and leaves every member
            // at 1 hp.
            Assert.Equal(2, result);
            Assert.IsType<Scene_Map>(Globals.scene);
            foreach (Game_Battler actor in Globals.game_party.members())
                Assert.Equal(1, actor.hp);
        }

        [Fact]
        public void TheWholePartyKnockedOutInABattleThatCannotBeLostIsGameOver()
        {
            Scene_Battle battle = Encounter(true, false);
            // Because can_lose is false here, the same knockout of the whole party leads to
            // Scene_Gameover instead of the map.
            foreach (Game_Battler actor in Globals.game_party.members())
                actor.hp = 0;

            host.RunUntil(() => Globals.scene != battle);

            Assert.IsType<Scene_Gameover>(Globals.scene);
        }

        [Fact]
        public void AnEventBattleThatForbidsEscapeRefusesIt()
        {
            Scene_Battle battle = Encounter(false, false);
            // The escape is tried only once it is an actor's turn.
            host.RunUntil(() => battle.active_battler is Game_Actor);
            Assert.IsType<Game_Actor>(battle.active_battler);

            Assert.False(battle.command_escape());

            // Sixty more frames confirm the refusal holds: the battle is still the scene and the
            // party is still in battle.
            host.Frames(60);
            Assert.Same(battle, Globals.scene);
            Assert.True(Globals.game_temp.in_battle);
        }
    }

    /// <summary>
    /// These tests build their battlers directly over a new TestWorld game and do not use the
    /// shared GameHost.
    /// </summary>
    public class BattleRuleTests
    {
        public BattleRuleTests()
        {
            TestWorld.NewGame();
            // The game's states and enemies are replaced by a small fixed table. Index 0 is state
            // 1 and index 1 is state 2, so the ids used below match these entries.
            Globals.data_states = new[]
            {
                new State() { id = 1, name = "Dead", restriction = 4, state_set = new int[0], element_set = new int[0] },
                new State() { id = 2, name = "Sleep", restriction = 4, release_by_damage = true, hold_turn = 3, state_set = new int[0], element_set = new int[0] },
            };
            Enemy slime = new Enemy() { id = 1, name = "Slime", maxhp = 999, atk = 50, eva = 0,
                element_ranks = new Table(5), state_ranks = new Table(3) };
            for (int i = 0; i < slime.element_ranks.data.Length; i++)
                slime.element_ranks.data[i] = 3;   // every element strikes in full
            slime.state_ranks.data[2] = 1;   // sleep always takes
            Globals.data_enemies = new[] { slime };
            // The single power adds state 2 through plus_state_set and removes none, so the power
            // alone can put the slime to sleep.
            Globals.data_skills = new[] { new Skill() { id = 1, name = "Sleep", scope = 1, occasion = 1, plus_state_set = new[] { 2 }, minus_state_set = new int[0], element_set = new int[0] } };
        }

        [Fact]
        public void AGuardedHitIsHalved()
        {
            Game_Enemy slime = new Game_Enemy(0, 1);
            Game_Actor hero = Globals.game_party.actor(0);
            // Both attacks are made with a generator seeded to 3, so the random part of the damage
            // is identical and only the guard differs.
            Globals.rangen = new Random(3);
            hero.make_attack_damage_value(slime);
            int open = hero.hp_damage;
            hero.guarding = true;
            Globals.rangen = new Random(3);
            hero.make_attack_damage_value(slime);

            // The open hit must be above 1 so that halving it gives a value different from the
            // open hit. With integer division, an open 25 gives 12.
            Assert.True(open > 1);
            Assert.Equal(open / 2, hero.hp_damage);
        }

        [Fact]
        public void SleepFromAPowerTakesAndADamagingHitWakes()
        {
            Game_Enemy slime = new Game_Enemy(0, 1);
            Game_Actor hero = Globals.game_party.actor(0);
            Skill sleep = Globals.data_skills[0];

            // The two parts are called in order, as the battle would call them, and they apply the
            // power's state to the slime.
            slime.skill_effect_part1(hero, sleep);
            slime.skill_effect_part2(hero, sleep);
            Assert.True(slime.state(2));
            // State 2 has restriction 4, which the test expects to leave the slime unable to move.
            Assert.False(slime.movable);

            slime.attack_effect_part1(hero);
            slime.attack_effect_part2(hero);
            // The attack must do real damage, because state 2 is marked release_by_damage, and
            // only a damaging hit takes it off and records it in _removed_states.
            Assert.True(slime.hp_damage > 0);
            Assert.False(slime.state(2));
            Assert.Contains(2, slime._removed_states);
        }
    }
}

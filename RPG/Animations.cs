/*
 * Builds two static tables and turns a named sequence string into an ordered list of animation
 * events. Init must run first: it fills DefElement with event templates made by the New* factory
 * methods, and it fills DefAanimation with comma-separated sequences whose items name either
 * templates or other sequences. Parse hands a string to GetList, which splits it on commas,
 * expands sequence names recursively and builds a new AnimationEvent from each template, so a
 * repeated name yields separate objects. The factories share the progN counter to number the event
 * names they generate.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace RPG {
    public class Animations {
        /// <summary>
        /// Counter appended to generated event names. Every NewMove, NewReturn, NewMirror, NewFace,
        /// NewAttack, NewAttackBackStab and NewWeaponDisplay call increments it first. NewOption,
        /// NewWeaponThrow, NewAnimation, NewDamage, NewShake and NewStay only read it, so their
        /// names repeat the last number. It is never reset, so a second Init call continues the
        /// numbering.
        /// </summary>
        private static int progN = 0;
        /// <summary>
        /// One sixtieth, used as the shortest duration or start offset; most literal times below
        /// are written in the same sixtieths, e.g. 16f/60f.
        /// </summary>
        private const float dt = 1.0f / 60.0f;

        /// <summary>
        /// Templates keyed by element name, filled by Init. GetList falls back to this table for
        /// any name not found in DefAanimation and indexes it directly, so an unknown name throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, AnimationEvent> DefElement;

        /// <summary>
        /// Named sequences whose values list names from DefElement or from this table itself.
        /// GetList checks these keys before DefElement, so a sequence key would hide an element of
        /// the same name.
        /// </summary>
        public static Dictionary<string,string> DefAanimation;

        /// <summary>
        /// Rebuilds both tables in new dictionaries, so a repeated call replaces the old tables.
        /// Within one call every key must be distinct, because Dictionary.Add throws
        /// ArgumentException on a duplicate.
        /// </summary>
        public static void Init() {

            // Filled locally and assigned to DefElement only at the end, so if any Add throws,
            // DefElement keeps its previous value.
            var def = new Dictionary<string, AnimationEvent>();
            // Uses the three-argument NewMove, so the move starts at 0 and both ends are relative
            // to the hero: StepForward goes from offset zero to 32 units along negative x over
            // 0.25, and StepBack covers 32 units the other way over 1/6.
            def.Add("StepForward", 
                NewMove(0.25f, Vector3.Zero, new Vector3(-32f, 0f, 0f))
                );
            def.Add("StepBack",
                NewMove(1f/6f, Vector3.Zero, new Vector3(32f, 0f, 0f))
                );
            // Start and end offsets are both zero, so StayBack only takes time, from 0 to 2/3.
            def.Add("StayBack",
                NewMove(2f / 3f, Vector3.Zero, new Vector3(0f, 0f, 0f))
                );

            // Starts at 0.25/3 (5/60) and ends 0.25 later, about 0.333. It runs from the hero's
            // position to 32 units along +x from the target. RunToEnemy_Wait is the same path
            // starting at 0, and RunPastEnemy ends 32 units on the other side of the target.
            def.Add("RunToEnemy",
                NewMove(0.25f / 3f,0.25f , RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, new Vector3(32f, 0f, 0f))  
            );
            def.Add("RunToEnemy_Wait",
    NewMove(0f/3f, 0.25f, RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, new Vector3(32f, 0f, 0f))
);
            def.Add("RunPastEnemy",
                NewMove(0.25f / 3f, 0.25f, RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, new Vector3(-32f, 0f, 0f))
            );
            // Hero to hero with zero offsets, so these only take time: 10, 20 and 30 sixtieths
            // (1/6, 2/6 and 3/6).
            def.Add("Wait10", NewMove(0.0f, 1 / 6f, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero));
            def.Add("Wait20", NewMove(0.0f, 2 / 6f, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero));
            def.Add("Wait30", NewMove(0.0f, 3 / 6f, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero));
            // The jump is split into two moves. JumpToEnemy0 goes from the hero to offset
            // (125,-150) from the target while rotating 0 to 180, from 5/60 to 20/60. JumpToEnemy1
            // then goes from (125,-175) off the target to 32 units along +x from it while rotating
            // -180 to 0. Together they make one full turn.
            def.Add("JumpToEnemy0",
                NewMove(1f / 12f, 15f / 60f, RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, new Vector3(125f, -150f, 0f) , 0,180)
                );
            // Same path and rotation as JumpToEnemy0 but starts at 0, so it ends at 15/60.
            def.Add("JumpToEnemy0_R",
                NewMove(0f, 15f / 60f, RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, new Vector3(125f, -150f, 0f), 0, 180)
                );
            def.Add("JumpToEnemy1",
                NewMove(0f, 1f / 5f, RelativeTo.Target, RelativeTo.Target, new Vector3(125f, -175f, 0f), new Vector3(32f, 0f, 0f), -180, 0)
                );

            // Mirror events carry no position or rotation and use target index 1. Mirror starts at
            // -1/6 and ends at 7/6 (-0.1667 + 1.3333). Mirror2 and Mirror3 are identical events
            // running from 0 to 2.
            def.Add("Mirror",
            NewMirror(-0.16666667f, 4f / 3f));

            def.Add("Mirror2",
                NewMirror(0f, 2f)
                );

            def.Add("Mirror3",
                NewMirror(0f, 2f)
                );

            // From 0.5 to 0.75, moving the hero 316 units along +x from its own position.
            def.Add("RunOut",
              NewMove(0.5f, 0.25f, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, new Vector3(316f, 0f, 0f))
            );

            // Both relative fields use the given RelativeTo, and the last argument is the
            // animation index. The BlackHole2 pair starts at -2 and so ends at -2 + 1/3 = -5/3.
            def.Add("BlackHole1",  NewAnimation(0f, 1/3f, RelativeTo.Hero, Vector3.Zero, 0f, 155))
;
            def.Add("BlackHole2", NewAnimation(-2f, 1 / 3f, RelativeTo.Target, Vector3.Zero, 0f, 156))
;
            def.Add("BlackHole1_1", NewAnimation(0f, 1 / 3f, RelativeTo.Hero, Vector3.Zero, 0f, 308))
;
            def.Add("BlackHole2_1", NewAnimation(-2f, 1 / 3f, RelativeTo.Target, Vector3.Zero, 0f, 309))
;

            // Backstab0 moves 256 units along +x from the hero over 1/3. Backstab1 lasts a single
            // dt, from 256 along +x of the hero to 256 along -x of the target.
            def.Add("Backstab0", NewMove(0, 1/ 3f, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, new Vector3(256f, 0f, 0f))
                );
            def.Add("Backstab1", NewMove(0f, dt, RelativeTo.Hero, RelativeTo.Target, new Vector3(256f, 0f, 0f), new Vector3(-256f, 0f, 0f))
                );
            // Starts at -4/3 and ends at -2/3, going from -256 to -32 in x relative to the target.
            def.Add("Backstab2", NewMove(-4f/3f, 2f/3f, RelativeTo.Target, RelativeTo.Target, new Vector3(-256f, 0f, 0f), new Vector3(-32f, 0f, 0f))
                );
            // Uses the fixed backstab blade path. It starts one dt before 0, ends at 15/60 and
            // rotates from 0 to 225 (360 - 135).
            def.Add("SwingWeaponBS",
                NewAttackBackStab(0 / 60f - 1 / 60f, 16f / 60f, 0, 360f - 135f)
            );

            // Same path as Backstab2, shifted to start at -5/3 and end at -7/6 (-10/6 + 3/6).
            def.Add("Backstab2Var", NewMove(-5f / 3f, 1f / 2f, RelativeTo.Target, RelativeTo.Target, new Vector3(-256f, 0f, 0f), new Vector3(-32f, 0f, 0f))
                );
            // Both last one dt. TeleportOut starts at -0.5 and ends 1000 units along +y from the
            // hero. TeleportBack starts at -1/6 and ends 32 units along -x from the target.
            def.Add("TeleportOut",
                NewMove(-0.5f, dt, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, new Vector3(0f, 1000f, 0f)));
            def.Add("TeleportBack",
               NewMove(-1f/6f, dt, RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, new Vector3(-32f, 0f, 0f)));

            // Return event from 0 to 0.25 with index 0, through the short NewReturn overload.
            def.Add("Return",
               NewReturn(0f, 0.25f));

            def.Add("Stay",
             NewStay());

            // Display events hold a single pose, because the same offset and rotation are passed
            // as both start and end. StartShowWeapon starts one dt in, the _R variant starts at 0
            // and the PRE- variant at -0.25, all lasting 1/3. StartShowWeaponR uses offset
            // (20,6,-5) and +45 instead.
            def.Add("StartShowWeapon",
                NewWeaponDisplay(dt, 1f/3f, new Vector3(12, 0, -5), -45f)
            );
            def.Add("StartShowWeapon_R",
    NewWeaponDisplay(0f, 1f / 3f, new Vector3(12, 0, -5), -45f)
);
            def.Add("PRE-StartShowWeapon_R",
    NewWeaponDisplay(-0.5f/2f, 1f / 3f, new Vector3(12, 0, -5), -45f)
);
            def.Add("StartShowWeaponR",
    NewWeaponDisplay(dt, 1f / 3f, new Vector3(20, 6, -5), 45f)
);
            // Uses the overload that fills position and rotation with NaN: from 0 to 1 here, and
            // from 0 to 1/3 for ContinueShowWeapon20f.
            def.Add("ContinueShowWeapon60f",
                NewWeaponDisplay(0f, 1f)
            );
            def.Add("ContinueShowWeapon20f",
                NewWeaponDisplay(0f, 1f / 3f)
            );

            // Uses the fixed attack path (12,-6,-5) to (24,12,-5). The swing starts one dt before
            // 0, ends at 15/60 and rotates from -45 to 90. SwingWeaponSlow starts at 0, lasts
            // 13/60 and rotates from 0 to 90.
            def.Add("SwingWeapon",
                NewAttack(0 / 60f - 1 / 60f, 16f / 60f, -45f, 45f + 45f)
            );

            def.Add("SwingWeaponSlow",
                NewAttack(0 / 60f, (16f-3f) / 60f, 0f, 45f + 45f)
            );

            // Holds the item at (0,-44,1) from the hero with rotation 45, from dt to dt + 1/3;
            // StartShowItem15f lasts 1/6 instead. The value -999 goes into the animation index
            // slot.
            def.Add("StartShowItem30f",
                 NewWeaponThrow(dt, 1f / 3f, RelativeTo.Hero, RelativeTo.Hero,
                 new Vector3(0f, -4f * 11f, 1f), new Vector3(0f, -4f * 11f, 1f), 1f * 45f, 45f,
                 -999)
);

            def.Add("StartShowItem15f",
                NewWeaponThrow(dt, 1f / 6f, RelativeTo.Hero, RelativeTo.Hero,
                new Vector3(0f, -4f * 11f, 1f), new Vector3(0f, -4f * 11f, 1f), 1f * 45f, 45f,
                -999)
);
            // Travels from the hero to the target over 1/3 while rotating from 45 to 1080 (360*3).
            // The start offset has NaN in x. ThrowArrow keeps rotation 45 and y offset -24 at both
            // ends, and ThrowIcon repeats ThrowItem's data.
            def.Add("ThrowItem",
                NewWeaponThrow(0f / 60f, 1f / 3f, RelativeTo.Hero, RelativeTo.Target,
                 new Vector3(float.NaN, 0f, 0f), new Vector3(0f, -16f, 0f), 45f , 360*3f,
                 -999)
            );
            def.Add("ThrowArrow",
                NewWeaponThrow(0f / 60f, 1f / 3f, RelativeTo.Hero, RelativeTo.Target,
                new Vector3(0f, -4f*6f, 0f), new Vector3(0f, -4f*6f, 0f), 45f, 45f,
                -999)
            );
            def.Add("ThrowIcon",
                NewWeaponThrow(0f / 60f, 1f / 3f, RelativeTo.Hero, RelativeTo.Target,
                 new Vector3(float.NaN, 0f, 0f), new Vector3(0f, -16f, 0f), 45f, 360 * 3f,
                 -999)
            );
            // Uses the 12-argument throw, with animation index 302, target index 0 and zoom
            // {150,150}. Trail icon 287 is stored negated, as -287. The end is relative to the
            // target party, while ThrowKi ends at the single target with target index 1.
            def.Add("ThrowFlame",
                 NewWeaponThrow(0f/60f, 1f/3f, RelativeTo.Hero, RelativeTo.TargetParty,
                 new Vector3(1 * 16, -1 * 16, 0), new Vector3(0f, -1 * 16, 0),
                     90f, 90f, 302, 0, new int[] { 150, 150 },
                     287)
                 );

            def.Add("ThrowKi",
                NewWeaponThrow(0f/60f, 1f/3f, RelativeTo.Hero, RelativeTo.Target,
                new Vector3(1 * 16, -1 * 16, 0), new Vector3(0f, -1 * 16, 0),
                     90f, 90f, 300, 1, new int[] { 150, 150 },
                     284)
            );

            // Paired paths above the hero. VictoryThrow rises from y -16 to -175 while turning
            // from 45 to 360, and VictoryDrop comes back down while turning from 360 to 765
            // (17*45).
            def.Add("VictoryThrow",
                NewWeaponThrow(0f / 60f, 1f / 3f, RelativeTo.Hero, RelativeTo.Hero, new Vector3(-0.375f*16f, -1 * 16, -1), new Vector3(-0.375f * 16f, -175f, 0), 45,
                8 * 45,
                 -1)
            );
            def.Add("VictoryDrop",
               NewWeaponThrow(0f / 60f, 1f / 3f, RelativeTo.Hero, RelativeTo.Hero, new Vector3(-0.375f * 16f, -175f, 0), new Vector3(-0.375f * 16f, -1 * 16, -1), 8 * 45, 17 * 45,
                -1)
           );

            // VictoryJump runs from 14/60 to 20/60 and moves 44 units along -y from the hero.
            // VictoryFall runs from 27/60 to 33/60 and moves from zero offset to +44 y.
            def.Add("VictoryJump",
                NewMove(14f / 60f, 6f/60f, Vector3.Zero, new Vector3(0f, -44f, 0f))
                );
            def.Add("VictoryFall",
                NewMove(27f / 60f, 6f / 60f, Vector3.Zero, new Vector3(0f, 44f, 0f))
              );
            // StartJump and EndJump get identical zero-length Jump events; only their position in
            // a sequence tells them apart.
            def.Add("StartJump", NewOption(EventType.Jump));
            def.Add("EndJump", NewOption(EventType.Jump));

            // Starts 3/60 before 0. NewDamage fixes the length at 0.5, so it ends at 27/60; the
            // multiplier is 1 and the target index is 1.
            def.Add("Damage",
                    NewDamage(0f - 3f / 60f, RelativeTo.Target, 1f, 1)
                    );
            // The weapon, skill and item animation entries share animation index -2 and differ
            // only in timing. WeaponAnimation runs from -20/60 to 10/60, WeaponAnimation_FAST from
            // -30/60 to -15/60, and PRE-SkillAnimation from -24/60 to 6/60.
            def.Add("WeaponAnimation",
                NewAnimation(0 / 60f - 20f / 60f, 30f / 60f, RelativeTo.Target, Vector3.Zero, 0f, -2)
                );
            def.Add("WeaponAnimation1",
                NewAnimation(0 / 60f, 30f / 60f, RelativeTo.Target, Vector3.Zero, 0f, -2)
                );
            def.Add("WeaponAnimation_FAST",
                NewAnimation(0 / 60f - 6f / 60f - 24f / 60f, 15f / 60f, RelativeTo.Target, Vector3.Zero, 0f, -2)
                );
            def.Add("PRE-SkillAnimation",
                NewAnimation(0 / 60f - 24f / 60f, 30f / 60f, RelativeTo.Target, Vector3.Zero, 0f, -2)
                );
            def.Add("SkillAnimation",
                NewAnimation(0 / 60f, 30f / 60f, RelativeTo.Target, Vector3.Zero, 0f, -2)
                );
            def.Add("ItemAnimation",
                NewAnimation(0 / 60f, 30f / 60f, RelativeTo.Target, Vector3.Zero, 0f, -2)
                );

            // Relative to the hero rather than the target, from 30/60 to 1.
            def.Add("CastAnimation",
                NewAnimation(0 / 60f + 30 / 60f, 30f / 60f, RelativeTo.Hero, Vector3.Zero, 0f, 84)
                );

            // Explosion and Explosion1 each last 10/60 on the target and differ only in animation
            // index.
            def.Add("Explosion",
                NewAnimation(0/60f, 10f / 60f, RelativeTo.Target, Vector3.Zero, 0f, 177)
                );
            def.Add("Explosion1",
                NewAnimation(0f,  10f/ 60f, RelativeTo.Target, Vector3.Zero, 0f, 243)
                );
            // Flash33 plays on the hero from 0, and Flash33_2 plays on the target from -2 to -2 +
            // 10/60.
            def.Add("Flash33",
                    NewAnimation(0f, 10f/60f, RelativeTo.Hero, Vector3.Zero, 0f, 33)
                    );
            def.Add("Flash33_2",
                NewAnimation(0f - 2f, 10f/60f, RelativeTo.Target, Vector3.Zero, 0f, 66)
                );
            def.Add("Spaghetti S_01",
                NewAnimation(0f, 20f/60f, RelativeTo.TargetParty, Vector3.Zero, 0f, 77)
                );

            def.Add("Blasph Baloon_01",
                NewAnimation(0f, 20f / 60f, RelativeTo.Hero, Vector3.Zero, 0f, 75)
                );
            // Built with the constructor directly, so the third argument is the end time, not a
            // duration: Summon spans 0 to 1. default(RelativeTo) is the enum's zero value. The
            // arguments put animation index 1, 1f in the float slot and target index 0.
            def.Add("Summon",
                 new AnimationEvent("Summon", 0f, 1f, EventType.Summon, default(RelativeTo),
                 default(RelativeTo),
                 Vector3.Zero,
                 Vector3.Zero,
                 0, 0f,
                 1, 1f, 0, new int[] { 100, 100 })
                );
            // These three run from 0 to 10/60 on the target and differ only in animation index
            // (58, 226, 227).
            def.Add("FireExplosion",
                new AnimationEvent("Animation", 0f, 10f / 60f, EventType.WeaponAnimation,
                 RelativeTo.Target,
                 RelativeTo.Target,
                 Vector3.Zero,
                 Vector3.Zero,
                 0f, 0f, 58, 1f, 0, new int[] { 100, 100 })
                );
            def.Add("REDFireExplosion",
                new AnimationEvent("Animation", 0f, 10f / 60f, EventType.WeaponAnimation,
                 RelativeTo.Target,
                 RelativeTo.Target,
                 Vector3.Zero,
                 Vector3.Zero,
                 0f, 0f, 226, 1f, 0, new int[] { 100, 100 })
                );
            def.Add("BLACKFireExplosion",
                new AnimationEvent("Animation", 0f, 10f / 60f, EventType.WeaponAnimation,
                 RelativeTo.Target,
                 RelativeTo.Target,
                 Vector3.Zero,
                 Vector3.Zero,
                 0f, 0f, 227, 1f, 0, new int[] { 100, 100 })
                );
            // Wave entries sweep between x offsets on the target. FireWave and DarkWave go from
            // -150 to +150 over 0 to 1. IceWave goes the opposite way, from +300 to -300, over 0
            // to 1.5.
            def.Add("FireWave",
                new AnimationEvent("Animation Wave", 0f, 1f, EventType.WeaponAnimationWave,
                 RelativeTo.Target,
                 RelativeTo.Target,
                 -Vector3.UnitX*150f,
                 Vector3.UnitX *150f,
                 0f, 0f, 57, 1f, 0, new int[] { 100, 100 })
                );
            def.Add("DarkWave",
                new AnimationEvent("Animation Wave", 0f, 1f, EventType.WeaponAnimationWave,
                 RelativeTo.Target,
                 RelativeTo.Target,
                 -Vector3.UnitX * 150f,
                 Vector3.UnitX * 150f,
                 0f, 0f, 222, 1f, 0, new int[] { 100, 100 })
                );
            def.Add("IceWave",
                new AnimationEvent("Animation Wave", 0f, 1.5f, EventType.WeaponAnimationWave,
                 RelativeTo.Target,
                 RelativeTo.Target,
                 Vector3.UnitX * 300f,
                 Vector3.UnitX * -300f,
                 0f, 0f, 57, 1f, 0, new int[] { 100, 100 })
                );
            // The Expansion type runs from zero offset to (250,0,0) on the target, from 0 to 0.75.
            def.Add("NuclearExplosion",
                new AnimationEvent("Animation Expansion", 0f, 0.75f, EventType.WeaponAnimationExpansion,
                 RelativeTo.Target,
                 RelativeTo.Target,
                 Vector3.Zero,
                 Vector3.UnitX *250f,
                 0f, 0f, 79, 1f, 0, new int[] { 100, 100 })
                );
            // Drops from 300 units along -y of the target party to 16 units along -y, with
            // rotation fixed at -90, over 0 to 2/3. The animation index is 674 and the trail icon
            // is stored as -287.
            def.Add("BombDrop",
                 NewWeaponThrow(0f, 0.6666667f, RelativeTo.TargetParty, RelativeTo.TargetParty,
                 -300f* Vector3.UnitY, -16f * Vector3.UnitY, 0f - 90f, 0f - 90f,
                 674, 1, new int[] { 100, 100 },
                 287)
                );
            // Starts 300 units along -y from the hero, ends 16 units along -y from the target and
            // holds rotation 140 with zoom {125,125}. RocketDrop1 differs only in animation index,
            // and EarlyRocketDrop is RocketDrop started 1/3 earlier, ending at 1/3.
            def.Add("RocketDrop",
                 NewWeaponThrow(0f, 0.6666667f, RelativeTo.Hero, RelativeTo.Target,
                 -300f * Vector3.UnitY, -16f * Vector3.UnitY, 0f + 90f + 50, 0f+ 90f+50f,
                 672, 1, new int[] { 125, 125 },
                 286)
            );

            def.Add("RocketDrop1",
                 NewWeaponThrow(0f, 0.6666667f, RelativeTo.Hero, RelativeTo.Target,
                 -300f * Vector3.UnitY, -16f * Vector3.UnitY, 0f + 90f + 50, 0f + 90f + 50f,
                 674, 1, new int[] { 125, 125 },
                 286)
            );
            def.Add("EarlyRocketDrop",
                 NewWeaponThrow(0f - 1f / 3f, 0.6666667f, RelativeTo.Hero, RelativeTo.Target,
                 -300f * Vector3.UnitY, -16f * Vector3.UnitY, 0f + 90f + 50, 0f + 90f + 50f,
                 672, 1, new int[] { 125, 125 },
                 286)
            );
            // NewShake packs strength and speed into startPos x and y. Shake has strength 7 and
            // speed 6 from -30/60 to 0, and NuclearShake has strength 8 and speed 7 from -44/60 to
            // 0.
            def.Add("Shake",
                NewShake(0f - 30 / 60f, 30f / 60f, 1f * 7f, 6f)
                );
            def.Add("NuclearShake",
                NewShake(0f - 44f / 60f, 44f / 60f, 1f * 8f, 7f)
                );
            // Face event on the hero from 0 to 3.
            def.Add("WatchDown",
                NewFace(0f, 3f)
                );
            // Holds offset (0,-10,-1) and rotation -45 from -3 to 0.
            def.Add("RaiseWeapon",
                NewWeaponDisplay(-3, 3, new Vector3(0f, -10f, -1f), -45f)
                );
            // Trail event lasting one dt that reuses the FireWave offsets and index 57.
            def.Add("Trail",
                new AnimationEvent("Trail", 0f, dt, EventType.Trail,
                 RelativeTo.Target,
                 RelativeTo.Target,
                 -Vector3.UnitX * 150f,
                 Vector3.UnitX * 150f,
                 0f, 0f, 57, 1f, 0, new int[] { 100, 100 })
                );
            // Assigned only after every Add above has succeeded.
            DefElement = def;

            // Assigned before it is filled, so an exception in the Adds below leaves it partly
            // filled. Values are split only on commas with no trimming, so each item must match a
            // key exactly, spaces inside the name included.
            DefAanimation = new Dictionary<string, string>();
            DefAanimation.Add("Escape", "Mirror3,RunOut,Stay");
            DefAanimation.Add("RocketExplosion", "Explosion,Shake,Damage");
            DefAanimation.Add("RocketExplosion1", "Explosion1,Shake,Damage");
            DefAanimation.Add("EarlyRocketChain", "EarlyRocketDrop,RocketExplosion");
            // Sequences nest. RocketExplosion expands to three events, and each EarlyRocketChain
            // to four (EarlyRocketDrop plus those three). RocketRain therefore becomes 1 + 3 + 4*4
            // = 20 events.
            DefAanimation.Add("RocketRain", "RocketDrop,RocketExplosion,EarlyRocketChain,EarlyRocketChain,EarlyRocketChain,EarlyRocketChain");
            DefAanimation.Add("NuclearRain", "BombDrop,NuclearExplosion,NuclearShake");
            // SpellCast is used as a prefix by many entries below; it expands to four events in
            // place.
            DefAanimation.Add("SpellCast", "StepForward,SwingWeaponSlow,ContinueShowWeapon60f,CastAnimation");
            DefAanimation.Add("SetActive", "StepForward,Stay");
            DefAanimation.Add("Guard", "Return");

            DefAanimation.Add("RunSlash", "RunToEnemy,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation,Damage,Return");
            DefAanimation.Add("StandardContact", "RunToEnemy,SkillAnimation,Damage,Return");
            DefAanimation.Add("StandardRanged", "StartShowWeaponR,ThrowArrow,WeaponAnimation1,Damage,Return");
            DefAanimation.Add("StandardLaunch", "StepForward,StartShowItem15f,ThrowItem,ItemAnimation,Damage,Return");
            DefAanimation.Add("StandardSummon", "SpellCast,Summon,SkillAnimation,Damage,Return");
            DefAanimation.Add("StandardCast", "SpellCast,SkillAnimation,Damage,Return");
            DefAanimation.Add("StandardItem", "StepForward,StartShowItem30f,ThrowItem,ItemAnimation,Damage,Return");
            DefAanimation.Add("VictoryDance1", "StartJump,VictoryJump,VictoryThrow,VictoryDrop,VictoryFall,EndJump");
            DefAanimation.Add("VictoryDance2", "StepForward,VictoryThrow,VictoryDrop,SwingWeapon,ContinueShowWeapon20f,Stay");
            DefAanimation.Add("VictoryDance3", "WatchDown,RaiseWeapon");
            DefAanimation.Add("VictoryDance4", "StartJump,VictoryJump,VictoryThrow,VictoryDrop,VictoryFall,EndJump");
            DefAanimation.Add("Fire Ball","SpellCast,ThrowFlame,FireExplosion,Damage");
            DefAanimation.Add("Fire Wall","SpellCast,FireWave,Damage");
            // Expands to StepForward, SwingWeaponSlow, ContinueShowWeapon60f, CastAnimation,
            // RocketDrop, Explosion, Shake and Damage, eight events in all.
            DefAanimation.Add("Magic Missile", "SpellCast,RocketDrop,RocketExplosion");
            DefAanimation.Add("Eldritch Missile", "SpellCast,RocketDrop1,RocketExplosion1");
            DefAanimation.Add("Gerico", "SpellCast,RocketRain");
            DefAanimation.Add("Magic Nuke", "SpellCast,NuclearRain");
            DefAanimation.Add("Gravity Smash", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Meteor Smash", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Blasphemy", "SpellCast,Blasph Baloon_01,SkillAnimation,Damage,Return");

            // Trail appears twice, and each occurrence becomes its own AnimationEvent when
            // expanded. Many keys below repeat this exact string under a different name.
            DefAanimation.Add("Charge", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Overwhelming Charge", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Twin Slash", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Blade Cascade", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Blade Tornado", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Wirlwind Attack", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");

            DefAanimation.Add("UNUSED", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,SkillAnimation,Damage,Return");
            DefAanimation.Add("Scorching Attack", "CastAnimation,RunToEnemy_Wait,StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation_FAST,Damage,Return");
            DefAanimation.Add("Winter Attack", "CastAnimation,RunToEnemy_Wait,StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation_FAST,Damage,Return");
            DefAanimation.Add("Dispelling Attack", "CastAnimation,RunToEnemy_Wait,StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation_FAST,Damage,Return");
            DefAanimation.Add("Smite Evil", "CastAnimation,RunToEnemy_Wait,StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation_FAST,Damage,Return");
            DefAanimation.Add("Holy Smite", "CastAnimation,StartJump,JumpToEnemy0_R,JumpToEnemy1,EndJump,PRE-StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Burning Cold Attack", "CastAnimation,StartJump,JumpToEnemy0_R,JumpToEnemy1,EndJump,PRE-StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Power Attack", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Cleave", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Supreme Cleave", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");



            DefAanimation.Add("Shocking Palm", "CastAnimation,RunToEnemy_Wait,Wait10,SkillAnimation,Damage,Return");
            DefAanimation.Add("Quivering Palm", "CastAnimation,RunToEnemy_Wait,Wait10,SkillAnimation,Damage,Return");
            DefAanimation.Add("Ki Punch", "CastAnimation,RunToEnemy_Wait,Wait10,SkillAnimation,Damage,Return");
            DefAanimation.Add("Ki Blast", "CastAnimation,ThrowKi,SkillAnimation,Damage,Return");
            

            DefAanimation.Add("Poison Strike", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Toxic Stike", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Fists of the North Star", "Trail,RunToEnemy,Trail,Wait20,SkillAnimation,Damage,Return");
            DefAanimation.Add("Fists of the South Star", "Trail,RunToEnemy,Trail,Wait20,SkillAnimation,Damage,Return");
            DefAanimation.Add("Fists of the Fist Star", "Trail,RunToEnemy,Trail,Wait20,SkillAnimation,Damage,Return");
            DefAanimation.Add("Nimble Strike", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");
            DefAanimation.Add("Wind Assault", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");
            DefAanimation.Add("Blinking Strike", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");
            DefAanimation.Add("Disembowl", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");

            // The backstab moves are chained with Mirror between Backstab1 and Backstab2. The
            // Sneak variants replace the walk with the TeleportOut/TeleportBack pair, framed by
            // flash or black-hole animations.
            DefAanimation.Add("UNNAMED SNAKE", "Backstab0,Backstab1,Mirror,Backstab2,SwingWeaponBS,SkillAnimation,Damage,Return");
            DefAanimation.Add("Sneak Attack", "Flash33,TeleportOut,Mirror2,Flash33_2,TeleportBack,SwingWeaponBS,SkillAnimation,Damage,Return");
            DefAanimation.Add("Sneaker Attack", "BlackHole1,TeleportOut,Mirror2,BlackHole2,TeleportBack,SwingWeaponBS,SkillAnimation,Damage,Return");
            DefAanimation.Add("Sneakest Attack", "BlackHole1_1,TeleportOut,Mirror2,BlackHole2_1,TeleportBack,SwingWeaponBS,SkillAnimation,Damage,Return");

            // StepBack from 0 to 1/6, StayBack from 0 to 2/3, then Return from 0 to 0.25.
            DefAanimation.Add("Evade", "StepBack,StayBack,Return");
            DefAanimation.Add("Skelet Nimble", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Orc Power", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");

            DefAanimation.Add("Merc Power", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Nimble Chick", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Orc Twin", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Orc Fire", "SpellCast,ThrowFlame,FireExplosion,Damage");

            DefAanimation.Add("Fire 1", "SpellCast,ThrowFlame,FireExplosion,Damage");
            DefAanimation.Add("Santa Nimble Strike", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Twin Guy", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("Nimble Guy", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");
            DefAanimation.Add("Demon Fire Ball", "SpellCast,ThrowFlame,FireExplosion,Damage");

            DefAanimation.Add("Demon Nimble Strike", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");

            DefAanimation.Add("Demon Power Attack", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("Robot Nimble Strike", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");

            DefAanimation.Add("Des Power Attack", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");

            DefAanimation.Add("FF Fire 1", "SpellCast,ThrowFlame,FireExplosion,Damage");
            DefAanimation.Add("FF Twin Slash", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("FF Multi Slash", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");

            DefAanimation.Add("FF Power Attack", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("FF Nimble Strike", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");
            DefAanimation.Add("DEMO Nimble Strike", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");

            DefAanimation.Add("Sk Fire Ball", "SpellCast,ThrowFlame,FireExplosion,Damage");
            DefAanimation.Add("Scoundrel Poison", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");

            DefAanimation.Add("Dark Holy Smite", "CastAnimation,StartJump,JumpToEnemy0_R,JumpToEnemy1,EndJump,PRE-StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("ELF Twin Slash", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("ELF Wind Assault", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");
            DefAanimation.Add("Mutte Quivering Palm", "Trail,RunToEnemy,SkillAnimation,Damage,Return,Trail");

            DefAanimation.Add("Des Holy Smite", "CastAnimation,StartJump,JumpToEnemy0_R,JumpToEnemy1,EndJump,PRE-StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");

            DefAanimation.Add("ZOD Charge Poison", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("ZOD Charge Bleed", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");


            DefAanimation.Add("CYB Scorching Attack", "CastAnimation,RunToEnemy_Wait,StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation_FAST,Damage,Return");
            DefAanimation.Add("CYB Winter Attack", "CastAnimation,RunToEnemy_Wait,StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation_FAST,Damage,Return");

            DefAanimation.Add("DRAG Scorching Attack", "CastAnimation,RunToEnemy_Wait,StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation_FAST,Damage,Return");
            DefAanimation.Add("DRAG Ice Attack", "CastAnimation,RunToEnemy_Wait,StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation_FAST,Damage,Return");
            DefAanimation.Add("DRAG Smite Evil", "CastAnimation,RunToEnemy_Wait,StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,WeaponAnimation_FAST,Damage,Return");
            
            DefAanimation.Add("DRAG Charge Poison", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("DRAG Charge Bleed", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");

            DefAanimation.Add("TREX Meteor Smash", "StartJump,JumpToEnemy0,JumpToEnemy1,EndJump,StartShowWeapon,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");

            DefAanimation.Add("POKE Charge Veleno", "Trail,RunToEnemy,Trail,SkillAnimation,Damage,Return");
            DefAanimation.Add("POKE Fire Ball", "SpellCast,ThrowFlame,FireExplosion,Damage");

            DefAanimation.Add("MARUT Quivering Palm", "CastAnimation,RunToEnemy_Wait,Wait10,SkillAnimation,Damage,Return");
            DefAanimation.Add("BRONZ Holy Smite", "CastAnimation,StartJump,JumpToEnemy0_R,JumpToEnemy1,EndJump,PRE-StartShowWeapon_R,SwingWeapon,ContinueShowWeapon20f,PRE-SkillAnimation,Damage,Return");
            DefAanimation.Add("I Eldritch Missile", "SpellCast,RocketDrop1,RocketExplosion1");
           
        }

        /// <summary>
        /// Init must have run first; otherwise DefAanimation is null and GetList throws
        /// NullReferenceException. The whole recursive expansion finishes before the AnimatiOne is
        /// constructed.
        /// </summary>
        public static AnimatiOne Parse(string sequence) {


            return new AnimatiOne(GetList(sequence));
        }

        /// <summary>
        /// Depth-first expansion: each name is resolved in order, and a sequence name is replaced
        /// in place by its own expanded list. A sequence that reached itself through its items
        /// would recurse until the stack overflowed. A null input throws on Split.
        /// </summary>
        static List<AnimationEvent> GetList(string sequence) {
            // An empty input gives one empty name, which is in neither table. Empty entries and
            // surrounding spaces are kept, so "A,,B" or "A, B" produce names that match no key.
            var names = sequence.Split(',');
            var list = new List<AnimationEvent>();
            for (int i = 0; i < names.Length; i++) {

                // Sequence names take precedence; the recursive result is appended in place, which
                // keeps the overall order.
                if (DefAanimation.ContainsKey(names[i])) {
                    list.AddRange(GetList(DefAanimation[names[i]]));
                } else {
                    // A new event is built from the template for every occurrence. A name found in
                    // neither table throws KeyNotFoundException from the indexer.
                    list.Add(new AnimationEvent(DefElement[names[i]]));
                }

            }
            return list;
        }

       



        /// <summary>
        /// Every NewMove overload ends here, so each call advances progN once. The end time is
        /// start + duration, e.g. RunToEnemy gives 5/60 + 0.25 ≈ 0.333. Animation index 0, float 0,
        /// target index 1 and zoom {100,100} are fixed.
        /// </summary>
        public static AnimationEvent NewMove(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo,  Vector3 startPos, Vector3 endPos, float startRot, float endRot) {
            progN++;
            return new AnimationEvent("Move " + progN, start, start+duration, EventType.Move, startPosRelativeTo, endPosRelativeTo,
                startPos,
                endPos,
                startRot, endRot, 0, 0f, 1, new int[] { 100, 100 });
        }
        /// <summary>
        /// Same move with both rotations 0.
        /// </summary>
        public static AnimationEvent NewMove(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos) {

            return NewMove(start, duration, startPosRelativeTo, endPosRelativeTo, startPos, endPos, 0f,0f);
        }
        /// <summary>
        /// Both ends relative to the hero, with no rotation.
        /// </summary>
        public static AnimationEvent NewMove(float start, float duration, Vector3 startPos, Vector3 endPos) {
    
            return NewMove(start, duration, RelativeTo.Hero, RelativeTo.Hero, startPos, endPos, 0f, 0f);
        }

        /// <summary>
        /// Starts at 0, with both ends relative to the hero.
        /// </summary>
        public static AnimationEvent NewMove(float duration, Vector3 startPos, Vector3 endPos) {

            return NewMove(0f, duration, RelativeTo.Hero, RelativeTo.Hero, startPos, endPos, 0f, 0f);
        }
        /// <summary>
        /// Zero-length event of the given type (start and end 0) with target index 0. It reads
        /// progN without incrementing it, so consecutive calls get the same name.
        /// </summary>
        public static AnimationEvent NewOption(EventType type) {
            return new AnimationEvent("NAME " + progN, 0f, 0f, type, RelativeTo.Hero,
RelativeTo.Hero,
Vector3.Zero,
Vector3.Zero,
0, 0f,
0, 0f, 0, new int[] { 100, 100 });
        }
        /// <summary>
        /// Uses index 0.
        /// </summary>
        public static AnimationEvent NewReturn(float start, float duration) {
            return NewReturn(start, duration, 0);
        }
        /// <summary>
        /// The index is passed in the slot that other factories fill with the target index.
        /// </summary>
        public static AnimationEvent NewReturn(float start, float duration, int index) {
            progN++;
            return new AnimationEvent("Return " + progN, start, start+duration, EventType.Return, RelativeTo.Hero,
RelativeTo.Hero, 
Vector3.Zero,
Vector3.Zero,
0, 0f,
0, 0f, index, new int[] { 100, 100 });
        }

        /// <summary>
        /// Mirror event with no positions or rotation and target index 1.
        /// </summary>
        public static AnimationEvent NewMirror(float start, float duration) {
            progN++;
            return new AnimationEvent("Mirror " + progN, start, start+ duration,

                EventType.Mirror, RelativeTo.Hero,
RelativeTo.Hero,
Vector3.Zero,
Vector3.Zero,
0, 0f,
0, 0f, 1, new int[] { 100, 100 });
        }

        /// <summary>
        /// Face event with no positions or rotation and target index 1.
        /// </summary>
        public static AnimationEvent NewFace(float start, float duration) {
            progN++;
            return new AnimationEvent("Face " + progN, start, start + duration,

                EventType.Face, RelativeTo.Hero,
RelativeTo.Hero,
Vector3.Zero,
Vector3.Zero,
0, 0f,
0, 0f, 1, new int[] { 100, 100 });
        }


        /// <summary>
        /// Swing along the given path relative to the hero, rotating from startRot to endRot, with
        /// zoom {100,100}.
        /// </summary>
        public static AnimationEvent NewAttack(float start, float duration, Vector3 startPos, Vector3 endPos, float startRot, float endRot) {
            progN++;
            return new AnimationEvent("Attack " + progN, start, start+duration, EventType.WeaponAttack, RelativeTo.Hero,
RelativeTo.Hero, 
startPos,
endPos,
startRot, endRot, 0, 0f, 1, new int[] { 100, 100 });
        }

        /// <summary>
        /// Same as above with a caller-supplied zoom array.
        /// </summary>
        public static AnimationEvent NewAttack(float start, float duration, Vector3 startPos, Vector3 endPos, float startRot, float endRot, int[] zoom) {
            progN++;
            return new AnimationEvent("Attack " + progN, start, start + duration, EventType.WeaponAttack, RelativeTo.Hero,
RelativeTo.Hero,
startPos,
endPos,
startRot, endRot, 0, 0f, 1, zoom);
        }
        /// <summary>
        /// Fixed blade path from (12,-6,-5) to (24,12,-5); only the rotations vary.
        /// </summary>
        public static AnimationEvent NewAttack(float start, float duration, float startRot, float endRot) {

            progN++;
            return new AnimationEvent("Attack " + progN, start, start + duration, EventType.WeaponAttack, RelativeTo.Hero,
RelativeTo.Hero,
new Vector3(12,-6,-5),
new Vector3(12 * 2, 6 * 2, -5),
startRot, endRot, 0, 0f, 1, new int[] { 100, 100 });
        }
        /// <summary>
        /// Like the fixed-path NewAttack but with the backstab offsets (10,4,-16) to (16,16,-16).
        /// </summary>
        public static AnimationEvent NewAttackBackStab(float start, float duration, float startRot, float endRot) {

            progN++;
            return new AnimationEvent("Attack " + progN, start, start + duration, EventType.WeaponAttack, RelativeTo.Hero,
RelativeTo.Hero,
new Vector3(10, 4, -16),
new Vector3(8 * 2, 8 * 2, -16),
startRot, endRot, 0, 0f, 1, new int[] { 100, 100 });
        }
        /// <summary>
        /// The same offset and rotation fill both ends, so the pose does not change over the
        /// duration. Zoom is {-1,-1}.
        /// </summary>
        public static AnimationEvent NewWeaponDisplay(float start, float duration, Vector3 startPos,  float startRot) {

            progN++;
            return new AnimationEvent("DisplayW " + progN, start, start + duration, EventType.WeaponDisplay, RelativeTo.Hero,
RelativeTo.Hero,
            startPos,
            startPos,
startRot, startRot, 0, 0f, 1, new int[] { -1, -1});
        }
        /// <summary>
        /// Same static pose with a caller-supplied zoom array.
        /// </summary>
        public static AnimationEvent NewWeaponDisplay(float start, float duration, Vector3 startPos, float startRot, int[] zoom) {
            progN++;
            return new AnimationEvent("DisplayW " + progN, start, start + duration, EventType.WeaponDisplay, RelativeTo.Hero,
RelativeTo.Hero,
            startPos,
            startPos,
startRot, startRot, 0, 0f, 1, zoom);
        }
        /// <summary>
        /// Every position component and both rotations are NaN. NaN compares unequal to every
        /// value, itself included, so it can only be detected with float.IsNaN.
        /// </summary>
        public static AnimationEvent NewWeaponDisplay(float start, float duration) {

            progN++;
            return new AnimationEvent("DisplayW " + progN, start, start + duration, EventType.WeaponDisplay, RelativeTo.Hero,
RelativeTo.Hero,
        new Vector3(float.NaN,float.NaN, float.NaN),
        new Vector3(float.NaN, float.NaN, float.NaN),
                float.NaN, float.NaN, 0, 0f, 1, new int[] { -1, -1 });
        }

        /// <summary>
        /// The trail icon is stored negated in the float slot, e.g. 287 becomes -287. This overload
        /// does not advance progN.
        /// </summary>
        public static AnimationEvent NewWeaponThrow(float start, float duration,
            RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo,
            Vector3 startPos, Vector3 endPos,
            float startRot, float endRot, int animationIndex, int targetIndex, int[] zoom, int trailIcon) {
            return new AnimationEvent("ThrowW " + progN, start, start + duration, EventType.WeaponThrow, startPosRelativeTo, endPosRelativeTo,
startPos,
endPos,
startRot, endRot, animationIndex, -trailIcon, targetIndex, zoom);
        }

        /// <summary>
        /// Float 0, target index 1 and zoom {100,100} are fixed.
        /// </summary>
        public static AnimationEvent NewWeaponThrow(float start, float duration,
            RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo,
            Vector3 startPos,  Vector3 endPos,
            float startRot, float endRot, int animationIndex) {
            return new AnimationEvent("ThrowW " + progN, start, start+duration, EventType.WeaponThrow, startPosRelativeTo, endPosRelativeTo, 
startPos,
endPos,
startRot, endRot, animationIndex, 0f, 1, new int[] { 100, 100 });
        }
        
        /// <summary>
        /// Both relative fields get the same RelativeTo, both offsets are zero, the end rotation is
        /// 0 and the given animation index is stored.
        /// </summary>
        public static AnimationEvent NewAnimation(float start, float duration, 
            RelativeTo startPosRelativeTo,
            Vector3 startPos,
            float startRot, int animationIndex) {
            return new AnimationEvent("Animation " + progN, start, start + duration , EventType.WeaponAnimation, startPosRelativeTo, startPosRelativeTo,
Vector3.Zero,
Vector3.Zero,
startRot, 0,  animationIndex, 0f, 1, new int[] { 100, 100 });
        }

        /// <summary>
        /// Same as above with animation index -1.
        /// </summary>
        public static AnimationEvent NewAnimation(float start, float duration,
         RelativeTo startPosRelativeTo,
         Vector3 startPos,
         float startRot) {
            return new AnimationEvent("Animation " + progN, start, start + duration, EventType.WeaponAnimation, startPosRelativeTo, startPosRelativeTo,
Vector3.Zero,
Vector3.Zero,
startRot, 0, -1, 0f, 1, new int[] { 100, 100 });
        }
        /// <summary>
        /// The length is fixed at 0.5 after start. The event always runs from the hero to the
        /// target, with -1 in the animation slot and the multiplier in the float slot.
        /// </summary>
        public static AnimationEvent NewDamage(float start,

            RelativeTo startPosRelativeTo, float damageMultiplier, int targetIndex) {
            return new AnimationEvent("Damage " + progN, start, start+0.5f, EventType.Damage, RelativeTo.Hero, RelativeTo.Target,
Vector3.Zero,
Vector3.Zero,
0, 0,  -1, damageMultiplier, targetIndex, new int[] { 100, 100 });
        }

        /// <summary>
        /// Strength and speed are stored as startPos x and y, with the hero and the target as the
        /// relative ends and -1 as the animation index.
        /// </summary>
        public static AnimationEvent NewShake(float start, float duration, float strenght, float speed) {
           
            return new AnimationEvent("Shake " + progN, start, start+duration, EventType.Shake, RelativeTo.Hero, RelativeTo.Target,
new Vector3(strenght, speed, 0),
Vector3.Zero,
0, 0, -1, 0, 1, new int[] { 100, 100 });
        }
        
        /// <summary>
        /// Wait event from 0 to 6/60 with target index 1; it takes no parameters.
        /// </summary>
        public static AnimationEvent NewStay() {
            return new AnimationEvent("Stay " + progN, 0f, 6/60f, EventType.Wait, RelativeTo.Hero, RelativeTo.Hero,
Vector3.Zero,
Vector3.Zero,
0, 0, 0, 0f, 1, new int[] { 100, 100 });
        }
    }
}

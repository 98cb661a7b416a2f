/*
 * Content pipeline readers for the game's RPG data: one map, the system record, and arrays of
 * states, areas, animations, actors, classes, common events, weapons, armors, items, map infos,
 * troops, enemies and skills. Each reader builds its object from the ContentReader only when no
 * existing instance is passed, and otherwise returns that instance without reading input. Single
 * objects are built by a constructor that takes the reader, and arrays by the type's static
 * LoadArray. The map reader is the only one that does further work after loading.
 */
using Microsoft.Xna.Framework.Content;
using ProjectOne;
using RPG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace ProjectOne
{
    class CustomMap : ContentTypeReader<global::RPG.Map>
    {
        protected override global::RPG.Map Read(ContentReader input, global::RPG.Map existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new global::RPG.Map(input);
                // DigestParameters runs once, right after the map is read. A map passed in as an
                // existing instance skips both the read and this call.
                existingInstance.DigestParameters();
            }

            return existingInstance;
        }
    }

    /// <summary>
    /// The global:: prefix makes RPG resolve from the root namespace, so RPG.System is never
    /// confused with the System namespace or another RPG name in scope.
    /// </summary>
    class CustomSystem : ContentTypeReader<global::RPG.System>
    {
        protected override global::RPG.System Read(ContentReader input, global::RPG.System existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new global::RPG.System(input);
            }

            return existingInstance;
        }
    }




    /// <summary>
    /// Builds the whole state table in one LoadArray call.
    /// </summary>
    class CustomStates : ContentTypeReader<global::RPG.State[]>
    {
        protected override global::RPG.State[] Read(ContentReader input, global::RPG.State[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.State.LoadArray(input);
            }

            return existingInstance;
        }
    }

    /// <summary>
    /// The area array is read the same way. Comparers.AreaIdSorter can order it by id afterwards.
    /// </summary>
    class CustomAreas : ContentTypeReader<global::RPG.Area[]>
    {
        protected override global::RPG.Area[] Read(ContentReader input, global::RPG.Area[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Area.LoadArray(input);
            }

            return existingInstance;
        }
    }
    /// <summary>
    /// Animations come in as one array through LoadArray.
    /// </summary>
    class CustomAnimations : ContentTypeReader<global::RPG.Animation[]>
    {
        protected override global::RPG.Animation[] Read(ContentReader input, global::RPG.Animation[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Animation.LoadArray(input);
            }

            return existingInstance;
        }
    }
    /// <summary>
    /// Actor definitions come in as one array through LoadArray.
    /// </summary>
    class CustomActors : ContentTypeReader<global::RPG.Actor[]>
    {
        protected override global::RPG.Actor[] Read(ContentReader input, global::RPG.Actor[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Actor.LoadArray(input);
            }

            return existingInstance;
        }
    }
    /// <summary>
    /// Class definitions are read here; their learnings lists feed the skill achievements.
    /// </summary>
    class CustomClasses : ContentTypeReader<global::RPG.Class[]>
    {
        protected override global::RPG.Class[] Read(ContentReader input, global::RPG.Class[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Class.LoadArray(input);
            }

            return existingInstance;
        }
    }
    
     /// <summary>
     /// Common events come in as one array through LoadArray.
     /// </summary>
     class CustomCommonEvents : ContentTypeReader<global::RPG.CommonEvent[]>
        {
        protected override global::RPG.CommonEvent[] Read(ContentReader input, global::RPG.CommonEvent[] existingInstance)
            {
            if (existingInstance == null)
                {
                existingInstance = global::RPG.CommonEvent.LoadArray(input);
                }

            return existingInstance;
            }
        }

    /// <summary>
    /// Weapons are one-based in shop entries, so data_weapons[id - 1] reads from this array.
    /// </summary>
    class CustomWeapons : ContentTypeReader<global::RPG.Weapon[]>
    {
        protected override global::RPG.Weapon[] Read(ContentReader input, global::RPG.Weapon[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Weapon.LoadArray(input);
            }

            return existingInstance;
        }
    }
    /// <summary>
    /// The armor array is read the same way; shop entries index it by id minus one.
    /// </summary>
    class CustomArmors : ContentTypeReader<global::RPG.Armor[]>
    {
        protected override global::RPG.Armor[] Read(ContentReader input, global::RPG.Armor[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Armor.LoadArray(input);
            }

            return existingInstance;
        }
    }
    /// <summary>
    /// The item array is read the same way; shop entries index it by id minus one.
    /// </summary>
    class CustomItems : ContentTypeReader<global::RPG.Item[]>
    {
        protected override global::RPG.Item[] Read(ContentReader input, global::RPG.Item[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Item.LoadArray(input);
            }

            return existingInstance;
        }
    }
    /// <summary>
    /// Map infos come in as one array through LoadArray.
    /// </summary>
    class CustomMapInfos : ContentTypeReader<global::RPG.MapInfos[]>
    {
        protected override global::RPG.MapInfos[] Read(ContentReader input, global::RPG.MapInfos[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.MapInfos.LoadArray(input);
            }

            return existingInstance;
        }
    }

    /// <summary>
    /// Troops come in as one array through LoadArray.
    /// </summary>
    class CustomTroops : ContentTypeReader<global::RPG.Troop[]>
    {
        protected override global::RPG.Troop[] Read(ContentReader input, global::RPG.Troop[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Troop.LoadArray(input);
            }

            return existingInstance;
        }
    }

    /// <summary>
    /// Enemy definitions are read here. EnemyIdPriorityOp indexes this array without subtracting
    /// one.
    /// </summary>
    class CustomEnemys : ContentTypeReader<global::RPG.Enemy[]>
    {
        protected override global::RPG.Enemy[] Read(ContentReader input, global::RPG.Enemy[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Enemy.LoadArray(input);
            }

            return existingInstance;
        }
    }

    /// <summary>
    /// Skills are read here and indexed both ways by the comparers: directly in SkillIdPriorityOp
    /// and by id minus one in skillPriorityComparer.
    /// </summary>
    class CustomSkills : ContentTypeReader<global::RPG.Skill[]>
    {
        protected override global::RPG.Skill[] Read(ContentReader input, global::RPG.Skill[] existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = global::RPG.Skill.LoadArray(input);
            }

            return existingInstance;
        }
    }






}

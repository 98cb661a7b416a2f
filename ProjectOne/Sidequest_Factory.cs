/*
 * Parses quest text into Game_Sidequest objects. The first string is a shared description. Each
 * later string that splits into exactly an objective part and a reward part becomes one quest, and
 * any other string is skipped. Objective phrases are matched against enemy names, tags, item names
 * or map ids, and reward phrases against gold aliases or item names. An unknown objective verb or
 * an unmatched kill name throws an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RPG;

namespace ProjectOne
{
    static class Sidequest_Factory
    {
        public static Game_Sidequest[] Create(string name , string[] text_description)
        {
            List<Game_Sidequest> quests = new List<Game_Sidequest>();

            for (int i = 1; i < text_description.Length; i++)
            {
                // The separators are matched before lowercasing, so they are case-sensitive.
                // Example: kill 3 slime and 2 bat to gain 100 gold splits into kill 3 slime and 2
                // bat on one side and 100 gold on the other.
                string[] split_description = text_description[i].Split(new string[] { "to gain", ":" }, StringSplitOptions.RemoveEmptyEntries);
                if (split_description.Length == 2)
                {
                    split_description[0] = split_description[0].ToLowerInvariant();
                    split_description[1] = split_description[1].ToLowerInvariant();
                    // Phrases are split on commas and on the word and (with spaces around it)
                    // before SplitExt is given the quote character, so quoting a name does not
                    // protect it from those separators.
                    var quest_objs = split_description[0].Split(new string[] { ",", " and " }, StringSplitOptions.RemoveEmptyEntries);
                    List<Sidequest_Objective> objs = new List<Sidequest_Objective>(quest_objs.Length);

                    // Holds the previous phrase's verb, so in kill 3 slime and 2 bat the second
                    // phrase is read as kill 2 bat. A first phrase without a verb gets an empty
                    // verb inserted and ends in the invalid objective exception.
                    string precommand = "";

                    for (int o = 0; o < quest_objs.Length; o++)
                    {
                        Sidequest_Objective.Objective_Type type = Sidequest_Objective.Objective_Type.kill;
                        int target = -1;
                        int count = 0;
                        List<string> o_split = new List<string>(quest_objs[o].SplitExt(' ', '\"', StringSplitOptions.RemoveEmptyEntries));
                        if (o_split[0] != "kill" && o_split[0] != "collect" && o_split[0] != "explore_map")
                        {
                            o_split.Insert(0 , precommand);
                        }
                        switch (o_split[0])
                        {
                            case "kill":

                                count = int.Parse(o_split[1]);
                                // Enemy names are compared lowercased and the first match wins.
                                // Tags are compared as stored, so only lowercase tags can match
                                // the lowercased input.
                                for (int j = 0; j < Globals.data_enemies.Length; j++)
                                {
                                    Enemy enemy = Globals.data_enemies[j];
                                    if (o_split[2] == enemy.name.ToLowerInvariant())
                                    {
                                        target = enemy.id;
                                        type = Sidequest_Objective.Objective_Type.kill;
                                        break;
                                    }
                                }

                                if (target == -1)
                                {
                                    for (int i2 = 0; i2 < Globals.data_tags.Count; i2++)
                                    {
                                        if (o_split[2] == Globals.data_tags[i2])
                                        {
                                            target = i2;
                                            type = Sidequest_Objective.Objective_Type.kill_tag;
                                            break;
                                        }
                                    }
                                }

                                if (target == -1)
                                {
                                    throw new Exception("Enemy or tag name could not be found: " + o_split[2]);
                                }
                                break;

                            case "collect":

                                if (Globals.itemNamesEng.ContainsKey(o_split[2]))
                                {
                                    // Each itemNamesEng entry holds the kind (0 item, 1 weapon, 2
                                    // armor), then the id, then the icon index.
                                    int[] data = Globals.itemNamesEng[o_split[2]];
                                    switch (data[0])
                                    {
                                        case 0: type = Sidequest_Objective.Objective_Type.item; break;
                                        case 1: type = Sidequest_Objective.Objective_Type.weapon; break;
                                        case 2: type = Sidequest_Objective.Objective_Type.armor; break;
                                    }
                                    target = data[1];
                                }

                                count = int.Parse(o_split[1]);
                                break;

                            case "explore_map":

                                type = Sidequest_Objective.Objective_Type.explore;
                                count = 1;
                                // For explore_map, the token after the verb is the map id itself,
                                // and the required count is fixed at 1.
                                target = int.Parse(o_split[1]);
                                break;
                            default: throw new Exception(o_split[0] + " is not a valid objective");
                        }

                        precommand = o_split[0];
                        objs.Add(new Sidequest_Objective(type , target , count));

                    }

                    var rewards = split_description[1].Split(new string[]{",", " and "}, StringSplitOptions.RemoveEmptyEntries);
                    List<Sidequest_Reward> rew_objs = new List<Sidequest_Reward>(rewards.Length);

                    for (int r = 0; r < rewards.Length; r++)
                    {
                        Sidequest_Reward.RewardType type = Sidequest_Reward.RewardType.gold;
                        int id = 0;
                        int value = 0;
                        int icon_index = 0;

                        string[] rew_split = rewards[r].SplitExt(' ', '\"', StringSplitOptions.RemoveEmptyEntries);
                        // Each reward phrase is a count followed by a name, so 100 gold gives
                        // value 100. A missing or non-numeric count makes int.Parse throw.
                        value = int.Parse(rew_split[0]);
                        
                        switch (rew_split[1])
                        {
                            // Gold aliases set a fixed icon index and leave id at 0.
                            case "golz":
                            case "gold":
                            case "g":
                                type = Sidequest_Reward.RewardType.gold;
                                icon_index = 609;
                                break;
                            default:

                                // Item rewards take their kind, id and icon from the itemNamesEng
                                // entry, in the same layout used for objectives.
                                if (Globals.itemNamesEng.ContainsKey(rew_split[1]))
                                {
                                    switch (Globals.itemNamesEng[rew_split[1]][0])
                                    {
                                        case 0: type = Sidequest_Reward.RewardType.item; break;
                                        case 1: type = Sidequest_Reward.RewardType.weapon; break;
                                        case 2: type = Sidequest_Reward.RewardType.armor; break;
                                    }

                                    icon_index = Globals.itemNamesEng[rew_split[1]][2];
                                    id = Globals.itemNamesEng[rew_split[1]][1];
                                }
                                
                                break;
                        }
                        rew_objs.Add(new Sidequest_Reward(type , id , icon_index, value));

                    }
                    // name is passed as the first constructor argument, which the constructor
                    // stores in description. text_description[0] ends up in description_loc of
                    // every quest built from this text.
                    quests.Add(new Game_Sidequest(name , text_description[0] , objs, rew_objs));
                }

            }

            return quests.ToArray();
        }

        
    }
}

using System.Collections.Generic;
using Steamworks;

namespace ProjectOne
{
    /// <summary>
    /// Steam implementation of the provider. Achievements unlock through apiNames when their last
    /// step is published. Partial progress goes only to Steam stats, in set_progress.
    /// </summary>
    class AchievementProvider : AchievementProviderBase
    {
        Game1 game1;
        private AppId_t appId;
        private Callback<UserStatsReceived_t> userStatsReceived;

        // https://partner.steamgames.com/doc/features/achievements/ach_html5#id_coding
        Dictionary<int, string> apiNames = new Dictionary<int, string>()
        {
            //paths / basic settlements    //Directions
            {1,"CgkI5PO5-MgNEAIQAQ" },    //East (Marshlands)
            {2,"CgkI5PO5-MgNEAIQAg" },    //North East (Babyland Spring)
            {3,"CgkI5PO5-MgNEAIQAw" },    //North West (Ravine Slum)
            {4,"CgkI5PO5-MgNEAIQBA" },    //North (Neumond)
            {5,"CgkI5PO5-MgNEAIQBQ" },    //South (Gobel Village)
            {6,"CgkI5PO5-MgNEAIQBg" },    //South East (Spider's Hideout)
            {7,"CgkI5PO5-MgNEAIQBw" },    //South West (Deffa Mine)
            {8,"CgkI5PO5-MgNEAIQCA" },    //West (Warfu)
            {9,"CgkI5PO5-MgNEAIQCQ" },    //leave ground route
            {10,"CgkI5PO5-MgNEAIQCg" },   //centre ground route
            {11,"CgkI5PO5-MgNEAIQCw" },   //return
            
            // secrets
            {12,"CgkI5PO5-MgNEAIQNQ" },    //Marshlands Shrine
            {13,"CgkI5PO5-MgNEAIQDQ" },    //Ravine Slum Tavern
            {14,"CgkI5PO5-MgNEAIQDg" },    //Neumond (Warehouse)
            {15,"CgkI5PO5-MgNEAIQDw" },    //North West Cave
            {16,"CgkI5PO5-MgNEAIQEA" },    //Ghost Ship
            {17,"CgkI5PO5-MgNEAIQEQ" },    //Gobel Hill Cemetary
            {18,"CgkI5PO5-MgNEAIQEg" },    //Gobel Corpse
            {19,"CgkI5PO5-MgNEAIQEw" },    //Gobel (Tablets)
            {20,"CgkI5PO5-MgNEAIQFA" },    //Spider Cocoons
            {21,"CgkI5PO5-MgNEAIQFQ" },    //Spider Bone Snakes
            {22,"CgkI5PO5-MgNEAIQFg" },    //Spider Warrior Ghost
            {23,"CgkI5PO5-MgNEAIQFw" },    //Deffa Mine Dwarf Ghost
            {24,"CgkI5PO5-MgNEAIQGA" },    //Deffa Pond
            {25,"CgkI5PO5-MgNEAIQNA" },    //Deffa Statues
            {26,"CgkI5PO5-MgNEAIQMg" },    //Warfu (Olaf)
            {27,"CgkI5PO5-MgNEAIQGw" },    //Warfu (Old Man)
            {28,"CgkI5PO5-MgNEAIQHA" },    //Warfuo (Ogire Shack)
            {29,"CgkI5PO5-MgNEAIQHQ" },    //Warfu (Holly Duplex Risk)
            {30,"CgkI5PO5-MgNEAIQHg" },    //Secret Continent
            
            //sidequests
            {31,"CgkI5PO5-MgNEAIQMQ" },    //courtship quest
            {32,"CgkI5PO5-MgNEAIQIA" },    //suit quest
            {33,"CgkI5PO5-MgNEAIQIQ" },    //medicine quest
            {34,"CgkI5PO5-MgNEAIQIg" },    //heal lake
            {35,"CgkI5PO5-MgNEAIQIw" },    //crop quest
            {36,"CgkI5PO5-MgNEAIQJA" },    //trade quest
            {37,"CgkI5PO5-MgNEAIQJQ" },    //escape spider crew
            {38,"CgkI5PO5-MgNEAIQJg" },    //gate rails
            {39,"CgkI5PO5-MgNEAIQJw" },    //danny quest
            {40,"CgkI5PO5-MgNEAIQKA" },    //train drivers
            
            //skills
            {41, "CgkI5PO5-MgNEAIQKQ" },   //fire
            {42, "CgkI5PO5-MgNEAIQKg" },   //water
            {43, "CgkI5PO5-MgNEAIQKw" },   //earth
            {44, "CgkI5PO5-MgNEAIQLA" },   //air
        };
        
        public AchievementProvider() { }

        /// <summary>
        /// The base constructor runs first and calls Connect before game1 and appId are assigned
        /// here. The Callback is held in a field so its registration lives as long as this object.
        /// </summary>
        public AchievementProvider(Game1 game1)
        {
            this.game1 = game1;
            appId = SteamUtils.GetAppID();
            userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            getSteamStats();
        }

        /// <summary>
        /// Without a logged-on user, no request is sent and the result is false. True only means
        /// the request was sent. The stats themselves arrive later through OnUserStatsReceived.
        /// </summary>
        private bool getSteamStats()
        {
            if (!(SteamUser.BLoggedOn())) return false;
            return SteamUserStats.RequestCurrentStats();
        }

        public void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {

        }

        #region Base Methods

        /// <summary>
        /// Connected follows the Steam logon state. Because CanDisconnect is always false,
        /// loginLogout always calls UserConnect, which does nothing here.
        /// </summary>
        public override bool Connected { get { return SteamUser.BLoggedOn(); } }
        public override void Connect() { }
        public override void UserConnect() { }
        public override void UserDisconnect() { }
        public override bool CanDisconnect { get { return false; } }

        //reserved for achievements to be accomplished. steam only
        public override void show_achievements()
        {
            SteamFriends.ActivateGameOverlay("Achievements");
        }

        //reserved for achievements to be accomplished. steam only
        public override void reset_achievements()
        {
            // Passing true clears the Steam achievements as well as the stats. The base method is
            // not called, so the step counts in Globals.game_achieves stay as they are.
            SteamUserStats.ResetAllStats(true);
        }

        //reserved for achievements to be accomplished. steam only
        public override void publish_steps(int achi_id, int steps, int max_steps)
        {
            // Only the final step reaches Steam here. An id with no entry in apiNames (anything
            // outside 1..44) makes the lookup throw KeyNotFoundException.
            if (steps == max_steps)
            {
                SteamUserStats.SetAchievement(apiNames[achi_id]);
                // SetAchievement changes only the client's copy. StoreStats uploads it.
                SteamUserStats.StoreStats();
            }
        }

        //reserved for achievements to be accomplished. steam only
        public override bool can_show_achievements { get { return true; } }

        //reserved for achievements to be accomplished. steam only
        public override void set_progress(int achi_id, int steps)
        {
            // Ids in the same group write the same Steam stat, so tiers of one series share one
            // counter. Ids not listed are recorded only locally by the base call below.
            switch (achi_id)
            {
                case 10:
                case 11:
                case 12:
                    SteamUserStats.SetStat("SECRETS_FOUND", steps);
                    SteamUserStats.StoreStats();
                    break;
                case 13:
                case 14:
                case 15:
                    SteamUserStats.SetStat("SQ_COMPLETED_0", steps);
                    SteamUserStats.StoreStats();
                    break;
                case 16:
                case 17:
                case 18:
                    SteamUserStats.SetStat("SQ_COMPLETED_1", steps);
                    SteamUserStats.StoreStats();
                    break;
                case 19:
                case 20:
                case 21:
                    SteamUserStats.SetStat("SQ_COMPLETED_2", steps);
                    SteamUserStats.StoreStats();
                    break;
                case 25:
                case 26:
                    SteamUserStats.SetStat("DWARVES_FOUND", steps);
                    SteamUserStats.StoreStats();
                    break;
                case 41:
                case 42:
                case 43:
                case 44:
                    SteamUserStats.SetStat("SK_LEARNT", steps);
                    SteamUserStats.StoreStats();
                    break;
                default:
                    break;
            }
            // Runs after the stat write. It stores the steps locally and, when the steps reach
            // steps_max, calls publish_steps, which unlocks the achievement.
            base.set_progress(achi_id, steps);
        }//abstract method for bar progression of achievements


        #endregion
    }
}

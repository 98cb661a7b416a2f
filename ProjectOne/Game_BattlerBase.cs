// Game_BattlerBase: names the side of a battle that Game_BattleAction compares a battler's
// friendly_unit_type with (Game_BattlerBase.UnitType.Player: the player's side, the party).
namespace ProjectOne
{
    public static class Game_BattlerBase
    {
        public static class UnitType
        {
            /// <summary>
            /// Lets battle code refer to the party side as the player's side.
            /// </summary>
            public const Unit_Type Player = Unit_Type.Party;
        }
    }
}

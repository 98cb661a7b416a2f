using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using RPG;

namespace ProjectOne
{
  internal class Window_TargetEnemy : Window_Command
  {
    private Unit_Type enemy_unit;

    /// <summary>Initializes the window.</summary>
    /// <param name="enemy_unit">Only allow to select Enemy_Game_Unit (Either Party of Troop).</param>
    public Window_TargetEnemy(Unit_Type enemy_unit)
    {
      this.initialize(enemy_unit);
    }

    /// <summary>Initializes the window.</summary>
    /// <para>
    ///Refer to constructor for more information.
    /// </para>
    public void initialize(Unit_Type enemy_unit)
    {
      this.enemy_unit = enemy_unit;
      List<string> commands = new List<string>();
      // Any Unit_Type other than Party or Troop leaves the list empty, so the window gets no
      // commands.
      switch (enemy_unit)
      {
        case Unit_Type.Party:
          foreach (Game_Actor member in Globals.game_party.members())
          {
            // Members that do not exist are skipped, so a command's index can differ from that
            // member's index in members().
            if (member.exist)
              commands.Add(member.loc_name);
          }
          break;
        case Unit_Type.Troop:
          foreach (Game_Enemy member in Globals.game_troop.members())
          {
            if (member.exist)
              commands.Add(member.loc_name);
          }
          break;
      }
      this.initialize(416, commands.ToArray(), 2, 4, WLH);
    }
  }
}

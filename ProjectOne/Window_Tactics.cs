/*
 * Runs the party formation screen. Each member gets an 84-pixel row with name, level, class and
 * face on the left, and from x 224 a three-slot position track plus the leader bonuses the first
 * party actor grants at that position. Accept toggles a choose-leader mode kept in
 * tactics_current_actor; in that mode Up and Down swap the cursor member with a neighbour in party
 * order. Left and Right move that member's position in either mode, each change bracketed by
 * removing and re-adding the party leader bonus. Draw reads selected_actor_index, set at the end
 * of each input pass, to mark the chosen row.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
  internal class Window_Tactics : Window_Selectable
  {
    private Texture2D tacticsBack;
    private Texture2D leaderBack;
    /// <summary>
    /// -1 outside choose-leader mode, otherwise the cursor row; Draw uses it for the highlighted
    /// markers.
    /// </summary>
    private int selected_actor_index;
    /// <summary>
    /// Row captured on entering choose-leader mode; -1 means the mode is off.
    /// </summary>
    private int tactics_current_actor;

    public override void Dispose()
    {
      this.tacticsBack = this.leaderBack = null;
      this.help_window = null;
      base.Dispose();
    }

    public Window_Tactics(int x, int y, int w, int h, Window_Help hw)
    {
      this.initialize(new Rectangle(x, y, w, h));
      // One selectable row per party member, counted once at construction.
      this.item_max = Globals.game_party.members().Count;
      this.tactics_current_actor = -1;
      this.index = 0;
      this.update_cursor();
      this.help_window = hw;
      this.help_window.set_text(string.Format(Vocab.help_formation_bis, Vocab.press_a));
      this.multiclick_allowed = false;
      // contents_x = 224 moves item_rect's cursor boxes into the right-hand column; Draw sets it
      // to 0 while drawing left-hand text and back to 224 afterwards.
      this.contents_x = 224;
    }

    protected void ChangeIndexOrLeft(int newindex)
    {
      // A different row only moves the cursor; choosing the row already under the cursor shifts
      // that member's position instead.
      if (index != newindex)
      {
        index = newindex;
        return;
      }
      // The cursor row maps to a party actor id, which then selects the Game_Actor.
      Game_Actor playerCharacter = Globals.game_actors[Globals.game_party.actors[index]];
      goLeft(playerCharacter);
    }

    protected void ChangeIndexOrRight(int newindex)
    {
      if (index != newindex)
      {
        index = newindex;
        return;
      }
      Game_Actor playerCharacter = Globals.game_actors[Globals.game_party.actors[index]];
      goRight(playerCharacter);
    }

    public override void Update()
    {
      base.Update();
      this.update_actor_selection();
      this.help_window.time = this.selected_time;
    }

    public override Rectangle item_rect(int index)
    {
      // Negative gives an empty rectangle, 0 to item_max - 1 a 146 by 84 box in the right column,
      // 100 and above a full-width row for index - 100 (101 gives row 1 at y 84 + WLH / 2), and
      // anything in between covers all rows at once.
      if (index < 0)
        return new Rectangle();
      if (index < this.item_max)
        return new Rectangle(WLH / 2 + contents_x, index * 84 + WLH / 2, 146, 84);
      if (index >= 100)
        return new Rectangle((WLH / 2), (index - 100) * 84 + WLH / 2, contents.Width, 84);
      return new Rectangle(WLH / 2, WLH / 2, contents.Width, this.item_max * 84);
    }

    public void update_actor_selection()
    {
      if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
      {
        // The cursor row is saved on the party before the mode is toggled.
        Globals.game_party.last_actor_index = this.index;
        Globals.Sound.play_decision();
        if (this.tactics_current_actor >= 0)
          this.exitChooseLeader();
        else
          this.enterChooseLeader();
      }
      // Swapping needs at least two actors; with one the wrap would pair the row with itself.
      if (this.tactics_current_actor >= 0 && Globals.game_party.actors.Count > 1)
      {
        if (Globals.Input.click(Command.DOWN))
        {
          // Down swaps with the previous member and Up with the next, wrapping at the ends: with 4
          // actors, Down on row 0 swaps rows 0 and 3.
          Globals.game_party.switch_order(this.WrapStatusIndex(this.index), this.WrapStatusIndex(this.index - 1));
        }
        else if (Globals.Input.click(Command.UP))
        {
          Globals.game_party.switch_order(this.WrapStatusIndex(this.index), this.WrapStatusIndex(this.index + 1));
        }
      }
      // Left and Right are read outside the mode check, so positions change whether or not
      // choose-leader mode is on.
      Game_Actor playerCharacter = Globals.game_actors[Globals.game_party.actors[this.index]];
      if (Globals.Input.click(Command.LEFT))
      {
        goLeft(playerCharacter);
      }
      else if (Globals.Input.click(Command.RIGHT))
      {
        goRight(playerCharacter);
      }
      this.selected_actor_index = this.tactics_current_actor == -1 ? -1 : index;
    }

    /// <summary>
    /// Enter the choose leader mode.
    /// </summary>
    private void enterChooseLeader()
    {
      this.tactics_current_actor = this.index;
      this.help_window.set_text(Vocab.help_formation);
    }

    /// <summary>
    /// Exit the choose leader mode.
    /// </summary>
    private void exitChooseLeader()
    {
      this.tactics_current_actor = -1;
      this.help_window.set_text(string.Format(Vocab.help_formation_bis, Vocab.press_a));
    }

    /// <summary>
    /// Move Player Character to the right (in 10s direction).
    /// </summary>
    /// <param name="actor"></param>
    private static void goRight(Game_Actor actor)
    {
      Globals.game_party.remove_leader_bonus();
      // Positions cycle through 0, 1 and 2, so 2 moves to 0.
      actor.position = (actor.position + 1 + 3) % 3;
      Globals.game_party.add_leader_bonus();
    }

    /// <summary>
    /// Move Player Character to the left (in 01s direction).
    /// </summary>
    /// <param name="actor"></param>
    private static void goLeft(Game_Actor actor)
    {
      Globals.game_party.remove_leader_bonus();
      // The + 3 keeps the dividend non-negative, so position 0 moves to 2.
      actor.position = (actor.position - 1 + 3) % 3;
      Globals.game_party.add_leader_bonus();
    }

    /// <summary>
    /// Wraps around out of range status index values.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private int WrapStatusIndex(int value)
    {
      // Handles values from -Count upward, e.g. with 3 actors -1 becomes 2 and 3 becomes 0; the
      // only caller checks that Count is above one.
      return (value + Globals.game_party.actors.Count) % Globals.game_party.actors.Count;
    }

    public override void Draw()
    {
      base.Draw();
      if (!this.visible)
        return;
      List<Game_Battler> gameBattlerList = Globals.game_party.members();

      for (int index = 0; index < gameBattlerList.Count; ++index)
      {
        Game_Actor playerCharacter = (Game_Actor)gameBattlerList[index];
        int x = 8 + WLH / 2;
        // Rows are placed by each actor's own index field times 84, not by the loop counter, so
        // the two must match for rows to line up with item_rect.
        int row_y = playerCharacter.index * 84 + WLH / 2;
        this.contents_x = 0;
        this.draw_actor_name(playerCharacter, x, row_y);
        this.draw_actor_level(playerCharacter, x, row_y + WLH);
        this.draw_actor_class(playerCharacter, x, row_y + 2 * WLH);
        this.draw_actor_face_to_rect(playerCharacter.actor, new Rectangle(x + rectangle.X + 108, row_y + rectangle.Y, 80, 80));
      }

      if (this.tacticsBack == null)
      {
        // Both background textures are fetched on the first Draw and reused on later frames.
        this.tacticsBack = global::RPG.Cache.System("tacticsback");
        this.leaderBack = global::RPG.Cache.System("leaderback");
      }
      for (int index = 0; index < gameBattlerList.Count; ++index)
      {
        Game_Actor playerCharacter = (Game_Actor)gameBattlerList[index];
        int x = 8 + WLH / 2;
        int row_y = playerCharacter.index * 84 + WLH / 2;
        this.contents_x = 0;
        this.draw_actor_name(playerCharacter, x, row_y);
        this.draw_actor_level(playerCharacter, x, row_y + WLH);
        this.draw_actor_class(playerCharacter, x, row_y + 2 * WLH);
        this.draw_actor_face_to_rect(playerCharacter.actor, new Rectangle(x + rectangle.X + 108, row_y + rectangle.Y, 80, 80));
        this.contents_x = 224;
        // The first entry of members() gets the leader background; every other member gets the
        // tactics background.
        Globals.SpriteBatch.Draw(index == 0 ? this.leaderBack : this.tacticsBack, new Vector2(this.rectangle.X + this.contents_x + 38, this.rectangle.Y + row_y + 30), null, Color.White, 0.0f, Vector2.Zero, 1f, SpriteEffects.None, this.layer_content);
        if (index == 0)
        {
          int y = playerCharacter.index * 84 + WLH / 2;
          this.draw_icon(832, x + 198, y);
        }
        // x moves to 104 + WLH / 2 only while the window is active, so the character sprite and
        // bonus column below shift with the active state.
        if (this.active)
        {
          x = 104 + WLH / 2;
          int y1 = playerCharacter.index * 84 + WLH / 2;
          // The chosen row in choose-leader mode gets markers 898 and 899 drawn one way, while the
          // plain cursor row gets them with false as the last argument; the cursor row also gets
          // 896 and 897 on either side at mid-row.
          if (this.selected_actor_index == index)
          {
            this.draw_icon(898, 72, y1 + 4);
            this.draw_icon(899, 72, y1 + 84 - 28);
          }
          else if (this.index == index)
          {
            this.draw_icon(898, 72, y1 + 4, false);
            this.draw_icon(899, 72, y1 + 84 - 28, false);
          }
          if (this.index == index)
          {
            this.draw_icon(896, 14, y1 + 42 - 12);
            this.draw_icon(897, 130, y1 + 42 - 12);
          }
        }
        // The sprite steps 32 pixels per position, e.g. active with position 2 puts it at 104 +
        // WLH / 2 + 96 + 112.
        this.draw_actor_character(playerCharacter, x + (playerCharacter.position + 1) * 32 + 112, row_y + 11, 2);
        int x2 = x + WLH * 2;
        // Bonuses always come from the first party actor's leader_bonuses for this member's
        // position; each entry holds a kind code in [0] and an amount in [1].
        foreach (int[] bonus in Globals.game_actors[Globals.game_party.actors[0]].leader_bonuses(playerCharacter.position))
        {
          // Each entry moves the line down 20 pixels, even a kind code outside 1 to 13 that draws
          // nothing.
          row_y += 20;
          // Only non-negative amounts get an explicit +, because negative ones already carry a
          // minus from ToString; zero shows as +0.
          string sign = bonus[1] >= 0 ? "+" : "";
          // Colour follows the sign: positive uses power_up_color, zero the normal colour,
          // negative power_down_color().
          this.fontColor = bonus[1] > 0 ? this.power_up_color : (bonus[1] == 0 ? this.normal_color() : this.power_down_color());
          switch (bonus[0])
          {
            case 1:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.hp + sign + bonus[1].ToString(), 1);
              break;
            case 2:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.mp + sign + bonus[1].ToString(), 1);
              break;
            case 3:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.spi + sign + bonus[1].ToString(), 1);
              break;
            case 4:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.eva + sign + bonus[1].ToString(), 1);
              break;
            case 5:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.atk + sign + bonus[1].ToString(), 1);
              break;
            case 6:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.def + sign + bonus[1].ToString(), 1);
              break;
            case 7:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.agi + sign + bonus[1].ToString(), 1);
              break;
            case 8:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.dmg + sign + bonus[1].ToString(), 1);
              break;
            case 9:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.cri + sign + bonus[1].ToString(), 1);
              break;
            case 10:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.mdmg + sign + bonus[1].ToString(), 1);
              break;
            case 11:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.ini + sign + bonus[1].ToString(), 1);
              break;
            case 12:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.bon + sign + bonus[1].ToString(), 1);
              break;
            case 13:
              this.draw_text_now(x2, row_y, 128, WLH, Vocab.res + sign + bonus[1].ToString(), 1);
              break;
          }
        }
      }
    }
  }
}

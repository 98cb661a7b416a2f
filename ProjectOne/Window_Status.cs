/*
 * Draws one actor's status page (name, class, large face, HP/MP/state, parameters, experience and
 * equipment) in a 544 by 416 window. While the actor has unspent levelup_points, Update makes the
 * window active, lets Up and Down pick one of four parameters, and lets Accept raise it by one and
 * spend a point. draw_parameters reads the same index and active flag to place and size the
 * cursor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
  internal class Window_Status : Window_Base
  {
    private Game_Actor actor;
    /// <summary>
    /// Selected parameter row, 0 to 3; Update maps it to atk, agi, spi and def.
    /// </summary>
    int index = 0;

    public Window_Status(Game_Actor actor)
    {
      initialize(new Rectangle(0, 0, 544, 416));
      // Starts inactive; Update turns it on only while points remain.
      active = false;
      this.actor = actor;
    }

    public override void Draw()
    {
      base.Draw();
      draw_actor_name(actor, 12 + WLH / 2, WLH / 2);
      draw_actor_class(actor, 128 + WLH / 2, WLH / 2);
      draw_actor_hd_face_to_rect(actor.actor, new Rectangle(32 + rectangle.X, 200 + rectangle.Y, 192, 192));
      draw_basic_info(32, 16);
      draw_parameters(248, 12);
      draw_exp_info(22, 108);
      draw_equipments(248, 236);
    }

    public override void Update()
    {
      base.Update();
      // With no points left the window falls back to inactive, which also sets the cursor width to
      // zero in draw_parameters.
      if (actor.levelup_points > 0)
      {
        active = true;
        if (Globals.Input.multiclick(Command.DOWN))
        {
          // Movement wraps at both ends, so Down from 3 gives 0 and Up from 0 gives 3.
          index++;
          if (index > 3)
            index = 0;
        }
        else if (Globals.Input.multiclick(Command.UP))
        {
          index--;
          if (index < 0)
            index = 3;
        }

        if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept) {
          switch (index)
          {
            case 0:
              actor.atk += 1;
              break;
            case 1:
              actor.agi += 1;
              break;
            case 2:
              actor.spi += 1;
              break;
            case 3:
              actor.def += 1;
              break;
          }
          // One point is spent per Accept; once the count reaches zero the next Update deactivates
          // the window.
          actor.levelup_points-=1;
        }
      }
      else
        active = false;
    }

    /// <summary>Draws basic information about the game actor.</summary>
    public void draw_basic_info(int x, int y)
    {
      draw_actor_hp(actor, x, y + WLH);
      draw_actor_mp(actor, x, y + WLH * 2);
      draw_actor_state(actor, x, y + WLH * 3);
    }

    /// <summary>Draws the game actor's parameters as a list.</summary>
    public void draw_parameters(int x, int y)
    {
      int spacingy = 18;
      int spacingx = 128;
      // Main rows sit 54 pixels apart (3 × 18), and each has two side values 128 pixels to the
      // right, 13 pixels (54 / 4, truncated) above and below its line.
      int semi = 3 * spacingy / 4;
      int actorspacingy = 3 * spacingy;
      // The cursor is visible only while points are being allocated.
      cursor_Width = active ? 80 + WLH : 0;
      cursor_Height = WLH; 
      int selected;

      y += 12;
      selected = 0;
      // The cursor follows whichever of the four main rows matches index, and that row's
      // parameters are drawn with selected = 1.
      if (index == 0 && active)
      {
        cursor_X = x;
        cursor_Y = y;
        selected = 1;
      }
      draw_actor_parameter(actor, x, y, 0, selected, statColor[0]);
      draw_actor_parameter(actor, (x + spacingx), (y-semi), 4, selected);
      draw_actor_parameter(actor, (x + spacingx), (y+semi), 5, selected);

      y += actorspacingy;
      selected = 0;
      if (index == 1 && active)
      {
        cursor_X = x;
        cursor_Y = y;
        selected = 1;
      }
      draw_actor_parameter(actor, x, y, 1, selected, statColor[1]);
      draw_actor_parameter(actor, (x + spacingx), (y - semi), 6, selected);
      draw_actor_parameter(actor, (x + spacingx), (y + semi), 7, selected);

      y += actorspacingy;
      selected = 0;
      if (index == 2 && active)
      {
        cursor_X = x;
        cursor_Y = y;
        selected = 1;
      }
      draw_actor_parameter(actor, x, y, 2, selected, statColor[2]);
      draw_actor_parameter(actor, (x + spacingx), (y - semi), 8, selected);
      draw_actor_parameter(actor, (x + spacingx), (y + semi), 9, selected);

      y += actorspacingy;
      selected = 0;
      if (index == 3 && active)
      {
        cursor_X = x;
        cursor_Y = y;
        selected = 1;
      }
      draw_actor_parameter(actor, x, y, 3, selected, statColor[3]);
      draw_actor_parameter(actor, (x + spacingx), (y - semi), 10, selected);
      draw_actor_parameter(actor, (x + spacingx), (y + semi), 11, selected);
    }

    /// <summary>Draws exp information about the game actor.</summary>
    public void draw_exp_info(int x, int y)
    {
      x += WLH / 2;
      y += WLH / 2;
      string exp_s = actor.exp_s;
      string exp_rest_s = actor.next_rest_exp_s;
      string actor_level = actor.level.ToString();
      string exp_next = string.Format(Vocab.ExpNext, Vocab.level);
      fontColor = system_color();
      draw_text_now(x, y, 148, WLH, Vocab.level);
      draw_text_now(x, y + WLH, 148, WLH, Vocab.ExpTotal);
      draw_text_now(x, y + WLH * 2, 148, WLH, exp_next);
      fontColor = normal_color();
      // Values use width 186 against 148 for the labels, with alignment 2, so they end 38 pixels
      // past the labels' area.
      draw_text_now(x, y, 186, WLH, actor_level, 2);
      draw_text_now(x, y + WLH, 186, WLH, exp_s, 2);
      draw_text_now(x, y + WLH * 2, 186, WLH, exp_rest_s, 2);
    }

    /// <summary>Draws game actor's equipment.</summary>
    public void draw_equipments(int x, int y)
    {
      x += WLH / 2;
      y += WLH / 2;
      fontColor = system_color();
      draw_text_now(x, y, 120, WLH, Vocab.equip, 2);
      // Exactly four equipment slots are listed, so actor.equips must hold at least four entries.
      for (int i = 0; i < 4; i++)
        draw_item_name(actor.equips[i], x + 16, y + WLH * (i + 1));
    }
  }
}

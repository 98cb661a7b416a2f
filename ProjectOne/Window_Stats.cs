/*
 * Shows a two-column list of play statistics, either for one party actor or, when actor_index is
 * at or past the end of the actor list, for the whole party. refresh rebuilds the label and value
 * rows from the Vocab name lists and the chosen stats object, and Draw paints them, showing the
 * four party time rows as clock values. Update steps stats_index with the ADD and SUBTRACT
 * commands and hands it to the stats object on the next refresh. Whenever the highlighted row may
 * have changed, Update also puts the array behind that row into the public isto (int) or istol
 * (long).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
  class Window_Stats : Window_Selectable
  {
    /// <summary>
    /// Rows currently shown, rebuilt by refresh; its count becomes item_max.
    /// </summary>
    private List<Stat> data = new List<Stat>();
    /// <summary>
    /// Party members cast to Game_Actor, captured once in the constructor.
    /// </summary>
    private List<Game_Actor> actors;
    /// <summary>
    /// Raised when the rows or the highlighted row change; Update reloads isto and istol while it
    /// is set.
    /// </summary>
    public bool stats_hanged = true;
    /// <summary>
    /// Int array behind the highlighted row, or null when that row uses istol or has no case.
    /// </summary>
    public int[] isto;
    /// <summary>
    /// Long array for the party time rows 32 to 35; null for every other row.
    /// </summary>
    public long[] istol;
    /// <summary>
    /// Index into actors; any value equal to or past its count selects the party view.
    /// </summary>
    public int actor_index;
    /// <summary>
    /// Position in a cycle of level + 11 values, changed by ADD and SUBTRACT and written to
    /// stats.req_index by refresh.
    /// </summary>
    public int stats_index;
    /// <summary>
    /// Cursor row saved just before base.Update so a cursor move can be detected.
    /// </summary>
    private int oldindex;

    public Window_Stats(int x, int y, int index)
    {
      // The window is fixed at 544 by 196 pixels; only x, y and the actor selector come from the
      // caller.
      this.initialize(new Rectangle(x, y, 544, 196));
      this.actor_index = index;
      List<Game_Battler> gameBattlerList = Globals.game_party.members();
      this.actors = new List<Game_Actor>();
      // The copied list is independent of the party, so members joining or leaving later are not
      // seen here, and a member that is not a Game_Actor throws InvalidCastException.
      foreach (Game_Battler gameBattler in gameBattlerList)
        this.actors.Add((Game_Actor) gameBattler);
      this.column_max = 2;
      this.index = 0;
      this.active = true;
      // refresh runs first so the rows and item_max exist before the first Update reads the cursor
      // row.
      this.refresh();
      this.Update();
    }

    public void refresh()
    {
      // An actor_index below the actor count selects that actor's 22 rows; any larger value
      // selects the 36 party rows.
      if (this.actor_index < this.actors.Count)
      {
        Game_Actor gameActor = this.actors[this.actor_index];
        // The current stats_index is handed to the stats object before any value is read from it.
        gameActor.stats.req_index = this.stats_index;
        this.data = new List<Stat>();
        // Rows start at zero with labels from stat_names_single; the fixed writes below need at
        // least 22 names, and any extra names stay as zero-valued rows.
        foreach (string statNamesSingle in Vocab.stat_names_single)
          this.data.Add(new Stat(statNamesSingle, 0.0f));
        this.data[0].value = gameActor.stats.damage_dealt;
        this.data[1].value = gameActor.stats.damage_healed;
        // Row 2 is a derived total, e.g. 300 dealt plus 120 healed shows 420.
        this.data[2].value = gameActor.stats.damage_healed + gameActor.stats.damage_dealt;
        this.data[3].value = gameActor.stats.hate_generated;
        this.data[4].value = gameActor.stats.enemies_killed;
        this.data[5].value = gameActor.stats.party_members_resurrected;
        this.data[6].value = gameActor.stats.guards_performed;
        this.data[7].value = gameActor.stats.attacks_performed;
        this.data[8].value = gameActor.stats.items_used;
        this.data[9].value = gameActor.stats.skills_used;
        this.data[10].value = gameActor.stats.total_actions_performed;
        this.data[11].value = gameActor.stats.ko_turns;
        this.data[12].value = gameActor.stats.damage_taken;
        this.data[13].value = gameActor.stats.deaths;
        this.data[14].value = gameActor.stats.statuses_inflicted;
        this.data[15].value = gameActor.stats.statuses_gotten;
        this.data[16].value = gameActor.stats.max_statuses_gotten;
        this.data[17].value = gameActor.stats.statuses_removed;
        this.data[18].value = gameActor.stats.mp_damage;
        this.data[19].value = gameActor.stats.mp_damage_taken;
        this.data[20].value = gameActor.stats.mp_healed;
        this.data[21].value = gameActor.stats.mp_spent;
      }
      else
      {
        Game_Party gamePartyAux = Globals.game_party;
        gamePartyAux.stats.req_index = this.stats_index;
        this.data = new List<Stat>();
        // Party mode labels come from stat_names_team, which needs at least 36 names for the
        // writes up to row 35.
        foreach (string statNamesTeam in Vocab.stat_names_team)
          this.data.Add(new Stat(statNamesTeam, 0.0f));
        this.data[0].value = gamePartyAux.stats.damage_dealt;
        this.data[1].value = gamePartyAux.stats.damage_healed;
        this.data[2].value = gamePartyAux.stats.damage_healed + gamePartyAux.stats.damage_dealt;
        this.data[3].value = gamePartyAux.stats.hate_generated;
        this.data[4].value = gamePartyAux.stats.enemies_killed;
        this.data[5].value = gamePartyAux.stats.party_members_resurrected;
        this.data[6].value = gamePartyAux.stats.guards_performed;
        this.data[7].value = gamePartyAux.stats.attacks_performed;
        this.data[8].value = gamePartyAux.stats.items_used;
        this.data[9].value = gamePartyAux.stats.skills_used;
        this.data[10].value = gamePartyAux.stats.total_actions_performed;
        this.data[11].value = gamePartyAux.stats.ko_turns;
        this.data[12].value = gamePartyAux.stats.damage_taken;
        this.data[13].value = gamePartyAux.stats.deaths;
        this.data[14].value = gamePartyAux.stats.statuses_inflicted;
        this.data[15].value = gamePartyAux.stats.statuses_gotten;
        this.data[16].value = gamePartyAux.stats.max_statuses_gotten;
        this.data[17].value = gamePartyAux.stats.statuses_removed;
        this.data[18].value = gamePartyAux.stats.mp_damage;
        this.data[19].value = gamePartyAux.stats.mp_damage_taken;
        this.data[20].value = gamePartyAux.stats.mp_healed;
        this.data[21].value = gamePartyAux.stats.mp_spent;
        // Rows 22 to 35 exist only in the party view.
        this.data[22].value = gamePartyAux.stats.gold_earned;
        this.data[23].value = gamePartyAux.stats.gold_spent;
        this.data[24].value = gamePartyAux.stats.items_obtained;
        this.data[25].value = gamePartyAux.stats.items_used_map;
        this.data[26].value = gamePartyAux.stats.skills_obtained;
        this.data[27].value = gamePartyAux.stats.skills_used_map;
        this.data[28].value = gamePartyAux.stats.steps;
        this.data[29].value = gamePartyAux.stats.battles_fought;
        this.data[30].value = gamePartyAux.stats.battles_won;
        this.data[31].value = gamePartyAux.stats.battles_fled;
        this.data[32].value = gamePartyAux.stats.time_spent_in_map;
        this.data[33].value = gamePartyAux.stats.time_spent_in_battle;
        this.data[34].value = gamePartyAux.stats.time_spent_in_shops;
        this.data[35].value = gamePartyAux.stats.time_spent_in_menus;
        // The four time rows hold milliseconds and switch to clock formatting; all other rows keep
        // the format the Stat constructor gave them and are drawn as whole numbers.
        this.data[32].format = NumberFormat.milliseconds;
        this.data[33].format = NumberFormat.milliseconds;
        this.data[34].format = NumberFormat.milliseconds;
        this.data[35].format = NumberFormat.milliseconds;
      }
      this.item_max = this.data.Count;
      // Keeps the cursor inside the rebuilt list, e.g. index 30 with 22 rows becomes 8.
      this.index %= this.item_max;
      this.create_contents();
      // Makes the next Update reload isto and istol for the new stats_index.
      this.stats_hanged = true;
    }

    public override void Draw()
    {
      if (!this.visible)
        return;
      base.Draw();
      int index = 0;
      // Every row is offered in order; add_draw_item itself skips rows outside the visible band.
      for (int itemMax = this.item_max; index < itemMax; ++index)
        this.add_draw_item(index);
    }

    public void add_draw_item(int index)
    {
      Rectangle rectangle = this.item_rect(index);
      Stat data = this.data[index];
      // The row rectangle is shifted up by top_row rows of WLH pixels; a row whose bottom reaches
      // the window height or whose top is at or above zero is not drawn, which is how scrolling
      // hides rows.
      if (data == null || rectangle.Bottom - this.top_row * WLH >= this.rectangle.Height || rectangle.Top - this.top_row * WLH <= 0)
        return;
      switch (data.format)
      {
        case NumberFormat.milliseconds:
          rectangle.Width -= 4;
          // The value is split into clock parts, e.g. 3,725,000 ms gives 1 hour, 62 % 60 = 2
          // minutes and 3725 % 60 = 5 seconds, drawn as 1:02:05.
          int hours = (int) (data.value / 3600000f);
          int minutes = (int) (data.value / 60000f % 60f);
          int seconds = (int) (data.value / 1000f % 60f);
          // The label takes the first 196 pixels with alignment 0 and the value the whole row
          // narrowed by 4 with alignment 2, so both share one line.
          this.draw_text_now(rectangle.X, rectangle.Y, 196, rectangle.Height, data.description, 0);
          if (hours > 0)
          {
            this.draw_text_now(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, hours.ToString() + ":" + (minutes < 10 ? "0" : "") + minutes.ToString() + ":" + (seconds < 10 ? "0" : "") + seconds.ToString(), 2);
            break;
          }
          // Without hours the text drops to m:ss, e.g. 125,000 ms gives 2:05; under a minute only
          // the seconds show, without padding.
          if (minutes > 0)
          {
            this.draw_text_now(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, minutes.ToString() + ":" + (seconds < 10 ? "0" : "") + seconds.ToString(), 2);
            break;
          }
          this.draw_text_now(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, seconds.ToString(), 2);
          break;
        default:
          // The float is truncated toward zero, so 12.9 shows as 12.
          long value = (long) data.value;
          rectangle.Width -= 4;
          this.draw_text_now(rectangle.X, rectangle.Y, 196, rectangle.Height, data.description, 0);
          this.draw_text_now(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, value.ToString(), 2);
          break;
      }
    }

    /// <summary>
    /// Page up and page down are overridden to do nothing in this window.
    /// </summary>
    public override void cursor_pagedown()
    {
    }

    public override void cursor_pageup()
    {
    }

    public override void Update()
    {
      if (Globals.Input.click(Command.ADD))
      {
        // The cycle length depends on level: the selected actor's, or the highest level in the
        // actor list for the party view.
        int level = 0;
        if (this.actor_index < this.actors.Count)
          level = this.actors[this.actor_index].level;
        else
          this.actors.ForEach(actor => level = Math.Max(level, actor.level));
        // stats_index steps forward through 0 to level + 10, and the added level + 11 keeps the
        // dividend positive; values 0 to 10 above game_temp.episode are skipped, e.g. level 5,
        // episode 2 and index 2 gives 3, skips 3 to 10 and stops at 11, while 15 wraps to 0.
        for (this.stats_index = (this.stats_index + 1 + level + 11) % (level + 11); this.stats_index < 11 && this.stats_index > Globals.game_temp.episode; this.stats_index = (this.stats_index + 1 + level + 11) % (level + 11))
          ;
        this.refresh();
      }
      else if (Globals.Input.click(Command.SUBTRACT))
      {
        int level = 0;
        if (this.actor_index < this.actors.Count)
          level = this.actors[this.actor_index].level;
        else
          this.actors.ForEach(actor => level = Math.Max(level, actor.level));
        // Same walk backward: with level 5 and episode 2, index 11 becomes 10 and keeps stepping
        // down until it stops at 2, and 0 wraps to 15.
        for (this.stats_index = (this.stats_index - 1 + level + 11) % (level + 11); this.stats_index < 11 && this.stats_index > Globals.game_temp.episode; this.stats_index = (this.stats_index - 1 + level + 11) % (level + 11))
          ;
        this.refresh();
      }
      // base.Update moves the cursor; comparing against the index saved here tells whether the
      // highlighted row changed.
      this.oldindex = this.index;
      base.Update();
      if (this.oldindex != this.index)
        this.stats_hanged = true;
      // The flag starts true and this class never sets it to false, so the arrays below are
      // reassigned on every Update.
      if (!this.stats_hanged)
        return;
      // The view is chosen here by the live party actor count, while refresh compares against the
      // list captured in the constructor.
      if (this.actor_index < Globals.game_party.actors.Count)
      {
        // Both arrays are cleared first so at most one of them is set afterwards.
        this.istol = null;
        this.isto = null;
        Game_Actor actor = this.actors[this.actor_index];
        switch (this.index)
        {
          case 0:
            // Plain cases share the stats object's own array by reference; nothing is copied.
            this.isto = actor.stats._damage_dealt;
            break;
          case 1:
            this.isto = actor.stats._damage_healed;
            break;
          case 2:
            // Combined rows build a new array summed element by element; its length comes from the
            // healed array, so the dealt array must be at least as long.
            this.isto = new int[actor.stats._damage_healed.Length];
            for (int index = 0; index < this.isto.Length; ++index)
              this.isto[index] = actor.stats._damage_healed[index] + actor.stats._damage_dealt[index];
            break;
          case 3:
            this.isto = actor.stats._hate_generated;
            break;
          case 4:
            this.isto = actor.stats._enemies_killed;
            break;
          case 5:
            this.isto = actor.stats._party_members_resurrected;
            break;
          case 6:
            this.isto = actor.stats._guards_performed;
            break;
          case 7:
            this.isto = actor.stats._attacks_performed;
            break;
          case 8:
            this.isto = actor.stats._items_used;
            break;
          case 9:
            this.isto = actor.stats._skills_used;
            break;
          case 10:
            // Total actions sum guards, attacks, items and skills per element, e.g. 1, 4, 0 and 2
            // give 7; the other three arrays must be at least as long as the guards array.
            this.isto = new int[actor.stats._guards_performed.Length];
            for (int index = 0; index < this.isto.Length; ++index)
              this.isto[index] = actor.stats._guards_performed[index] + actor.stats._attacks_performed[index] + actor.stats._items_used[index] + actor.stats._skills_used[index];
            break;
          case 11:
            this.isto = actor.stats._ko_turns;
            break;
          case 12:
            this.isto = actor.stats._damage_taken;
            break;
          case 13:
            this.isto = actor.stats._deaths;
            break;
          case 14:
            this.isto = actor.stats._statuses_inflicted;
            break;
          case 15:
            this.isto = actor.stats._statuses_gotten;
            break;
          case 16:
            this.isto = actor.stats._max_statuses_gotten;
            break;
          case 17:
            this.isto = actor.stats._statuses_removed;
            break;
          case 18:
            this.isto = actor.stats._mp_damage;
            break;
          case 19:
            this.isto = actor.stats._mp_damage_taken;
            break;
          case 20:
            this.isto = actor.stats._mp_healed;
            break;
          case 21:
            this.isto = actor.stats._mp_spent;
            break;
        }
      }
      else
      {
        this.istol = null;
        this.isto = null;
        Game_Party gameParty = Globals.game_party;
        switch (this.index)
        {
          case 0:
            this.isto = gameParty.stats._damage_dealt;
            break;
          case 1:
            this.isto = gameParty.stats._damage_healed;
            break;
          case 2:
            this.isto = new int[gameParty.stats._damage_healed.Length];
            for (int index = 0; index < this.isto.Length; ++index)
              this.isto[index] = gameParty.stats._damage_healed[index] + gameParty.stats._damage_dealt[index];
            break;
          case 3:
            this.isto = gameParty.stats._hate_generated;
            break;
          case 4:
            this.isto = gameParty.stats._enemies_killed;
            break;
          case 5:
            this.isto = gameParty.stats._party_members_resurrected;
            break;
          case 6:
            this.isto = gameParty.stats._guards_performed;
            break;
          case 7:
            this.isto = gameParty.stats._attacks_performed;
            break;
          case 8:
            this.isto = gameParty.stats._items_used;
            break;
          case 9:
            this.isto = gameParty.stats._skills_used;
            break;
          case 10:
            this.isto = new int[gameParty.stats._guards_performed.Length];
            for (int index = 0; index < this.isto.Length; ++index)
              this.isto[index] = gameParty.stats._guards_performed[index] + gameParty.stats._attacks_performed[index] + gameParty.stats._items_used[index] + gameParty.stats._skills_used[index];
            break;
          case 11:
            this.isto = gameParty.stats._ko_turns;
            break;
          case 12:
            this.isto = gameParty.stats._damage_taken;
            break;
          case 13:
            this.isto = gameParty.stats._deaths;
            break;
          case 14:
            this.isto = gameParty.stats._statuses_inflicted;
            break;
          case 15:
            this.isto = gameParty.stats._statuses_gotten;
            break;
          case 16:
            this.isto = gameParty.stats._max_statuses_gotten;
            break;
          case 17:
            this.isto = gameParty.stats._statuses_removed;
            break;
          case 18:
            this.isto = gameParty.stats._mp_damage;
            break;
          case 19:
            this.isto = gameParty.stats._mp_damage_taken;
            break;
          case 20:
            this.isto = gameParty.stats._mp_healed;
            break;
          case 21:
            this.isto = gameParty.stats._mp_spent;
            break;
          case 22:
            this.isto = gameParty.stats._gold_earned;
            break;
          case 23:
            this.isto = gameParty.stats._gold_spent;
            break;
          case 24:
            this.isto = gameParty.stats._items_obtained;
            break;
          case 25:
            this.isto = gameParty.stats._items_used_map;
            break;
          case 26:
            this.isto = gameParty.stats._skills_obtained;
            break;
          case 27:
            this.isto = gameParty.stats._skills_used_map;
            break;
          case 28:
            this.isto = gameParty.stats._steps;
            break;
          case 29:
            this.isto = gameParty.stats._battles_fought;
            break;
          case 30:
            this.isto = gameParty.stats._battles_won;
            break;
          case 31:
            this.isto = gameParty.stats._battles_fled;
            break;
          case 32:
            // The time rows fill istol instead of isto because their arrays are long[].
            this.istol = gameParty.stats._time_spent_in_map;
            break;
          case 33:
            this.istol = gameParty.stats._time_spent_in_battle;
            break;
          case 34:
            this.istol = gameParty.stats._time_spent_in_shops;
            break;
          case 35:
            this.istol = gameParty.stats._time_spent_in_menus;
            break;
        }
      }
    }

    public void draw_basic_info(int x, int y)
    {
      // Reads actors[actor_index] directly, so it is only valid while a single actor is selected;
      // with the party view selected the index is out of range.
      this.draw_actor_hp(this.actors[this.actor_index], x, y + WLH);
      this.draw_actor_mp(this.actors[this.actor_index], x, y + WLH * 2);
      this.draw_actor_state(this.actors[this.actor_index], x, y + WLH * 3);
    }
  }
}

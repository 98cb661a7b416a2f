/*
 * Runs one common event's command list in the background for as long as that event's data has
 * trigger 2 and its switch is on. refresh() creates or drops the interpreter, and update()
 * restarts the list whenever the interpreter has finished, so the list loops.
 */
namespace ProjectOne {
	public class Game_CommonEvent {
		int common_event_id;
		Game_Interpreter interpreter;
		public Game_CommonEvent(int common_event_id) {
			this.common_event_id = common_event_id;
			this.interpreter = null;
			this.refresh();
		}
		public string name { get { return Globals.data_common_events[this.common_event_id].name; } }
		public int trigger { get { return Globals.data_common_events[this.common_event_id].trigger; } }
		public int switch_id { get { return Globals.data_common_events[this.common_event_id].switch_id; } }
		public RPG.EventCommand[] list { get { return Globals.data_common_events[this.common_event_id].list; } }
		public void refresh() {
			// An interpreter that is already running is kept, so refreshing does not restart a
			// list partway through.
			if (this.trigger == 2 && Globals.game_switches[this.switch_id]) {
				if (this.interpreter == null)
					this.interpreter = new Game_Interpreter();
			} else {
				this.interpreter = null;
			}
		}
		public void update() {
			if (this.interpreter == null)
				return;
			if (!this.interpreter.running())
				this.interpreter.setup(this.list);
			this.interpreter.update();
		}
	}
}

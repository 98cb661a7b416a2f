/*
 * Shows one party currency in a 160-wide, single-line window. Mode 0 reads gold and mode 1 reads
 * tokens; the value is read again on every Draw.
 */
namespace ProjectOne
{
    class Window_Gold:Window_Base
    {
        public int mode;

        private int value;

        public Window_Gold(int x, int y)
        {
            initialize(x, y);
            mode = 0;
        }
        public void initialize(int x, int y)
        {
            initialize(new Microsoft.Xna.Framework.Rectangle(x, y, 160, WLH + 32));
        }
        public override void Draw()
        {
            // Any other mode keeps the last value read, and mode is also passed on so the right
            // currency is drawn.
            switch (mode)
            {
                case 0:
                    value = Globals.game_party.gold;
                    break;
                case 1:
                    value = Globals.game_party.tokens;
                    break;
            }
            base.Draw();
            draw_currency_value(value, 4 + WLH / 2, WLH / 2, 120, mode);
        }
    }
}

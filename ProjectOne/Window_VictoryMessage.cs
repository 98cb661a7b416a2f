// Window_VictoryMessage: the line an actor says after a battle (Window_Victory sets the actor and the
// text when the actor has level-up points to spend), drawn beside the actor's face.
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    internal class Window_VictoryMessage : Window_Base
    {
        public Game_Actor actor;
        public string text;

        public Window_VictoryMessage()
        {
            initialize(new Rectangle(0, 288, 544, 128));
        }

        public override void Draw()
        {
            base.Draw();
            // Until Window_Victory sets both fields, only the base window is drawn and no face or
            // text appears.
            if (actor == null || text == null)
            {
                return;
            }
            draw_actor_face(actor.actor, WLH / 2, WLH / 2);
            fontColor = normal_color();
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // Text starts 112 pixels right of the face. Each '\n' line sits one WLH lower, so
                // the third line (i = 2) is at WLH/2 + 2*WLH.
                draw_text_now(112 + WLH / 2, WLH / 2 + i * WLH, contents.Width - 112, WLH, lines[i]);
            }
        }
    }
}

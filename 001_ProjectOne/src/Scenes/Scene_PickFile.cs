using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// Cloud file management: export the saves to the cloud folder, import an archive back.
    /// </summary>
    class Scene_PickFile : Scene_Base
    {
        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        protected override void returnScene()
        {
            Globals.scene_stack_pop_last();
        }

        public void goToConfirmation()
        {
        }

        public void SendFileToFolder()
        {
        }
    }
}

/*
 * Narrows an item list to what one actor can equip in one slot. Slot 0 takes only weapons; any
 * other slot takes only armor. Every item that passes must also be equippable by the actor, and
 * every listed item is drawn as enabled.
 */
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    class Window_EquipItem:Window_Item
    {
        private Game_Actor actor;
        private int equip_type;

        public Window_EquipItem(Rectangle rect, Game_Actor actor, int equip_type)
        {
            this.actor = actor;
            this.equip_type = equip_type;
            initialize(rect);
        }

        public override bool include(RPG.BaseItem item)
        {
            // A null entry passes before any type check.
            if (item == null)
            {
                return true;
            }
            if (equip_type == 0)
            {
                if (item.GetType() != typeof(RPG.Weapon))
                {
                    return false;
                }
            }
            else
            {
                if (item.GetType() != typeof(RPG.Armor))
                {
                    return false;
                }
                // Armor kinds count from zero while slots count from one, so slot 2 keeps armor of
                // kind 1.
                if (item.kind != equip_type - 1)
                {
                    return false;
                }
            }
            return actor.equippable(item);
        }

        public override bool enable(RPG.BaseItem item)
        {
            return true;
        }
    }
}

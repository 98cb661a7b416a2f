/*
 * Lists animation kinds as consecutive integers, Spell at zero through None at eleven.
 */
using RPG;

namespace RPG
{
    public enum AnimationType
    {
        Spell = 0,
        Attack,
        Throw,
        Ranged,
        Contact,
        Launch,
        Custom,
        Summon,
        Guard,
        Standard,
        Item,
        None
    }
}

/*
 * Lists skill effect values; Hiding and Hunting share the values of Hide and Hunt.
 */
using RPG;

namespace RPG
{
    public enum SkillSpecialEffect
    {
        None = 0,
        Hide,
        Hunt,
        Hiding = Hide,
        Hunting = Hunt,
    }
}

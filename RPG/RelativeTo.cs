/*
 * Lists RelativeTo values as consecutive integers, Absolute at zero through FriendsUnit at ten.
 */
using RPG;

namespace RPG
{
    public enum RelativeTo
    {
        Absolute = 0,
        Hero,
        Target,
        Party,
        TargetParty,
        EveryBody,
        Not,
        Trg,
        TargetGroup,
        OpponentsUnit,
        FriendsUnit
    }
}

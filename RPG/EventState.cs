/*
 * Lists event states as consecutive integers, Idle at zero through Stop at five.
 */
using RPG;

namespace RPG
{
    public enum EventState
    {
        Idle = 0,
        Running,
        Terminated,
        Start,
        Nothing,
        Stop,
    }
}

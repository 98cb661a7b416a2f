/*
 * Declares shared enums, delegate signatures and one interpreter interface, with no state or
 * behaviour of their own. An unassigned field of any of these enums holds its first member, value
 * zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    public enum AchievementContext { SidequestStateChanged, SkillLearnt }

    /// <summary>
    /// A default DrawContext is Menu, not Null, because Menu is member zero.
    /// </summary>
    public enum DrawContext { Menu, Map, Null }

    public enum FileError { Load, Generic, None }

    /// <summary>
    /// NotSet is last (value 4), so a zero-initialised FromScene reads as Title, not NotSet.
    /// </summary>
    public enum FromScene { Title, Menu, Pause, Event, NotSet }

    /// <summary>
    /// Maps a position and a float parameter array to a vector; what each parameter means is left
    /// to the supplied function.
    /// </summary>
    public delegate Vector2 ForceField(Vector2 p, Single[] param);

    public interface IInterpreter
    {
        String GetPrompt();
        String Execute(string str);
        void AddGlobal(string str, object obj);
    }

    public enum InputMode { None, Gamepad, Keyboard, Touch }

    public delegate void InputHandler(string str);

    enum MessageBehaviour { ExitTop, StayFade, ThrowBounceLeft, ThrowBounceRight, Stay, Up }

    enum MovementType { Uniform, Curves }

    public delegate void MyDelegate();

    public delegate void MyIntDelegate(int n);

    public enum NumberFormat { normal, milliseconds }

    public enum ObstacleGenMode { OFF, AUTO, EVENTNAME }

    public enum OverwriteOption { Rename }

    enum PositionType { Relative, Absolute }

    public enum Scene_Type { Map, Battle, Shop, Menu }

    public enum Screen_Type { FullScreen, MenuScreen, GamePlayScreen }

    public enum Side { Left, Center, Right }

    public enum SpecialEffect { NONE, HEAT }

    /// <summary>
    /// False is member 13, the last; the right stick has no Holding entry, unlike the left.
    /// </summary>
    public enum Sticks
    {
        LeftStickLeft, LeftStickRight, LeftStickUp, LeftStickDown,
        LeftStickResting, LeftStickActive, LeftStickHolding,
        RightStickLeft, RightStickRight, RightStickUp, RightStickDown,
        RightStickResting, RightStickActive, False
    }

    /// <summary>
    /// none is zero, so an unset TransitionBehaviour selects no direction.
    /// </summary>
    public enum TransitionBehaviour
    { none, left, top, right, bottom, topleft, topright, bottomright, bottomleft }

    public enum Unit_Type { Party, Troop, Local_Unit, Remote_Unit }

    public enum WindowState { Full, Snap1Quarter, Snap3Quarter }

    public delegate void dealDamageDelegate(Game_Battler attacker);
}

/*
 * Lists event kinds as consecutive integers from Move at zero to Wait at 37. Only Move has an
 * explicit value, so inserting or reordering a member shifts the number of every member after it.
 */
using RPG;

namespace RPG
{
    public enum EventType
    {
        Move = 0,
        Stay,
        Return,
        EnableMirror,
        WeaponAttack,
        WeaponDisplay,
        WeaponThrow,
        Animation,
        Picture,
        DealDamage,
        FaceCamera,
        Shake,
        Jump,
        OnAllTargetParallel,
        OnAllTargetSerial,
        AnimationWave,
        AnimationExplosion,
        StartEvade,
        Trailing,
        RecPosition,
        StartAnimation,
        WeaponAnimation,
        WeaponAnimationWave,
        WeaponAnimationExpansion,
        Change_Balloon,
        Change_Mirror,
        Change_Duration,
        Change_Blowup_Position,
        Whirlwind,
        ExplosionWave,
        Ready,
        StartShake,
        Summon,
        Trail,
        Mirror,
        Face,
        Damage,
        Wait
    }
}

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
        RecPosition
    }
}

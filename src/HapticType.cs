/// <summary>
/// Kinds of controller pulses. The values run from 0 to n-1 because the input device indexes an
/// amplitude table by them.
/// </summary>
public enum HapticType {
    LaserTouch,
    LaserFire,
    LaserLock,
    LaserRelease,
    AttractFire,
    BallGrab,
    Drag,
    UiHover,
    UiClick,
    UiConfirm,
    UiCancel,
    OnHover,
    OnClick,
    OnDisabled,
    OnExplosion,
    OnBirdSpecialAbility,
}

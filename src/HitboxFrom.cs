/// <summary>
/// The hand an attack strikes with; LeftArm and RightArm double as the hand slot index.
/// </summary>
public enum HitboxFrom
{
    LeftArm = 0,
    RightArm = 1,
    BothArm = 2
}

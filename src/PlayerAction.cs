using System;

/// <summary>
/// Tutorial actions, one bit each in the level variable "ActionFlags"; the names are also variable keys.
/// </summary>
[Flags]
public enum PlayerAction
{
    ACT_None = 0,
    ACT_Attack = 1,
    ACT_HeavyAttack = 2,
    ACT_Defense = 4,
    ACT_Follow = 8,
    ACT_Stay = 16,
    ACT_HandNormal = 32,
    ACT_Search = 64,
    ACT_Carry = 128,
    ACT_Lamp = 256,
    ACT_Interact = 512,
    ACT_Roll = 1024,
    ACT_SearchSun = 2048,
    ACT_Lock = 4096,
    ACT_SearchDead = 8192,
    ACT_QuickSwitch = 16384
}

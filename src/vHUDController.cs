/*
 * Tunable settings for roll, sprint and dash moves; each class pairs a stamina cost and a recovery
 * delay with speed or angle limits, and holds no logic.
 */
using Invector;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable lets Unity save these values and show them in the Inspector when a component holds
/// one as a field.
/// </summary>
[System.Serializable]
public class Roll
{
    public float staminaCost = 25;
    public float recoveryDelay = 2;
    public float minSpeed = 0.25f;
    public float lateralCone = 25f;
    public float lateralConeStrafing = 35f;
    public float lateralMinDist = 0.3f;
}

[System.Serializable]
public class Sprint
{
    public float staminaCost = 30;
    public float recoveryDelay = 0.25f;
    public float minTime = 0.25f;
    public float minSpeed = 0.85f;
}

[System.Serializable]
public class Dash
{
    public float staminaCost = 30;
    public float recoveryDelay = 1f;
    public float maxSpeed = 0.5f;
}

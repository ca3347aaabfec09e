/*
 * Mutable per-agent state shared between the AI's perception and decision steps: target
 * measurements, detection and alert flags, hit information, phase and timers, and the current
 * attack id. Reset returns the decision state to a neutral start.
 */
using UnityEngine;

public class AgentAIContext 
{
    public AgentAI agentAI;
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 lastPlayerPosition;
    public Vector3 targetDirection;
    public float deltaTime;
    public float targetDistance;
    public float targetAngle;
    public bool targetInFov;
    public bool canSeeTarget;
    public bool registerPlayerPosition;
    public bool playerDetected;
    public bool chasingTarget;
    public bool defenseBroken;
    public bool alerted;
    public bool hit;
    public bool hitBlocked;
    public Vector3 hitDirection;
    public int sideMovement;
    public int phase;
    public float stateTimer;
    public float alertTimer;
    public int ATK_ID;

    public void Reset()
    {
        sideMovement = 0;
        // Infinity makes any range or angle check fail until a real measurement is stored.
        targetDistance = Mathf.Infinity;
        targetAngle = Mathf.Infinity;
        canSeeTarget = false;
        registerPlayerPosition = false;
        playerDetected = false;
        chasingTarget = false;
        defenseBroken = false;
        targetInFov = false;
        hit = false;
        alerted = false;
        alertTimer = 0;
        hitBlocked = false;
        phase = 0;
        stateTimer = 0;
        // agentAI, position, rotation, targetDirection, lastPlayerPosition, hitDirection and
        // deltaTime are left as they were.
        ATK_ID = 0;
    }
}

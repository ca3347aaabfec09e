/*
 * Puts the game's ControllerManager behind named action constants and one enable flag. Every query
 * returns the controller's result only while the flag is set, and otherwise returns 0 or false, or
 * sends no vibration. Start fetches the controller from GameService. OnEnable calls ResetInput
 * when the controller is already known; on the first enable the controller is still null, so the
 * reset is skipped.
 */
using UnityEngine;
using Invector;

public class vThirdPersonInput : MonoBehaviour
{
    /// <summary>
    /// Action names passed to ControllerManager. RollSprintDash and AriannaInput hold strings that
    /// differ from their constant names.
    /// </summary>
    public const string MovementHorizontal = "Horizontal";
    public const string MovementVertical = "Vertical";
    public const string PickObject = "PickObject";
    public const string QuickSwitch = "QuickSwitch";
    public const string Interact = "Interact";
    public const string Attack = "Attack";
    public const string HeavyAttack = "HeavyAttack";
    public const string Defense = "Defense";
    public const string RollSprintDash = "Roll";
    public const string Sprint = "Sprint";
    public const string LockOn = "LockOn";
    public const string LockOnCycle = "LockOnCycle";
    public const string AriannaInput = "Arianna";
    public const string Torch = "Torch";

    private ControllerManager controller;

    /// <summary>
    /// Set by Start and OnEnable and cleared by OnDisable; every query method checks it.
    /// </summary>
    private bool enablePlayerControls = false;

    private void Start()
    {
        controller = GameService.controllerManager;
        enablePlayerControls = true;
    }

    private void OnEnable()
    {
        enablePlayerControls = true;

        if (controller != null)
        {
            controller.ResetInput();
        }
    }

    private void OnDisable()
    {
        enablePlayerControls = false;
    }

    public float GetAxisHorizontal()
    {
        if (enablePlayerControls)
        {
            return controller.GetAxis(MovementHorizontal);
        }
        return 0.0f;
    }

    public float GetAxisVertical()
    {
        if (enablePlayerControls)
        {
            return controller.GetAxis(MovementVertical);
        }
        return 0.0f;
    }

    public bool LockOnTrigger()
    {
        if (enablePlayerControls)
        {
            return controller.GetButtonDown(LockOn);
        }
        return false;
    }

    /// <summary>
    /// A negative press on LockOnCycle cycles left and a positive press cycles right.
    /// </summary>
    public bool LockOnCycleLeft()
    {
        if (enablePlayerControls)
        {
            return controller.GetNegativeButtonDown(LockOnCycle);
        }
        return false;
    }

    public bool LockOnCycleRight()
    {
        if (enablePlayerControls)
        {
            return controller.GetButtonDown(LockOnCycle);
        }
        return false;
    }

    /// <summary>
    /// Pressed uses GetButton, TriggerDown uses GetButtonDown, and the timed overload passes its
    /// time to GetButtonTimePressed.
    /// </summary>
    public bool Pressed(string action)
    {
        if (enablePlayerControls)
        {
            return controller.GetButton(action);
        }
        return false;
    }

    public bool TriggerDown(string action)
    {
        if (enablePlayerControls)
        {
            return controller.GetButtonDown(action);
        }
        return false;
    }

    public bool TriggerDown(string action, float time)
    {
        if (enablePlayerControls)
        {
            return controller.GetButtonTimePressed(action, time);
        }
        return false;
    }

    public bool TriggerUp(string action)
    {
        if (enablePlayerControls)
        {
            return controller.GetButtonUp(action);
        }
        return false;
    }

    public void Vibration(float strenght, float time)
    {
        if (enablePlayerControls)
        {
            controller.Vibration(strenght, time);
        }
    }
}

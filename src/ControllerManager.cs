/*
 * Wraps a Rewired player as a persistent service. The first instance registers in
 * GameService.controllerManager and survives scene loads; later ones destroy themselves. Start
 * waits for Rewired, fetches the player and picks joystick or keyboard by whether a joystick is
 * assigned. Update follows the last active controller, raising onInputTypeChanged and counting
 * down the input-change and input-skip windows. The input queries return false or zero while input
 * is being skipped, Rewired is not ready or the player has not been fetched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

public class ControllerManager : MonoBehaviour
{
    /// <summary>
    /// Raised from Update each time the last active controller type differs from inputType.
    /// </summary>
    public  event           System.Action   onInputTypeChanged;

    public  ControllerType  inputType               = ControllerType.Keyboard;
    public  int             playerID                = 0; //player 0 by default
    private Player          _rewiredPlayer          = null;
	/// <summary>
	/// Frames left during which hasInputChanged reports true; set to 2 on a change.
	/// </summary>
	private int             inputChanged            = 0;
    private int             skipInput               = 0;
    /// <summary>
    /// ResetInput copies this into skipInput; with 3, Update counts it down 2, 1, 0, and input
    /// reads stay blocked until it reaches 0.
    /// </summary>
    public  int             skipFrameOnReset        = 3; //number of frames to skip when resetting

    private void Awake()
    {
        if ( GameService.controllerManager == null )
        {
            GameService.controllerManager           = this;
            DontDestroyOnLoad( gameObject );
        }
        else
        {
            Destroy( gameObject );
        }
    }

    private IEnumerator Start()
    {
        // Joystick is assumed while waiting for Rewired to become ready.
        inputType = ControllerType.Joystick;

        // Yields one frame at a time until Rewired is ready.
        while ( ReInput.isReady == false ) { yield return null; }

        _rewiredPlayer = ReInput.players.GetPlayer( playerID );
        
        if ( _rewiredPlayer.controllers.joystickCount > 0 )
        {
            inputType = ControllerType.Joystick;
        }
        else
        {
            inputType = ControllerType.Keyboard;
        }
    }

    /// <summary>
    /// Turns the maps in the "Default" category on or off for every Rewired player; does nothing
    /// before Rewired is ready.
    /// </summary>
    public static void EnableDefaultMap( bool enable )
    {
        if ( ReInput.isReady )
        {
            foreach ( Player player in ReInput.players.AllPlayers )
            {
                player.controllers.maps.SetMapsEnabled( enable, "Default" );
            }
        }
    }

    /// <summary>
    /// Disabling and re-enabling all of this player's maps restarts them in one call pair.
    /// </summary>
    public void ResetActions()
    {
        if ( ReInput.isReady == true )
        {
            _rewiredPlayer.controllers.maps.SetAllMapsEnabled( false );
            _rewiredPlayer.controllers.maps.SetAllMapsEnabled( true );
        }
    }

    public void ResetInput()
    {
        skipInput = skipFrameOnReset;
    }

    /// <summary>
    /// Needs Start to have fetched the player.
    /// </summary>
    public bool PadIsConnected()
    {
        return _rewiredPlayer.controllers.joystickCount > 0;
    }

    public void StopVibration()
    {
        foreach(Joystick gamepad in _rewiredPlayer.controllers.Joysticks)
        {
            if ( gamepad.isConnected && gamepad.supportsVibration && gamepad.vibrationMotorCount > 0 )
            {
            	gamepad.StopVibration();
            }
        }
    }

	public void Vibration( float vibration, float vibTime )
	{
		// Only the first connected pad with vibration motors vibrates; both motors get the same
		// strength and duration.
		foreach(Joystick gamepad in _rewiredPlayer.controllers.Joysticks)
        {
            if ( gamepad.isConnected && gamepad.supportsVibration && gamepad.vibrationMotorCount > 0 )
            {
            	gamepad.SetVibration( vibration, vibration, vibTime, vibTime );
				break;
            }
        }
	}

    void Update()
    {
        if ( ReInput.isReady == false || _rewiredPlayer == null ) { return; }

        // Null until any controller has been used.
        Controller ctr = _rewiredPlayer.controllers.GetLastActiveController();

        if ( inputChanged > 0 ) { inputChanged--; }
        if ( skipInput > 0 ) { skipInput--; }

        if ( ctr != null && ctr.type != inputType )
        {
            inputType = ctr.type;
            inputChanged = 2;
            if(onInputTypeChanged != null) { onInputTypeChanged(); }
        }
    }

    public bool CanReadInput()
    {
        return ReInput.isReady && skipInput == 0 && this.enabled && _rewiredPlayer != null;
    }
    public bool hasInputChanged()
    {
        return (inputChanged > 0 );
    }

	public bool IsJoypadControl()
	{
        if ( _rewiredPlayer == null ) { return false; }
	    // Reads the last active controller type from Rewired as a whole, not from this player.
	    return ReInput.controllers.GetLastActiveControllerType() == ControllerType.Joystick;
	}

    public bool GetButtonUp(string action)
    {
        if(!CanReadInput()) { return false; }
        return _rewiredPlayer.GetButtonUp(action);
    }

    public bool GetButtonDown( string action)
    {
        if(!CanReadInput()) { return false; }
        return _rewiredPlayer.GetButtonDown(action);
    }

    public bool GetNegativeButtonDown( string action )
    {
        if ( !CanReadInput() ) { return false; }
        return _rewiredPlayer.GetNegativeButtonDown( action );
    }

    public bool GetButton(string action)
    {
        if(!CanReadInput()) { return false; }
        return _rewiredPlayer.GetButton(action);
    }

    public bool GetButtonShortUp( string action )
    {
        if ( !CanReadInput() ) { return false; }
        return _rewiredPlayer.GetButtonShortPressUp( action );
    }

    public bool GetButtonTimePressed(string action, float longPressTime)
    {
        if(!CanReadInput()) { return false; }
        // True only while the button has been held longer than longPressTime.
        return _rewiredPlayer.GetButtonTimePressed( action ) > longPressTime;
    }

    public float GetAxis(string action)
    {
        if(!CanReadInput()) { return 0f; }
        return _rewiredPlayer.GetAxis(action);
    }

    public float GetAxisRaw(string action)
    {
        if(!CanReadInput()) { return 0f; }
        return _rewiredPlayer.GetAxisRaw(action);
    }
}

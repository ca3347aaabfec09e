/*
 * Debug panel that lists each joystick of the first player. Each joystick gets an indicator for
 * vibration support and buttons to start a light rumble or stop it.
 */
using UnityEngine;

using Rewired;

public class Test_Rumble : MonoBehaviour {

    void OnGUI()
    {
        Player player = ReInput.players.GetPlayer(0);
        foreach(Joystick j in player.controllers.Joysticks)
        {
            GUILayout.Toggle(j.supportsVibration, "Rumble");

            if(GUILayout.Button("Start Rumble"))
            {
                j.SetVibration(0.1f, 0.1f);
            }

            if(GUILayout.Button("Stop Rumble"))
            {
                j.StopVibration();
            }
        }
    }

}

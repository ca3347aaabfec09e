/*
 * At Start it reads the monitor's supported resolutions and builds a matching list of their
 * ToString labels, one per entry, in the same order.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOptionsMenu : MonoBehaviour
{
    private List<string> availableResolutions;
    private List<int> refreshRates;
    private Resolution[] monitorResolutions;
    private int currentResolution;
    private int selectRefreshRate;

    //Audio
    private float currentVolume;

    //Graphics
    private int currentQuality;

    //Brightness
    private float currentBrightness;

	// Use this for initialization
	void Start ()
    {
        monitorResolutions = Screen.resolutions;
        availableResolutions = new List<string>();

        // Index i in availableResolutions labels monitorResolutions[i].
        foreach(Resolution resolution in monitorResolutions)
            availableResolutions.Add(resolution.ToString());
    }   

    private void UpdateRefreshRates()
    {
        
    }
}

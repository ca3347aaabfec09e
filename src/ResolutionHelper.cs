/*
 * Lists screen resolutions of at least 1024x720 with "W x H" display names, finds one by size and
 * applies the chosen settings. Init must run first, since both properties stay null until it fills
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResolutionHelper
{
    public Resolution[] availableResolutions
    {
        get;
        private set;
    }
    
    public List<string> resolutionNames {
        get;
        private set;
    }
    
    public int FindResolutionIndex( int width, int heigh)
    {
        for( int i = 0 ; i < availableResolutions.Length; i++) {
            Resolution res = availableResolutions[ i ];
            if ( res.width == width && res.height == heigh ) 
            {
                return i;
            }
        }
        
        // -1 means no kept resolution has that size, for example 800x600, which the filter drops.
        return -1;
    }
    
    public void ChangeResolution( int resolution)
    {
        // Only the refresh rate is taken from the chosen entry, read through
        // GameSettings.resolutionHelper, and a rate of 0 becomes 60. Width, height and fullscreen
        // come from GameSettings.
        int index = GameSettings.resolutionHelper.availableResolutions [ resolution ].refreshRate == 0 ? 60 : GameSettings.resolutionHelper.availableResolutions [ resolution ].refreshRate;
            
        // A fullscreen value of 0 means windowed, and any other value means fullscreen.
        Screen.SetResolution( GameSettings.resolutionWidth, GameSettings.resolutionHeight, GameSettings.fullscreen == 0? false : true, index );
        GameSettings.ShowHideCursor();
    }
    
    public void Init()
    {
        Resolution[] ress = Screen.resolutions;
        resolutionNames = new List<string>(ress.Length);

        // The names are built from this filtered array, so index i matches in both lists.
        availableResolutions =  Array.FindAll( ress, r=>r.width>= 1024 && r.height>= 720);

        for(int i = 0; i < availableResolutions.Length; i++) {
            Resolution res = availableResolutions[ i ];
            resolutionNames.Add( string.Format( "{0} x {1}", res.width, res.height ) );
        }
    }
}

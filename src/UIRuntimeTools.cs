/*
 * Shared UI helpers: a lazily built, cached 1x1 white texture and a rect covering the current
 * screen size.
 */
using UnityEngine;

public static class UIRuntimeTools
{

    static Texture2D _whiteTexture;

    public static Texture2D whiteTexture
    {
        get
        {
            // Unity's null check also catches a destroyed texture, which is then rebuilt.
            if (_whiteTexture == null)
            {
                _whiteTexture = new Texture2D(1, 1);
                _whiteTexture.SetPixel(0, 0, Color.white);
                _whiteTexture.Apply();
            }

            return _whiteTexture;
        }
    }

    public static Rect screenRect
    {
        get { return new Rect(0f, 0f, Screen.width, Screen.height); }
    }
}

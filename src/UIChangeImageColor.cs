/*
 * Sets the target graphic to enabledColor at start, and again on each enable while that graphic is
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChangeImageColor : MonoBehaviour 
{
    public Graphic graphic;
    public Color enabledColor;

    private void Start()
    {
        if(graphic)
        {
            graphic.color = enabledColor;
        }
    }

    private void OnEnable()
    {
        if(graphic && graphic.isActiveAndEnabled)
        {
            graphic.color = enabledColor;
        }
    }
}

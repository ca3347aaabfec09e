/*
 * Blinks the left arrow for a move of -1 and the right arrow for 1; any other value is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpinnerArrows : MonoBehaviour
{
    public UIBlinkColor leftArrow;
    public UIBlinkColor rightArrow;

    public void OnMove(int direction)
    {
        if (direction == -1)
        {
            this.leftArrow.TurnOn();
		}
		else if (direction == 1)
        {
            this.rightArrow.TurnOn();
		}
	}

}

/*
 * Puts a trap back in its starting state, its component enabled and its object active only when
 * startActive is set, on Start and on each re-enable.
 */
using UnityEngine;

public class ResetTrapOnEnable : MonoBehaviour
{
    public AbstractTrap target;
    public bool startActive = false;

    // Use this for initialization
    void Start ()
    {
        target.gameObject.SetActive(startActive);
        target.enabled = true;
	}

    void OnEnable()
    {
        if (target != null)
        {
            target.enabled = true;
            target.gameObject.SetActive(startActive);
        }
    }
}

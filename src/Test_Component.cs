/*
 * Empty component whose enable callback does nothing.
 */
using UnityEngine;

public class Test_Component : MonoBehaviour {

	void OnEnable()
    {

    }

}

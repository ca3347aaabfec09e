/*
 * Restores the first boat object as shown and the second as hidden.
 */
using UnityEngine;

public class BoatCinematicReset : MonoBehaviour {

    public GameObject boatAndata;
    public GameObject boatRitorno;

    public void Reset() {
        boatAndata.SetActive(true);
        boatRitorno.SetActive(false);       
    }

}

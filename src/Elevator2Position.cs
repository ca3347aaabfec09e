/*
 * Records an elevator's position in a named level variable and releases the characters from it.
 * startElevator switches off arianna's NavMeshAgent. stopElevator switches it back on and
 * unparents arianna. ElevatorIsDown writes true into the variable and ElevatorIsUp writes false;
 * both unparent teseo.
 */
using UnityEngine;
using UnityEngine.AI;

public class Elevator2Position : MonoBehaviour {
    public Arianna arianna;
    public GameObject teseo;
    public string varName;
    private VariantValue position;
	
	// Use this for initialization
	void Start () {
        position = GameController.instance.GetLevelVariable(varName);
        bool poss = position.BoolValue;
	}

    public void startElevator()
    {
        NavMeshAgent nma = arianna.GetComponent<NavMeshAgent>();
        // Stays off while the elevator moves; only stopElevator turns it back on.
        nma.enabled = false;
    }

    public void stopElevator()
    {
        NavMeshAgent nma = arianna.GetComponent<NavMeshAgent>();
        nma.enabled = true;
        arianna.gameObject.transform.SetParent(null);
    }

    public void ElevatorIsDown()
    {
        position.BoolValue = true;
        teseo.transform.SetParent(null);
    }

    public void ElevatorIsUp()
    {
        position.BoolValue = false;
        teseo.transform.SetParent(null);
    }
}

using UnityEngine;
using Newtonsoft.Json;
using Invector;

/// <summary>
/// Empty component with no behaviour yet.
/// </summary>
public class TestSerialization : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}
	
}

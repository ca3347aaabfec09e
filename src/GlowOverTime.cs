using UnityEngine;

public class GlowOverTime : MonoBehaviour {
    public float GlowStartStrenght;
    public float GlowEndStrenght;
    private float intensity;
    public float variationSpeed = 1f; //more speed is more slow variation

	// Update is called once per frame
	void Update () {

        // Lerp clamps t. With variationSpeed below 1 the end strength is never reached; above 1 it
        // is held at the end strength for part of each cycle.
        intensity = Mathf.Lerp(GlowStartStrenght, GlowEndStrenght, Mathf.PingPong(Time.time, variationSpeed));
        GetComponent<Renderer>().material.SetFloat("_MKGlowTexStrength", intensity);
    }
}

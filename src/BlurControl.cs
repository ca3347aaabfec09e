/*
 * Demo script that drives the _blurSizeXY float of this object's material from the Up and Down
 * input buttons, kept within 0 to 20, and shows the current value on screen. Holding a button
 * changes the value by Time.deltaTime each frame, so one second shifts it by 1.
 */
using UnityEngine;
					
public class BlurControl : MonoBehaviour 
{
	private float value;

	// Use this for initialization
	void Start()
	{
		value = 0f;
		this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( Input.GetButton("Up") )
		{
			value += Time.deltaTime;	
			if ( value > 20f ) value = 20f;
			this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
		}
		else
		if ( Input.GetButton("Down") )
		{
			value -= Time.deltaTime;
			value %= 20f;
			if ( value < 0f ) value = 0f;
			this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
		}	
	}
	
	void OnGUI()
	{
		GUI.TextArea( new Rect(10, 10, 200, 50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: " + value );
	}
}

using UnityEngine;

/// <summary>
/// Activates an object and sets a level bool while colliders carrying all the listed tags are
/// inside.
/// </summary>
[RequireComponent(typeof(Collider))]
public class checkCharacters : MonoBehaviour 
{	
	public string[] tagsToDetect;				// Detect Tags as signal of enter or exit
	public GameObject gameObjectToActivate;		// Activate GO when I have activate all tags in array
	public GameObject gameObjectToActivateOnExit;      // Activate GO when one charac will out
	VariantValue LevelVariableToSet = null;

	public string LevelVariableName = null;
	private int[] tagsInArea;					// Proof tags are in area (Trigger)
	private int checkAll;						// Search tags, respect at length
	
	private bool tagsAllinArea;					// Search tags, respect at content
	
	// Use this for initialization
	void Start () 
	{
		// Holds one slot per entry in tagsToDetect. A slot is 1 while a collider with that tag is
		// inside and 0 otherwise.
		tagsInArea = new int[tagsToDetect.Length];
		tagsAllinArea = false;
		checkAll = 0;
		this.ResetArray ();
		
		if(LevelVariableName != string.Empty)
			LevelVariableToSet = GameController.instance.GetLevelVariable(LevelVariableName);
		else
			LevelVariableToSet = null;
	}

	void ResetArray ()
	{
		for (int i=0; i<tagsInArea.Length; i++) 
		{
			tagsInArea[i] = 0;
		}
	}

	void OnEnterAction()
	{
		// checkAll starts from zero on each call. It counts up on occupied slots and down on empty
		// ones.
		checkAll = 0;
		for (int i=0; i<tagsInArea.Length; i++) 
		{
			if(tagsInArea[i] == 0)
			{
				if(checkAll > 0)
					checkAll--;
			}
			else if(tagsInArea[i] == 1)
			{
				checkAll++;
			}
		}

		// Each slot is counted only once per call, so reaching the full length requires every
		// slot to be 1 in the same pass.
		if(checkAll == tagsInArea.Length)
		{
			tagsAllinArea = true;
			checkAll = 0;
		}

		this.ActivateGameObject ();
		this.SetVariable();
	}

	void ActivateGameObject()
	{
		if (gameObjectToActivate != null)
		{
			gameObjectToActivate.SetActive(tagsAllinArea);
		}
	}
	
	void SetVariable()
	{
		if(LevelVariableToSet != null)
		{
			LevelVariableToSet.BoolValue = tagsAllinArea;
		}
	}

	void CheckTags (Collider other, int status)
	{
		for (int i=0; i<tagsInArea.Length; i++)
		{
			if (other.gameObject.CompareTag (tagsToDetect [i]))
			{
				tagsInArea[i] = status;
			}
		}
	}

	public bool checkCharactersInArea()
	{
		return tagsAllinArea;
	}
	
	void OnTriggerEnter(Collider other)  
	{
        if (!isActiveAndEnabled)
            return;
        
		CheckTags (other, 1);

		if (gameObjectToActivateOnExit != null)
		{
			gameObjectToActivateOnExit.SetActive(false);
		}
		OnEnterAction ();
	}
	
	void OnTriggerExit(Collider other)  
	{
        if (!isActiveAndEnabled)
            return;
        
		CheckTags (other, 0);
		// Any exit clears the flag before the slots are recounted, so the object and variable turn
		// off when any collider leaves.
		tagsAllinArea = false;
		if (gameObjectToActivateOnExit != null)
		{
			gameObjectToActivateOnExit.SetActive(true);
		}
		OnEnterAction ();
	}
}

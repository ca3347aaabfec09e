/*
 * Turns toActivate on when CheckGiant reads the LastGiant level variable as exactly 3; any other
 * value changes nothing.
 */
using UnityEngine;

public class DropMiniBoss : MonoBehaviour 
{
	int LastGiant ;
	public GameObject toActivate;
	
	public void CheckGiant(){
		LastGiant = GameController.instance.GetLevelVariable("LastGiant").IntValue;
		
		if(LastGiant == 3)
			toActivate.SetActive(true);
	}
	
}

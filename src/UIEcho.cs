/*
 * Shows one icon per echo level variable, GameConstants.ECHOES entries 0 to 3, and lights the
 * border when all four are set, on Start and on each later enable so a reopened panel reflects
 * current level state.
 */
using UnityEngine;

public class UIEcho : MonoBehaviour {
	public GameObject echo1_ico;
	public GameObject echo2_ico;
	public GameObject echo3_ico;
	public GameObject echo4_ico;
	public GameObject border;

	/// <summary>
	/// Nothing runs without a GameController instance, so the icons keep their scene state.
	/// </summary>
	private void Start() {
		if (GameController.instance != null)
		{
			VariantValue echo_1 = GameController.instance.GetLevelVariable(GameConstants.ECHOES[0]);
			echo1_ico.SetActive(echo_1.BoolValue);
			VariantValue echo_2 = GameController.instance.GetLevelVariable(GameConstants.ECHOES[1]);
			echo2_ico.SetActive(echo_2.BoolValue);
			VariantValue echo_3 = GameController.instance.GetLevelVariable(GameConstants.ECHOES[2]);
			echo3_ico.SetActive(echo_3.BoolValue);
			VariantValue echo_4 = GameController.instance.GetLevelVariable(GameConstants.ECHOES[3]);
			echo4_ico.SetActive(echo_4.BoolValue);

			// The border is only ever switched on by this class, and only when all four echoes are
			// true.
			if (echo_1.BoolValue && echo_2.BoolValue && echo_3.BoolValue && echo_4.BoolValue) {
				border.SetActive(true);
			}

		}
	}

	private void OnEnable()
	{
		if (isActiveAndEnabled)
		{
			if (GameController.instance != null)
			{
				// Same refresh as Start, repeated so values changed while disabled show when the
				// panel returns.
				VariantValue echo_1 = GameController.instance.GetLevelVariable(GameConstants.ECHOES[0]);
				echo1_ico.SetActive(echo_1.BoolValue);
				VariantValue echo_2 = GameController.instance.GetLevelVariable(GameConstants.ECHOES[1]);
				echo2_ico.SetActive(echo_2.BoolValue);
				VariantValue echo_3 = GameController.instance.GetLevelVariable(GameConstants.ECHOES[2]);
				echo3_ico.SetActive(echo_3.BoolValue);
				VariantValue echo_4 = GameController.instance.GetLevelVariable(GameConstants.ECHOES[3]);
				echo4_ico.SetActive(echo_4.BoolValue);

				if (echo_1.BoolValue && echo_2.BoolValue && echo_3.BoolValue && echo_4.BoolValue) {
					border.SetActive(true);
				}
			}
		}
	}
}

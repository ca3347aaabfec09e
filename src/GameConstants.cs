/*
 * Holds fixed values shared across the game. Integer codes cover modes, limits, character states
 * and scene numbers, and string arrays name echoes, powers and language codes. A nested helper
 * maps a two-letter language code to Unity's SystemLanguage.
 */
using UnityEngine;

public static class GameConstants
{
	public const int NORMAL_MODE = 1;
	public const int NIGHTMARE_MODE = 2;

	public const int NUM_SAVE_SLOTS = 3;

	public const int MAX_PLAYER_HP_SLOTS = 25;
	public const int MAX_PLAYER_RUNES = 20;
	public const int MAX_PLAYER_SCROLLS = 20;
	public const int MEDALLION_START_SLOTS = 3;
	public const int MEDALLION_MAX_SLOTS = 10;

	public const int ARIANNA_NORMAL = 0;
	public const int ARIANNA_JAILED = 1;
	public const int ARIANNA_LIFELESS = 2;

	public const int LVL_LOADER = 0;
	public const int LVL_MAINMENU = 1;
	public const int LVL_INTRO = 2;
	public const int LVL_GAME = 3;
	public const int LVL_FINAL = 4;
	public const int LVL_FINAL_ALLECHOES = 5;
	public const int LVL_FINAL_DEAD = 6;
	public const int LVL_NIGHTMARE = 7;

	public const int MAX_FRAGMENTS = 100;

	public const int MIN_RES_WIDTH = 1024;
	public const int MIN_RES_HEIGHT = 720;

	public static readonly string[] ECHOES = { "Echo1", "Echo2", "Echo3", "Echo4" };
	public static readonly string[] POWERS = { "STELE_CRITICAL", "STELE_STUN", "STELE_DOWN", "STELE_BLEEDING", "STELE_VORPAL" };

	/// <summary>
	/// Each code listed here has a matching case in IsoToSystemLanguage.Convert.
	/// </summary>
	public static readonly string[] SupportedLanguages = { "EN", "IT", "FR", "DE", "ES", "RU", "ZH", "PT", "HU" };

	public static class IsoToSystemLanguage
	{
		private static System.Collections.Generic.Dictionary<string, int> md = null;

		/// <summary>
		/// Matching is case-sensitive, so "en" or an unlisted code returns Unknown. A null string
		/// also reaches default, because a switch on null matches no constant case.
		/// </summary>
		public static UnityEngine.SystemLanguage Convert(string iso)
		{
			switch (iso)
			{
				case "EN": return UnityEngine.SystemLanguage.English;
				case "IT": return UnityEngine.SystemLanguage.Italian;
				case "FR": return UnityEngine.SystemLanguage.French;
				case "ES": return UnityEngine.SystemLanguage.Spanish;
				case "DE": return UnityEngine.SystemLanguage.German;
				case "RU": return UnityEngine.SystemLanguage.Russian;
				case "ZH": return UnityEngine.SystemLanguage.ChineseSimplified;
				case "PT": return UnityEngine.SystemLanguage.Portuguese;
				case "HU": return UnityEngine.SystemLanguage.Hungarian;
				default: return UnityEngine.SystemLanguage.Unknown;
			}
		}
	}
}

/*
 * Holds per-rune bonus values for critical hit, stun, knockdown, vorpal and bleeding, created as
 * an editor asset.
 */
using UnityEngine;

[System.Serializable]
public class AriannaRune
{
  public string rune;
  public int criticalHit;
  public int stun;
  public int knockdown;
  public int vorpal;
  public int bleeding;
}

[CreateAssetMenu(menuName = "FallOfLight/AriannaPowers")]
public class AriannaAbilities : ScriptableObject
{
  public AriannaRune[] runeTypes;
}

using UnityEngine;

/// <summary>
/// Table asset of integer recoil values indexed by attack and defense.
/// </summary>
[CreateAssetMenu(menuName = "FallOfLight/AI/RecoilReaction")]
public class RecoilReaction : AttackDefenseReaction<int>
{

}

/*
 * Editor-created asset of float values that adds nothing to AttackDefenseReaction<float>.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "FallOfLight/AI/DefenseRatio")]
public class DefenseRatio : AttackDefenseReaction<float> 
{

}

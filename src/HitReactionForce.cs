/*
 * Editor-created asset of integer values that adds nothing to AttackDefenseReaction<int>.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "FallOfLight/AI/HitReactionForce")]
public class HitReactionForce : AttackDefenseReaction<int>
{

}

/*
 * A single test used by AICheckBlock. Check picks one comparison by type, each a "less than or
 * equal to value" test, and XORs the result with invert.
 */
using System;
using Invector;
using UnityEngine;

namespace AI
{
    [Serializable]
    public class AICondition
    {
        public enum ConditionType
        {
            PlayerHp,
            PlayerDistance,
            Hp
        }

        public ConditionType type;
        public float value;
        public bool invert;

        /// <summary>
        /// Example: type Hp with value 30 and agent health 25 gives true; with invert set it gives
        /// false.
        /// </summary>
        public bool Check(AIBehavior behavior)
        {
            bool result = false;
            if (type == ConditionType.Hp)
            {
                result = CheckHp(behavior);

            }
            else if (type == ConditionType.PlayerHp)
            {
                result = CheckPlayerHp(behavior);

            }
            else if (type == ConditionType.PlayerDistance)
            {
                result = CheckPlayerDistance(behavior);

            }

            return result ^ invert;
        }



        public bool CheckPlayerHp(AIBehavior behavior)
        {
            vCharacter player = behavior.context.agentAI.GetTargetCharacter();
            // A missing target counts as false before inversion, so an inverted PlayerHp condition
            // passes when there is no target.
            if (player == null) return false;

            return (player.currentHealth <= value);

        }

        public bool CheckPlayerDistance(AIBehavior behavior)
        {
            // Uses the target distance already stored on the context.
            return behavior.context.targetDistance <= value;
        }

        public bool CheckHp(AIBehavior behavior)
        {
            return behavior.context.agentAI.currentHealth <= value;
        }

    }


}

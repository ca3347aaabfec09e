/*
 * Runs one agent's AI as a graph of AIAction nodes taken from the pattern's root. Init stores the
 * context and pattern and must come before OnStart, because resetting state writes into that
 * context. Each Behave call adds the frame time to stateTimer and asks the current action for its
 * successor. On a change, the old action gets OnEnd, stateTimer and ATK_ID return to zero, and the
 * new action gets OnStart. Pause, the enabled flag and the context's agentAI.actions flag all skip
 * Behave.
 */
using UnityEngine;

namespace AI
{
	[System.Serializable]
	public class AIBehavior
	{
        [SerializeField] AIPattern pattern;
		public AgentAIContext context;

		public bool enabled = true;

		private AIAction currentAction;

		private AIAction root;

		private bool paused;

		public void Init(AgentAIContext context)
		{
			this.context = context;

			SetPattern(pattern);
		}

		public void SetPattern(AIPattern newPattern)
        {
            if (newPattern != null)
            {
                pattern = newPattern;
                root = newPattern.rootNode;
            }
        }

		public void OnStart()
		{
			InitContextState();

			// Starts only with a pattern holding actions and a root node; otherwise currentAction
			// stays null and Behave does nothing.
			if (pattern.actions.Count > 0 && root != null)
			{
				InitContextState();
				currentAction = root;
				currentAction.OnStart(this);
			}
			else
				currentAction = null;
		}

		public void OnEnd()
		{
			currentAction = null;
			paused = false;
		}

		public void Pause()
		{
			paused = true;
		}

		public void Resume()
		{
			paused = false;
		}

		public void EndCurrentAction()
		{
			if (currentAction != null)
			{
				AIAction hand = currentAction.OnInterrupt(this);
				// Returning the same action from OnInterrupt ignores the interrupt, so the action
				// keeps running with its timer intact.
				if (!ReferenceEquals(hand, currentAction))
				{
					currentAction.OnEnd(this);
					InitContextState();
					currentAction = hand;
					currentAction.OnStart(this);
				}
			}
		}

		public void Behave(AgentAIContext context)
		{
			if (!enabled || paused || context.agentAI.actions)
				return;

			if (currentAction != null)
			{
				float dt = context.deltaTime;
				context.stateTimer += dt;
				AIAction newAction = currentAction.OnUpdate(this, dt);
				// A null result sends control back to the root, so the pattern loops rather than
				// stopping.
				if (newAction == null)
					newAction = root;
				if (!ReferenceEquals(newAction, currentAction))
				{
					currentAction.OnEnd(this);
					InitContextState();
					currentAction = newAction;
					currentAction.OnStart(this);
				}
			}
		}

		private void InitContextState()
		{
			context.stateTimer = 0.0f;
			context.ATK_ID = 0;
		}
	}
}

/*
 * Keeps one static record of the AIAction node being played and its elapsed time. Play creates the
 * record, Stop drops it, and while it is null every node call is ignored. NormalizedTime divides
 * the elapsed time by the node's MaxTime.
 */
using UnityEngine;

namespace AI
{
	public class AICanvasRTState
	{
		public AIAction current;
		public float stateTime;
	}

	public static class AICanvasRT
	{
		static AICanvasRTState state;

		public static void Play()
		{
			if (state == null)
			{
				state = new AICanvasRTState();
			}
		}

		public static void Stop()
		{
			state = null;
		}

		public static bool IsCurrent(AIAction action)
		{
			return state != null && state.current == action;
		}

		public static float NormalizedTime()
		{
			if (state == null)
			{
				return 0.0f;
			}

			float maxTime = state.current.MaxTime;
			float stateTime = state.stateTime;
			// With no MaxTime the fractional part is returned, so 2.3 seconds gives 0.3 and the
			// value repeats every second.
			if (maxTime == 0.0f)
			{
				return stateTime - Mathf.FloorToInt(stateTime);
			}
			return stateTime / maxTime;
		}

		public static void EnterNode(AIAction node)
		{
			if (state != null)
			{
				state.current = node;
				state.stateTime = 0.0f;
			}
		}

		public static void ExitNode(AIAction node)
		{
			if (state != null)
			{
				state.current = null;
				state.stateTime = 0.0f;
			}
		}

		public static void NodeUpdate(AIAction node, float time)
		{
			if (state != null)
			{
				state.current = node;
				state.stateTime = time;
			}
		}
	}
}

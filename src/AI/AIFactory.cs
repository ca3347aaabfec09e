/*
 * Builds a name-to-type table of every concrete AIAction subclass in loaded assemblies whose full
 * name contains "Assembly". This runs once at load through RuntimeInitializeOnLoadMethod. Create
 * looks a type up by its short class name and builds it through AIActionFactory.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace AI
{
	public static class AIFactory
	{
		static Dictionary<string, System.Type> actions;

		[RuntimeInitializeOnLoadMethod]
		public static void Init()
		{
			if (actions == null)
			{
				actions = new Dictionary<string, System.Type>();
				Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
				for (int i = 0; i < assemblies.Length; ++i)
				{
					if (assemblies[i].FullName.Contains("Assembly"))
					{
						System.Type[] types = assemblies[i].GetTypes();
						foreach (System.Type type in types)
						{
							if (type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(AIAction)))
							{
								// Keyed by the short type name, so two subclasses with the same
								// name in different namespaces make Add throw.
								actions.Add(type.Name, type);
							}
						}
					}
				}
			}
		}

		public static Dictionary<string, System.Type>.ValueCollection Actions
		{
			get { return actions?.Values; } // safe dereference
		}

		public static AIAction Create(string actionID)
		{
			// An unknown ID throws KeyNotFoundException from the indexer.
			System.Type type = actions[actionID];
			return AIActionFactory.Create(type);
		}
	}
}

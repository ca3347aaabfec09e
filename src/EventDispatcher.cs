/*
 * Routes game-wide events through one scene instance. Awake stores the instance statically and
 * collects its inspector-assigned UnityEvents. The static AddListener, RemoveListener and Notify
 * calls look an event up by GameEvent value and forward to it. Before Awake, or after that
 * instance is destroyed, all three static calls do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventDispatcher : MonoBehaviour
{
	public UnityEvent OpenInventory;
	public UnityEvent ChangedWeapon;
	public UnityEvent PlayerDeath;
	public UnityEvent AriannaDead;
	public UnityEvent AriannaJailed;
	public UnityEvent AriannaFree;
	public UnityEvent Respawn;
	public UnityEvent DementorsSpawned;
	private List<UnityEvent> m_events;
	private static EventDispatcher s_instance;
	public static EventDispatcher current
	{
		get
		{
			return s_instance;
		}
	}

	public static void Notify(GameEvent eventType)
	{
		if (s_instance != null)
			s_instance._Notify(eventType);
	}

	public static void AddListener(GameEvent eventType, UnityAction eventHandler)
	{
		if (s_instance != null)
			s_instance._AddListener(eventType, eventHandler);
	}

	public static void RemoveListener(GameEvent eventType, UnityAction eventHandler)
	{
		if (s_instance != null)
			s_instance._RemoveListener(eventType, eventHandler);
	}

	private void Awake()
	{
		s_instance = this;
		m_events = new List<UnityEvent>(16);
		// The list position is the GameEvent value cast to int, so this add order must match the
		// enum's integer values; for example, value 2 selects PlayerDeath.
		m_events.Add(OpenInventory);
		m_events.Add(ChangedWeapon);
		m_events.Add(PlayerDeath);
		m_events.Add(AriannaDead);
		m_events.Add(AriannaJailed);
		m_events.Add(AriannaFree);
		m_events.Add(Respawn);
		m_events.Add(DementorsSpawned);
	}

	private void OnDestroy()
	{
		// The static reference is cleared only while it still points here. Destroying an older
		// dispatcher therefore leaves a newer one that replaced it in Awake registered.
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	private UnityEvent FindEvent(GameEvent eventType)
	{
		return m_events[(int)eventType];
	}

	private void _AddListener(GameEvent eventType, UnityAction eventHandler)
	{
		UnityEvent e = FindEvent(eventType);

		//If event exists, add passed function
		if(e != null)
			e.AddListener(eventHandler);
	}

	private void _RemoveListener(GameEvent eventType, UnityAction eventHandler)
	{
		UnityEvent e = FindEvent(eventType);

		//If event exists, remove passed function
		if(e != null)
			e.RemoveListener(eventHandler);
	}

	private void _Notify(GameEvent eventType)
	{
		UnityEvent e = FindEvent(eventType);

		//If event exists, invoke it
		if(e != null)
			e.Invoke();
	}
}

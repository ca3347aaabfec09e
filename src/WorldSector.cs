/*
 * Holds one sector's enemies, lights, audio sources, campfires, checkpoints, respawnables,
 * pickables and save objects, filled by a recursive walk of its hierarchy. It switches the sector
 * on and off and registers these objects with the light, audio and AI managers. Save objects and
 * pickables are saved or restored only while the object is active.
 */
using System.Collections.Generic;
using UnityEngine;


public class WorldSector : MonoBehaviour {
	public Bounds bounds;
	public bool onlyLightTag = false;

	public List<Enemy> enemies = new List<Enemy>(16);
	public List<AudioSource> sources = new List<AudioSource>(16);
	public List<Campfire> campfires = new List<Campfire>(1024);
	public List<Light> lights = new List<Light>(128);
	public List<RespawnPoint> checkpoints = new List<RespawnPoint>(5);
	public List<Respawnable> respawnables = new List<Respawnable>(32);
	public List<PickableObject> pickables = new List<PickableObject>(32);
	public List<SaveObject> saveables = new List<SaveObject>(128);

	/// <summary>
	/// Only Awake clears this flag, so after one successful restore, later calls skip loading.
	/// </summary>
	private bool isInitialized = false;
	
	void Awake()
	{
		isInitialized = false;
	}
	
	public void SetActive()
	{
		gameObject.SetActive(true);

		for (int i = 0, c = enemies.Count; i < c; ++i)
		{
			enemies[i].OnSectorEnable();
		}
		
		LightsourceManager.instance.RegisterLightSources(lights);
		AudioManager.RegisterSectorSources(sources);
		AIDirector.RegisterEnemies(enemies);
	}

	public void RestoreSaveObjectsAndPickables()
	{
		// If the object is inactive, nothing loads and the flag stays false, so a later call made
		// while it is active still restores.
		if (!isInitialized && gameObject.activeSelf)
		{
			for (int i = 0, c = saveables.Count; i < c; ++i)
			{
				saveables[i].Load();
			}
			
			for (int i = 0, c = pickables.Count; i < c; ++i)
			{
				pickables[i].Load();
			}

			isInitialized = true;
		}
	}
	
	public void UpdateSaveObjectsAndPickables()
	{
		if (gameObject.activeSelf)
		{	
			for (int i = 0, c = saveables.Count; i < c; ++i)
			{
				saveables[i].SaveWithContext();
			}
			
			for (int i = 0, c = pickables.Count; i < c; ++i)
			{
				pickables[i].Save();
			}
		}
	}
	
	public void ScheduleEnemyForRespawn()
	{
		foreach (Enemy agent in enemies)
		{
			// Every enemy that is respawnable or still alive respawns, so only dead enemies that
			// are not respawnable are skipped.
			if (agent.respawnable || !agent.IsDead())
			{
				agent.OnRespawn();
			}
		}
	}
	
	public void SetInactive()
	{
		// Runs in the reverse order of SetActive: enemies are notified and unregistered before the
		// object is deactivated.
		for (int i = 0, c = enemies.Count; i < c; ++i)
		{
			enemies[i].OnSectorDisable();
		}
		
		AIDirector.UnRegisterEnemies(enemies);

		gameObject.SetActive(false);
	}
	
	public void UpdateBounds()
	{
		// The bounds start as a zero-size box at the world origin, and each renderer's world
		// bounds are merged into it.
		bounds = new Bounds();
		_UpdateBounds(transform);
	}

	public void UpdateChildrens()
	{
		enemies.Clear();
		sources.Clear();
		campfires.Clear();
		pickables.Clear();
		lights.Clear();
		checkpoints.Clear();
		respawnables.Clear();
		saveables.Clear();

		_UpdateChildrens(transform);
	}

	public void UpdateEnemies()
	{
		enemies.Clear();

		// Only direct children of an Enemies child are read. A missing container gives a null
		// reference, and a child without an Enemy adds a null entry.
		Transform enemiesContainer = transform.Find("Enemies");
		for(int i = 0; i < enemiesContainer.childCount; ++i)
		{
			enemies.Add(enemiesContainer.GetChild(i).GetComponent<Enemy>());
		}
	}
		
	private void _UpdateBounds(Transform childTransform)
	{
		Renderer renderer = childTransform.GetComponent<Renderer>();
		if (renderer != null)
		{
			bounds.Encapsulate(renderer.bounds);
		}
		
		for (int i = 0; i < childTransform.childCount; ++i)
		{
			_UpdateBounds(childTransform.GetChild(i));
		}
	}

	private void _UpdateChildrens(Transform childTransform)
	{
		{
			SaveObject saveable = childTransform.GetComponent<SaveObject>();

			if (saveable)
			{
				saveables.Add(saveable);
			}
		}

		// An enemy's own SaveObject is already collected, but nothing below the enemy is scanned.
		// DestructableItem subtrees are cut off the same way.
		if ( childTransform.CompareTag("Enemy") )
		{
			enemies.Add (childTransform.GetComponent<Enemy> ());
			return;
		}
		
		if (childTransform.CompareTag("DestructableItem"))
		{
			return;
		}

		if (childTransform.GetComponent<RespawnPoint>())
		{
			checkpoints.Add(childTransform.GetComponent<RespawnPoint>());
		}
		
		{
			Campfire campfire = childTransform.GetComponent<Campfire>();
			if (campfire != null)
			{
				campfires.Add(campfire);
			}
		}
		
		{
			PickableObject pickable = childTransform.GetComponent<PickableObject>();
			if (pickable)
			{
				pickables.Add(pickable);
			}
		}
		
		{
			Light light = childTransform.GetComponent<Light>();

			if (light != null && light.shadows != LightShadows.None)
			{
				// A light must cast shadows, and when onlyLightTag is set it must also carry the
				// Light tag.
				if (!onlyLightTag || light.CompareTag("Light"))
				{
					lights.Add(light);
				}
			}
		}
		
		{
			Respawnable respawnable = childTransform.GetComponent<Respawnable>();
			if (respawnable != null)
			{
				respawnables.Add(respawnable);
			}
		}
		
		{
			AudioSource source = childTransform.GetComponent<AudioSource>();
			// Unlike WorldChunkData, there is no spatial blend test here, and sources tagged
			// IGNORE_SOURCE are excluded instead.
			if (source != null && !source.CompareTag("IGNORE_SOURCE") && source.playOnAwake && source.clip != null && source.loop)
			{
				sources.Add(source);
			}
		}
		
		for (int i = 0; i < childTransform.childCount; ++i)
		{
			_UpdateChildrens(childTransform.GetChild(i));
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		// Draws the computed bounds in the editor as a cyan wire box.
		Gizmos.DrawWireCube(bounds.center, bounds.size);
	}
}

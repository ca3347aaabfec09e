/*
 * Spreads enemy AI ticking across frames using two time-ordered heaps: a far tier ticked every
 * farGroupInterval seconds and a near tier every nearGroupInterval, each capped at a per-frame
 * count. Update runs LoadBalanceTick, which ticks due enemies, reschedules them and moves them
 * between tiers by target distance. LateUpdate then calls PostUpdate on everything ticked that
 * frame and returns reactivated enemies to the far heap. Registering, unregistering or respawning
 * rebuilds the whole schedule through RescheduleAI. The static instance is set on enable and
 * cleared on disable.
 */
using System.Collections.Generic;
using UnityEngine;
public class AIDirector : MonoBehaviour
{
  public int farMaxPerFrame = 20;
  public int nearMaxPerFrame = 30;
  public float farGroupInterval = 0.1f;
  public float nearGroupInterval = 0.033333335f;
  public float farDistance = 60f;
  public float nearDistance = 40f;

  private List<Enemy> enemies;
  private List<Enemy> allEnemies;
  
  private BinaryHeap<Enemy> farEnemies;
  private BinaryHeap<Enemy> nearEnemies;
  /// <summary>
  /// Tier changes found during the balance passes; they are applied only after both passes finish.
  /// </summary>
  private List<Enemy> moveToNear;
  private List<Enemy> moveToFar;
  private List<Enemy> updateThisFrame;
  /// <summary>
  /// Enemies dropped from the heaps because their GameObject was inactive; LateUpdateTick re-queues
  /// each one once it is active again.
  /// </summary>
  private List<Enemy> inactives;
  
  private const int ENEMY_CACHE_SIZE = 1024;
  [Header("Debug")]
  public bool debugMode;
  public Texture bleedingIcon;
  private static AIDirector instance;
  private int updatesLastFrame;
  private float lastUpdateTick;

  private void Awake()
  {
    allEnemies = new List<Enemy>(ENEMY_CACHE_SIZE);
    enemies = new List<Enemy>(ENEMY_CACHE_SIZE);
    farEnemies = new BinaryHeap<Enemy>(ENEMY_CACHE_SIZE, default(EnemyComparer));
    nearEnemies = new BinaryHeap<Enemy>(ENEMY_CACHE_SIZE, default(EnemyComparer));
    inactives = new List<Enemy>(ENEMY_CACHE_SIZE);
    updateThisFrame = new List<Enemy>(ENEMY_CACHE_SIZE);
    moveToNear = new List<Enemy>(ENEMY_CACHE_SIZE);
    moveToFar = new List<Enemy>(ENEMY_CACHE_SIZE);
  }

  private void Start()
  {
    CacheEnemies();
  }

  private void OnDisable()
  {
    if (enemies != null)
    {
      foreach (Enemy enemy in enemies)
      {
        enemy.manualUpdate = false;
      }
    }
    instance = null;
  }

  private void OnEnable()
  {
    instance = this;
    if (enemies != null)
    {
      foreach (Enemy enemy in enemies)
      {
        enemy.manualUpdate = true;
      }
    }
  }

  public static List<Enemy> AllEnemies
  {
    get
    {
      if (instance != null)
      {
        return instance.enemies;
      }
      return null;
    }
  }

  public static void OnRespawn()
  {
    if (instance != null)
    {
      instance.RescheduleAI();
    }
  }

  private void CacheEnemies()
  {
    if (GameService.worldStreamer == null)
    {
      Enemy[] enemyArray = FindObjectsOfType<Enemy>();
      foreach (Enemy item in enemyArray)
      {
        enemies.Add(item);
      }
    }
    else
    {
      List<WorldChunk> sectors = GameService.worldStreamer.sectors;
      foreach (WorldChunk worldChunk in sectors)
      {
        foreach (Enemy enemy in worldChunk.sector.enemies)
        {
          allEnemies.Add(enemy);
        }
      }
    }
  }

  /// <summary>
  /// Rebuilds the schedule from scratch: the near heap is emptied, so every active enemy restarts
  /// in the far tier, due at once, and only moves near after a far tick sees it within
  /// nearDistance.
  /// </summary>
  public void RescheduleAI()
  {
    lastUpdateTick = Time.time;
    moveToFar.Clear();
    moveToNear.Clear();
    farEnemies.Clear();
    inactives.Clear();
    nearEnemies.Clear();
    updateThisFrame.Clear();
    foreach (Enemy enemy in enemies)
    {
      // Respawn runs before the active check, so the check sees the enemy's state after
      // respawning.
      if (enemy.shouldRespawn)
      {
        enemy.RespawnEnemy();
      }
      if (enemy.isActiveAndEnabled)
      {
        enemy.lastUpdate = lastUpdateTick;
        enemy.nextUpdate = lastUpdateTick;
        farEnemies.Add(enemy);
        enemy.manualUpdate = true;
      }
      else
      {
        inactives.Add(enemy);
      }
    }
  }

  public void Update()
  {
    LoadBalanceTick();
  }

  public void LateUpdate()
  {
    LateUpdateTick();
  }

  /// <summary>
  /// Needs an enabled director, because a null instance throws here; matching uses List.Contains,
  /// so the cost grows with both list sizes.
  /// </summary>
  public static void UnRegisterEnemies(List<Enemy> enemyList)
  {
    instance.enemies.RemoveAll(enemyList.Contains);
    instance.RescheduleAI();
  }

  public static void RegisterEnemies(List<Enemy> enemyList)
  {
    for (int index = 0; index < enemyList.Count; ++index)
    {
      // New enemies start at LOD 1, the level used by the far tier, where RescheduleAI places
      // them.
      enemyList[index].SetLod(1);
    }
    instance.enemies.AddRange(enemyList);
    instance.RescheduleAI();
  }

  public void LateUpdateTick()
  {
    for (int index = 0; index < updateThisFrame.Count; ++index)
    {
      updateThisFrame[index].PostUpdate();
    }
    updateThisFrame.Clear();
    // The index advances only when nothing is removed, because RemoveAt shifts the next item into
    // the current slot.
    int inactiveIndex = 0;
    while (inactiveIndex < inactives.Count)
    {
      if (!inactives[inactiveIndex].gameObject.activeInHierarchy)
      {
        ++inactiveIndex;
      }
      else
      {
        inactives[inactiveIndex].lastUpdate = lastUpdateTick;
        inactives[inactiveIndex].nextUpdate = lastUpdateTick;
        farEnemies.Add(inactives[inactiveIndex]);
        inactives.RemoveAt(inactiveIndex);
      }
    }
  }

  public void LoadBalanceTick()
  {
    lastUpdateTick = Time.time;
    updatesLastFrame = 0;
    BalanceFar(farEnemies, lastUpdateTick, farMaxPerFrame);
    BalanceNear(nearEnemies, lastUpdateTick, nearMaxPerFrame);
    // Moved enemies switch LOD here: 0 when they join the near heap and 1 when they join the far
    // heap.
    for (int index = moveToNear.Count - 1; index >= 0; --index)
    {
      nearEnemies.Add(moveToNear[index]);
      moveToNear[index].SetLod(0);
    }
    for (int index = moveToFar.Count - 1; index >= 0; --index)
    {
      farEnemies.Add(moveToFar[index]);
      moveToFar[index].SetLod(1);
    }
    moveToNear.Clear();
    moveToFar.Clear();
  }

  private void BalanceFar(BinaryHeap<Enemy> queue, float time, int maxPerFrame)
  {
    if (!queue.hasNext)
    {
      return;
    }
    int count = 0;
    // The loop ends when maxPerFrame active enemies have ticked, the top entry is not yet due, or
    // the heap empties; inactive entries are dropped without using the budget.
    for (Enemy peek = queue.Peek(); count < maxPerFrame && peek.nextUpdate <= time; peek = queue.Peek())
    {
      if (peek.gameObject.activeInHierarchy)
      {
        ++count;
        // Example: lastUpdate 1.00 and time 1.12 give Tick(0.12), then nextUpdate 1.22 with the
        // default 0.1 interval.
        float delta = time - peek.lastUpdate;
        peek.Tick(delta);
        peek.lastUpdate = time;
        peek.nextUpdate = time + farGroupInterval;
        if (peek.context.targetDistance < nearDistance)
        {
          queue.Remove();
          moveToNear.Add(peek);
        }
        else
        {
          // The root's key just grew, so sifting it down restores heap order before the next Peek.
          queue.ReheapifyDownFrom(0);
        }
        updateThisFrame.Add(peek);
      }
      else
      {
        queue.Remove();
        inactives.Add(peek);
      }
      if (!queue.hasNext)
      {
        break;
      }
    }
    updatesLastFrame += count;
  }

  private void BalanceNear(BinaryHeap<Enemy> queue, float time, int maxPerFrame)
  {
    if (!queue.hasNext)
    {
      return;
    }
    int count = 0;
    for (Enemy peek = queue.Peek(); count < maxPerFrame && peek.nextUpdate <= time; peek = queue.Peek())
    {
      if (peek.gameObject.activeInHierarchy)
      {
        ++count;
        float delta = time - peek.lastUpdate;
        peek.Tick(delta);
        peek.lastUpdate = time;
        peek.nextUpdate = time + nearGroupInterval;
        // Hysteresis: enemies go far to near below nearDistance (40) and near to far only above
        // farDistance (60) when not chasing, so an enemy at 50 stays in its current tier.
        if (peek.context.targetDistance > farDistance && !peek.context.chasingTarget)
        {
          queue.Remove();
          moveToFar.Add(peek);
        }
        else
        {
          queue.ReheapifyDownFrom(0);
        }
        updateThisFrame.Add(peek);
      }
      else
      {
        queue.Remove();
        inactives.Add(peek);
      }
      if (!queue.hasNext)
      {
        break;
      }
    }
    updatesLastFrame += count;
  }

  public static void RespawnAllEnemies()
  {
    if (GameService.worldStreamer != null)
    {
      for (int index = 0; index < GameService.worldStreamer.sectors.Count; ++index)
      {
        GameService.worldStreamer.sectors[index].sector.ScheduleEnemyForRespawn();
      }
    }
    else
    {
      foreach (Enemy enemy in instance.enemies)
      {
        // Dead enemies that are not respawnable are skipped, while living ones respawn either way.
        if (enemy.respawnable || !enemy.IsDead())
        {
          enemy.OnRespawn();
        }
      }
    }
  }

  /// <summary>
  /// Reverses nextUpdate order: with x due at 1.0 and y at 2.0, Compare(x, y) returns 1.
  /// </summary>
  private struct EnemyComparer : IComparer<Enemy>
  {
    public int Compare(Enemy x, Enemy y)
    {
      return y.nextUpdate.CompareTo(x.nextUpdate);
    }
  }
}

/*
 * Single stats component that holds the definition asset, a lazily built local copy of the user's
 * values and an IStatProvider chosen by PlatformFactory. UpdateStat sets the local value and
 * pushes it to the provider by name. SyncGameStats pulls every stat back from the provider. Both
 * use the same index into statsCollection.stats and the local list, which lines up because
 * UserStatistics copies the definitions in order.
 */
using UnityEngine;


public class StatsManager : MonoBehaviour
{
    public StatsCollection statsCollection;

    public bool statsReceived { get; private set; }   
   
    public bool statsValid { get; private set; }

    /// Callback for when stats were received from Steam
    public void OnStatsReceived()
    {
        SyncGameStats();
    }

    /// Callback for when stats were successfully stored on Steam
    public void OnStatsUpdated()
    {
        SyncGameStats();
    }          

    public IStatProvider statProvider { get; set; }

    /// Awake
    private void Awake()
    {
        // Those objects never change
        if (GameService.statsManager != null)
        {
            // A second instance destroys itself, so the first keeps its provider and values.
            Destroy(this.gameObject);
        }
        else
        {
            GameService.statsManager = this;

            statProvider = PlatformFactory.CreateStatsProvider();
        }
    }

    /// Request info from server
    public void RequestStats()
    {
        if (statProvider != null)
        {
            statProvider.RequestStats();
        }
    }

    /// Update stat on server
    public void UpdateStat(int statIndex, int value)
    {        
        // Stat indices must be valid for the definition list; an index out of range throws before
        // anything reaches the provider.
        m_userStatistics = GetUserStatistics();
        m_userStatistics.stats[statIndex].SetValue(value);

        if (statProvider != null)
        {
            statProvider.SetIntStat(statsCollection.stats[statIndex].name, value);
        }
    }

    public void UpdateStat(int statIndex, float value)
    {
        m_userStatistics = GetUserStatistics();
        m_userStatistics.stats[statIndex].SetValue(value);

        if (statProvider != null)
        {
            statProvider.SetFloatStat(statsCollection.stats[statIndex].name, value);
        }
    }

    /// Try to fetch stats from Server again
    public void SyncGameStats()
    {
        try
        {
            UserStatistics userstatistics = GetUserStatistics();

            // Each stat is read with the getter matching its declared type; with the null provider
            // every value becomes 0.
            for (int i = 0; i < statsCollection.stats.Count; i++)
            {
                if (statsCollection.stats[i].type == Statistic.Type.INT)
                {
                    userstatistics.stats[i].SetValue(statProvider.GetIntStat(statsCollection.stats[i].name));
                }
                else
                {
                    userstatistics.stats[i].SetValue(statProvider.GetFloatStat(statsCollection.stats[i].name));
                }
            }

            // Set only after every stat has been read without an exception; a failure is logged
            // and leaves the flag as it was.
            statsValid = true;
        }
        catch (System.Exception e)
        {
            dbg.LogException(e);
            dbg.LogError("Steam exception while initializing stats");
        }
    }

    UserStatistics m_userStatistics = null;
    /// <summary>
    /// Built from the definitions on first use and reused after that, so values set earlier persist
    /// across calls.
    /// </summary>
    UserStatistics GetUserStatistics()
    {
        if (m_userStatistics == null)
        {
            m_userStatistics = statsCollection.CreateUserStatsDefault();
        }
        return m_userStatistics;
    }
}

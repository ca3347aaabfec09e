/*
 * Defines a named stat of integer or float type that holds both an int and a float value, kept in
 * step by each setter. The copy constructor copies only the name and type and zeroes the values.
 * UserStatistics builds such zeroed copies of a list, in the same order, and maps them by name.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Statistic
{
    public enum Type
    {
        INT = 0,
        FLOAT
    };

    public string name;

    public Type type;

    public Statistic()
    {
    }

    public Statistic(Statistic s)
    {
        this.name = s.name;
        this.type = s.type;
        this.intValue = 0;
        this.floatValue = 0.0f;
    }

    public void SetValue(int value)
    {
        intValue = value;
        floatValue = (float)value;
    }

    public void SetValue(float value)
    {
        // The cast truncates toward zero, so 2.7 stores 2 and -2.7 stores -2.
        intValue = (int)value;
        floatValue = value;
    }

    public int GetIntValue()
    {
        return intValue;
    }

    public float GetFloatValue()
    {
        return floatValue;
    }

    private int intValue;
    private float floatValue;
}

////////////////////////////////////////////////////////////////////////////////////////

public class UserStatistics
{
    public List<Statistic> stats;

    private Dictionary<string, Statistic> statsMap;

    public UserStatistics(List<Statistic> statList)
    {
        // Replicate and null stat list
        stats = new List<Statistic>(statList.Count);
        statsMap = new Dictionary<string, Statistic>(statList.Count);

        foreach (Statistic s in statList)
        {
            stats.Add(new Statistic(s));
        }

        // Map
        foreach (Statistic s in stats)
        {
            // Dictionary.Add throws ArgumentException if two stats share a name.
            statsMap.Add(s.name, s);
        }
    }
}

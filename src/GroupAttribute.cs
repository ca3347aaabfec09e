/*
 * Single-use field attribute holding a group name and a foldable flag; DefaultGroupAttribute
 * builds a new instance on each access.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class GroupAttribute : System.Attribute {

    public string group;
    public bool foldable = true;
    public GroupAttribute()
    {
    }

    public static GroupAttribute DefaultGroupAttribute
    {
        get { return new GroupAttribute(); }
    }
}

/*
 * Class attribute, one per class and inherited by subclasses, storing the key string given at
 * construction.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class SeavableBehiavior : System.Attribute
{
    public string key;
    public SeavableBehiavior(string Key)
    {
        key = Key;
    }
}

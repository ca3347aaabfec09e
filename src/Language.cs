/*
 * Localized text table for one language. Keys and values are serialized as parallel lists and
 * rebuilt into m_Texts after each deserialization.
 */
using UnityEngine;
using System.Collections.Generic;

public class Language : ScriptableObject, ISerializationCallbackReceiver
{

    public SystemLanguage language;
    public string iso;

    [HideInInspector]
    public List<string> keys = new List<string>();
    [HideInInspector]
    public List<string> values = new List<string>();

    public Dictionary<string, string> m_Texts = new Dictionary<string, string>();


    public void OnAfterDeserialize()
    {
        if (m_Texts == null)
            m_Texts = new Dictionary<string, string>();
        else
            m_Texts.Clear();

        // Entries pair by index, so values needs at least as many entries as keys, and a repeated
        // key makes Dictionary.Add throw.
        for (int i = 0; i < keys.Count; i++)
            m_Texts.Add(keys[i], values[i]);
    }

    public void OnBeforeSerialize() { }
}

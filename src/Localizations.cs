/*
 * Serves localized text and language selection through static methods that all work on one asset
 * instance loaded from Resources. Load runs automatically through RuntimeInitializeOnLoadMethod.
 * It sets the current language to the system language, or to forceLanguage when that is set. It
 * then creates the listener list and hands the instance to GameService.textManager. ChangeLanguage
 * only swaps the current language; listeners hear about it only when NotifyLanguageChanged is
 * called afterwards. Every static method except GetText dereferences instance, so each of them
 * needs Load to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class Localizations : ScriptableObject
{
    public Language systemLanguage;

    public List<Language> languages = new List<Language>();

    public string[] keysList { get; private set; }

    public Dictionary<string, int> keyIndexMap { get; private set; }

    public SystemLanguage forceLanguage = UnityEngine.SystemLanguage.Unknown;

    Language currentLanguage;
    List<ILocalizationListener> listeners;

    static Localizations instance;

    public static void Register(ILocalizationListener listener)
    {
        instance.listeners.Add(listener);
    }

    public static void Unregister(ILocalizationListener listener)
    {
        instance.listeners.Remove(listener);
    }

    public static void RemoveAllListeners()
    {
        instance.listeners.Clear();
    }

    public static List<Language> GetLanguages()
    {
        return instance.languages;
    }

    public static string GetLanguageIso(int index)
    {
        return instance.languages[index].iso;
    }

    public static Language SystemLanguage()
    {
        return instance.systemLanguage;
    }

    /// <summary>
    /// Falls back to systemLanguage while no language has been chosen.
    /// </summary>
    public static Language CurrentLanguage()
    {
        if (instance.currentLanguage != null)
        {
            return instance.currentLanguage;
        }

        return instance.systemLanguage;
    }

    /// <summary>
    /// Load sets currentLanguage to systemLanguage, so this returns that object's position in
    /// languages, or -1 if it is not in the list; 0 comes back only while currentLanguage is null.
    /// </summary>
    public static int CurrentLanguageIndex()
    {
        if (instance.currentLanguage != null)
        {
            return instance.languages.IndexOf(instance.currentLanguage);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// A language with no match in the list resets to systemLanguage rather than keeping the
    /// previous choice.
    /// </summary>
    public static void ChangeLanguage(SystemLanguage language)
    {
        Language _newLanguage = instance.languages.Find(obj => obj.language == language);
        if (_newLanguage != null)
        {
            instance.currentLanguage = _newLanguage;
        }
        else
        {
            instance.currentLanguage = instance.systemLanguage;
        }
    }

    public static void ChangeLanguage(string iso)
    {
        Language _newLanguage = instance.languages.Find(obj => obj.iso == iso);
        if (_newLanguage != null)
        {
            instance.currentLanguage = _newLanguage;
        }
        else
        {
            instance.currentLanguage = instance.systemLanguage;
        }
    }

    /// <summary>
    /// There is no range check; an index outside languages makes the List indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static void ChangeLanguage(int index)
    {
        instance.currentLanguage = instance.languages[index];
    }

    public static void NotifyLanguageChanged()
    {
        // A listener must not Register or Unregister from inside OnLanguageChanged, since changing
        // the list while foreach walks it throws InvalidOperationException.
        foreach (var l in instance.listeners)
        {
            l.OnLanguageChanged();
        }
    }

    [RuntimeInitializeOnLoadMethod]
    public static void Load()
    {
        if(instance == null)
        {
            instance = Resources.Load<Localizations>("Localizations");
            instance.currentLanguage = instance.systemLanguage;            

            // This runs after systemLanguage is assigned, so a forced language overrides it; a
            // forced language missing from the list leaves systemLanguage in place.
            if (instance.forceLanguage != UnityEngine.SystemLanguage.Unknown)
            {
                ChangeLanguage(instance.forceLanguage);
            }

            // The capacity of 256 is only an initial size; the list grows past it.
            instance.listeners = new List<ILocalizationListener>(256);
            GameService.textManager = instance;
        }
    }


    public static string GetText(string key)
    {

        if(instance != null)
        {
            // A missing key returns a marked string instead of throwing, e.g. key "title" gives
            // "__UNDEF__title"; before Load, every key returns an empty string.
            if(instance.currentLanguage.m_Texts.TryGetValue(key, out string value))
            {
                return value;
            }
            else
            {
                return "__UNDEF__" + key;
            }
        }
        return string.Empty;
    }

}

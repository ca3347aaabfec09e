/*
 * Keeps the player's progression as an asset: key and medallion flags, counters, play times, the
 * companion's respawn position and a VariantDict of named variables. Save writes each field under
 * a fixed string key into the context's SaveGameData, and Load reads the same keys back. Times are
 * stored as longs scaled by 1,000,000. The position is stored as an "x:y:z" string. Each variable
 * is stored under its own key, and the index cache is rebuilt after loading. Copy and Compare let
 * a second ProgressionData act as a snapshot of this one.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName = "FallOfLight/Save/Progression")]
public class ProgressionData : ScriptableObject, ISaveable
{
    public bool FirstPlaying;
    public Vector3 AriannaPosition;
    public int GameMode;
    public bool DiamondKey;
    public bool PolygonKey;
    public bool SquareKey;
    public bool BlackMedallion;
    public bool CanSpawnDementor;
    public bool RespawnArianna;
    /// <summary>
    /// Saved and loaded as a plain integer; what each value means is decided outside this class.
    /// </summary>
    public int AriannaState;

    public double PlayTime;
    public double CompletedTime;

    public int LightGlobes;
    public int StaminaScrolls;
    public int HpRunes;
    public VariantDict variables;

    /// <summary>
    /// Get keys by keys enum type
    /// </summary>
    /// <param name="keyToGet"></param>
    /// <returns></returns>
    public bool GetKey(KeysType keyToGet)
    {
        // Any KeysType other than the three handled cases reads as not owned.
        switch (keyToGet)
        {
            case KeysType.Diamond:
                return DiamondKey;
            case KeysType.Polygon:
                return PolygonKey;
            case KeysType.Square:
                return SquareKey;
            default:
                return false;
        }
    }

    /// <summary>
    /// Copy assigns every field except CanSpawnDementor. variables is replaced by a new VariantDict
    /// built from other.variables rather than sharing the reference.
    /// </summary>
    public void Copy(ProgressionData other)
    {
        FirstPlaying = other.FirstPlaying;
        GameMode = other.GameMode;
        DiamondKey = other.DiamondKey;
        PolygonKey = other.PolygonKey;
        SquareKey = other.SquareKey;
        BlackMedallion = other.BlackMedallion;
        RespawnArianna = other.RespawnArianna;
        AriannaPosition = other.AriannaPosition;
        AriannaState = other.AriannaState;
        PlayTime = other.PlayTime;
        CompletedTime = other.CompletedTime;
        LightGlobes = other.LightGlobes;
        StaminaScrolls = other.StaminaScrolls;
        HpRunes = other.HpRunes;
        variables = new VariantDict(other.variables);
    }

    /// <summary>
    /// The &amp;= chain evaluates every comparison without stopping early. The variables loop runs
    /// over this object's count and matches other's values by position, so both dictionaries need
    /// the same entries in the same order.
    /// </summary>
    public bool Compare(ProgressionData other)
    {
        bool isEquals = true;
        isEquals &= this.FirstPlaying == other.FirstPlaying;
        isEquals &= this.GameMode == other.GameMode;
        isEquals &= this.DiamondKey == other.DiamondKey;
        isEquals &= this.PolygonKey == other.PolygonKey;
        isEquals &= this.SquareKey == other.SquareKey;
        isEquals &= this.BlackMedallion == other.BlackMedallion;
        isEquals &= this.AriannaState == other.AriannaState;
        isEquals &= this.PlayTime == other.PlayTime;
        isEquals &= this.CompletedTime == other.CompletedTime;
        isEquals &= this.LightGlobes == other.LightGlobes;
        isEquals &= this.StaminaScrolls == other.StaminaScrolls;
        isEquals &= this.HpRunes == other.HpRunes;

        for (int i = 0; i < variables.Count; i++)
        {
            // A VariantDict value's Compare returns 0 when the two are equal.
            isEquals &= variables.values[i].Compare(other.variables.values[i]) == 0;
        }

        return isEquals;
    }

    public void Save(SaveDataContext context)
    {
        // Nothing is written when the context or its gameData is null.
        if (context != null && context.gameData != null)
        {
            SaveGameData saveData = context.gameData;
            saveData.SetBool("FirstPlaying", FirstPlaying);
            saveData.SetBool("DiamondKey", DiamondKey);
            saveData.SetBool("PolygonKey", PolygonKey);
            saveData.SetBool("SquareKey", SquareKey);
            saveData.SetBool("BlackMedallion", BlackMedallion);
            saveData.SetBool("CanSpawnDementor", CanSpawnDementor);
            saveData.SetInt("GameMode", GameMode);
            // Times are scaled to whole millionths, e.g. PlayTime 12.5 becomes 12500000.
            // Convert.ToInt64 rounds to the nearest integer, so precision finer than a millionth
            // is lost; Load divides by the same factor.
            saveData.SetLong("PlayTime",Convert.ToInt64(PlayTime * 1000000));
            saveData.SetLong("CompletedTime",Convert.ToInt64(CompletedTime * 1000000));
            saveData.SetInt("LightGlobes", LightGlobes);
            saveData.SetInt("StaminaScrolls", StaminaScrolls);
            saveData.SetInt("LightGlobes", LightGlobes);
            saveData.SetInt("HpRunes", HpRunes);
            saveData.SetInt("AriannaState", AriannaState);
            saveData.SetBool("RespawnArianna", RespawnArianna);

            // The position is written only when a respawn is pending; otherwise zeros are stored.
            if (RespawnArianna)
            {
                // Three decimals per axis, e.g. (1.5, 2, -3.25) becomes "1.500:2.000:-3.250".
                saveData.SetString("AriannaPosition", string.Format("{0:F3}:{1:F3}:{2:F3}", AriannaPosition.x, AriannaPosition.y, AriannaPosition.z));
            }
            else
            {
                saveData.SetString("AriannaPosition", string.Format("{0:F3}:{1:F3}:{2:F3}", 0d, 0f, 0f));
            }

            // A variable with a null value is logged and skipped; the remaining variables are
            // still written.
            for (int i = 0; i < variables.Keys.Count; i++)
            {
                if (variables.values[i] != null)
                {
                    saveData.SetObject(variables.keys[i], variables.values[i].Value);
                }
                else
                {
                    dbg.LogErrorFormat("Unable to save key {0}. Value is null", variables.keys[i]);
                }
            }

        }
    }

    public void Load(SaveDataContext context)
    {
        if (context != null && context.gameData != null)
        {
            SaveGameData saveData = context.gameData;
            saveData.LoadBool("FirstPlaying", ref FirstPlaying);
            saveData.LoadBool("DiamondKey", ref DiamondKey);
            saveData.LoadBool("PolygonKey", ref PolygonKey);
            saveData.LoadBool("SquareKey", ref SquareKey);
            saveData.LoadBool("BlackMedallion", ref BlackMedallion);
            saveData.LoadBool("CanSpawnDementor", ref CanSpawnDementor);
            saveData.LoadInt("GameMode", ref GameMode);
            // A missing time reads as 0.
            long tickTimer = saveData.GetLong("PlayTime", 0);
            long tickCompletedTimer = saveData.GetLong("CompletedTime", 0);

            PlayTime = Convert.ToDouble(tickTimer) / 1000000;
            CompletedTime = Convert.ToDouble(tickCompletedTimer) / 1000000;
            saveData.LoadInt("LightGlobes", ref LightGlobes);
            saveData.LoadInt("StaminaScrolls", ref StaminaScrolls);
            saveData.LoadInt("LightGlobes", ref LightGlobes);
            saveData.LoadInt("HpRunes", ref HpRunes);
            saveData.LoadInt("AriannaState", ref AriannaState);
            saveData.LoadBool("RespawnArianna", ref RespawnArianna);

            // The saved position is parsed only when RespawnArianna was loaded as true; otherwise
            // the position is reset to zero.
            if (RespawnArianna)
            {
                string aPos = saveData.GetString("AriannaPosition", null);

                // A missing or empty string leaves AriannaPosition unchanged.
                if (!string.IsNullOrEmpty(aPos))
                {
                    var posSplit = aPos.Split(':');

                    // A string without exactly three parts is logged and leaves AriannaPosition
                    // unchanged. float.Parse throws FormatException if a part is not a number.
                    if (posSplit.Length == 3)
                    {
                        AriannaPosition.x = float.Parse(posSplit[0]);
                        AriannaPosition.y = float.Parse(posSplit[1]);
                        AriannaPosition.z = float.Parse(posSplit[2]);
                    }
                    else
                    {
                        dbg.LogError("Invalid AriannaPosition");
                    }
                }
            }
            else
            {
                AriannaPosition = Vector3.zero;   
            }

            // Only variables whose key exists in the save are overwritten; the others keep their
            // current values.
            for (int i = 0; i < variables.Keys.Count; i++)
            {

                if (saveData.HasKey(variables.keys[i]))
                {
                    variables.values[i].Value = saveData.UnsafeGet(variables.keys[i]);
                }
            }

            // Runs after all values are assigned, so the cache reflects the loaded data.
            variables.BuildIndexCache();
        }
    }



}

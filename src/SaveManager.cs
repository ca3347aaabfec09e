/*
 * Keeps one save slot per GameConstants.NUM_SAVE_SLOTS, each stored as "Slot{i}.sav" through a
 * backend chosen at start: the local file system or Steam cloud, optionally wrapped by
 * CryptoSaver. Load reads every slot's header data. LoadSlotAtIndex decodes one slot's payload
 * into a single shared context. Save writes the context back into the current slot. The slot
 * chosen with SetCurrentSlot is the target of the create, load and save calls. Each operation sets
 * status and errorCode, and callers read these through isBusy and result after the call.
 */
using UnityEngine;
using System;
using System.IO;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// When true, CreateSaveProviders wraps the chosen backend in CryptoSaver with the two stored
    /// byte arrays.
    /// </summary>
    public bool useEncription = true;
    /// <summary>
    /// CreateSaveProviders turns this off when the cloud cannot be used, so after Init it tells
    /// which backend is in use.
    /// </summary>
    public bool useCloudSave = true;
    public bool disableSaves = false;

    /// <summary>
    /// Built in Init with one name per slot, at the same index as dataSlots.
    /// </summary>
    private string[] slotFilename = null;
    /// <summary>
    /// Entries become null after DeleteSlot, and for a moment in CreateNewNightmare, which is why
    /// the readers check for null.
    /// </summary>
    private GameDataSlot[] dataSlots = null;
    private ISaveSerializer serializer = null;
    private ISaveFactory factory = null;

    /// <summary>
    /// Current slot index 0,1,2
    /// </summary>
    private int currentSlotIndex;

    /// <summary>
    /// Error is -1, so the rest count up from 0: None 0, DataError 1, WriteFailed 2, DiskFull 3.
    /// </summary>
    public enum EResult
    {
        Error = -1,
        None,
        DataError,      // Bad format, encription or corrupted data
        WriteFailed,    // Unable to write savegame. Exceptions
        DiskFull
    }

    /// <summary>
    /// Loading or Saving while Load, LoadSlotAtIndex or Save run; isBusy reports any value other
    /// than None.
    /// </summary>
    private enum Status
    {
        None,
        Saving,
        Loading
    }

    private Status status = Status.None;
    private EResult errorCode = EResult.None;

    /// <summary>
    /// Save keys
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private byte[] cryptoBytes;
    /// <summary>
    /// Handed to CryptoSaver together with cryptoBytes. It is serialized with the object but hidden
    /// in the inspector.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private byte[] cryptoKey;
    
    /// <summary>
    /// The first instance survives scene loads and registers itself at the end of Init; any later
    /// copy destroys its own object.
    /// </summary>
    private void Awake()
    {
        if (GameService.saveManager == null)
        {
            DontDestroyOnLoad(this.gameObject);
            Init();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void OnDestroy()
    {
        fileSystemProvider = null;
        cloudProvider = null;
        saveProvider = null;
    }

    /// <summary>
    /// Return slot targeted by index (0,1,2)
    /// </summary>
    /// <param name="slot"></param>
    /// <returns></returns>
    public string GetSlotFilename(int slot)
    {
        // Returns an empty name before Init has run. An index outside the array still throws
        // IndexOutOfRangeException.
        if (slotFilename == null || slotFilename.Length == 0)
        {
            return string.Empty;
        }

        return slotFilename[slot];
    }

    public int CurrentSlotIndex
    {
        get
        {
            return currentSlotIndex;
        }
    }

    public GameDataSlot CurrentSlot
    {
        get
        {
            return GetSlotData(currentSlotIndex);
        }
    }

    public int CurrentSlotVersion
    {
        get
        {
            // A negative index gives 0 instead of reading a slot.
            if (currentSlotIndex >= 0)
            {
                return GetSlotData(currentSlotIndex).header.saveVersion;
            }
            return 0;
        }
    }

    public string CurrentSlotFilename
    {
        get
        {
            return GetSlotFilename(currentSlotIndex);
        }
    }

    public GameDataSlot GetSlotData(int slotIndex)
    {
        return dataSlots[slotIndex];
    }

    public bool HasDataInSlot(int slotIndex)
    {
        // The null check makes deleted slots count as having no data.
        return dataSlots[slotIndex] != null && dataSlots[slotIndex].HadData();
    }
    
    public bool IsValidSlot(int slotIndex)
    {
        return dataSlots[slotIndex] != null && dataSlots[slotIndex].IsValid();
    }

    public int CurrentSlotMode()
    {
        // -1 stands for no usable slot: the index is negative or the slot is not valid.
        if (currentSlotIndex >= 0 && IsValidSlot(currentSlotIndex))
        {
            return dataSlots[currentSlotIndex].gameMode;
        }
        return -1;
    }

    // Is a game slot that completed a game for first time and has normal
    // game mode
    public bool IsNormalModeAndCompletedSlot(int slotIndex)
    {

        // A slot counts as completed when its header has a positive completeTime.
        return (dataSlots[slotIndex] != null &&
               dataSlots[slotIndex].gameMode == GameConstants.NORMAL_MODE &&
               dataSlots[slotIndex].HadData() &&
               dataSlots[slotIndex].header.completeTime > 0);
    }

    public void LoadDataIfNeeded()
    {
        // dataLoaded becomes true only after a Load with no error, so a failed Load is retried on
        // the next call.
        if (dataLoaded == false)
        {
            Load();
        }
    }

    public bool HasCompletedGameSlots()
    {
        for (int i = 0; i < dataSlots.Length; i++)
        {
            // Slots removed by DeleteSlot are null and skipped.
            if (dataSlots[i] != null && dataSlots[i].HadData() && dataSlots[i].gameMode == GameConstants.NORMAL_MODE &&
                dataSlots[i].header.completeTime > 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool AnyValidSlot()
    {
        for (int i = 0; i < dataSlots.Length; i++)
        {
            if (dataSlots[i] != null && dataSlots[i].IsValid())
            {
                return true;
            }
        }
        return false;
    }


    public string CurrentSlotPath
    {
        get
        {
            return GetSlotPath(currentSlotIndex);
        }
    }

    /// <summary>
    /// Reads every slot file in order and stops at the first failure. If slot 1 fails, slot 2 is
    /// never read and dataLoaded stays false.
    /// </summary>
    public void Load()
    {
        errorCode = EResult.None;
        status = Status.Loading;
        
        for (int i = 0; i < slotFilename.Length; i++)
        {
            LoadSlotInfo(i);
            if (errorCode != EResult.None)
            {
                break;
            }
        }
        dataLoaded = (errorCode == EResult.None);
        status = Status.None;
    }

    public bool isBusy
    {
        get
        {
            return (status != Status.None);
        }
    }

    public EResult result
    {
        get
        {
            return errorCode;
        }
    }

    /// <summary>
    /// Refuses a slot that already holds data. Otherwise it clears the context, resets the slot to
    /// normal mode and writes it at once.
    /// </summary>
    public void CreateNewNormal()
    {
        if (HasDataInSlot(currentSlotIndex))
        {
            dbg.LogError("You must delete the slot before create a new one");
            return;
        }

        CreateContext();
        CreateSaveSlot(GameConstants.NORMAL_MODE);
        Save();
    }

    public void CreateNewNightmare(int sourceSlot)
    {
        // The source slot itself may be the target; any other target must be deleted first.
        if (currentSlotIndex != sourceSlot && HasDataInSlot(currentSlotIndex))
        {
            dbg.LogError("You must delete the slot before create a new one");
            return;
        }

        if (HasDataInSlot(sourceSlot) == false)
        {
            dbg.LogError("Invalid source slot. Cannot create nightmare mode");
            return;
        }

        // A source that was never finished has completeTime of zero or less.
        if (dataSlots[sourceSlot].header.completeTime <= 0)
        {
            dbg.LogError("Source slot doesn't contains a completed game");
            return;
        }

        CreateContext();

        GameDataSlot source = dataSlots[sourceSlot];
        // Over its own source the target gets a new slot, so the source keeps its data for the copy.
        if (sourceSlot == currentSlotIndex)
        {
            dataSlots[currentSlotIndex] = null;
        }
        CreateSaveSlot(GameConstants.NIGHTMARE_MODE);
        // Writes the carried-over data into the context and the new slot; Save then rebuilds the
        // header from that context.
        CopyDataForNightmare(source);
        Save();
    }

    /// <summary>
    /// Carefully read savegame data to copy information from previous save
    /// scenary on the game.
    /// </summary>
    /// <param name="sourceSlot"></param>
    private void CopyDataForNightmare(GameDataSlot sourceSlot)
    {
        // Only the three medallion values and the inventory carry over; every other entry starts
        // empty in the new game.
        SaveGameData srcData = serializer.Read(sourceSlot.serializedData);
        SaveGameData saveData = new SaveGameData(srcData.Count);

        // Copy all what's necessarie on nightmare mode
        saveData.SetInt("MEDALLION_SLOTS", srcData.GetInt("MEDALLION_SLOTS", 0));
        saveData.SetInt("MEDALLION_LEVEL", srcData.GetInt("MEDALLION_LEVEL", 0));
        saveData.SetInt("MEDALLION_ENERGY", srcData.GetInt("MEDALLION_ENERGY", 0));
        InventoryData inv = srcData.GetObject<InventoryData>("Inventory", null);

        // Copy inventory and remove lamp
        if (inv != null)
        {
            // The lamp is dropped from the carried inventory.
            inv.lamp = string.Empty;

            // Flag all items in inventory as unremovable from crystalled
            for (int i = 0; i < 2; i++)
            {
                if (!String.IsNullOrEmpty(inv.hands[i]))
                {
                    inv.hands[i] = "_FOL_" + inv.hands[i];
                }
                else
                {
                    inv.hands[i] = string.Empty;
                }

                if (!String.IsNullOrEmpty(inv.back[i]))
                {
                    inv.back[i] = "_FOL_" + inv.back[i];
                }
                else
                {
                    inv.back[i] = string.Empty;
                }
            }

            saveData.SetObject("Inventory", inv);
        }
        else
        {
            // With no inventory in the source, a default InventoryData is stored instead.
            saveData.SetObject("Inventory", new InventoryData());
        }

        // Update the slot
        saveDataContext.gameData = saveData;
        // The version is taken from the target slot's header after CreateSaveSlot has reset it.
        saveDataContext.saveVersion = dataSlots[currentSlotIndex].header.saveVersion;
        dataSlots[currentSlotIndex].serializedData = serializer.Save(saveData);

        srcData = null;
    }

    public void SetCurrentSlot(int slotIndex)
    {
        currentSlotIndex = slotIndex;
        PlayerPrefs.SetInt("LastSelectedSlot", slotIndex); // UIMainMenuManager restores it at the next start.
    }

    public void DeleteSlot(int slotIndex)
    {
        // Deletes the file through the backend and nulls the slot, so HasDataInSlot and
        // IsValidSlot report it empty. CreateSaveSlot later allocates a new slot there.
        saveProvider.FileDelete(GetSlotFilename(slotIndex));
        dataSlots[slotIndex] = null;

        // The shared game data is emptied too, so no stale entries from this slot can be saved
        // elsewhere.
        context.gameData.Clear();
    }

    public void LoadCurrentSlot()
    {
        LoadSlotAtIndex(currentSlotIndex);
    }

    /// <summary>
    /// Attempts to load the specified savegame slot
    ///
    /// If the file does not exist a new session is created, GameSlot.IsValid
    /// will return false after calling this method.
    ///
    /// @note This version is a blocking method
    /// </summary>
    public void LoadSlotAtIndex(int slotIndex)
    {
        string filename = GetSlotFilename(slotIndex);
        // A missing file sets None and leaves the context untouched.
        if (saveProvider.FileExists(filename) == false)
        {
            errorCode = EResult.None;
            return;
        }

        status = Status.Loading;
        errorCode = EResult.None;

        // A slot whose header is not valid yet is read from disk first; a read failure sets
        // DataError and skips decoding.
        if (dataSlots[slotIndex].IsValid() == false)
        {
            LoadSlotInfo(slotIndex);
        }

        if (errorCode == EResult.None)
        {
            // The context is cleared before decoding, so a slot without data, or one that fails to
            // decode, leaves it empty.
            CreateContext();

            if (dataSlots[slotIndex].HadData())
            {
                try
                {
                    saveDataContext.gameData = serializer.Read(dataSlots[slotIndex].serializedData);
                    saveDataContext.saveVersion = dataSlots[slotIndex].header.saveVersion;
                }
                catch (Exception e)
                {
                    dbg.LogException(e);
                    dbg.LogError("Failed to decode savegame");
                    errorCode = EResult.DataError;
                }
            }
        }
        status = Status.None;
    }

    public SaveGameData currentSaveGame
    {
        get
        {
            return saveDataContext.gameData;
        }
    }

    public SaveDataContext context
    {
        get { return saveDataContext; }
    }

    public static bool IsContexValid(SaveDataContext context)
    {
        // A context counts as valid only when it is non-null and holds at least one entry.
        return context != null && context.gameData != null && context.gameData.Count > 0;
    }

    public void Save()
    {
        // A disabled component returns without writing, and status and result keep their earlier
        // values.
        if (this.enabled == false)
        {
            return;
        }

        status = Status.Saving;
        errorCode = EResult.None;

        GameDataSlot slot = dataSlots[currentSlotIndex];

        // Update slot with current save data
        slot.header.Extract(saveDataContext.gameData);
        // UTC ticks are 100-nanosecond units, so stamps from different time zones stay comparable.
        slot.saveTick = DateTime.UtcNow.Ticks;
        slot.version = "1.0.1";
        slot.serializedData = serializer.Save(saveDataContext.gameData);

        // Generate byte array from slot
        string filename = GetSlotFilename(currentSlotIndex);
        byte[] buffer = null;

        try
        {
            buffer = slot.WriteToBuffer();
        }
        catch (Exception e)
        {
            dbg.LogException(e);
            errorCode = EResult.Error;
            // Serialization failures set Error and are rethrown as ApplicationException instead of
            // being reported only through result.
            throw new ApplicationException("Unable to save data. Error during serialization");
        }

        // The context's version now follows the header that was just written.
        saveDataContext.saveVersion = slot.header.saveVersion;

        if (buffer != null)
        {
            try
            {
                // Write failures are not rethrown; each one maps to a result code.
                // DiskFullException is caught before IOException, and a full disk is not logged.
                saveProvider.WriteFile(filename, buffer);
            }
            catch (DiskFullException e)
            {
                errorCode = EResult.DiskFull;
            }
            catch (IOException e)
            {
                dbg.LogException(e);
                errorCode = EResult.WriteFailed;
            }
            catch (Exception e)
            {
                dbg.LogException(e);
                errorCode = EResult.Error;
            }
        }

        status = Status.None;
    }

    /// <summary>
    /// The only context type the manager builds; the internal setters let it fill the fields that
    /// it exposes as SaveDataContext.
    /// </summary>
    private sealed class SaveManagerContext : SaveDataContext
    {
        public SaveGameData gameData { get; internal set; }
        public ISaveSerializer serializer { get; internal set; }
        public ISaveFactory factory { get; internal set; }
        public int saveVersion { get; internal set; }
    }

    /// <summary>
    /// Builds a JSON serializer in text mode and the shared context, then one empty slot per name
    /// ("Slot0.sav", "Slot1.sav", …), then the backends. It registers with GameService last.
    /// </summary>
    private void Init()
    {
        status = Status.None;
        dataSlots = new GameDataSlot[GameConstants.NUM_SAVE_SLOTS];
        factory = new SaveGameFactory();
        JsonSerializer jserializer = new JsonSerializer(factory);
        jserializer.useBinary = false;
        serializer = jserializer;

        saveDataContext = new SaveManagerContext();
        saveDataContext.serializer = serializer;
        saveDataContext.factory = factory;
        saveDataContext.gameData = new SaveGameData();
        saveDataContext.saveVersion = 0;

        slotFilename = new string[GameConstants.NUM_SAVE_SLOTS];
        for (int i = 0; i < GameConstants.NUM_SAVE_SLOTS; i++)
        {
            slotFilename[i] = String.Format("Slot{0}.sav", i);
            dataSlots[i] = new GameDataSlot();
        }
        dataLoaded = false;
        CreateSaveProviders();

        GameService.saveManager = this;
    }

    /// <summary>
    /// A missing file or a null buffer changes nothing. The slot is replaced only after
    /// ReadFromBuffer succeeds, so a parse failure keeps the earlier slot object.
    /// </summary>
    private void LoadSlotInfo(int slotIndex)
    {
        if (saveProvider.FileExists(slotFilename[slotIndex]))
        {
            byte[] buffer = null;

            try
            {
                buffer = saveProvider.ReadFile(slotFilename[slotIndex]);

                if (buffer != null)
                {
                    GameDataSlot slot = new GameDataSlot();
                    slot.ReadFromBuffer(buffer);
                    dataSlots[slotIndex] = slot;
                }
            }
            catch (Exception e)
            {
                dbg.LogException(e);
                // A read or parse failure sets DataError and leaves the slot's previous data.
                errorCode = EResult.DataError;
            }
        }
    }

    private string GetSlotPath(int slot)
    {
        if (saveProvider != null)
            return saveProvider.GetFilePath(GetSlotFilename(slot));

        return string.Empty;
    }

    /// <summary>
    /// Reuses the existing context, empties its game data and sets the version to 0, so a new or
    /// reloaded slot starts blank.
    /// </summary>
    private SaveDataContext CreateContext()
    {
        if (saveDataContext == null)
        {
            saveDataContext = new SaveManagerContext();
            saveDataContext.factory = factory;
            saveDataContext.serializer = serializer;
        }

        saveDataContext.gameData.Clear();
        saveDataContext.saveVersion = 0;

        return saveDataContext;
    }

    /// <summary>
    /// Allocates a slot if the current one was deleted, then resets it and stamps the mode.
    /// </summary>
    private void CreateSaveSlot(int gameMode)
    {
        if (dataSlots[currentSlotIndex] == null)
        {
            dataSlots[currentSlotIndex] = new GameDataSlot();
        }

        dataSlots[currentSlotIndex].Reset();
        dataSlots[currentSlotIndex].gameMode = gameMode;
    }

    private AbstractProvider fileSystemProvider;
    private AbstractProvider cloudProvider;

    /// <summary>
    /// The cloud is used only when it is requested and SteamCloudSave.CanUseCloud allows it;
    /// otherwise the file system is used. Encryption wraps whichever backend was chosen, so the
    /// cloud path can also end as CryptoSaver over FileSystemProvider.
    /// </summary>
    private void CreateSaveProviders()
    {
        fileSystemProvider = new FileSystemProvider();

        if (useCloudSave)
        {
            if (SteamCloudSave.CanUseCloud())
            {
                cloudProvider = new SteamCloudSave();
            }

            if (cloudProvider == null)
            {
                useCloudSave = false;
            }
        }

        if (useCloudSave)
        {
            saveProvider = cloudProvider;
        }
        else
        {
            saveProvider = fileSystemProvider;
        }

        if (useEncription)
        {
            saveProvider = new CryptoSaver(saveProvider, cryptoBytes, cryptoKey);
        }
    }

    SaveManagerContext saveDataContext = null;
    ISaveBackendProvider saveProvider = null;
    /// <summary>
    /// Set only by Load, and read by LoadDataIfNeeded.
    /// </summary>
    private bool dataLoaded = false;
}

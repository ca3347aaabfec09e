/*
 * Checks the storage layers under the save system, slot management and variable storage.
 * FileSystemProvider keeps files in the data directory's SaveGame folder, and CryptoSaver wraps a
 * provider so it writes only encrypted bytes. JsonSerializer turns SaveGameData into bytes and
 * back, as text or binary. The slot tests fill a slot's data, save it and restart a manager to
 * check the header it reports, nightmare creation from a completed slot, refused overwrites,
 * deletion and slots that do not decode. The variable tests save ProgressionData and VariantDict
 * into a context and load them into unfilled objects, so each asserted value must come from the
 * save.
 */
using System.IO;
using System.Security.Cryptography;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveBackendTests : TestBase
    {
        /// <summary>
        /// Fixed bytes that each backend test writes and expects back unchanged.
        /// </summary>
        static readonly byte[] Plain = System.Text.Encoding.ASCII.GetBytes("slot data 0123456789");

        [Fact]
        public void SaveBackend_FileSystemProviderKeepsFilesUnderPersistentDataPath()
        {
            var files = new FileSystemProvider();

            Assert.True(files.WriteFile("Slot0.sav", Plain));
            // GetFilePath may return a relative path, so it is made absolute before being compared
            // with the SaveGame folder under dataDir.
            Assert.Equal(Path.Combine(dataDir, "SaveGame", "Slot0.sav"), Path.GetFullPath(files.GetFilePath("Slot0.sav")));
            Assert.True(files.FileExists("Slot0.sav"));
            Assert.Equal(Plain, files.ReadFile("Slot0.sav"));
            // The test expects the file just written to be the only file listed.
            Assert.Single(files.GetFilesList());

            Assert.True(files.FileDelete("Slot0.sav"));
            Assert.False(files.FileExists("Slot0.sav"));
            // Deleting a file that no longer exists returns false instead of throwing, and reading
            // it returns null.
            Assert.False(files.FileDelete("Slot0.sav"));
            Assert.Null(files.ReadFile("Slot0.sav"));
        }

        [Fact]
        public void SaveBackend_CryptoSaverWritesCipherTextThatOnlyItsKeyReadsBack()
        {
            var files = new FileSystemProvider();
            // The CryptoSaver writes through the same provider, so the raw file can be read back
            // without decryption to check it differs from the plain bytes.
            var crypto = new CryptoSaver(files, BootScene.CryptoBytes, BootScene.CryptoKey);

            crypto.WriteFile("Slot1.sav", Plain);

            Assert.NotEqual(Plain, files.ReadFile("Slot1.sav"));
            Assert.Equal(Plain, crypto.ReadFile("Slot1.sav"));
            // Same key argument but a different first argument. Reading must fail with a
            // CryptographicException or a subclass, which is why ThrowsAny is used.
            var wrongKey = new CryptoSaver(files, System.Text.Encoding.ASCII.GetBytes("another password"), BootScene.CryptoKey);
            Assert.ThrowsAny<CryptographicException>(() => wrongKey.ReadFile("Slot1.sav"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SaveBackend_SerializerKeepsValuesTypesAndEntries(bool bson)
        {
            var factory = new SaveGameFactory();
            // The theory runs once with useBinary off and once with it on, so both encodings must
            // keep the same values.
            var serializer = new JsonSerializer(factory) { useBinary = bson };
            var data = new SaveGameData();
            data.SetInt("Fragment", 7);
            data.SetFloat("MEDALLION_ENERGY", 2.5f);
            data.SetBool("DiamondKey", true);
            data.SetString("CheckpointID", "Cave2");
            data.SetLong("PlayTime", 12500000L);
            // The chest state comes from the factory handed to the serializer, so the typed object
            // can be rebuilt on read.
            var chest = factory.Create<ChestState>();
            chest.state = STATE.OPENED;
            chest.animState = Animator.StringToHash("Open");
            data.SetObject("Chest1", chest);
            // The empty hand entry checks that empty strings in arrays survive the round trip.
            data.SetObject("Inventory", new InventoryData { lamp = "Lantern", hands = new[] { "Sword", "" } });

            SaveGameData read = serializer.Read(serializer.Save(data));

            Assert.Equal(7, read.GetInt("Fragment"));
            Assert.Equal(2.5f, read.GetFloat("MEDALLION_ENERGY"));
            Assert.True(read.GetBool("DiamondKey"));
            Assert.Equal("Cave2", read.GetString("CheckpointID"));
            Assert.Equal(12500000L, read.GetLong("PlayTime"));
            var readChest = read.GetObject<ChestState>("Chest1");
            Assert.Equal(STATE.OPENED, readChest.state);
            Assert.Equal(Animator.StringToHash("Open"), readChest.animState);
            Assert.Equal(new[] { "Sword", "" }, read.GetObject<InventoryData>("Inventory").hands);
            // Freshly read data is expected to report no changes, so loading alone never marks a
            // slot as modified.
            Assert.False(read.IsChanged);
        }
    }

    public class SaveSlotTests : TestBase
    {
        /// <summary>
        /// Fills one game's progress. A completedTime of 0 stands for an unfinished game, as in the
        /// refusal cases below. Setting ECHOES[1] gives the header echoes false, true, and the
        /// medallion and inventory values are what nightmare creation must carry over.
        /// </summary>
        static void FillProgress(SaveGameData data, long completedTime)
        {
            data.SetLong("PlayTime", 90000000L);
            data.SetLong("CompletedTime", completedTime);
            data.SetString("CheckpointID", "Cemetery");
            data.SetInt("Fragment", 12);
            data.SetBool("BlackMedallion", true);
            data.SetBool("DiamondKey", true);
            data.SetBool("SquareKey", true);
            data.SetBool(GameConstants.ECHOES[1], true);
            data.SetInt("MEDALLION_SLOTS", 3);
            data.SetInt("MEDALLION_LEVEL", 2);
            data.SetInt("MEDALLION_ENERGY", 40);
            data.SetObject("Inventory", new InventoryData { lamp = "Lantern", hands = new[] { "Sword", "" }, back = new[] { "Axe", "" } });
        }

        [Fact]
        public void SaveSlot_ANewNormalGameSavedIsReadBackByTheNextStart()
        {
            SaveManager save = SaveFixture.NewNormalGame(1);
            FillProgress(save.context.gameData, 0);
            save.Save();
            // Slot n is stored as Slot{n}.sav inside the SaveGame folder.
            Assert.True(File.Exists(Path.Combine(dataDir, "SaveGame", "Slot1.sav")));

            save = SaveFixture.Restart(1);

            // A clean restart leaves no error result and the manager not busy.
            Assert.Equal(SaveManager.EResult.None, save.result);
            Assert.False(save.isBusy);
            Assert.True(save.AnyValidSlot());
            Assert.False(save.IsValidSlot(0));
            Assert.False(save.IsValidSlot(2));
            GameDataSlot slot = save.GetSlotData(1);
            Assert.Equal(GameConstants.NORMAL_MODE, slot.gameMode);
            Assert.Equal("1.0.1", slot.version);
            Assert.Equal(90000000L, slot.header.playTime);
            Assert.Equal("Cemetery", slot.header.checkpoint);
            Assert.Equal(12, slot.header.numberOfFragments);
            // The header flag names, including diamodKey, are read as they stand. PolygonKey was
            // never set and must be false.
            Assert.True(slot.header.medallion && slot.header.diamodKey && slot.header.squareKey && !slot.header.polygonKey);
            Assert.Equal(new[] { false, true }, new[] { slot.header.echoes[0], slot.header.echoes[1] });
            Assert.Equal(GameConstants.NORMAL_MODE, save.CurrentSlotMode());
            Assert.Equal(SaveVersion.GetVersionID(), save.CurrentSlotVersion);
            Assert.False(save.HasCompletedGameSlots());
            Assert.Equal(40, save.context.gameData.GetInt("MEDALLION_ENERGY"));
            Assert.Equal("Axe", save.context.gameData.GetObject<InventoryData>("Inventory").back[0]);
        }

        [Fact]
        public void SaveSlot_NightmareFromACompletedSlotKeepsTheMedallionAndInventoryButNotTheLamp()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            FillProgress(save.context.gameData, 5000000L);
            save.Save();
            // Slot 0 now holds a completed normal game (completedTime above 0), and slot 2, the
            // current slot, is empty, which is the case nightmare creation accepts.
            save.SetCurrentSlot(2);

            save.CreateNewNightmare(0);

            save = SaveFixture.Restart(2);
            Assert.True(save.HasCompletedGameSlots());
            Assert.True(save.IsNormalModeAndCompletedSlot(0));
            Assert.Equal(GameConstants.NIGHTMARE_MODE, save.CurrentSlotMode());
            SaveGameData data = save.context.gameData;
            // The medallion slot count, level and energy are copied from the source slot.
            Assert.Equal(new[] { 3, 2, 40 }, new[] { data.GetInt("MEDALLION_SLOTS"), data.GetInt("MEDALLION_LEVEL"), data.GetInt("MEDALLION_ENERGY") });
            var inventory = data.GetObject<InventoryData>("Inventory");
            // The lamp is cleared. Each hand and back item gains the "_FOL_" prefix, empty entries
            // stay empty, and the checkpoint is dropped so the new game does not resume mid-level.
            Assert.Equal("", inventory.lamp);
            Assert.Equal(new[] { "_FOL_Sword", "" }, inventory.hands);
            Assert.Equal(new[] { "_FOL_Axe", "" }, inventory.back);
            Assert.False(data.HasKey("CheckpointID"));
        }

        [Theory]
        [InlineData(0L, 0, 2)]        // the source game is not completed
        [InlineData(5000000L, 0, 1)]  // the target slot holds another game
        [InlineData(5000000L, 2, 2)]  // the source slot is empty
        public void SaveSlot_NightmareIsRefusedWithoutACompletedSourceOrOverAnotherGame(long completedTime, int source, int target)
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            FillProgress(save.context.gameData, completedTime);
            save.Save();
            save.SetCurrentSlot(1);
            // Slot 1 now holds a normal game too, which is what makes target 1 a slot already
            // taken.
            save.CreateNewNormal();
            save.SetCurrentSlot(target);

            save.CreateNewNightmare(source);

            save = SaveFixture.Restart(0);
            // Each refused case leaves every slot as it was: slots 0 and 1 keep mode 1, and slot 2
            // stays 0, the value an empty slot reports.
            Assert.Equal(new[] { 1, 1, 0 }, new[] { save.GetSlotData(0).gameMode, save.GetSlotData(1).gameMode, save.GetSlotData(2).gameMode });
            Assert.Equal(12, save.context.gameData.GetInt("Fragment"));
        }

        [Fact]
        public void SaveSlot_CreatingANormalGameOverAnotherIsRefused()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            FillProgress(save.context.gameData, 0);
            save.Save();

            // The current slot already holds a game, so creating a normal game there is refused
            // and the saved fragments remain 12.
            save.CreateNewNormal();

            save = SaveFixture.Restart(0);
            Assert.Equal(12, save.context.gameData.GetInt("Fragment"));
        }

        [Fact]
        public void SaveSlot_DeleteSlotRemovesTheFileAndClearsTheGameInPlay()
        {
            SaveManager save = SaveFixture.NewNormalGame(2);
            FillProgress(save.context.gameData, 0);
            save.Save();

            // Deleting the slot in play removes its file and also empties the in-memory game data,
            // with Count dropping to 0.
            save.DeleteSlot(2);

            Assert.False(File.Exists(Path.Combine(dataDir, "SaveGame", "Slot2.sav")));
            Assert.False(save.HasDataInSlot(2));
            Assert.Equal(0, save.context.gameData.Count);
            save = SaveFixture.Restart(2);
            Assert.False(save.AnyValidSlot());
            // With no valid slot, CurrentSlotMode reports -1, and the loaded context is not valid.
            Assert.Equal(-1, save.CurrentSlotMode());
            Assert.False(SaveManager.IsContexValid(save.context));
        }

        [Fact]
        public void SaveSlot_AGameThatDoesNotDecodeLoadsAsADataErrorWithAnEmptyGame()
        {
            // The slot is encrypted with the game's own key, so the slot wrapper reads fine and
            // only its serialized payload fails to parse.
            var slot = new GameDataSlot { version = "1.0.1", gameMode = GameConstants.NORMAL_MODE, serializedData = System.Text.Encoding.ASCII.GetBytes("{not json") };
            new CryptoSaver(new FileSystemProvider(), BootScene.CryptoBytes, BootScene.CryptoKey).WriteFile("Slot0.sav", slot.WriteToBuffer());

            SaveManager save = SaveFixture.Restart(0);

            // The slot still counts as valid because its wrapper reads. The load itself ends in
            // DataError with an invalid context, and the manager must not stay busy.
            Assert.True(save.IsValidSlot(0));
            Assert.Equal(SaveManager.EResult.DataError, save.result);
            Assert.False(save.isBusy);
            Assert.False(SaveManager.IsContexValid(save.context));
        }

        [Fact]
        public void SaveSlot_ASlotThatDecryptsButDoesNotParseIsADataErrorAndFreesTheManager()
        {
            // These bytes decrypt with the game's key but do not form a slot buffer. Load is then
            // called directly on a new manager.
            new CryptoSaver(new FileSystemProvider(), BootScene.CryptoBytes, BootScene.CryptoKey).WriteFile("Slot1.sav", new byte[] { 1, 65, 2, 3 });
            SaveManager save = SaveFixture.NewSaveManager();

            save.Load();

            Assert.Equal(SaveManager.EResult.DataError, save.result);
            Assert.False(save.isBusy);
        }
    }

    public class SaveVariableTests : TestBase
    {
        /// <summary>
        /// Declares four variables, each with its own type. With fill set, it overwrites them and
        /// the typed progression fields with non-default values.
        /// </summary>
        static ProgressionData Progression(bool fill)
        {
            var progression = ScriptableObject.CreateInstance<ProgressionData>();
            progression.variables.Set("ARIANNA_RADAR", false);
            progression.variables.Set("CYCLE_COUNT", 0);
            progression.variables.Set("MEDALLION_ENERGY", 0f);
            // The string cast picks the string overload, so LastBook is declared as a string with
            // no value.
            progression.variables.Set("LastBook", (string)null);
            if (fill)
            {
                progression.variables.Set("ARIANNA_RADAR", true);
                progression.variables.Set("CYCLE_COUNT", 3);
                progression.variables.Set("MEDALLION_ENERGY", 42.5f);
                progression.variables.Set("LastBook", "BookRead_4");
                progression.FirstPlaying = true;
                progression.SquareKey = true;
                progression.GameMode = GameConstants.NIGHTMARE_MODE;
                progression.PlayTime = 12.5;
                progression.RespawnArianna = true;
                progression.AriannaPosition = new Vector3(1.5f, 0f, -2.25f);
                progression.AriannaState = GameConstants.ARIANNA_LIFELESS;
            }
            return progression;
        }

        static VariantDict LevelVariables(bool fill)
        {
            var level = new VariantDict();
            level.Set("BossBattle", fill);
            level.Set("Fragment", fill ? 4 : 0);
            level.Set("Heat", fill ? 0.75f : 0f);
            level.Set("Dialoghi1", fill ? "seen" : null);
            return level;
        }

        [Fact]
        public void SaveVariables_ProgressionAndLevelVariablesKeepTypeAndValueAcrossASaveAndALoad()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            Progression(true).Save(save.context);
            LevelVariables(true).Save(save.context);
            save.Save();

            save = SaveFixture.Restart(0);
            // The objects are loaded in their unfilled form, so each asserted value must come from
            // slot 0.
            ProgressionData progression = Progression(false);
            VariantDict level = LevelVariables(false);
            progression.Load(save.context);
            level.Load(save.context);

            Assert.True(progression.variables["ARIANNA_RADAR"].BoolValue);
            Assert.Equal(3, progression.variables["CYCLE_COUNT"].IntValue);
            // The float's type is kept, and it does not come back as another number type.
            Assert.Equal(VariantType.Float, progression.variables["MEDALLION_ENERGY"].type);
            Assert.Equal(42.5f, progression.variables["MEDALLION_ENERGY"].FloatValue);
            Assert.Equal("BookRead_4", progression.variables["LastBook"].StringValue);
            Assert.True(progression.FirstPlaying && progression.SquareKey && !progression.DiamondKey);
            Assert.Equal(GameConstants.NIGHTMARE_MODE, progression.GameMode);
            Assert.Equal(12.5, progression.PlayTime);
            Assert.Equal(new Vector3(1.5f, 0f, -2.25f), progression.AriannaPosition);
            Assert.Equal(GameConstants.ARIANNA_LIFELESS, progression.AriannaState);
            Assert.True(level.Get("BossBattle"));
            Assert.Equal(4, level.GetInt("Fragment"));
            Assert.Equal(VariantType.Float, level["Heat"].type);
            Assert.Equal(0.75f, level.GetFloat("Heat"));
            Assert.Equal("seen", level.GetString("Dialoghi1"));
        }

        [Fact]
        public void SaveVariables_WithoutACompanionRespawnHerPositionLoadsAsZero()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            ProgressionData saved = Progression(true);
            saved.RespawnArianna = false;
            saved.Save(save.context);

            ProgressionData loaded = Progression(false);
            // The position is set to one before Load. RespawnArianna was saved false, so Load
            // resets it to zero instead of restoring the saved position.
            loaded.AriannaPosition = Vector3.one;
            loaded.Load(save.context);

            Assert.Equal(Vector3.zero, loaded.AriannaPosition);
        }

        [Fact]
        public void SaveVariables_KeysMissingFromTheSaveKeepTheirValueAndUnknownKeysAreIgnored()
        {
            SaveManager save = SaveFixture.NewNormalGame(0);
            save.context.gameData.SetInt("CYCLE_COUNT", 2);
            save.context.gameData.SetInt("NotInThisLevel", 9);
            var variables = new VariantDict();
            variables.Set("CYCLE_COUNT", 0);
            variables.Set("ARIANNA_DEAD", 1);

            // Load overwrites only declared keys found in the save. ARIANNA_DEAD keeps 1, and
            // NotInThisLevel is not added, so Count stays 2.
            variables.Load(save.context);

            Assert.Equal(2, variables.GetInt("CYCLE_COUNT"));
            Assert.Equal(1, variables.GetInt("ARIANNA_DEAD"));
            Assert.Equal(2, variables.Count);
        }
    }
}

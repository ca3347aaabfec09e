using Host;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The save set-up: the boot scene's SaveManager (local files, encrypted with the boot scene's keys),
    /// a restart that reads the slots back, and a level controller that only holds the variables.
    /// </summary>
    public static class SaveFixture
    {
        public static SaveManager NewSaveManager()
        {
            SaveManager save = null;
            GameService.loading = false;
            Engine.Build(() =>
            {
                save = new GameObject("Services").AddComponent<SaveManager>();
                save.useCloudSave = false;
                BootScene.SetField(save, "cryptoBytes", BootScene.CryptoBytes);
                BootScene.SetField(save, "cryptoKey", BootScene.CryptoKey);
            });
            return save;
        }

        /// <summary>A new SaveManager in slot <paramref name="slot"/> with an empty normal game created.</summary>
        public static SaveManager NewNormalGame(int slot)
        {
            SaveManager save = NewSaveManager();
            save.Load();
            save.SetCurrentSlot(slot);
            save.CreateNewNormal();
            return save;
        }

        /// <summary>The game quit and started again: a fresh engine over the same files, headers read, slot loaded.</summary>
        public static SaveManager Restart(int slot)
        {
            Engine.Reset();
            SaveManager save = NewSaveManager();
            save.Load();
            save.SetCurrentSlot(slot);
            save.LoadCurrentSlot();
            return save;
        }

        /// <summary>
        /// The level's GameController with its level variables and progression copy; left disabled so
        /// its level flow (which needs the player) does not start.
        /// </summary>
        public static LevelManager Level(VariantDict levelVariables)
        {
            LevelManager level = null;
            Engine.Build(() =>
            {
                level = new GameObject("LevelManager").AddComponent<LevelManager>();
                level.enabled = false;
                BootScene.SetField(level, "levelVariables", levelVariables);
                BootScene.SetField(level, "progressionData", ScriptableObject.CreateInstance<ProgressionData>());
            });
            return level;
        }
    }
}

/*
 * Saves and restores campaign progress as one JSON snapshot built from the game's singleton
 * managers: day, tokens, error counts, inventory item ids, upgrade tiers and scientist states.
 * SaveGame writes the same JSON both to a file under persistentDataPath and to a PlayerPrefs key.
 * LoadGame reads the file, or the PlayerPrefs copy only when no file exists, then pushes each
 * value back into its manager in a fixed order. Saves also run when a shift ends or an upgrade is
 * bought, and any absent manager is skipped on both save and load.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Project.Core;
using Project.Data;
using Project.Inventory;
using Project.Player;
using Project.Creature;
using Project.Scientist;

namespace Project.Save
{
    /// <summary>
    /// Marked Serializable so JsonUtility writes it as an element of SaveData.upgrades.
    /// </summary>
    [Serializable]
    public class UpgradeSaveEntry
    {
        public string key;
        public int tier;

        public UpgradeSaveEntry() { }
        public UpgradeSaveEntry(string key, int tier)
        {
            this.key = key;
            this.tier = tier;
        }
    }

    /// <summary>
    /// The field defaults are what a save keeps for any manager missing when SaveGame runs: day 1,
    /// no tokens or errors, capacity 3 and four slots.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        // Metadata
        public int saveVersion = 1;
        public string timestamp = string.Empty;

        // Game Progress
        public int currentDay = 1;
        public int tokens = 0;

        // Player Stats
        public int currentErrors = 0;
        public int maxErrorCapacity = 3;

        // Inventory
        public int inventoryMaxSlots = 4;
        /// <summary>
        /// Holds item ids only, in slot order, with empty slots left out. LoadGame maps them back
        /// to items through FindItemById.
        /// </summary>
        public List<string> inventoryItemIds = new List<string>();

        // Upgrades
        public List<UpgradeSaveEntry> upgrades = new List<UpgradeSaveEntry>();

        // Scientist Runtime States
        public List<ScientistRuntimeState> scientistStates = new List<ScientistRuntimeState>();

        /// <summary>
        /// The lists start empty, so SaveGame can Add to them without null checks.
        /// </summary>
        public SaveData() 
        {
            inventoryItemIds = new List<string>();
            upgrades = new List<UpgradeSaveEntry>();
            scientistStates = new List<ScientistRuntimeState>();
        }
    }

    [DisallowMultipleComponent]
    public class SaveManager : MonoBehaviour
    {
        public static SaveManager Instance { get; private set; }

        public event Action OnGameSaved;
        public event Action<SaveData> OnGameLoaded;

        /// <summary>
        /// The file name and the PlayerPrefs key both hold the same JSON text. Changing either one
        /// makes existing saves invisible to HasSaveGame and LoadGame.
        /// </summary>
        private const string SAVE_FILE_NAME = "project_nightwatch_save.json";
        private const string PREFS_BACKUP_KEY = "NIGHTWATCH_SAVE_DATA_JSON";
        private string saveFilePath;

        private void Awake()
        {
            // A second SaveManager destroys its whole GameObject and stops, leaving the first one
            // as Instance.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            saveFilePath = Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME);
            // The item list is cached at startup so that loading can map ids to ItemDataSO assets
            // without a fresh search each time.
            CacheItemDatabase();
        }

        private void Start()
        {
            // Binding waits for Start, after Awake, so the GameManager and UpgradeManager
            // singletons can already be set. A manager still null here never gets its auto-save
            // bound, because this is the only place binding happens.
            BindAutoSaveEvents();
        }

        private void OnDestroy()
        {
            // Unsubscribes through the same singletons. If they were destroyed first, the null
            // checks skip them.
            UnbindAutoSaveEvents();
        }

        private void BindAutoSaveEvents()
        {
            if (GameManager.Instance != null && GameManager.Instance.DayManager != null)
            {
                GameManager.Instance.DayManager.OnShiftEnded += HandleShiftEndedAutoSave;
            }

            if (UpgradeManager.Instance != null)
            {
                UpgradeManager.Instance.OnUpgradePurchased += HandleUpgradePurchasedAutoSave;
            }
        }

        private void UnbindAutoSaveEvents()
        {
            if (GameManager.Instance != null && GameManager.Instance.DayManager != null)
            {
                GameManager.Instance.DayManager.OnShiftEnded -= HandleShiftEndedAutoSave;
            }

            if (UpgradeManager.Instance != null)
            {
                UpgradeManager.Instance.OnUpgradePurchased -= HandleUpgradePurchasedAutoSave;
            }
        }

        private void HandleShiftEndedAutoSave(int dayNumber)
        {
            // A shift ended on maximum strikes is not saved, so a reload returns to the last good save.
            if (ErrorManager.Instance != null && ErrorManager.Instance.HasReachedMaxErrors) return;
            Debug.Log($"[SAVE SYSTEM] Shift {dayNumber} ended. Triggering automatic campaign save...");
            SaveGame();
        }

        private void HandleUpgradePurchasedAutoSave(string upgradeKey, int newTier)
        {
            Debug.Log($"[SAVE SYSTEM] Upgrade '{upgradeKey}' purchased. Triggering auto-save...");
            // Every purchase saves, so buying three upgrades in a row writes the file three times.
            SaveGame();
        }

        private List<ItemDataSO> cachedItemDatabase = new List<ItemDataSO>();

        private void CacheItemDatabase()
        {
            cachedItemDatabase.Clear();
            // Resources.FindObjectsOfTypeAll returns the ItemDataSO objects currently loaded, not
            // only those in a Resources folder.
            var items = Resources.FindObjectsOfTypeAll<ItemDataSO>();
            if (items != null)
            {
                cachedItemDatabase.AddRange(items);
            }
        }

        public bool HasSaveGame()
        {
            // Returns true if either copy exists, even when only the PlayerPrefs backup is left.
            return File.Exists(saveFilePath) || PlayerPrefs.HasKey(PREFS_BACKUP_KEY);
        }

        public void SaveGame()
        {
            try
            {
                // A fresh SaveData is built each time, so nothing from an earlier save carries
                // over, and skipped sections keep its defaults.
                SaveData data = new SaveData();
                data.timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                // 1. Progress & Tokens
                if (GameManager.Instance != null && GameManager.Instance.DayManager != null)
                {
                    data.currentDay = GameManager.Instance.DayManager.CurrentDay;
                }

                if (EconomyManager.Instance != null)
                {
                    data.tokens = EconomyManager.Instance.CurrentTokens;
                }

                // 2. Errors & Nerve Capacity
                if (ErrorManager.Instance != null)
                {
                    data.currentErrors = ErrorManager.Instance.CurrentErrors;
                    data.maxErrorCapacity = ErrorManager.Instance.MaxErrorCapacity;
                }

                // 3. Inventory Items
                if (InventoryManager.Instance != null)
                {
                    data.inventoryMaxSlots = InventoryManager.Instance.MaxSlots;
                    // Empty slots are skipped, so slot positions are not kept. Items in slots 1
                    // and 3 of four come back as two ids.
                    foreach (var slot in InventoryManager.Instance.Slots)
                    {
                        if (slot != null && slot.ItemData != null)
                        {
                            data.inventoryItemIds.Add(slot.ItemData.ItemId);
                        }
                    }
                }

                // 4. Shop Upgrades
                if (UpgradeManager.Instance != null)
                {
                    foreach (var upgrade in UpgradeManager.Instance.AllUpgrades)
                    {
                        data.upgrades.Add(new UpgradeSaveEntry(upgrade.key, upgrade.currentTier));
                    }
                }

                // 5. Scientist Runtime States
                if (ScientistSystem.Instance != null)
                {
                    // Replaces the empty list with a new list of the system's current state
                    // objects.
                    data.scientistStates = ScientistSystem.Instance.ExportRuntimeStates();
                }

                // Serialize to JSON
                string json = JsonUtility.ToJson(data, true);
                // The file is written before PlayerPrefs. If the write throws, the backup is not
                // updated and OnGameSaved is not raised.
                File.WriteAllText(saveFilePath, json);
                
                // Backup to PlayerPrefs
                PlayerPrefs.SetString(PREFS_BACKUP_KEY, json);
                PlayerPrefs.Save();

                Debug.Log($"<color=#55ff55>[SAVE SYSTEM] Campaign saved successfully! Day {data.currentDay} | Tokens: {data.tokens} | File: {saveFilePath}</color>");
                OnGameSaved?.Invoke();
            }
            catch (Exception e)
            {
                // Errors are only logged, so callers of SaveGame get no signal that saving failed.
                Debug.LogError($"[SAVE SYSTEM] Error saving game: {e.Message}");
            }
        }

        public bool LoadGame()
        {
            try
            {
                string json = string.Empty;

                // The file takes priority over PlayerPrefs, and the backup is read only when no
                // file exists. An existing but empty file therefore returns false without trying
                // the backup.
                if (File.Exists(saveFilePath))
                {
                    json = File.ReadAllText(saveFilePath);
                }
                else if (PlayerPrefs.HasKey(PREFS_BACKUP_KEY))
                {
                    json = PlayerPrefs.GetString(PREFS_BACKUP_KEY);
                }

                if (string.IsNullOrEmpty(json))
                {
                    Debug.LogWarning("[SAVE SYSTEM] No save data found to load.");
                    return false;
                }

                SaveData data = JsonUtility.FromJson<SaveData>(json);
                if (data == null)
                {
                    Debug.LogError("[SAVE SYSTEM] Failed to deserialize save data.");
                    return false;
                }

                // 1. Restore Progress & Tokens
                if (GameManager.Instance != null && GameManager.Instance.DayManager != null)
                {
                    // Day is restored first, through StartDay with the saved number and then
                    // StartShift.
                    GameManager.Instance.DayManager.StartDay(data.currentDay);
                    GameManager.Instance.DayManager.StartShift();
                }

                if (EconomyManager.Instance != null)
                {
                    // ResetTokens comes before AddTokens so the saved count is not added on top of
                    // the balance held before loading.
                    EconomyManager.Instance.ResetTokens();
                    EconomyManager.Instance.AddTokens(data.tokens, "Save Data Restored");
                }

                // 2. Restore Errors & Capacity
                if (ErrorManager.Instance != null)
                {
                    ErrorManager.Instance.ResetErrors();
                    // A saved capacity of 0 or less falls back to 3. Capacity is set before
                    // AddError so the restored count is applied against the saved limit.
                    ErrorManager.Instance.MaxErrorCapacity = data.maxErrorCapacity > 0 ? data.maxErrorCapacity : 3;
                    if (data.currentErrors > 0)
                    {
                        // Zero saved errors skip AddError entirely. For example, 2 saved errors
                        // come back as a single AddError call with 2.
                        ErrorManager.Instance.AddError(data.currentErrors, "Restored Infractions");
                    }
                }

                // 3. Restore Shop Upgrades
                if (UpgradeManager.Instance != null && data.upgrades != null)
                {
                    foreach (var entry in data.upgrades)
                    {
                        var upgrade = UpgradeManager.Instance.GetUpgrade(entry.key);
                        if (upgrade != null)
                        {
                            // All tiers are written before ApplyAllActiveUpgrades runs, so bonuses
                            // come from the final tiers. Keys with no matching upgrade are
                            // ignored.
                            upgrade.currentTier = entry.tier;
                        }
                    }
                    // Re-apply active upgrade bonuses
                    UpgradeManager.Instance.ApplyAllActiveUpgrades();
                }

                // 4. Restore Inventory
                if (InventoryManager.Instance != null && data.inventoryItemIds != null)
                {
                    // Expand inventory slots first
                    if (data.inventoryMaxSlots > InventoryManager.Instance.MaxSlots)
                    {
                        // Slots only grow: a saved 6 against 4 current expands by 2, while a saved
                        // 3 against 4 current leaves 4. Expansion comes before ClearInventory so
                        // its loop covers the larger count.
                        InventoryManager.Instance.ExpandMaxSlots(data.inventoryMaxSlots - InventoryManager.Instance.MaxSlots);
                    }

                    // Clear current slots
                    ClearInventory();

                    // Restore saved items
                    foreach (var itemId in data.inventoryItemIds)
                    {
                        ItemDataSO foundItem = FindItemById(itemId);
                        if (foundItem != null)
                        {
                            // Ids with no matching ItemDataSO are dropped, and the result of
                            // TryAddItem is not checked.
                            InventoryManager.Instance.TryAddItem(foundItem);
                        }
                    }
                }

                // 5. Restore Scientist Runtime States
                if (ScientistSystem.Instance != null && data.scientistStates != null)
                {
                    // ImportRuntimeStates clears the existing states and keeps one per employeeId,
                    // with a later duplicate replacing an earlier one.
                    ScientistSystem.Instance.ImportRuntimeStates(data.scientistStates);
                }

                // 6. The guard is back at full health, and no creature from before the load is left.
                PlayerHealth playerHealth = FindFirstObjectByType<PlayerHealth>();
                if (playerHealth != null) playerHealth.RestoreFullHealth();
                // Every CreatureController object in the scene is destroyed, whatever spawned it.
                foreach (CreatureController creature in FindObjectsByType<CreatureController>(FindObjectsSortMode.None))
                {
                    Destroy(creature.gameObject);
                }

                Debug.Log($"<color=#55ff55>[SAVE SYSTEM] Campaign loaded successfully! Day: {data.currentDay} | Tokens: {data.tokens}</color>");
                // OnGameLoaded receives the parsed SaveData only after every present manager has
                // been updated.
                OnGameLoaded?.Invoke(data);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError($"[SAVE SYSTEM] Error loading game: {e.Message}");
                // An exception stops the restore at that point, leaving earlier managers already
                // changed, and returns false.
                return false;
            }
        }

        /// <summary>
        /// Calls RemoveItemByType for the five listed types once per slot, so with 6 slots that is
        /// 30 calls. Item types outside these five are not removed here.
        /// </summary>
        private void ClearInventory()
        {
            if (InventoryManager.Instance == null) return;
            
            for (int i = 0; i < InventoryManager.Instance.MaxSlots; i++)
            {
                InventoryManager.Instance.RemoveItemByType(ItemType.Food);
                InventoryManager.Instance.RemoveItemByType(ItemType.GeneratorTool);
                InventoryManager.Instance.RemoveItemByType(ItemType.Shotgun);
                InventoryManager.Instance.RemoveItemByType(ItemType.UVDetector);
                InventoryManager.Instance.RemoveItemByType(ItemType.Ammo);
            }
        }

        /// <summary>
        /// A linear search of the cache that returns the first item whose ItemId matches, or null
        /// when none does. An empty cache is rebuilt once before searching.
        /// </summary>
        private ItemDataSO FindItemById(string itemId)
        {
            if (cachedItemDatabase.Count == 0)
            {
                CacheItemDatabase();
            }

            foreach (var item in cachedItemDatabase)
            {
                if (item != null && item.ItemId == itemId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes both the file and the PlayerPrefs copy, so HasSaveGame returns false afterwards.
        /// The log line is written even if neither existed.
        /// </summary>
        public void DeleteSaveGame()
        {
            if (File.Exists(saveFilePath))
            {
                File.Delete(saveFilePath);
            }
            if (PlayerPrefs.HasKey(PREFS_BACKUP_KEY))
            {
                PlayerPrefs.DeleteKey(PREFS_BACKUP_KEY);
                PlayerPrefs.Save();
            }
            Debug.Log("[SAVE SYSTEM] Existing save file deleted.");
        }
    }
}

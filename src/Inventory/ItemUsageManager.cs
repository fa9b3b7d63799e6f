/*
 * Tracks three counters tied to items in the inventory singleton: shotgun rounds, rations left in
 * a food crate and uses left on a generator tool. Reloading removes one Ammo item to refill the
 * gun. Using food or the tool counts its counter down and removes the inventory item only when the
 * last unit is spent, then resets the counter. Each change raises OnItemUsageChanged. A static
 * hook creates a manager after scene load when none exists, and Awake keeps the first instance and
 * destroys later ones.
 */
using System;
using Project.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Project.Inventory
{
    /// <summary>
    /// Strict Singleton manager for tracking ammo, food rations, and equipment durability.
    /// Handles resource consumption and automatic stock/loadout refills/decrements.
    /// Auto-spawns at runtime to avoid scene serialization breaks.
    /// </summary>
    [DisallowMultipleComponent]
    public class ItemUsageManager : MonoBehaviour
    {
        public static ItemUsageManager Instance { get; private set; }

        [Header("Shotgun Ammunition")]
        [SerializeField] private int currentShotgunAmmo = 2;
        [SerializeField] private int maxShotgunAmmo = 2;

        [Header("Food Box Rations")]
        [SerializeField] private int foodRationsInCrate = 3;
        [SerializeField] private int maxFoodRations = 3;

        [Header("Generator Tool Durability")]
        [SerializeField] private int toolUsesRemaining = 3;
        [SerializeField] private int maxToolUses = 3;

        public event Action OnItemUsageChanged;

        public int CurrentShotgunAmmo => currentShotgunAmmo;
        public int MaxShotgunAmmo => maxShotgunAmmo;
        public bool CanFireShotgun => currentShotgunAmmo > 0;

        public int FoodRationsInCrate => foodRationsInCrate;
        public int MaxFoodRations => maxFoodRations;

        public int ToolUsesRemaining => toolUsesRemaining;
        public int MaxToolUses => maxToolUses;
        /// <summary>
        /// Example: 2 of 3 uses gives 0.667; a max of zero or less gives 0 instead of dividing by
        /// zero.
        /// </summary>
        public float ToolDurabilityPercent => maxToolUses > 0 ? Mathf.Clamp01((float)toolUsesRemaining / maxToolUses) : 0f;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void EnsureInstance()
        {
            // Runs after the first scene loads, and again through sceneLoaded after every later
            // one, since the manager goes with its scene; it creates a manager only if none exists
            // in the scene.
            SceneManager.sceneLoaded -= HandleSceneLoaded;
            // Removing before adding keeps exactly one subscription, since this method runs again
            // on each scene load.
            SceneManager.sceneLoaded += HandleSceneLoaded;
            if (Instance == null && FindFirstObjectByType<ItemUsageManager>() == null)
            {
                GameObject managerObj = new GameObject("ItemUsageManager");
                managerObj.AddComponent<ItemUsageManager>();
            }
        }

        private static void HandleSceneLoaded(Scene scene, LoadSceneMode mode) => EnsureInstance();

        private void Awake()
        {
            // A duplicate, such as one placed in a later scene while another is registered,
            // destroys its whole GameObject.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
        }

        public void ConsumeShotgunAmmo()
        {
            // Firing with an empty gun does nothing and raises no event.
            if (currentShotgunAmmo > 0)
            {
                currentShotgunAmmo--;
                OnItemUsageChanged?.Invoke();
            }
        }

        public bool TryReloadShotgun()
        {
            // A full gun does not spend an Ammo item.
            if (currentShotgunAmmo >= maxShotgunAmmo)
            {
                return false;
            }

            if (InventoryManager.Instance == null)
            {
                return false;
            }

            if (!InventoryManager.Instance.HasItem(ItemType.Ammo))
            {
                return false;
            }

            if (InventoryManager.Instance.RemoveItemByType(ItemType.Ammo))
            {
                // One Ammo item refills to the maximum no matter how many rounds were left: with a
                // max of 2, reloading at 0 or at 1 both end at 2.
                currentShotgunAmmo = maxShotgunAmmo;
                OnItemUsageChanged?.Invoke();
                return true;
            }

            return false;
        }

        public void SetShotgunAmmo(int ammo)
        {
            currentShotgunAmmo = Mathf.Clamp(ammo, 0, maxShotgunAmmo);
            OnItemUsageChanged?.Invoke();
        }

        public bool TryConsumeFoodRation()
        {
            if (InventoryManager.Instance == null || !InventoryManager.Instance.HasItem(ItemType.Food))
            {
                return false;
            }

            // While the counter is above 1, a ration is spent and the item stays. With a max of 3,
            // the first two calls take it from 3 to 2 to 1.
            if (foodRationsInCrate > 1)
            {
                foodRationsInCrate--;
                OnItemUsageChanged?.Invoke();
                return true;
            }
            else
            {
                // Last ration: the third call resets the counter to 3 for the next Food item and
                // removes this one from the inventory.
                foodRationsInCrate = maxFoodRations;
                InventoryManager.Instance.RemoveItemByType(ItemType.Food);
                OnItemUsageChanged?.Invoke();
                return true;
            }
        }

        public void SetFoodRations(int count)
        {
            // The lower bound of 1 matches TryConsumeFoodRation, which treats 1 as the last ration
            // and never leaves the counter at 0.
            foodRationsInCrate = Mathf.Clamp(count, 1, maxFoodRations);
            OnItemUsageChanged?.Invoke();
        }

        public bool TryConsumeToolUse()
        {
            if (InventoryManager.Instance == null || !InventoryManager.Instance.HasItem(ItemType.GeneratorTool))
            {
                return false;
            }

            // Same countdown as food: one GeneratorTool item gives maxToolUses uses before it is
            // removed and the counter resets.
            if (toolUsesRemaining > 1)
            {
                toolUsesRemaining--;
                OnItemUsageChanged?.Invoke();
                return true;
            }
            else
            {
                toolUsesRemaining = maxToolUses;
                InventoryManager.Instance.RemoveItemByType(ItemType.GeneratorTool);
                OnItemUsageChanged?.Invoke();
                return true;
            }
        }

        public void SetToolUses(int count)
        {
            // Clamped to at least 1 for the same reason as SetFoodRations.
            toolUsesRemaining = Mathf.Clamp(count, 1, maxToolUses);
            OnItemUsageChanged?.Invoke();
        }
    }
}

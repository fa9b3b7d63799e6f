/*
 * Holds the upgrade catalogue, charges tokens through EconomyManager, and pushes each upgrade's
 * effect onto the player, inventory, UV scanner or error manager. TryPurchase validates the key
 * and tier, refuses ammo that cannot be delivered, spends the cost and raises the tier. It then
 * applies the effect and plays a chime that is synthesized in code. Most effects are computed from
 * the current tier against fixed or cached base values, so ApplyAllActiveUpgrades can reapply them
 * in Start and on every shift start without stacking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Project.Player;
using Project.Inventory;
using Project.Data;

namespace Project.Core
{
    [DisallowMultipleComponent]
    public class UpgradeManager : MonoBehaviour
    {
        /// <summary>
        /// These keys are matched in ApplyUpgradeDirectly; an entry with any other key can still be
        /// bought but has no effect.
        /// </summary>
        public const string UPGRADE_BOOTS = "PatrolBoots";
        public const string UPGRADE_RIG = "InventoryRig";
        public const string UPGRADE_UV = "UVAmplifier";
        public const string UPGRADE_AMMO = "AmmoRequisition";
        public const string UPGRADE_LICENSE = "SecurityLicense";

        public static UpgradeManager Instance { get; private set; }

        /// <summary>
        /// One catalogue entry, filled either from the inspector list or by
        /// InitializeDefaultUpgrades.
        /// </summary>
        [Serializable]
        public class UpgradeData
        {
            public string key;
            public string displayName;
            public string description;
            public int maxTier = 3;
            public int baseCost = 50;
            public int costMultiplier = 25;

            // Runtime progress (resets to 0 on scene reload)
            public int currentTier;
            public bool isRepeatable;

            /// <summary>
            /// Tiered cost grows linearly with the tier already owned: boots cost 75, 115, then 155
            /// (75 + tier × 40), while repeatable entries always cost baseCost.
            /// </summary>
            public int CurrentCost => isRepeatable ? baseCost : baseCost + currentTier * costMultiplier;
            /// <summary>
            /// Repeatable entries are never maxed, so their maxTier is never reached.
            /// </summary>
            public bool IsMaxed => !isRepeatable && currentTier >= maxTier;
        }

        [Header("Upgrade Definitions")]
        [SerializeField] private List<UpgradeData> upgrades = new List<UpgradeData>();

        [Header("Item References")]
        [SerializeField] private ItemDataSO ammoItemData;

        /// <summary>
        /// Fallback values, used only when Start finds no player or inventory to read.
        /// </summary>
        private float basePlayerWalkSpeed = 4.5f;
        private int baseInventorySlots = 4;
        private AudioSource audioSource;
        private AudioClip purchaseChimeClip;

        public event Action<string, int> OnUpgradePurchased; // key, newTier

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject); return;
            }
            Instance = this;
            // Defaults are filled in Awake so GetUpgrade and TryPurchase already work before Start
            // runs.
            InitializeDefaultUpgrades();
            SetupAudio();
            LoadAmmoAssetIfMissing();
        }

        private void Start()
        {
            // Subscribes only if the DayManager exists by Start; otherwise upgrades are reapplied
            // only in Start and after purchases.
            if (GameManager.Instance != null && GameManager.Instance.DayManager != null)
            {
                GameManager.Instance.DayManager.OnShiftStarted += HandleShiftStarted;
            }

            // Cache actual player speed
            var player = FindFirstObjectByType<FirstPersonController>();
            if (player != null)
            {
                // Cached before ApplyAllActiveUpgrades runs, so boot tiers scale from this speed
                // instead of compounding on an already boosted value.
                basePlayerWalkSpeed = player.WalkSpeed;
            }

            // Cache the inventory capacity before any rig tier is applied
            if (InventoryManager.Instance != null)
            {
                baseInventorySlots = InventoryManager.Instance.MaxSlots;
            }

            ApplyAllActiveUpgrades();
        }

        private void OnDestroy()
        {
            if (GameManager.Instance != null && GameManager.Instance.DayManager != null)
            {
                GameManager.Instance.DayManager.OnShiftStarted -= HandleShiftStarted;
            }
        }

        private void SetupAudio()
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;
            // A spatial blend of 0.2 keeps the chime mostly 2D with slight positional effect.
            audioSource.spatialBlend = 0.2f;

            purchaseChimeClip = GeneratePurchaseChimeClip();
        }

        /// <summary>
        /// Takes the first loaded non-shotgun ItemDataSO whose asset name or ItemName contains
        /// "Ammo"; if none is found, ammoItemData stays null and TryPurchase refuses ammo.
        /// </summary>
        private void LoadAmmoAssetIfMissing()
        {
            if (ammoItemData == null)
            {
                var allItems = Resources.FindObjectsOfTypeAll<ItemDataSO>();
                foreach (var item in allItems)
                {
                    if (item.ItemType != ItemType.Shotgun)
                    {
                        if (item.name.Contains("Ammo") || item.ItemName.Contains("Ammo"))
                        {
                            ammoItemData = item;
                            return;
                        }
                    }
                }
            }
        }

        private void InitializeDefaultUpgrades()
        {
            // Defaults are added only to an empty list, so any entries set in the inspector
            // replace all five.
            if (upgrades.Count == 0)
            {
                upgrades.Add(new UpgradeData {
                    key = UPGRADE_BOOTS, displayName = "Tactical Patrol Boots",
                    description = "+15% Sprint & Movement Velocity across facility corridors.",
                    maxTier = 3, baseCost = 75, costMultiplier = 40 });

                upgrades.Add(new UpgradeData {
                    key = UPGRADE_RIG, displayName = "Extended Duty Belt Rig",
                    description = "+1 Additional Inventory Carrying Slot (Max 6 items).",
                    maxTier = 2, baseCost = 90, costMultiplier = 60 });

                upgrades.Add(new UpgradeData {
                    key = UPGRADE_UV, displayName = "UV Detector Collimator Lens",
                    description = "+1.8m UV Beam Reach and wider scan angle tolerance.",
                    maxTier = 3, baseCost = 60, costMultiplier = 35 });

                upgrades.Add(new UpgradeData {
                    key = UPGRADE_AMMO, displayName = "Shotgun Shell Requisition (x2)",
                    description = "Emergency ammunition crate delivered directly to guard inventory.",
                    maxTier = 99, costMultiplier = 0, isRepeatable = true, baseCost = 40 });

                upgrades.Add(new UpgradeData {
                    key = UPGRADE_LICENSE, displayName = "Security Clearance Extension (Tier-2)",
                    description = "+1 Maximum Security Violation Strike Tolerance (Error Capacity: 4).",
                    maxTier = 1, baseCost = 120, costMultiplier = 0 });
            }
        }

        public UpgradeData GetUpgrade(string key)
        {
            foreach (var u in upgrades) if (u.key == key) return u;
            return null;
        }

        public IReadOnlyList<UpgradeData> AllUpgrades => upgrades;

        public bool TryPurchase(string key, out string feedbackMessage)
        {
            var upg = GetUpgrade(key);
            if (upg == null) { feedbackMessage = "Invalid upgrade key."; return false; }
            if (upg.IsMaxed) { feedbackMessage = $"<color=#ffff55>{upg.displayName} is already at MAX tier.</color>"; return false; }

            // Ammo is refused before payment when there is no free slot or no item to deliver, so
            // no tokens are spent for nothing.
            if (key == UPGRADE_AMMO && (ammoItemData == null || InventoryManager.Instance == null || !InventoryManager.Instance.CanAddItem()))
            {
                feedbackMessage = "<color=#ff5555>PURCHASE REJECTED: No free inventory slot for delivery.</color>";
                return false;
            }

            int cost = upg.CurrentCost;
            // Tokens are spent only after every other check has passed, and a missing
            // EconomyManager is reported as insufficient funds.
            if (EconomyManager.Instance == null || !EconomyManager.Instance.TrySpendTokens(cost, $"Requisition: {upg.displayName}"))
            {
                feedbackMessage = $"<color=#ff5555>PURCHASE REJECTED: Insufficient Tokens (Need {cost} T).</color>";
                return false;
            }

            // The tier is raised before ApplyUpgradeDirectly, because every effect is computed
            // from the new tier.
            upg.currentTier++;
            ApplyUpgradeDirectly(upg);
            PlayPurchaseSound();

            feedbackMessage = $"<color=#55ff55>REQUISITION APPROVED: {upg.displayName} installed.</color>";
            OnUpgradePurchased?.Invoke(key, upg.currentTier);
            return true;
        }

        private void ApplyUpgradeDirectly(UpgradeData upg)
        {
            switch (upg.key)
            {
                case UPGRADE_BOOTS:
                    var player = FindFirstObjectByType<FirstPersonController>();
                    if (player != null)
                    {
                        // Scales the cached base by 1 + 0.15 × tier: tier 2 on 4.5 m/s gives 4.5 ×
                        // 1.3 = 5.85.
                        player.WalkSpeed = basePlayerWalkSpeed * (1.0f + 0.15f * upg.currentTier);
                        Debug.Log($"[UPGRADE] Movement speed increased to {player.WalkSpeed:F1} m/s (Tier {upg.currentTier})");
                    }
                    break;

                case UPGRADE_RIG:
                    if (InventoryManager.Instance != null)
                    {
                        // Expands only up to the base capacity plus the tier, so reapplying the same
                        // tier adds nothing; tier 2 gives 4 + 2 = 6.
                        InventoryManager.Instance.ExpandMaxSlots(baseInventorySlots + upg.currentTier - InventoryManager.Instance.MaxSlots);
                        Debug.Log($"[UPGRADE] Inventory capacity expanded to {InventoryManager.Instance.MaxSlots} slots.");
                    }
                    break;

                case UPGRADE_UV:
                    var scanner = FindFirstObjectByType<PlayerUVScanner>();
                    if (scanner != null)
                    {
                        // Both values are set outright from the tier: tier 3 gives 6 + 5.4 = 11.4
                        // for range and 0.85 + 0.75 = 1.6 for radius.
                        scanner.ScanRange = 6.0f + 1.8f * upg.currentTier;
                        scanner.ScanRadius = 0.85f + 0.25f * upg.currentTier;
                        Debug.Log($"[UPGRADE] UV Scanner reach expanded to {scanner.ScanRange:F1}m (Tier {upg.currentTier})");
                    }
                    break;

                case UPGRADE_AMMO:
                    if (InventoryManager.Instance != null && ammoItemData != null)
                    {
                        // Each purchase gives a single TryAddItem call; TryPurchase has already
                        // checked that a slot is free.
                        InventoryManager.Instance.TryAddItem(ammoItemData);
                        Debug.Log("[UPGRADE] Requisitioned shotgun ammunition added to inventory.");
                    }
                    break;

                case UPGRADE_LICENSE:
                    if (ErrorManager.Instance != null)
                    {
                        // The capacity is set, not added to, so reapplying tier 1 still gives 3 +
                        // 1 = 4.
                        ErrorManager.Instance.MaxErrorCapacity = 3 + upg.currentTier;
                        Debug.Log($"[UPGRADE] Security License upgraded. Max Error Capacity is now {ErrorManager.Instance.MaxErrorCapacity}.");
                    }
                    break;
            }
        }

        /// <summary>
        /// Reapplies each owned upgrade, because effects live on other objects; repeatable ammo is
        /// delivered on purchase only, so it is skipped here.
        /// </summary>
        public void ApplyAllActiveUpgrades()
        {
            for (int i = 0; i < upgrades.Count; i++)
            {
                if (upgrades[i].currentTier > 0 && !upgrades[i].isRepeatable)
                {
                    ApplyUpgradeDirectly(upgrades[i]);
                }
            }
        }

        private void HandleShiftStarted(int day)
        {
            // Reapplied at each shift start because the player, inventory, scanner and error
            // manager can hold values of their own.
            ApplyAllActiveUpgrades();
        }

        public void PlayPurchaseSound()
        {
            if (audioSource != null && purchaseChimeClip != null)
            {
                audioSource.PlayOneShot(purchaseChimeClip, 0.8f);
            }
        }

        /// <summary>
        /// Synthesizes a 0.35 s mono clip of 15435 samples at 44100 Hz: 880 Hz for the first 0.15 s
        /// and 1320 Hz after that. Amplitude peaks at 0.4, with a decay of exp(-16 t) whose
        /// envelope restarts every 0.15 s.
        /// </summary>
        private AudioClip GeneratePurchaseChimeClip()
        {
            int sampleRate = 44100;
            float duration = 0.35f;
            int sampleCount = Mathf.FloorToInt(sampleRate * duration);
            float[] samples = new float[sampleCount];

            for (int i = 0; i < sampleCount; i++)
            {
                float t = i / (float)sampleRate;
                // Double chime tones (high-pitched 880Hz & 1320Hz)
                float freq = t < 0.15f ? 880f : 1320f;
                float tone = Mathf.Sin(2f * Mathf.PI * freq * t) * 0.4f;
                float envelope = Mathf.Exp(-(t % 0.15f) * 16f);
                samples[i] = tone * envelope;
            }

            // The clip is created non-streaming so SetData can fill all of its samples in one
            // call.
            var clip = AudioClip.Create("UpgradePurchasedChime", sampleCount, 1, sampleRate, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}

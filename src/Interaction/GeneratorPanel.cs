using UnityEngine;
using Project.Core;
using Project.Tasks;
using Project.Inventory;
using Project.Data;

namespace Project.Interaction
{
    /// <summary>
    /// Interactable GeneratorPanel component attached directly to the Generator prefab.
    /// Requires the player to possess 'ItemType.GeneratorTool' inside their Inventory Backpack to repair the generator.
    /// Allows EXACTLY 3 repairs per inventory tool item before the tool is consumed.
    /// Provides immersive visual panel feedback (failure red vs active green lights).
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class GeneratorPanel : MonoBehaviour, IInteractable
    {
        [Header("Task Reference")]
        [SerializeField] private GeneratorTask generatorTask;

        [Header("Visual Feedback")]
        [Tooltip("Jeneratorun calisma durumunu belirten panel isigi.")]
        [SerializeField] private Renderer statusLightRenderer;

        [SerializeField] private Color normalColor = Color.green;
        [SerializeField] private Color failureColor = Color.red;

        [Header("Audio Feedback")]
        [SerializeField] private float audioVolume = 0.90f;

        private AudioSource audioSource;
        private AudioClip repairAudioClip;

        /// <summary>
        /// The panel is usable only while the task is active, which is the same condition that
        /// turns the light red.
        /// </summary>
        public bool CanInteract => generatorTask != null && generatorTask.IsActive;

        private void Awake()
        {
            SetupAudio();
        }

        private void Start()
        {
            if (generatorTask == null)
            {
                generatorTask = FindFirstObjectByType<GeneratorTask>();
            }

            // Runs once before the event hooks so the light matches the task state at startup, not
            // just after the first task event.
            UpdateVisualFeedback();

            if (generatorTask != null)
            {
                // Start, complete and fail all just repaint the light, so one handler serves all
                // three events.
                generatorTask.OnTaskStarted += HandleTaskStateChanged;
                generatorTask.OnTaskCompleted += HandleTaskStateChanged;
                generatorTask.OnTaskFailed += HandleTaskStateChanged;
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
            audioSource.spatialBlend = 0.85f; // 3D spatial mechanical audio
            audioSource.minDistance = 1f;
            audioSource.maxDistance = 15f;

            repairAudioClip = GenerateGeneratorRepairClip();
        }

        private void OnDestroy()
        {
            // Unhooks from the task so its events do not call back into this destroyed panel.
            if (generatorTask != null)
            {
                generatorTask.OnTaskStarted -= HandleTaskStateChanged;
                generatorTask.OnTaskCompleted -= HandleTaskStateChanged;
                generatorTask.OnTaskFailed -= HandleTaskStateChanged;
            }
        }

        private void HandleTaskStateChanged(TaskBase task)
        {
            UpdateVisualFeedback();
        }

        /// <summary>
        /// IInteractable logic, returns prompt displaying current uses remaining if holding the tool.
        /// </summary>
        public string GetInteractionPrompt()
        {
            if (generatorTask == null || !generatorTask.IsActive) return string.Empty;

            // Supports checking proper tool items type from the inventory
            if (InventoryManager.Instance != null && InventoryManager.Instance.HasItem(ItemType.GeneratorTool))
            {
                // Without an ItemUsageManager the prompt shows a full 3/3 at 100%, as if the tool
                // were unused.
                int currentUses = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.ToolUsesRemaining : 3;
                int maxUses = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxToolUses : 3;
                int durabilityPercent = ItemUsageManager.Instance != null ? Mathf.RoundToInt(ItemUsageManager.Instance.ToolDurabilityPercent * 100f) : 100;
                return $"E - Repair Generator [Tool Condition: {currentUses}/{maxUses} ({durabilityPercent}%) | Deadline: {generatorTask.FormattedDeadline}]";
            }
            else
            {
                return "<color=#ff5555>Repair Kit Required (ItemType.GeneratorTool) [Deadline: " + generatorTask.FormattedDeadline + "]</color>";
            }
        }

        /// <summary>
        /// Attempts to run repair sequences:
        /// - Multi-use tracking for ItemType.GeneratorTool (3 uses max).
        /// </summary>
        public void Interact(GameObject interactor)
        {
            if (!CanInteract) return;

            // Checking backpack inventory content directly by selected item type
            if (InventoryManager.Instance == null) return;

            if (!InventoryManager.Instance.HasItem(ItemType.GeneratorTool))
            {
                Debug.LogWarning("[GENERATOR PANEL] Jenerator tamir edilemez! Envanterde GeneratorEquipment alet cantasi yok.");
                return;
            }

            // With no ItemUsageManager the whole tool item is removed on the first repair, so the
            // three-use budget holds only when the manager exists.
            bool consumedSuccessfully = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.TryConsumeToolUse() : InventoryManager.Instance.RemoveItemByType(ItemType.GeneratorTool);

            if (consumedSuccessfully)
            {
                if (audioSource != null && repairAudioClip != null)
                {
                    audioSource.PlayOneShot(repairAudioClip, audioVolume);
                }

                // The repair runs only after a use was consumed; a failed consume leaves the task
                // untouched and plays no sound.
                generatorTask.RepairGenerator();

                UpdateVisualFeedback();

                // Falls back to 0 when no ItemUsageManager exists, because the tool item was
                // removed outright in that case.
                int usesLeft = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.ToolUsesRemaining : 0;
                int maxUses = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxToolUses : 3;
                Debug.Log($"<color=#55ff55>[GENERATOR PANEL] Jenerator tamir edildi. (Alet Kalan Kullanim: {usesLeft}/{maxUses})</color>");
            }
        }

        /// <summary>
        /// Visual lighting adjustments matching task status.
        /// </summary>
        private void UpdateVisualFeedback()
        {
            if (statusLightRenderer == null) return;

            // The light shows red while the task is active, since an active task means the
            // generator is failing; green covers completed, failed and missing tasks.
            bool isFailing = generatorTask != null && generatorTask.IsActive;
            // Reading .material gives this renderer its own material instance, so the colour
            // change does not spread to other renderers sharing the asset.
            statusLightRenderer.material.color = isFailing ? failureColor : normalColor;
        }

        // ---------------------------------------------------------
        // PROCEDURAL INDUSTRIAL MECHANICAL AUDIO FEEDBACK
        // ---------------------------------------------------------
        private AudioClip GenerateGeneratorRepairClip()
        {
            int sampleRate = 44100;
            float duration = 0.85f;
            // 44100 * 0.85 gives 37485 mono samples.
            int sampleLength = Mathf.FloorToInt(sampleRate * duration);
            float[] samples = new float[sampleLength];
            float spoolPhase = 0f;

            for (int i = 0; i < sampleLength; i++)
            {
                // t is the time in seconds; the phase windows below overlap between 0.4s and
                // 0.45s, so the air pump and the motor spool-up blend there.
                float t = (float)i / sampleRate;

                // Phase 1: Wrench snaps engaging the bolt (0.0s - 0.25s)
                float click = t < 0.25f ? Mathf.Sin(Mathf.PI * 2f * 800f * t) * (Random.value * 0.4f) : 0f;

                // Phase 2: Heavy compressed air hiss / Pumping expansion (0.25s - 0.45s)
                float airPump = (t >= 0.25f && t < 0.45f) ? ((Random.value * 2f - 1f) * 0.5f) : 0f;

                // Phase 3: Motor spooling up deep to optimal operating frequency (0.4s - 0.85s)
                float frequency = 60f + ((t - 0.4f) * 40f);
                // The frequency goes below 60 Hz before 0.4s, but spoolUp is zeroed there, so only
                // the range from 60 Hz up to about 78 Hz at 0.85s is heard; the phase is
                // accumulated sample by sample, so the heard pitch follows frequency.
                spoolPhase = (spoolPhase + Mathf.PI * 2f * frequency / sampleRate) % (Mathf.PI * 2f);
                float spoolUp = t >= 0.4f ? Mathf.Sin(spoolPhase) * 0.6f : 0f;

                samples[i] = (click * 0.5f) + (airPump * 0.4f) + (spoolUp * 0.6f);
            }

            // Built once in Awake as a single-channel, non-streamed clip and reused for every
            // repair.
            AudioClip clip = AudioClip.Create("GeneratorRepair", sampleLength, 1, sampleRate, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}

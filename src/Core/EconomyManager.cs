/*
 * Keeps one token balance that grows through AddTokens and shrinks through TrySpendTokens. Each
 * change is announced by OnTokensChanged, which carries the signed change and the new balance. In
 * Start the manager subscribes to checkpoint, task, skinwalker and creature events and turns good
 * outcomes into fixed rewards; OnDestroy removes those subscriptions. Every reward plays a chime
 * built once in Awake and sets up a four-second notice, which Update counts down and OnGUI draws
 * near the top of the screen. Awake also adds an UpgradeManager to this object when the scene has
 * none.
 */
using System;
using UnityEngine;
using Project.Checkpoint;
using Project.Tasks;
using Project.Skinwalker;
using Project.NPC;
using Project.Creature;

namespace Project.Core
{
    /// <summary>
    /// Complete Economy Layer handling Tokens/Credits operations.
    /// Rewards successful investigations, successful task handling, and Skinwalker neutralization.
    /// Generates procedural retro cash-register chimes and floating screen notifications.
    /// </summary>
    [DisallowMultipleComponent]
    public class EconomyManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake. Any later instance destroys its whole GameObject in
        /// Awake.
        /// </summary>
        public static EconomyManager Instance { get; private set; }

        [Header("Reward Balances")]
        [Tooltip("Dogru checkpoint kararinda kazanilan Token.")]
        [SerializeField] private int correctDecisionReward = 50;
        
        [Tooltip("Basariyla tamamlanan tesis gorevinde kazanilan Token.")]
        [SerializeField] private int taskCompletionReward = 35;
        
        [Tooltip("Notralize edilen Skinwalker / yaratik basina savunma primi.")]
        [SerializeField] private int creatureNeutralizedReward = 100;

        [Header("Starting Economy")]
        [Tooltip("Oyuncunun baslangicta sahip olacagi Token bakiyesi.")]
        [SerializeField] private int startingTokens = 150;
        [Header("Runtime State")]
        [SerializeField] private int currentTokens = 150;

        // --- AUDIO SYNTHESIS ---
        private AudioSource audioSource;
        /// <summary>
        /// Built once in SetupAudio and reused for every reward.
        /// </summary>
        private AudioClip tokenEarnedClip;

        // --- UI NOTIFICATION QUEUE ---
        private int lastEarnedAmount = 0;
        private string lastEarnedReason = string.Empty;
        private float earnedNotificationTimer = 0f;

        /// <summary>
        /// The first value is positive when tokens are earned, negative when they are spent, and
        /// zero on ResetTokens.
        /// </summary>
        public event Action<int, int> OnTokensChanged; // delta amount, current balance
        public int CurrentTokens => currentTokens;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            // For example, a serialized 0 becomes 150 with the default startingTokens, while a
            // serialized 80 stays 80.
            if (currentTokens <= 0)
            {
                currentTokens = startingTokens;
            }

            SetupAudio();

            // Automatically ensure UpgradeManager is present in the scene
            if (FindFirstObjectByType<UpgradeManager>() == null)
            {
                // The added UpgradeManager lives on this GameObject, so it is destroyed along with
                // the economy.
                gameObject.AddComponent<UpgradeManager>();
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
            audioSource.spatialBlend = 0.25f; // Mostly 2D with mild internal UI acoustics

            tokenEarnedClip = GenerateTokenChimeClip();
        }

        private void Start()
        {
            // Binding waits for Start so that the other managers' Awake has already set their
            // Instance. A manager that is missing at this point is skipped and never bound later.
            BindEconomyEvents();
        }

        private void Update()
        {
            // The countdown runs on Time.deltaTime, so it stops while the time scale is zero.
            if (earnedNotificationTimer > 0f)
            {
                earnedNotificationTimer -= Time.deltaTime;
                if (earnedNotificationTimer <= 0f)
                {
                    lastEarnedAmount = 0;
                    lastEarnedReason = string.Empty;
                }
            }
        }

        private void OnDestroy()
        {
            UnbindEconomyEvents();
        }

        private void BindEconomyEvents()
        {
            if (CheckpointManager.Instance != null)
            {
                CheckpointManager.Instance.OnDecisionEvaluated += HandleCheckpointDecision;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskResolved += HandleTaskResolved;
            }

            if (SkinwalkerManager.Instance != null)
            {
                SkinwalkerManager.Instance.OnSkinwalkerNeutralized += HandleSkinwalkerNeutralized;
            }

            // Subscribe to individual creature neutralization
            CreatureController.OnAnyCreatureNeutralized += HandleCreatureNeutralized;
        }

        private void UnbindEconomyEvents()
        {
            if (CheckpointManager.Instance != null)
            {
                CheckpointManager.Instance.OnDecisionEvaluated -= HandleCheckpointDecision;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskResolved -= HandleTaskResolved;
            }

            if (SkinwalkerManager.Instance != null)
            {
                SkinwalkerManager.Instance.OnSkinwalkerNeutralized -= HandleSkinwalkerNeutralized;
            }

            // The creature event is static and outlives this object, so the handler must be
            // removed here even if no manager instance exists.
            CreatureController.OnAnyCreatureNeutralized -= HandleCreatureNeutralized;
        }

        public void AddTokens(int amount, string reason)
        {
            // A zero or negative amount is ignored with no chime, no notice and no event.
            if (amount <= 0) return;

            currentTokens += amount;
            lastEarnedAmount = amount;
            lastEarnedReason = reason;
            // A new reward replaces the one on screen and restarts the four seconds. Rewards
            // earned close together are not added up in the notice.
            earnedNotificationTimer = 4f;

            PlayTokenChime();
            Debug.Log($"<color=#ffff55>[ECONOMY] +{amount} TOKENS EARNED!</color> Sebep: {reason} | Toplam Bakiye: {currentTokens}");
            OnTokensChanged?.Invoke(amount, currentTokens);
        }

        public bool TrySpendTokens(int amount, string reason)
        {
            // Spending fails and leaves the balance unchanged when the amount is not positive or
            // exceeds the balance. For example, with 150 tokens, spending 150 succeeds and leaves
            // 0, while spending 151 returns false.
            if (amount <= 0 || currentTokens < amount)
            {
                Debug.LogWarning($"[ECONOMY] Yetersiz bakiye! Gerekli: {amount}, Mevcut: {currentTokens}");
                return false;
            }

            currentTokens -= amount;
            Debug.Log($"[ECONOMY] -{amount} Tokens harcandi. Sebep: {reason} | Kalan: {currentTokens}");
            OnTokensChanged?.Invoke(-amount, currentTokens);
            return true;
        }

        // --- REWARD HANDLERS ---

        private void HandleCheckpointDecision(NPCController npc, CheckpointDecisionType decision, bool isCorrect)
        {
            if (isCorrect)
            {
                // Only correct decisions pay. A null CardData leaves the name in the reason blank.
                AddTokens(correctDecisionReward, $"Checkpoint Decision ({npc.CardData?.EmployeeName})");
            }
        }

        private void HandleTaskResolved(TaskBase task)
        {
            // Tasks that resolve in any state other than Completed pay nothing.
            if (task != null && task.CurrentState == TaskState.Completed)
            {
                AddTokens(taskCompletionReward, $"Completed Task: {task.TaskName}");
            }
        }

        private void HandleSkinwalkerNeutralized(NPCController npc)
        {
            // Skinwalkers and generic creatures share creatureNeutralizedReward, which is 100 by
            // default.
            AddTokens(creatureNeutralizedReward, $"Skinwalker Neutralized ({npc.CardData?.EmployeeName})");
        }

        private void HandleCreatureNeutralized(CreatureController creature)
        {
            AddTokens(creatureNeutralizedReward, "Creature Neutralized");
        }

        public void ResetTokens()
        {
            // The balance goes to zero, not to startingTokens, and no notice or chime is produced.
            currentTokens = 0;
            OnTokensChanged?.Invoke(0, currentTokens);
        }

        // --- PROCEDURAL AUDIO GENERATION ---

        private void PlayTokenChime()
        {
            if (audioSource != null && tokenEarnedClip != null)
            {
                // PlayOneShot lets chimes from rewards close together overlap instead of cutting
                // each other off.
                audioSource.PlayOneShot(tokenEarnedClip, 0.75f);
            }
        }

        private AudioClip GenerateTokenChimeClip()
        {
            int sampleRate = 44100;
            float duration = 0.32f;
            // 44100 × 0.32 gives 14112 mono samples.
            int numSamples = Mathf.FloorToInt(sampleRate * duration);

            float[] data = new float[numSamples];

            for (int i = 0; i < numSamples; i++)
            {
                float time = (float)i / sampleRate;
                
                // Two stepped notes: B5 (987.77 Hz) then E6 (1318.51 Hz)
                float freq = time < 0.12f ? 987.77f : 1318.51f; 

                // Main sine wave with percussive decay envelope
                float wave = Mathf.Sin(2f * Mathf.PI * freq * time) * 0.45f;
                
                // Add harmonic overtones for metallic character
                float harmonic = Mathf.Sin(2f * Mathf.PI * freq * 2f * time) * 0.15f;
                
                // Fast exponential decay envelope for each step
                float localEnv = Mathf.Exp(-(time % 0.12f) * 18f);
                
                // Because of time % 0.12, the envelope restarts every 0.12 s and has fallen to
                // about exp(-2.16) ≈ 0.115 by each restart. The restart at 0.12 s lines up with
                // the switch to the higher note, and the one at 0.24 s strikes that note a second
                // time before the clip ends at 0.32 s.
                data[i] = (wave + harmonic) * localEnv;
            }

            // Mono and not streamed, so SetData can fill the whole clip at once.
            AudioClip clip = AudioClip.Create("TokenRewardChime", numSamples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        private void OnGUI()
        {
            if (earnedNotificationTimer > 0f && lastEarnedAmount > 0)
            {
                // Modern floating dark credit bubble at top-center
                float w = 340f;
                float h = 46f;
                // Centers the box horizontally; for example, on a 1920-pixel-wide screen x is
                // (1920 − 340) / 2 = 790.
                float x = (Screen.width - w) * 0.5f;
                float y = 135f;

                // GUI.color tints the box, and it is set back to white before the labels so the
                // text keeps its own style colors.
                GUI.color = new Color(0.1f, 0.18f, 0.12f, 0.94f);
                GUI.Box(new Rect(x, y, w, h), string.Empty);

                GUI.color = Color.white;
                GUIStyle titleStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 12,
                    fontStyle = FontStyle.Bold
                };
                titleStyle.normal.textColor = Color.yellow;
                
                GUI.Label(new Rect(x, y + 4f, w, 20f), $"+{lastEarnedAmount} CREDITS (TOKENS) RECEIVED", titleStyle);

                GUIStyle reasonStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 10
                };
                reasonStyle.normal.textColor = new Color(0.7f, 0.9f, 0.7f);
                GUI.Label(new Rect(x, y + 22f, w, 18f), lastEarnedReason, reasonStyle);
            }
        }
    }
}

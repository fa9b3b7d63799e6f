/*
 * Counts campaign stats from events raised by other systems and chooses how the campaign ends.
 * Start finds the DayManager and PlayerHealth and subscribes to them and to the singleton
 * managers; OnDestroy removes the same handlers. A shift ending on or after the final day runs
 * EvaluateFinalCampaignEnding, while reaching max errors or the player dying triggers
 * SecurityBreach or KilledInAction at once. TriggerEnding raises OnCampaignEnded and then shows
 * CampaignEndingUI, which reads these counters and CalculateCampaignGrade. RestartCampaign zeroes
 * the counters, resets errors and tokens, and reloads the scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Project.Core;
using Project.Checkpoint;
using Project.Skinwalker;
using Project.NPC;
using Project.Tasks;
using Project.Scientist;
using Project.Save;
using Project.Player;

namespace Project.Campaign
{
    /// <summary>
    /// CampaignEndingUI's switch also draws any value not listed here as KilledInAction.
    /// </summary>
    public enum CampaignEndingType
    {
        ExemplaryPromotion,
        ConditionalProbation,
        SecurityBreach,
        KilledInAction
    }

    /// <summary>
    /// Aggregates full campaign telemetry across the 3-day span.
    /// Orchestrates ending evaluations for Pass, Fail (Security Breach), and Death screens.
    /// </summary>
    [DisallowMultipleComponent]
    public class CampaignManager : MonoBehaviour
    {
        /// <summary>
        /// A shift ending with a day number at or above this value ends the campaign; with 3, the
        /// end of day 3 does. The ending screen also shows it as the day total.
        /// </summary>
        [Header("Campaign Configuration")]
        [Tooltip("Kampanyada tamamlanacak toplam vardiya sayisi (3 gun).")]
        [SerializeField] private int maxCampaignDays = 3;

        /// <summary>
        /// When on, Awake adds the ending screen to this object if the scene has none.
        /// </summary>
        [Tooltip("Otomatik olarak CampaignEndingUI bilesenini sahneye ekler.")]
        [SerializeField] private bool autoEnsureEndingUI = true;

        [Header("Campaign Telemetry Stats")]
        [SerializeField] private int shiftsCompleted = 0;
        [SerializeField] private int totalPersonnelProcessed = 0;
        [SerializeField] private int totalCorrectDecisions = 0;
        [SerializeField] private int totalWrongDecisions = 0;
        /// <summary>
        /// Counts both neutralized and dismissed skinwalkers.
        /// </summary>
        [SerializeField] private int totalSkinwalkersStopped = 0;
        /// <summary>
        /// Any value above zero forces the SecurityBreach ending and an F grade.
        /// </summary>
        [SerializeField] private int totalSkinwalkersAdmitted = 0;
        [SerializeField] private int totalTasksCompleted = 0;
        [SerializeField] private int totalTasksFailed = 0;
        [SerializeField] private int memoryContradictionsIdentified = 0;

        /// <summary>
        /// Found once in Start and kept, so UnbindEvents removes handlers from the same instances
        /// they were added to.
        /// </summary>
        private DayManager dayManager;
        private PlayerHealth playerHealth;

        public static CampaignManager Instance { get; private set; }

        public int MaxCampaignDays => maxCampaignDays;
        public int ShiftsCompleted => shiftsCompleted;
        public int TotalPersonnelProcessed => totalPersonnelProcessed;
        public int TotalCorrectDecisions => totalCorrectDecisions;
        public int TotalWrongDecisions => totalWrongDecisions;
        public int TotalSkinwalkersStopped => totalSkinwalkersStopped;
        public int TotalSkinwalkersAdmitted => totalSkinwalkersAdmitted;
        public int TotalTasksCompleted => totalTasksCompleted;
        public int TotalTasksFailed => totalTasksFailed;
        public int MemoryContradictionsIdentified => memoryContradictionsIdentified;

        // Global campaign conclusion bus
        public event Action<CampaignEndingType> OnCampaignEnded;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            // On an active object, AddComponent runs the UI's Awake immediately, so
            // CampaignEndingUI.Instance is set before any ending can trigger.
            if (autoEnsureEndingUI && FindFirstObjectByType<CampaignEndingUI>() == null)
            {
                gameObject.AddComponent<CampaignEndingUI>();
            }
        }

        /// <summary>
        /// The lookups and subscriptions wait until Start so other objects' Awake calls have set
        /// their singletons. A manager that is still missing here is skipped and never subscribed
        /// later.
        /// </summary>
        private void Start()
        {
            dayManager = FindFirstObjectByType<DayManager>();
            playerHealth = FindFirstObjectByType<PlayerHealth>();

            BindEvents();
        }

        private void OnDestroy()
        {
            // Removing a handler that was never added has no effect in C#, so this also runs
            // harmlessly for a duplicate destroyed in Awake.
            UnbindEvents();
        }

        /// <summary>
        /// Each source is null-checked separately, so a scene without some managers still gets the
        /// rest of the telemetry.
        /// </summary>
        private void BindEvents()
        {
            if (dayManager != null)
            {
                dayManager.OnShiftEnded += HandleShiftEnded;
            }

            if (CheckpointManager.Instance != null)
            {
                CheckpointManager.Instance.OnDecisionEvaluated += HandleDecisionEvaluated;
            }

            if (SkinwalkerManager.Instance != null)
            {
                SkinwalkerManager.Instance.OnSkinwalkerNeutralized += HandleSkinwalkerNeutralized;
                SkinwalkerManager.Instance.OnSkinwalkerDismissed += HandleSkinwalkerDismissed;
                SkinwalkerManager.Instance.OnSkinwalkerInfiltrated += HandleSkinwalkerInfiltrated;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskResolved += HandleTaskResolved;
            }

            if (ScientistSystem.Instance != null)
            {
                ScientistSystem.Instance.OnConsistencyEvaluated += HandleConsistencyEvaluated;
            }

            if (ErrorManager.Instance != null)
            {
                ErrorManager.Instance.OnMaxErrorsReached += HandleMaxErrorsReached;
            }

            if (playerHealth != null)
            {
                playerHealth.OnPlayerDied += HandlePlayerDied;
            }
        }

        /// <summary>
        /// Must mirror BindEvents exactly; any handler left subscribed would keep this destroyed
        /// object referenced by the other managers.
        /// </summary>
        private void UnbindEvents()
        {
            if (dayManager != null)
            {
                dayManager.OnShiftEnded -= HandleShiftEnded;
            }

            if (CheckpointManager.Instance != null)
            {
                CheckpointManager.Instance.OnDecisionEvaluated -= HandleDecisionEvaluated;
            }

            if (SkinwalkerManager.Instance != null)
            {
                SkinwalkerManager.Instance.OnSkinwalkerNeutralized -= HandleSkinwalkerNeutralized;
                SkinwalkerManager.Instance.OnSkinwalkerDismissed -= HandleSkinwalkerDismissed;
                SkinwalkerManager.Instance.OnSkinwalkerInfiltrated -= HandleSkinwalkerInfiltrated;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskResolved -= HandleTaskResolved;
            }

            if (ScientistSystem.Instance != null)
            {
                ScientistSystem.Instance.OnConsistencyEvaluated -= HandleConsistencyEvaluated;
            }

            if (ErrorManager.Instance != null)
            {
                ErrorManager.Instance.OnMaxErrorsReached -= HandleMaxErrorsReached;
            }

            if (playerHealth != null)
            {
                playerHealth.OnPlayerDied -= HandlePlayerDied;
            }
        }

        // --- TELEMETRY COLLECTORS ---
        private void HandleDecisionEvaluated(NPCController npc, CheckpointDecisionType decision, bool isCorrect)
        {
            // Every evaluated decision counts as processed, whatever its type.
            totalPersonnelProcessed++;
            if (isCorrect)
            {
                totalCorrectDecisions++;
            }
            else
            {
                totalWrongDecisions++;
            }
        }

        private void HandleSkinwalkerNeutralized(NPCController npc)
        {
            totalSkinwalkersStopped++;
        }

        private void HandleSkinwalkerDismissed(NPCController npc)
        {
            totalSkinwalkersStopped++;
        }

        private void HandleSkinwalkerInfiltrated(NPCController npc)
        {
            totalSkinwalkersAdmitted++;
        }

        private void HandleTaskResolved(TaskBase task)
        {
            // Null tasks are ignored, and tasks in any state other than Completed or Failed are
            // not counted.
            if (task == null) return;

            if (task.CurrentState == TaskState.Completed)
            {
                totalTasksCompleted++;
            }
            else if (task.CurrentState == TaskState.Failed)
            {
                totalTasksFailed++;
            }
        }

        private void HandleConsistencyEvaluated(string employeeId, string questionId, bool isConsistent)
        {
            // Only inconsistent answers are counted.
            if (!isConsistent)
            {
                memoryContradictionsIdentified++;
                Debug.Log($"<color=#55ffff>[CAMPAIGN] Bilim insani hafiza celiskisi tespit edildi! ({employeeId})</color>");
            }
        }

        // --- EVENT TRIGGERS & ENDINGS ---
        private void HandleShiftEnded(int day)
        {
            // Max keeps the count from going down on a repeated or out-of-order day. For example,
            // 3 completed shifts followed by an event for day 2 stays at 3.
            shiftsCompleted = Mathf.Max(shiftsCompleted, day);

            // Every shift end at or past the limit evaluates again, so each one triggers a new
            // ending.
            if (day >= maxCampaignDays)
            {
                EvaluateFinalCampaignEnding();
            }
        }

        private void HandleMaxErrorsReached()
        {
            // This reason reaches ShowEnding, but the SecurityBreach screen does not print it.
            TriggerEnding(CampaignEndingType.SecurityBreach, "Maximum guvenlik ihlali limitine ulasildi (Sozlesme Feshedildi).");
        }

        private void HandlePlayerDied()
        {
            TriggerEnding(CampaignEndingType.KilledInAction, "Kapi esigi veya koridor karsilasmasinda yaratik tarafindan olduruldunuz.");
        }

        /// <summary>
        /// The checks run in order: breach first, then promotion, with probation as the rest.
        /// Without an ErrorManager, errors are 0 and the cap is 3. For example, with 1 error, 0
        /// wrong decisions and 2 skinwalkers stopped, the result is ExemplaryPromotion. With 0
        /// skinwalkers stopped it is ConditionalProbation, even with no errors.
        /// </summary>
        public void EvaluateFinalCampaignEnding()
        {
            int currentErrors = ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0;
            int maxErrors = ErrorManager.Instance != null ? ErrorManager.Instance.MaxErrorCapacity : 3;

            if (totalSkinwalkersAdmitted > 0 || currentErrors >= maxErrors)
            {
                TriggerEnding(CampaignEndingType.SecurityBreach);
                return;
            }

            if (currentErrors <= 1 && totalWrongDecisions <= 1 && totalSkinwalkersStopped >= 1)
            {
                TriggerEnding(CampaignEndingType.ExemplaryPromotion);
                return;
            }

            TriggerEnding(CampaignEndingType.ConditionalProbation);
        }

        /// <summary>
        /// Subscribers hear the event before the screen appears. Every call raises the event again
        /// and re-shows the screen.
        /// </summary>
        public void TriggerEnding(CampaignEndingType endingType, string reason = "")
        {
            Debug.Log($"<color=#ffff55><b>[CAMPAIGN ENDING] Kampanya Sonu Tetiklendi: {endingType}</b></color>");
            OnCampaignEnded?.Invoke(endingType);

            if (CampaignEndingUI.Instance != null)
            {
                CampaignEndingUI.Instance.ShowEnding(endingType, reason);
            }
        }

        /// <summary>
        /// Checked from worst to best; the first match wins. For example, 1 error, 0 wrong
        /// decisions and 2 failed tasks fail the S check only because of the tasks, giving "A
        /// (COMMENDED)". With 2 errors and 1 wrong decision the grade is B; with 2 wrong decisions
        /// it is C. Unlike EvaluateFinalCampaignEnding, the F check uses HasReachedMaxErrors rather
        /// than comparing against the capacity.
        /// </summary>
        public string CalculateCampaignGrade()
        {
            int currentErrors = ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0;

            if (totalSkinwalkersAdmitted > 0 || (ErrorManager.Instance != null && ErrorManager.Instance.HasReachedMaxErrors))
            {
                return "F (TERMINATED)";
            }

            if (currentErrors == 0 && totalWrongDecisions == 0 && totalTasksFailed == 0)
            {
                return "S (EXEMPLARY)";
            }

            if (currentErrors <= 1 && totalWrongDecisions <= 1)
            {
                return "A (COMMENDED)";
            }

            if (currentErrors <= 2 && totalWrongDecisions <= 1)
            {
                return "B (ADEQUATE)";
            }

            return "C (PROBATIONARY)";
        }

        /// <summary>
        /// Errors and tokens are reset before the scene reloads by build index, so that reset runs
        /// while those managers still exist.
        /// </summary>
        public void RestartCampaign()
        {
            shiftsCompleted = 0;
            totalPersonnelProcessed = 0;
            totalCorrectDecisions = 0;
            totalWrongDecisions = 0;
            totalSkinwalkersStopped = 0;
            totalSkinwalkersAdmitted = 0;
            totalTasksCompleted = 0;
            totalTasksFailed = 0;
            memoryContradictionsIdentified = 0;

            if (ErrorManager.Instance != null)
            {
                ErrorManager.Instance.ResetErrors();
            }

            if (EconomyManager.Instance != null)
            {
                EconomyManager.Instance.ResetTokens();
            }

            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }
}

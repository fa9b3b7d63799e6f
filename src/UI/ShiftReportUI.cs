/*
 * Counts the inspections, right and wrong checkpoint decisions and completed tasks of the current
 * shift, then draws an end-of-shift report with a grade and the next action. The counters reset
 * when DayManager reports a shift start. The report opens when it reports a shift end, which also
 * frees the cursor. Errors, tokens and campaign length are read live from other singletons on
 * every GUI pass. Each button hides the report before handing off to loading, campaign restart,
 * the final ending or the next day.
 */
using UnityEngine;
using Project.Core;
using Project.NPC;
using Project.Checkpoint;
using Project.Tasks;
using Project.Save;
using Project.Campaign;

namespace Project.UI
{
    /// <summary>
    /// Duty Shift End Performance Report Terminal.
    /// Intercepts standard day-advancement to render a high-fidelity statistical audit,
    /// calculates a dynamic performance grade, displays end-of-campaign outcomes, and handles session lifecycle.
    /// </summary>
    [DisallowMultipleComponent]
    public class ShiftReportUI : MonoBehaviour
    {
        [Header("Display State")]
        [SerializeField] private bool isReportVisible = false;

        // ==========================================
        // --- PER-SHIFT SESSION TRACKING COUNTERS ---
        // ==========================================
        private int shiftInspectedCount = 0;
        /// <summary>
        /// Correct and wrong decisions together always equal the inspected count, since each
        /// evaluated decision adds to exactly one of them.
        /// </summary>
        private int shiftCorrectDecisions = 0;
        private int shiftWrongDecisions = 0;
        private int shiftTasksCompleted = 0;

        // Cached dependencies for dynamic dashboard metrics
        private DayManager dayManager;

        public static ShiftReportUI Instance { get; private set; }
        public bool IsReportVisible => isReportVisible;

        #region Lifecycle & Initialization

        private void Awake()
        {
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
        }

        private void Start()
        {
            // DayManager is searched for only once, here. If none exists, the shift start and end
            // events never arrive, so the counters never reset and the report opens only through
            // DebugShowReport or the serialized flag.
            dayManager = FindFirstObjectByType<DayManager>();
            BindEvents();
        }

        private void OnDestroy()
        {
            UnbindEvents();
        }

        private void BindEvents()
        {
            if (dayManager != null)
            {
                dayManager.OnShiftStarted += HandleShiftStarted;
                dayManager.OnShiftEnded += HandleShiftEnded;
            }

            // Each manager is looked up only here. One whose Instance is still null at this point
            // is never subscribed, and its counters stay at zero.
            if (CheckpointManager.Instance != null)
            {
                CheckpointManager.Instance.OnDecisionEvaluated += HandleDecisionEvaluated;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskResolved += HandleTaskResolved;
            }
        }

        private void UnbindEvents()
        {
            if (dayManager != null)
            {
                dayManager.OnShiftStarted -= HandleShiftStarted;
                dayManager.OnShiftEnded -= HandleShiftEnded;
            }

            if (CheckpointManager.Instance != null)
            {
                CheckpointManager.Instance.OnDecisionEvaluated -= HandleDecisionEvaluated;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskResolved -= HandleTaskResolved;
            }
        }

        #endregion

        #region Event Handlers

        private void HandleShiftStarted(int day)
        {
            reportedDay = day;
            // Counters reset at the start of a shift rather than at its end, so the report keeps
            // this shift's totals until the next one begins.
            ResetShiftStats();
            isReportVisible = false;
        }

        private void HandleShiftEnded(int day)
        {
            reportedDay = day;
            isReportVisible = true;

            // Unlock complete mouse freedom for ergonomic navigation inside terminal panel
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        private void HandleDecisionEvaluated(NPCController npc, CheckpointDecisionType decision, bool isCorrect)
        {
            shiftInspectedCount++;

            if (isCorrect)
                shiftCorrectDecisions++;
            else
                shiftWrongDecisions++;
        }

        private void HandleTaskResolved(TaskBase task)
        {
            // Failed tasks are not counted here. Their penalty reaches the report only through the
            // error count that FailTask adds to ErrorManager.
            if (task != null && task.CurrentState == TaskState.Completed)
            {
                shiftTasksCompleted++;
            }
        }

        private void ResetShiftStats()
        {
            shiftInspectedCount = 0;
            shiftCorrectDecisions = 0;
            shiftWrongDecisions = 0;
            shiftTasksCompleted = 0;
        }

        #endregion

        #region Performance Evaluation Logic

        /// <summary>
        /// Termination overrides every other result. S needs zero errors and zero wrong decisions;
        /// with zero errors but one wrong decision that test fails and the result is A. Otherwise 1
        /// error gives A, 2 give B and 3 or more give C.
        /// </summary>
        private string CalculatePerformanceGrade(int errors, bool isTerminated)
        {
            if (isTerminated) return "<color=#ff2222>TERMINATED</color>";

            if (errors == 0 && shiftWrongDecisions == 0)
                return "<color=#55ff55>S (EXEMPLARY)</color>";
            else if (errors <= 1)
                return "<color=#88ff88>A (PROFICIENT)</color>";
            else if (errors <= 2)
                return "<color=#ffff55>B (ADEQUATE)</color>";
            else
                return "<color=#ff8844>C (PROBATIONARY)</color>";
        }

        #endregion

        #region Tactical OnGUI Terminal Overlay Layout

        /// <summary>
        /// Set on both shift start and shift end, so the title and the campaign-completion test use
        /// the day DayManager last reported; it stays 1 until the first event.
        /// </summary>
        private int reportedDay = 1;

        private void OnGUI()
        {
            if (!isReportVisible) return;

            int currentStrikes = ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0;
            int currentTokens = EconomyManager.Instance != null ? EconomyManager.Instance.CurrentTokens : 0;
            bool isTerminated = ErrorManager.Instance != null && ErrorManager.Instance.HasReachedMaxErrors;

            // Without a CampaignManager the campaign is taken as 3 days long, so reaching day 3
            // offers the final report instead of the next shift.
            int maxCampaignDays = CampaignManager.Instance != null ? CampaignManager.Instance.MaxCampaignDays : 3;
            bool isCampaignCompleted = (reportedDay >= maxCampaignDays);

            // ==========================================
            // --- DYNAMIC ADAPTIVE TERMINAL DIMENSIONS ---
            // ==========================================
            float panelWidth = 460f;
            float panelHeight = 390f;

            // Centres the 460 by 390 panel; on a 1920 by 1080 screen its top-left corner is at
            // (730, 345).
            Rect panelRect = new Rect(
                (Screen.width - panelWidth) * 0.5f,
                (Screen.height - panelHeight) * 0.5f,
                panelWidth, panelHeight
            );

            // Default tactical terminal backdrop overlay
            GUI.Box(panelRect, string.Empty);

            // The inner area is inset 20 pixels on each side and 15 at top and bottom, which
            // matches the 40 and 30 taken off its size.
            GUILayout.BeginArea(new Rect(panelRect.x + 20f, panelRect.y + 15f, panelWidth - 40f, panelHeight - 30f));

            var titleStyle = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter,
                fontSize = 15,
                fontStyle = FontStyle.Bold
            };

            GUILayout.Label($"<b>FACILITY SURVEILLANCE REPORT - DAY {reportedDay}</b>", titleStyle);
            GUILayout.Label($"<color=#888888>OUTPOST 44 // SECURITY LOG TERMINAL</color>",
                new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter, fontSize = 10 });

            GUILayout.Space(12f);

            // Statistical Grid Dashboard
            GUILayout.BeginVertical(GUI.skin.box);
            {
                GUILayout.Label($"<b>Toplam Kontrol Edilen Personel:</b> {shiftInspectedCount}");
                GUILayout.Label($"<b>Dogru Kararlar:</b> <color=#55ff55>{shiftCorrectDecisions}</color>");
                GUILayout.Label($"<b>Hatali Kararlar:</b> <color=#ff5555>{shiftWrongDecisions}</color>");
                GUILayout.Label($"<b>Tamamlanan Tesis Gorevleri:</b> {shiftTasksCompleted}");
                // The counter turns red from the first error, and the capacity falls back to 3
                // when no ErrorManager exists.
                GUILayout.Label($"<b>Kayitli Guvenlik Ihlalleri (Errors):</b> <color={(currentStrikes > 0 ? "#ff5555" : "#55ff55")}>{currentStrikes} / {(ErrorManager.Instance != null ? ErrorManager.Instance.MaxErrorCapacity : 3)}</color>");
                GUILayout.Label($"<b>Toplam Bakiye:</b> <color=#ffff55>{currentTokens} TOKENS</color>");
            }
            GUILayout.EndVertical();

            GUILayout.Space(8f);

            // Dynamic Grade Calculation inline display
            string gradeText = CalculatePerformanceGrade(currentStrikes, isTerminated);
            GUILayout.Label($"<b>VARDIYA DERECESI:</b> {gradeText}", new GUIStyle(GUI.skin.label) { fontSize = 13 });

            // Pushes the action buttons to the bottom of the panel, whatever height the statistics
            // above them take.
            GUILayout.FlexibleSpace();

            // ==========================================
            // --- STATE-FACTORED RENDERING & ACTION FLOW ---
            // ==========================================
            if (isTerminated)
            {
                // Termination is checked before campaign completion, so losing on the last day
                // offers reload and restart rather than the final report. GUI.color is set back to
                // white after the banner so later controls in this pass are not tinted red.
                GUI.color = Color.red;
                GUILayout.Box("<b>SOZLESME FESHEDILDI // GOREVDEN ALINDINIZ</b>");
                GUI.color = Color.white;

                GUILayout.Space(6f);
                GUILayout.BeginHorizontal();

                // OPTION A: Reload Last Checkpoint
                if (GUILayout.Button("<b>SON KAYDI YUKLE</b>", GUILayout.Height(34f)))
                {
                    // The report is hidden before the load call, and this path leaves the cursor
                    // unlocked, unlike the next-shift button.
                    isReportVisible = false;
                    if (SaveManager.Instance != null)
                    {
                        SaveManager.Instance.LoadGame();
                    }
                }

                // OPTION B: Restart Campaign from Default State
                if (GUILayout.Button("<b>KAMPANYAYI BASTAN BASLAT</b>", GUILayout.Height(34f)))
                {
                    isReportVisible = false;
                    if (CampaignManager.Instance != null)
                    {
                        CampaignManager.Instance.RestartCampaign();
                    }
                }

                GUILayout.EndHorizontal();
            }
            else if (isCampaignCompleted)
            {
                // The completion button is tinted green, and the colour is reset afterwards so the
                // tint does not carry into later controls.
                GUI.color = new Color(0.25f, 1.0f, 0.45f);
                if (GUILayout.Button("<b>KAMPANYAYI TAMAMLA // FINAL RAPORU</b>", GUILayout.Height(40f)))
                {
                    isReportVisible = false;
                    if (CampaignManager.Instance != null)
                    {
                        CampaignManager.Instance.EvaluateFinalCampaignEnding();
                    }
                }
                GUI.color = Color.white;
            }
            else
            {
                if (GUILayout.Button("<b>SONRAKI VARDIYAYA GEC (START NEXT SHIFT)</b>", GUILayout.Height(36f)))
                {
                    // OPTION C: Standard Advance to Next Day
                    isReportVisible = false;
                    // Only this path locks and hides the cursor again, reversing what
                    // HandleShiftEnded did.
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;

                    if (dayManager != null)
                    {
                        // The day advances only when DayManager was found in Start; otherwise the
                        // report closes and the day stays the same.
                        dayManager.AdvanceToNextDay(true);
                    }
                }
            }

            GUILayout.EndArea();
        }

        #endregion

        #region Editor / Runtime Utilities

        public void DebugShowReport()
        {
            // Opens the report with whatever counters and day are held now, without resetting them
            // or changing reportedDay.
            isReportVisible = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        #endregion
    }
}

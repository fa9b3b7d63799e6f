/*
 * Builds, at runtime, a console for the SecurityTerminal on the same GameObject. It has two parts:
 * a screen-space overlay with five tab panels, shown while the terminal is being accessed, and a
 * small world-space label above the desk, shown while it is not. Awake creates the click sound,
 * the input event system and both UI trees. Start then subscribes to the terminal's access-state
 * event, which switches between the two trees and refreshes the open tab. While accessing, Update
 * reads number, Tab, arrow/WASD and keypad keys and routes them to SwitchTab, the navigation
 * methods or upgrade purchases. Each tab's Refresh method pulls current data from singleton
 * managers and rewrites the Text fields stored during construction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Project.Data;
using Project.Interaction;
using Project.Core;
using Project.Campaign;
using Project.Tasks;
using UnityEngine.InputSystem.UI;

namespace Project.UI
{
    /// <summary>
    /// CRTTerminalDisplay: Diegetic CRT monitor for the security terminal.
    /// Builds a five-tab screen-space console shown while the terminal is accessed,
    /// and a world-space idle label on the desk while it is not.
    /// </summary>
    [RequireComponent(typeof(SecurityTerminal))]
    [DisallowMultipleComponent]
    public class CRTTerminalDisplay : MonoBehaviour
    {
        /// <summary>
        /// Filled from the sibling component in Awake when left unassigned; RequireComponent makes
        /// sure one exists. The personnel database, the access state and the exit button all go
        /// through this reference, and most methods treat a null value as "no data" instead of
        /// throwing.
        /// </summary>
        [Header("Terminal & Database Reference")]
        [SerializeField] private SecurityTerminal terminal;

        [Header("Retro CRT Palette")]
        [SerializeField] private Color monitorBezelColor = new Color(0.12f, 0.14f, 0.12f, 0.96f);
        [SerializeField] private Color crtScreenBgColor = new Color(0.015f, 0.045f, 0.015f, 0.98f);
        [SerializeField] private Color phosphorGreen = new Color(0.25f, 1.0f, 0.45f, 1f);
        [SerializeField] private Color dimGreen = new Color(0.14f, 0.55f, 0.22f, 1f);
        [SerializeField] private Color amberWarning = new Color(1.0f, 0.82f, 0.20f, 1f);
        [SerializeField] private Color alertRed = new Color(1.0f, 0.25f, 0.25f, 1f);
        [SerializeField] private Color tabActiveColor = new Color(0.18f, 0.55f, 0.28f, 1f);
        [SerializeField] private Color tabInactiveColor = new Color(0.05f, 0.18f, 0.08f, 0.90f);

        [Header("Audio Feedback")]
        [SerializeField] private bool playKeyClickAudio = true;
        [SerializeField] private float keyClickVolume = 0.35f;

        // Runtime UI hierarchy
        private Canvas terminalCanvas;
        /// <summary>
        /// Root of the console chassis and parent of every tab. The overlay canvas itself stays
        /// active, so SetTerminalUIVisible hides the whole console by deactivating only this
        /// object.
        /// </summary>
        private GameObject monitorContainerObj;
        /// <summary>
        /// World-space desk label, kept in the opposite active state to the chassis.
        /// </summary>
        private GameObject ambientDeskLabelObj;

        // State declarations
        public enum TerminalTab
        {
            /// <summary>
            /// Each member's integer value is the index into tabContentPanels and tabButtons, and
            /// it also matches the order of the tab names and of the Alpha1–Alpha5 keys. Reordering
            /// or adding a member therefore needs matching changes to the arrays, the panel
            /// builders and the input handling.
            /// </summary>
            Personnel,
            ScheduleTasks,
            Emails,
            Upgrades,
            SystemStatus
        }

        /// <summary>
        /// Kept across closing and reopening, so the console reopens on the tab last shown.
        /// </summary>
        private TerminalTab currentTab = TerminalTab.Personnel;
        /// <summary>
        /// Zero-based position in the database's personnel list. NavigatePersonnel wraps it, and
        /// RefreshPersonnelTab clamps it again in case the list has shrunk since.
        /// </summary>
        private int currentRecordIndex = 0;

        // Tab UI Panels
        private readonly GameObject[] tabContentPanels = new GameObject[5];
        /// <summary>
        /// Five slots, one for each TerminalTab member. SwitchTab skips null slots, so a panel that
        /// was never built simply never shows.
        /// </summary>
        private readonly Button[] tabButtons = new Button[5];

        // Personnel Tab
        private Text employeeNameText;
        private Text employeeIdText;
        private Text departmentText;
        private Text shiftDateText;
        private Text securityNotesText;
        private Image badgePhotoImage;
        private Text rosterSummaryListText;
        private Text recordCounterText;

        // Schedule & Tasks Tab
        private Text activeTasksText;
        private Text scheduleTimelineText;

        // Emails Tab
        private int selectedEmailIndex = 0;
        private Text emailSubjectHeader;
        private Text emailBodyContentText;
        private Text emailListOverviewText;

        // Upgrades Tab
        private Text tokenBalanceDisplay;
        private Text upgradeStatusFeedbackText;
        private List<Text> upgradeRowLabels = new List<Text>();
        private List<Button> upgradeRowButtons = new List<Button>();
        private List<Text> upgradeRowButtonTexts = new List<Text>();

        // System Status Tab
        private Text facilityStatusReportText;

        // Procedural Audio & Fonts
        private AudioSource terminalAudioSource;
        private AudioClip proceduralKeyClickClip;
        /// <summary>
        /// Legacy built-in font shared by every Text created here. It is loaded before the UI is
        /// built because CreateText assigns it to each new label.
        /// </summary>
        private Font terminalFont;

        /// <summary>
        /// The order of steps matters. The font must be loaded before the build calls use it, and
        /// the audio source and clip must exist before any button can click. Both UI trees are
        /// built here so they exist when Start sets their visibility.
        /// </summary>
        private void Awake()
        {
            if (terminal == null) terminal = GetComponent<SecurityTerminal>();

            // Ensure core terminal font is loaded safely
            terminalFont = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            // If the first lookup yields null, tries the other built-in font name.
            if (terminalFont == null) terminalFont = Resources.GetBuiltinResource<Font>("Arial.ttf");

            EnsureAudioSource();
            EnsureEventSystem();
            BuildDiegeticTerminalUI();
            BuildAmbientDeskDisplay();
        }

        /// <summary>
        /// Subscribes after Awake has built the UI. The visibility call then matches the current
        /// state, which covers a terminal that is already being accessed before the event first
        /// fires.
        /// </summary>
        private void Start()
        {
            // Wire access state event safely
            if (terminal != null)
            {
                terminal.OnAccessStateChanged += HandleTerminalAccessStateChanged;
            }

            // Ensure ambient desk interface is correctly initialized
            bool isCurrentlyAccessing = terminal != null && terminal.IsAccessing;
            SetTerminalUIVisible(isCurrentlyAccessing);
        }

        /// <summary>
        /// Unsubscribes so the terminal's event keeps no reference to a destroyed component. Also
        /// destroys the clip made by AudioClip.Create, since that clip is a separate object and is
        /// not removed along with this GameObject.
        /// </summary>
        private void OnDestroy()
        {
            if (terminal != null)
            {
                terminal.OnAccessStateChanged -= HandleTerminalAccessStateChanged;
            }

            if (proceduralKeyClickClip != null)
            {
                Destroy(proceduralKeyClickClip);
            }
        }

        /// <summary>
        /// Does nothing while the terminal is not being accessed, so keyboard shortcuts only act
        /// while the console is open.
        /// </summary>
        private void Update()
        {
            if (terminal == null) return;

            if (terminal.IsAccessing)
            {
                // Ensure visual cursor remains visible and free on CRT mode
                if (Cursor.lockState != CursorLockMode.None)
                {
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                }

                HandleTerminalInput();
            }
        }

        /// <summary>
        /// Makes UI clicks reach the buttons. It reuses any EventSystem already in the scene or
        /// creates one, adds an Input System UI module if none is present, and removes a
        /// StandaloneInputModule so only one input module drives that EventSystem.
        /// </summary>
        private void EnsureEventSystem()
        {
            var eventSystem = FindAnyObjectByType<UnityEngine.EventSystems.EventSystem>();
            if (eventSystem == null)
            {
                eventSystem = new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            }

            var inputModule = eventSystem.GetComponent<InputSystemUIInputModule>();
            var legacyModule = eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>();

            if (inputModule == null)
            {
                inputModule = eventSystem.gameObject.AddComponent<InputSystemUIInputModule>();
                // Gives the new module the Input System package's default UI action bindings for
                // pointing, clicking and navigation.
                inputModule.AssignDefaultActions();
            }

            if (legacyModule != null)
            {
                Destroy(legacyModule);
            }
        }

        /// <summary>
        /// An existing AudioSource is reused with its current settings; only a newly added one is
        /// configured here. In either case the click clip is then generated if it does not exist
        /// yet.
        /// </summary>
        private void EnsureAudioSource()
        {
            terminalAudioSource = GetComponent<AudioSource>();
            if (terminalAudioSource == null)
            {
                terminalAudioSource = gameObject.AddComponent<AudioSource>();
                terminalAudioSource.playOnAwake = false;
                // A spatialBlend of 0.5 mixes 2D and 3D panning equally, so the click is partly
                // positioned at the terminal.
                terminalAudioSource.spatialBlend = 0.5f; // Partial 3D diegetic sound
            }

            GenerateProceduralKeyClick();
        }

        /// <summary>
        /// Synthesizes a decaying 900 Hz sine blip, once only; later calls return early. At 44100
        /// Hz, 0.035 s gives (int)1543.5 = 1543 mono samples.
        /// </summary>
        private void GenerateProceduralKeyClick()
        {
            if (proceduralKeyClickClip != null) return;

            int sampleRate = 44100;
            int sampleCount = (int)(sampleRate * 0.035f); // 35ms snappy CRT switch click
            float[] samples = new float[sampleCount];

            for (int i = 0; i < sampleCount; i++)
            {
                // t is the time in seconds of sample i. The envelope falls linearly from 1 at the
                // first sample toward 0 at the last; for example, i = 771 gives about 0.5. The
                // 0.35 factor keeps the peak well below full scale.
                float t = (float)i / sampleRate;
                float freq = 900f;
                float env = 1.0f - ((float)i / sampleCount);
                samples[i] = Mathf.Sin(2f * Mathf.PI * freq * t) * env * 0.35f;
            }

            // Created as a non-streamed mono clip, so SetData can fill it directly from the sample
            // array at offset 0.
            proceduralKeyClickClip = AudioClip.Create("CRT_KeyBlip", sampleCount, 1, sampleRate, false);
            proceduralKeyClickClip.SetData(samples, 0);
        }

        /// <summary>
        /// Returns silently when clicks are disabled or when the source or clip is missing, so
        /// callers never need to check first.
        /// </summary>
        private void PlayClickSound()
        {
            if (!playKeyClickAudio || terminalAudioSource == null || proceduralKeyClickClip == null) return;
            terminalAudioSource.PlayOneShot(proceduralKeyClickClip, keyClickVolume);
        }

        /// <summary>
        /// Handles the terminal's access-state event. On opening, it frees the cursor and calls
        /// SwitchTab on the remembered tab. That re-shows the right panel and reloads its data,
        /// which may have changed while the console was closed.
        /// </summary>
        private void HandleTerminalAccessStateChanged(bool isAccessing)
        {
            SetTerminalUIVisible(isAccessing);
            PlayClickSound();

            if (isAccessing)
            {
                // Grant total mouse cursor control and focus
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;

                // Automatically clear and synchronize UI display on console open
                SwitchTab(currentTab);
            }
        }

        /// <summary>
        /// The chassis and the desk label always end up in opposite active states. Either one may
        /// be null, in which case only the other is changed.
        /// </summary>
        private void SetTerminalUIVisible(bool visible)
        {
            if (monitorContainerObj != null)
            {
                monitorContainerObj.SetActive(visible);
            }

            if (ambientDeskLabelObj != null)
            {
                ambientDeskLabelObj.SetActive(!visible);
            }
        }

        /// <summary>
        /// The number-row keys 1–5 select tabs directly, and the else-if chain means only the first
        /// one pressed in a frame counts. The Tab key is checked separately afterwards, so pressing
        /// a number and Tab in the same frame switches twice.
        /// </summary>
        private void HandleTerminalInput()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1)) { SwitchTab(TerminalTab.Personnel); }
            else if (Input.GetKeyDown(KeyCode.Alpha2)) { SwitchTab(TerminalTab.ScheduleTasks); }
            else if (Input.GetKeyDown(KeyCode.Alpha3)) { SwitchTab(TerminalTab.Emails); }
            else if (Input.GetKeyDown(KeyCode.Alpha4)) { SwitchTab(TerminalTab.Upgrades); }
            else if (Input.GetKeyDown(KeyCode.Alpha5)) { SwitchTab(TerminalTab.SystemStatus); }

            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Wraps past the last tab back to Personnel: from SystemStatus (4), (4 + 1) % 5 =
                // 0. The panel array holds one panel for each member of the enum.
                int nextTab = ((int)currentTab + 1) % tabContentPanels.Length;
                SwitchTab((TerminalTab)nextTab);
            }

            // The per-tab keys read currentTab after any switch above. Pressing 1 and D in the
            // same frame therefore switches to Personnel and then moves to the next record.
            if (currentTab == TerminalTab.Personnel)
            {
                if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    NavigatePersonnel(-1);
                }
                else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
                {
                    NavigatePersonnel(1);
                }
            }
            else if (currentTab == TerminalTab.Emails)
            {
                if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
                {
                    NavigateEmails(-1);
                }
                else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
                {
                    NavigateEmails(1);
                }
            }
            else if (currentTab == TerminalTab.Upgrades)
            {
                // Purchases use the numeric keypad because the number row already selects tabs.
                // Keypad 1–5 map to the same five upgrade keys, in the same order, as the rows
                // built in ConstructUpgradesPanel.
                if (Input.GetKeyDown(KeyCode.Keypad1)) ExecutePurchaseUpgrade(UpgradeManager.UPGRADE_BOOTS);
                else if (Input.GetKeyDown(KeyCode.Keypad2)) ExecutePurchaseUpgrade(UpgradeManager.UPGRADE_RIG);
                else if (Input.GetKeyDown(KeyCode.Keypad3)) ExecutePurchaseUpgrade(UpgradeManager.UPGRADE_UV);
                else if (Input.GetKeyDown(KeyCode.Keypad4)) ExecutePurchaseUpgrade(UpgradeManager.UPGRADE_AMMO);
                else if (Input.GetKeyDown(KeyCode.Keypad5)) ExecutePurchaseUpgrade(UpgradeManager.UPGRADE_LICENSE);
            }
        }

        /// <summary>
        /// Shared entry point for the tab buttons, keyboard shortcuts and reopening. It activates
        /// only the panel whose index equals the tab value and recolors each tab button to mark the
        /// active one. It then refreshes only that tab, so hidden tabs may show stale text until
        /// they are selected again.
        /// </summary>
        public void SwitchTab(TerminalTab targetTab)
        {
            currentTab = targetTab;
            PlayClickSound();

            for (int i = 0; i < tabContentPanels.Length; i++)
            {
                if (tabContentPanels[i] != null)
                {
                    tabContentPanels[i].SetActive(i == (int)currentTab);
                }

                if (tabButtons[i] != null)
                {
                    // ColorBlock is a struct, so the property returns a copy. The copy is edited
                    // and assigned back; changing a field of the returned value alone would not
                    // reach the button.
                    ColorBlock colors = tabButtons[i].colors;
                    colors.normalColor = (i == (int)currentTab) ? tabActiveColor : tabInactiveColor;
                    tabButtons[i].colors = colors;
                }
            }

            switch (currentTab)
            {
                case TerminalTab.Personnel: RefreshPersonnelTab(); break;
                case TerminalTab.ScheduleTasks: RefreshScheduleTasksTab(); break;
                case TerminalTab.Emails: RefreshEmailsTab(); break;
                case TerminalTab.Upgrades: RefreshUpgradesTab(); break;
                case TerminalTab.SystemStatus: RefreshSystemStatusTab(); break;
            }
        }

        /// <summary>
        /// Moves through the personnel list with wraparound and does nothing if there is no
        /// database or the list is empty. Adding count keeps the sum non-negative for any delta
        /// down to -count. For example, from index 0 with 4 records and delta -1, (0 - 1 + 4) % 4 =
        /// 3, the last record.
        /// </summary>
        public void NavigatePersonnel(int delta)
        {
            var db = terminal != null ? terminal.Database : null;
            if (db == null || db.AuthorizedPersonnel.Count == 0) return;

            int count = db.AuthorizedPersonnel.Count;
            currentRecordIndex = (currentRecordIndex + delta + count) % count;
            PlayClickSound();
            RefreshPersonnelTab();
        }

        /// <summary>
        /// With no database or no personnel, resets every field to placeholder text and a grey
        /// badge. Otherwise it shows the selected record's card data and rebuilds the roster list
        /// with the selected row highlighted.
        /// </summary>
        private void RefreshPersonnelTab()
        {
            var db = terminal != null ? terminal.Database : null;
            if (db == null || db.AuthorizedPersonnel.Count == 0)
            {
                if (employeeNameText != null) employeeNameText.text = "NO AUTHORIZED DATA";
                if (employeeIdText != null) employeeIdText.text = "---";
                if (departmentText != null) departmentText.text = "---";
                if (shiftDateText != null) shiftDateText.text = "---";
                if (securityNotesText != null) securityNotesText.text = "No records found.";
                if (badgePhotoImage != null) badgePhotoImage.color = Color.gray;
                if (recordCounterText != null) recordCounterText.text = "[ 0 / 0 ]";
                if (rosterSummaryListText != null) rosterSummaryListText.text = "Empty.";
                return;
            }

            int totalCount = db.AuthorizedPersonnel.Count;
            // Guards against the list having shrunk since the index was set; with 3 records, an
            // index of 5 becomes 2.
            currentRecordIndex = Mathf.Clamp(currentRecordIndex, 0, totalCount - 1);
            var record = db.AuthorizedPersonnel[currentRecordIndex];
            // A null record or null card data returns here, so all fields keep whatever they last
            // displayed.
            if (record == null || record.ExpectedCardData == null) return;

            var cardData = record.ExpectedCardData;

            // The counter is shown one-based, so index 0 of 4 records reads RECORD 1 OF 4.
            if (recordCounterText != null)
                recordCounterText.text = $"[ RECORD {currentRecordIndex + 1} OF {totalCount} ]";

            if (employeeNameText != null)
                employeeNameText.text = cardData.EmployeeName;

            if (employeeIdText != null)
                employeeIdText.text = "ID: " + cardData.EmployeeId;

            if (departmentText != null)
                departmentText.text = "DEPARTMENT: " + cardData.Department;

            if (shiftDateText != null)
                shiftDateText.text = "AUTHORIZED SHIFT: " + cardData.ShiftDate;

            if (securityNotesText != null)
                securityNotesText.text = "SECURITY DIRECTIVES & NOTES:\n\"" + record.SecurityNotes + "\"";

            // The badge is a solid color swatch taken from the card data, not a picture.
            if (badgePhotoImage != null)
                badgePhotoImage.color = cardData.PhotoColorPlaceholder;

            if (rosterSummaryListText != null)
            {
                var sb = new System.Text.StringBuilder();
                sb.Append("<b>AUTHORIZED SHIFT ROSTER:</b>\n\n");

                // Entries with a null record or null card data are skipped but keep their
                // numbering. If record 3 is null, for example, the list jumps from 2 to 4.
                for (int i = 0; i < totalCount; i++)
                {
                    var rosterRecord = db.AuthorizedPersonnel[i];
                    if (rosterRecord != null && rosterRecord.ExpectedCardData != null)
                    {
                        if (i == currentRecordIndex)
                        {
                            // Rich-text tags mark the selected row in bold bright green with
                            // arrows and draw the others in dim green. UI Text renders these tags
                            // because rich text is on by default.
                            sb.AppendFormat("<color=#55ff55><b>>> {0}. {1} [{2}] <<</b></color>\n",
                                i + 1, rosterRecord.ExpectedCardData.EmployeeName, rosterRecord.ExpectedCardData.EmployeeId);
                        }
                        else
                        {
                            sb.AppendFormat("<color=#2a8a42>   {0}. {1} [{2}]</color>\n",
                                i + 1, rosterRecord.ExpectedCardData.EmployeeName, rosterRecord.ExpectedCardData.EmployeeId);
                        }
                    }
                }

                rosterSummaryListText.text = sb.ToString();
            }
        }

        /// <summary>
        /// Fills two independent columns, tasks from TaskManager and the timeline from
        /// ScheduleManager, each with its own fallback text.
        /// </summary>
        private void RefreshScheduleTasksTab()
        {
            // 1. Build Active Facility Tasks Report
            if (activeTasksText != null)
            {
                var sb = new System.Text.StringBuilder();
                sb.Append("<b>--- ACTIVE FACILITY TASKS ---</b>\n\n");

                // Only the feeding and generator tasks are listed. If the TaskManager exists but
                // both tasks are null, the column shows only its heading; the "nominal" line
                // appears only when there is no TaskManager at all.
                if (TaskManager.Instance != null)
                {
                    if (TaskManager.Instance.FeedingTask != null)
                    {
                        var task = TaskManager.Instance.FeedingTask;
                        // Status colors are yellow for Active, green for Completed, red for Failed
                        // and grey for any other state.
                        string statusColor = task.CurrentState == TaskState.Active ? "#ffff55" : 
                                             (task.CurrentState == TaskState.Completed ? "#55ff55" : 
                                             (task.CurrentState == TaskState.Failed ? "#ff5555" : "#aaaaaa"));
                        
                        sb.Append($"<b>[{task.TaskName}]</b>\n");
                        sb.Append($"Status: <color={statusColor}>{task.CurrentState}</color> | Deadline: {task.FormattedDeadline} | Target: Containment Cell\n");
                        sb.Append("Directive: Deliver biological sustenance before timer expiration.\n\n");
                    }

                    if (TaskManager.Instance.GeneratorTask != null)
                    {
                        var task = TaskManager.Instance.GeneratorTask;
                        string statusColor = task.CurrentState == TaskState.Active ? "#ffff55" : 
                                             (task.CurrentState == TaskState.Completed ? "#55ff55" : 
                                             (task.CurrentState == TaskState.Failed ? "#ff5555" : "#aaaaaa"));
                        
                        sb.Append($"<b>[{task.TaskName}]</b>\n");
                        sb.Append($"Status: <color={statusColor}>{task.CurrentState}</color> | Deadline: {task.FormattedDeadline} | Target: Machine Room Console\n");
                        sb.Append("Directive: Access machine room console to restore power.\n\n");
                    }
                }
                else
                {
                    sb.Append("<color=#55ff55>ALL FACILITY TASKS NOMINAL // NO ACTIVE BREACHES</color>\n");
                }

                activeTasksText.text = sb.ToString();
            }

            // 2. Build Time/Schedule Timeline
            if (scheduleTimelineText != null)
            {
                var sb = new System.Text.StringBuilder();
                sb.Append("<b>--- TODAY'S SHIFT TIMELINE ---</b>\n\n");

                var schedule = ScheduleManager.Instance != null ? ScheduleManager.Instance.ActiveSchedule : null;
                // Entries print in list order and are marked EXECUTED once hasTriggered is set,
                // PENDING otherwise. Null entries are skipped.
                if (schedule != null && schedule.Entries != null && schedule.Entries.Count > 0)
                {
                    foreach (var entry in schedule.Entries)
                    {
                        if (entry == null) continue;
                        string passedStatus = entry.hasTriggered ? "<color=#55ff55>[EXECUTED]</color>" : "<color=#ffff55>[PENDING]</color>";
                        sb.AppendFormat("{0} - {1} ({2}) {3}\n", entry.FormattedTime, entry.EventType, entry.NPCType, passedStatus);
                    }
                }
                else
                {
                    // This fixed five-line timeline is shown when there is no ScheduleManager, no
                    // active schedule, or the schedule has no entries.
                    sb.Append("22:00 - Shift Commencement & Lockout\n");
                    sb.Append("00:30 - Logistics & Delivery Verification\n");
                    sb.Append("02:15 - Auxiliary Generator Fuel Cycle\n");
                    sb.Append("04:00 - Bio-Containment Researcher Arrival\n");
                    sb.Append("06:00 - Shift Conclusion & Security Assessment\n");
                }

                scheduleTimelineText.text = sb.ToString();
            }
        }

        /// <summary>
        /// Looks up today's emails, using day 1 when there is no GameManager or DayManager, and
        /// steps the selection with wraparound as NavigatePersonnel does. For example, with 3
        /// emails, moving +1 from index 2 gives (2 + 1 + 3) % 3 = 0. An empty list leaves the index
        /// unchanged and plays no click.
        /// </summary>
        public void NavigateEmails(int delta)
        {
            int currentDay = GameManager.Instance != null && GameManager.Instance.DayManager != null ? GameManager.Instance.DayManager.CurrentDay : 1;
            var todaysEmails = CampaignEmailDatabase.GetEmailsForDay(currentDay);
            int count = todaysEmails != null ? todaysEmails.Count : 3;

            if (count == 0) return;
            selectedEmailIndex = (selectedEmailIndex + delta + count) % count;
            PlayClickSound();
            RefreshEmailsTab();
        }

        /// <summary>
        /// Re-reads the day's list on every call, so a day change takes effect on the next refresh.
        /// With no emails it returns at once, and the panel keeps whatever it showed before.
        /// </summary>
        private void RefreshEmailsTab()
        {
            int currentDay = GameManager.Instance != null && GameManager.Instance.DayManager != null ? GameManager.Instance.DayManager.CurrentDay : 1;
            var todaysEmails = CampaignEmailDatabase.GetEmailsForDay(currentDay);
            int count = todaysEmails != null ? todaysEmails.Count : 0;

            if (count == 0) return;

            selectedEmailIndex = Mathf.Clamp(selectedEmailIndex, 0, count - 1);
            // The clamp above makes this index valid even if the list got shorter since the
            // selection was made.
            var selected = todaysEmails[selectedEmailIndex];

            if (emailSubjectHeader != null)
            {
                emailSubjectHeader.text = $"<b>{selected.title}</b>\n<color=#2a8a42>{selected.sender}</color>";
            }

            if (emailBodyContentText != null)
            {
                emailBodyContentText.text = selected.body;
            }

            if (emailListOverviewText != null)
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendFormat("<b>INCOMING MEMOS [DAY {0}]:</b>\n\n", currentDay);

                // Lists every title numbered from 1 and highlights the selected one the same way
                // as the personnel roster.
                for (int i = 0; i < count; i++)
                {
                    if (i == selectedEmailIndex)
                    {
                        sb.AppendFormat("<color=#55ff55><b>>> [{0}] {1} <<</b></color>\n\n", i + 1, todaysEmails[i].title);
                    }
                    else
                    {
                        sb.AppendFormat("<color=#2a8a42>   [{0}] {1}</color>\n\n", i + 1, todaysEmails[i].title);
                    }
                }

                emailListOverviewText.text = sb.ToString();
            }
        }

        /// <summary>
        /// Shows the token balance (0 when there is no EconomyManager), then fills the prebuilt
        /// rows from the upgrade manager's list. Rows are paired with AllUpgrades by position, and
        /// the loop stops at whichever list is shorter. Extra upgrades therefore get no row, and
        /// extra rows keep their previous text.
        /// </summary>
        private void RefreshUpgradesTab()
        {
            int tokens = EconomyManager.Instance != null ? EconomyManager.Instance.CurrentTokens : 0;

            if (tokenBalanceDisplay != null)
            {
                tokenBalanceDisplay.text = $"CURRENT BALANCE: <color=#ffff55>{tokens} CREDITS (TOKENS)</color>";
            }

            var upgradeManager = UpgradeManager.Instance;
            // Falls back to a scene search when Instance is null. This method also runs from
            // ConstructUpgradesPanel during Awake.
            if (upgradeManager == null)
            {
                upgradeManager = Object.FindFirstObjectByType<UpgradeManager>();
            }

            if (upgradeManager == null) return;

            var allUpgrades = upgradeManager.AllUpgrades;
            int itemCount = allUpgrades.Count;

            // Loop through and refresh dynamic labels and buttons for each built row
            for (int i = 0; i < itemCount && i < upgradeRowLabels.Count; i++)
            {
                var upgrade = allUpgrades[i];
                // Repeatable upgrades show a supply-pack tag instead of a tier count, and maxed
                // upgrades replace the cost with an installed note.
                string tierStatus = upgrade.isRepeatable ? "[SUPPLY PACK]" : $"[TIER {upgrade.currentTier}/{upgrade.maxTier}]";
                string costLabel = upgrade.IsMaxed ? "<color=#888888>MAX TIER INSTALLED</color>" : $"Requisition Cost: {upgrade.CurrentCost} Credits";
                
                upgradeRowLabels[i].text = $"<b>{upgrade.displayName}</b> <color=#55ffff>{tierStatus}</color>\n<color=#2a8a42>{upgrade.description} | {costLabel}</color>";

                if (i < upgradeRowButtonTexts.Count && upgradeRowButtonTexts[i] != null)
                {
                    if (upgrade.IsMaxed)
                    {
                        upgradeRowButtonTexts[i].text = "[INSTALLED]";
                    }
                    else
                    {
                        // The price turns light red when the balance is below CurrentCost, for
                        // example 40 tokens against a cost of 50, but the button stays clickable.
                        // Only maxed upgrades disable their button, and TryPurchase decides
                        // whether a purchase goes through.
                        string affordabilityColor = tokens >= upgrade.CurrentCost ? "#ffffff" : "#ff7777";
                        upgradeRowButtonTexts[i].text = $"<color={affordabilityColor}>REQUISITION [{upgrade.CurrentCost} T]</color>";
                    }
                }

                if (i < upgradeRowButtons.Count && upgradeRowButtons[i] != null)
                {
                    upgradeRowButtons[i].interactable = !upgrade.IsMaxed;
                }
            }
        }

        /// <summary>
        /// Every live value has a fallback when its manager is missing: time 22:00, day 1, errors 0
        /// of 3 and progress 0%. Only time, day, errors and progress are read from managers; the
        /// remaining status lines are fixed text.
        /// </summary>
        private void RefreshSystemStatusTab()
        {
            if (facilityStatusReportText == null) return;

            string currentTime = TimeManager.Instance != null ? TimeManager.Instance.FormattedTime : "22:00";
            int currentDay = GameManager.Instance != null && GameManager.Instance.DayManager != null ? GameManager.Instance.DayManager.CurrentDay : 1;
            int currentErrors = ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0;
            int maxErrors = ErrorManager.Instance != null ? ErrorManager.Instance.MaxErrorCapacity : 3;
            // ShiftProgress01 is scaled to a percentage and printed with F0, so 0.456 shows as
            // 46%.
            float shiftProgress = TimeManager.Instance != null ? TimeManager.Instance.ShiftProgress01 * 100f : 0f;

            // The error count turns red as soon as there is at least one error.
            string errorCountColor = currentErrors > 0 ? "#ff5555" : "#55ff55";

            facilityStatusReportText.text =
                "<b>OUTPOST 44 // SECURITY TELEMETRY & STATUS REPORT</b>\n\n" +
                $"CURRENT IN-GAME TIME: <color=#ffff55>{currentTime}</color> (Shift Progress: {shiftProgress:F0}%)\n" +
                $"ACTIVE WORK SHIFT:    <color=#55ff55>DAY {currentDay}</color>\n" +
                $"REGISTERED ERRORS:    <color={errorCountColor}>{currentErrors} / {maxErrors} VIOLATIONS</color>\n" +
                "CONTAINMENT INTEGRITY: <color=#55ff55>SECURE (CELLS SEALED)</color>\n" +
                "AUXILIARY GENERATOR:  <color=#55ff55>ONLINE (LOAD OPTIMAL)</color>\n" +
                "SECURITY BOOTH DOOR:  <color=#ffff55>AIRLOCK INTERLOCKED</color>\n" +
                "RADAR BIO-MONITOR:    <color=#55ff55>NO ANOMALY WITHIN BOOTH PERIMETER</color>\n\n" +
                "<color=#2a8a42>REMINDER: Verify all personnel before operating the Booth Allow/Dismiss controls.</color>";
        }

        /// <summary>
        /// Creates an overlay canvas under this object containing the chassis, glass screen,
        /// header, a tab bar with an exit button, and a content area where all five panels sit on
        /// top of each other; SwitchTab keeps only one active. Positions are given as anchor
        /// fractions of the parent with a zero sizeDelta, so every rectangle stretches exactly to
        /// its anchors.
        /// </summary>
        private void BuildDiegeticTerminalUI()
        {
            GameObject canvasObj = new GameObject("CRT_Diegetic_Monitor_Canvas");
            canvasObj.transform.SetParent(transform, false);
            terminalCanvas = canvasObj.AddComponent<Canvas>();
            terminalCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A sorting order of 500 draws this overlay above overlay canvases with a lower order.
            terminalCanvas.sortingOrder = 500;

            CanvasScaler scaler = canvasObj.AddComponent<CanvasScaler>();
            // Scales with screen size against a 1920x1080 reference, weighting width and height
            // equally, so the layout keeps its proportions across resolutions.
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920, 1080);
            scaler.matchWidthOrHeight = 0.5f;

            // The GraphicRaycaster lets the EventSystem hit the buttons. Decorative images and
            // texts turn raycastTarget off so they do not block clicks.
            canvasObj.AddComponent<GraphicRaycaster>();

            // --- 1. MONITOR CHASSIS ---
            monitorContainerObj = CreateUIObject("CRT_Monitor_Chassis", canvasObj.transform);
            RectTransform chassisRect = monitorContainerObj.GetComponent<RectTransform>();
            // The chassis covers 84% of the screen width and 88% of its height, leaving margins on
            // each side.
            chassisRect.anchorMin = new Vector2(0.08f, 0.06f);
            chassisRect.anchorMax = new Vector2(0.92f, 0.94f);
            chassisRect.sizeDelta = Vector2.zero;

            Image chassisImg = monitorContainerObj.AddComponent<Image>();
            chassisImg.color = monitorBezelColor;
            chassisImg.raycastTarget = false;

            Outline chassisOutline = monitorContainerObj.AddComponent<Outline>();
            chassisOutline.effectColor = new Color(0.05f, 0.08f, 0.05f, 1f);
            chassisOutline.effectDistance = new Vector2(8f, -8f);

            // --- 2. CRT GLASS SCREEN ---
            GameObject screenGlassObj = CreateUIObject("CRT_Screen_Glass", monitorContainerObj.transform);
            RectTransform screenRect = screenGlassObj.GetComponent<RectTransform>();
            // The glass stops at 0.93 of the chassis height, so the header texts anchored at
            // 0.945–0.99 sit on the bezel above it.
            screenRect.anchorMin = new Vector2(0.025f, 0.035f);
            screenRect.anchorMax = new Vector2(0.975f, 0.93f);
            screenRect.sizeDelta = Vector2.zero;

            Image screenImg = screenGlassObj.AddComponent<Image>();
            screenImg.color = crtScreenBgColor;
            screenImg.raycastTarget = false;

            Outline screenOutline = screenGlassObj.AddComponent<Outline>();
            screenOutline.effectColor = dimGreen;
            screenOutline.effectDistance = new Vector2(2f, -2f);

            // --- 3. TERMINAL HEADER BRANDING & STATUS INDICATORS ---
            Text brandHeader = CreateText("BrandHeader", monitorContainerObj.transform, terminalFont, 16, dimGreen, TextAnchor.MiddleLeft);
            brandHeader.text = "OUTPOST 44 // SECURITY MONITOR D.O.S. v3.2";
            RectTransform brandRect = brandHeader.GetComponent<RectTransform>();
            brandRect.anchorMin = new Vector2(0.03f, 0.945f);
            brandRect.anchorMax = new Vector2(0.6f, 0.99f);
            brandRect.sizeDelta = Vector2.zero;

            Text powerLed = CreateText("PowerLED", monitorContainerObj.transform, terminalFont, 14, phosphorGreen, TextAnchor.MiddleRight);
            // This is only a label; the keys it names are not read anywhere in this class.
            powerLed.text = "<color=#55ff55>● POWER: ARMED</color>  |  [ESC / E] DISCONNECT";
            RectTransform ledRect = powerLed.GetComponent<RectTransform>();
            ledRect.anchorMin = new Vector2(0.60f, 0.945f);
            ledRect.anchorMax = new Vector2(0.97f, 0.99f);
            ledRect.sizeDelta = Vector2.zero;

            // --- 4. TAB BAR NAVIGATION (5-TAB SYSTEM) ---
            GameObject tabBarRow = CreateUIObject("TabBar", screenGlassObj.transform);
            RectTransform tabBarRect = tabBarRow.GetComponent<RectTransform>();
            tabBarRect.anchorMin = new Vector2(0.015f, 0.91f);
            tabBarRect.anchorMax = new Vector2(0.985f, 0.985f);
            tabBarRect.sizeDelta = Vector2.zero;

            string[] tabNames = { "[1] PERSONNEL", "[2] SCHEDULE/TASKS", "[3] EMAILS", "[4] UPGRADES", "[5] STATUS" };
            // Each tab takes 16.5% of the bar plus a 0.5% gap, so tab i starts at i * 0.17. The
            // fifth tab (i = 4) spans 0.68 to 0.845, which leaves 0.855 to 1 for the exit button.
            float tabW = 0.165f;

            for (int i = 0; i < tabButtons.Length; i++)
            {
                // A for loop has a single loop variable, so a closure capturing i would see its
                // final value, 5, on every button. Copying i into index gives each closure its own
                // value.
                int index = i;
                tabButtons[i] = CreateButton($"Tab_{i}", tabBarRow.transform, tabNames[i], terminalFont, 14,
                    new Vector2(i * (tabW + 0.005f), 0f),
                    new Vector2(i * (tabW + 0.005f) + tabW, 1f),
                    () => { SwitchTab((TerminalTab)index); });
            }

            // The exit button only asks the terminal to close; hiding the console is left to the
            // access-state event.
            CreateButton("Btn_Exit", tabBarRow.transform, "[X] EXIT (E)", terminalFont, 14,
                new Vector2(0.855f, 0f), new Vector2(1f, 1f),
                () => { if (terminal != null) terminal.CloseTerminal(); });

            // --- 5. MAIN VIEW CONTENT AREA ---
            GameObject contentArea = CreateUIObject("ContentArea", screenGlassObj.transform);
            RectTransform contentRect = contentArea.GetComponent<RectTransform>();
            contentRect.anchorMin = new Vector2(0.02f, 0.02f);
            contentRect.anchorMax = new Vector2(0.98f, 0.89f);
            contentRect.sizeDelta = Vector2.zero;

            // Each builder fills its own slot of tabContentPanels in enum order. All five panels
            // stay active until the first SwitchTab hides four of them.
            ConstructPersonnelPanel(contentArea.transform);
            ConstructScheduleTasksPanel(contentArea.transform);
            ConstructEmailsPanel(contentArea.transform);
            ConstructUpgradesPanel(contentArea.transform);
            ConstructSystemStatusPanel(contentArea.transform);
        }

        /// <summary>
        /// Places the roster list in the left 40% and the details card from 42% to the right edge.
        /// The bottom 12% under both is kept for the previous and next buttons.
        /// </summary>
        private void ConstructPersonnelPanel(Transform parent)
        {
            tabContentPanels[0] = CreateUIObject("Panel_Personnel", parent);
            RectTransform panelRect = tabContentPanels[0].GetComponent<RectTransform>();
            panelRect.anchorMin = Vector2.zero;
            panelRect.anchorMax = Vector2.one;
            panelRect.sizeDelta = Vector2.zero;

            rosterSummaryListText = CreateText("RosterList", tabContentPanels[0].transform, terminalFont, 15, dimGreen, TextAnchor.UpperLeft);
            RectTransform listRect = rosterSummaryListText.GetComponent<RectTransform>();
            listRect.anchorMin = new Vector2(0.0f, 0.12f);
            listRect.anchorMax = new Vector2(0.40f, 1.0f);
            listRect.sizeDelta = Vector2.zero;

            GameObject detailsCard = CreateUIObject("DetailsCard", tabContentPanels[0].transform);
            RectTransform cardRect = detailsCard.GetComponent<RectTransform>();
            cardRect.anchorMin = new Vector2(0.42f, 0.12f);
            cardRect.anchorMax = new Vector2(1.0f, 1.0f);
            cardRect.sizeDelta = Vector2.zero;

            recordCounterText = CreateText("RecordCounter", detailsCard.transform, terminalFont, 16, amberWarning, TextAnchor.MiddleRight);
            RectTransform counterRect = recordCounterText.GetComponent<RectTransform>();
            counterRect.anchorMin = new Vector2(0.6f, 0.90f);
            counterRect.anchorMax = new Vector2(1f, 1f);
            counterRect.sizeDelta = Vector2.zero;

            GameObject photoBox = CreateUIObject("PhotoBox", detailsCard.transform);
            RectTransform photoRect = photoBox.GetComponent<RectTransform>();
            photoRect.anchorMin = new Vector2(0.0f, 0.62f);
            photoRect.anchorMax = new Vector2(0.25f, 0.98f);
            photoRect.sizeDelta = Vector2.zero;

            badgePhotoImage = photoBox.AddComponent<Image>();
            // Shows cyan only until the first refresh replaces it with the record's color or with
            // grey.
            badgePhotoImage.color = Color.cyan;

            employeeNameText = CreateText("Name", detailsCard.transform, terminalFont, 24, phosphorGreen, TextAnchor.MiddleLeft);
            RectTransform nameRect = employeeNameText.GetComponent<RectTransform>();
            nameRect.anchorMin = new Vector2(0.28f, 0.80f);
            nameRect.anchorMax = new Vector2(0.95f, 0.98f);
            nameRect.sizeDelta = Vector2.zero;

            employeeIdText = CreateText("ID", detailsCard.transform, terminalFont, 18, phosphorGreen, TextAnchor.MiddleLeft);
            RectTransform idRect = employeeIdText.GetComponent<RectTransform>();
            idRect.anchorMin = new Vector2(0.28f, 0.62f);
            idRect.anchorMax = new Vector2(0.95f, 0.78f);
            idRect.sizeDelta = Vector2.zero;

            departmentText = CreateText("Dept", detailsCard.transform, terminalFont, 16, dimGreen, TextAnchor.MiddleLeft);
            RectTransform deptRect = departmentText.GetComponent<RectTransform>();
            deptRect.anchorMin = new Vector2(0f, 0.48f);
            deptRect.anchorMax = new Vector2(1f, 0.60f);
            deptRect.sizeDelta = Vector2.zero;

            shiftDateText = CreateText("Date", detailsCard.transform, terminalFont, 15, dimGreen, TextAnchor.MiddleLeft);
            RectTransform dateRect = shiftDateText.GetComponent<RectTransform>();
            dateRect.anchorMin = new Vector2(0f, 0.36f);
            dateRect.anchorMax = new Vector2(1f, 0.48f);
            dateRect.sizeDelta = Vector2.zero;

            securityNotesText = CreateText("Notes", detailsCard.transform, terminalFont, 15, amberWarning, TextAnchor.UpperLeft);
            RectTransform notesRect = securityNotesText.GetComponent<RectTransform>();
            notesRect.anchorMin = new Vector2(0f, 0f);
            notesRect.anchorMax = new Vector2(1f, 0.34f);
            notesRect.sizeDelta = Vector2.zero;

            CreateButton("BtnPrev", tabContentPanels[0].transform, "< PREVIOUS FILE (A)", terminalFont, 15,
                new Vector2(0.42f, 0f), new Vector2(0.68f, 0.09f),
                () => { NavigatePersonnel(-1); });

            CreateButton("BtnNext", tabContentPanels[0].transform, "NEXT FILE (D) >", terminalFont, 15,
                new Vector2(0.72f, 0f), new Vector2(0.98f, 0.09f),
                () => { NavigatePersonnel(1); });
        }

        /// <summary>
        /// Two side-by-side text columns, tasks on the left and the timeline on the right,
        /// separated by a 4% gap.
        /// </summary>
        private void ConstructScheduleTasksPanel(Transform parent)
        {
            tabContentPanels[1] = CreateUIObject("Panel_Schedule", parent);
            RectTransform panelRect = tabContentPanels[1].GetComponent<RectTransform>();
            panelRect.anchorMin = Vector2.zero;
            panelRect.anchorMax = Vector2.one;
            panelRect.sizeDelta = Vector2.zero;

            activeTasksText = CreateText("ActiveTasks", tabContentPanels[1].transform, terminalFont, 15, phosphorGreen, TextAnchor.UpperLeft);
            RectTransform tasksRect = activeTasksText.GetComponent<RectTransform>();
            tasksRect.anchorMin = new Vector2(0.0f, 0f);
            tasksRect.anchorMax = new Vector2(0.48f, 1f);
            tasksRect.sizeDelta = Vector2.zero;

            scheduleTimelineText = CreateText("Timeline", tabContentPanels[1].transform, terminalFont, 15, phosphorGreen, TextAnchor.UpperLeft);
            RectTransform timelineRect = scheduleTimelineText.GetComponent<RectTransform>();
            timelineRect.anchorMin = new Vector2(0.52f, 0f);
            timelineRect.anchorMax = new Vector2(1f, 1f);
            timelineRect.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// Puts the title list and its navigation buttons in the left 38%, and the subject header
        /// and body from 42% to the right edge.
        /// </summary>
        private void ConstructEmailsPanel(Transform parent)
        {
            tabContentPanels[2] = CreateUIObject("Panel_Emails", parent);
            RectTransform panelRect = tabContentPanels[2].GetComponent<RectTransform>();
            panelRect.anchorMin = Vector2.zero;
            panelRect.anchorMax = Vector2.one;
            panelRect.sizeDelta = Vector2.zero;

            emailListOverviewText = CreateText("EmailList", tabContentPanels[2].transform, terminalFont, 14, dimGreen, TextAnchor.UpperLeft);
            RectTransform listRect = emailListOverviewText.GetComponent<RectTransform>();
            listRect.anchorMin = new Vector2(0f, 0.12f);
            listRect.anchorMax = new Vector2(0.38f, 1f);
            listRect.sizeDelta = Vector2.zero;

            CreateButton("BtnPrevMail", tabContentPanels[2].transform, "PREV (W)", terminalFont, 13,
                new Vector2(0f, 0f), new Vector2(0.18f, 0.09f),
                () => { NavigateEmails(-1); });

            CreateButton("BtnNextMail", tabContentPanels[2].transform, "NEXT (S)", terminalFont, 13,
                new Vector2(0.2f, 0f), new Vector2(0.38f, 0.09f),
                () => { NavigateEmails(1); });

            emailSubjectHeader = CreateText("EmailSubject", tabContentPanels[2].transform, terminalFont, 17, amberWarning, TextAnchor.UpperLeft);
            RectTransform subjectRect = emailSubjectHeader.GetComponent<RectTransform>();
            subjectRect.anchorMin = new Vector2(0.42f, 0.82f);
            subjectRect.anchorMax = new Vector2(1f, 1f);
            subjectRect.sizeDelta = Vector2.zero;

            emailBodyContentText = CreateText("EmailBody", tabContentPanels[2].transform, terminalFont, 15, phosphorGreen, TextAnchor.UpperLeft);
            RectTransform bodyRect = emailBodyContentText.GetComponent<RectTransform>();
            bodyRect.anchorMin = new Vector2(0.42f, 0f);
            bodyRect.anchorMax = new Vector2(1f, 0.80f);
            bodyRect.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// Builds one label and one purchase button for each fixed upgrade key, then fills them
        /// once through RefreshUpgradesTab. The row lists are cleared first so a rebuild does not
        /// leave old rows in them.
        /// </summary>
        private void ConstructUpgradesPanel(Transform parent)
        {
            tabContentPanels[3] = CreateUIObject("Panel_Upgrades", parent);
            RectTransform panelRect = tabContentPanels[3].GetComponent<RectTransform>();
            panelRect.anchorMin = Vector2.zero;
            panelRect.anchorMax = Vector2.one;
            panelRect.sizeDelta = Vector2.zero;

            tokenBalanceDisplay = CreateText("TokenBalance", tabContentPanels[3].transform, terminalFont, 20, amberWarning, TextAnchor.MiddleLeft);
            RectTransform balRect = tokenBalanceDisplay.GetComponent<RectTransform>();
            balRect.anchorMin = new Vector2(0.03f, 0.90f);
            balRect.anchorMax = new Vector2(0.55f, 0.99f);
            balRect.sizeDelta = Vector2.zero;

            upgradeStatusFeedbackText = CreateText("StatusFeedback", tabContentPanels[3].transform, terminalFont, 14, phosphorGreen, TextAnchor.MiddleRight);
            RectTransform feedbackRect = upgradeStatusFeedbackText.GetComponent<RectTransform>();
            feedbackRect.anchorMin = new Vector2(0.55f, 0.90f);
            feedbackRect.anchorMax = new Vector2(0.97f, 0.99f);
            feedbackRect.sizeDelta = Vector2.zero;

            upgradeRowLabels.Clear();
            upgradeRowButtons.Clear();
            upgradeRowButtonTexts.Clear();

            string[] upgradeKeys = { UpgradeManager.UPGRADE_BOOTS, UpgradeManager.UPGRADE_RIG, UpgradeManager.UPGRADE_UV, UpgradeManager.UPGRADE_AMMO, UpgradeManager.UPGRADE_LICENSE };
            
            // Row layout stacking vertically
            float rowStartY = 0.86f;
            float rowStepY = 0.155f;

            for (int i = 0; i < upgradeKeys.Length; i++)
            {
                float ySlotTop = rowStartY - (i * rowStepY);
                float ySlotBottom = ySlotTop - 0.13f;
                // currentKey is declared inside the loop body, so each button's closure keeps its
                // own key.
                string currentKey = upgradeKeys[i];

                // Info Label
                Text rowLabel = CreateText($"Item_{i}", tabContentPanels[3].transform, terminalFont, 14, phosphorGreen, TextAnchor.MiddleLeft);
                RectTransform labelRect = rowLabel.GetComponent<RectTransform>();
                labelRect.anchorMin = new Vector2(0.03f, ySlotBottom);
                labelRect.anchorMax = new Vector2(0.72f, ySlotTop);
                labelRect.sizeDelta = Vector2.zero;
                upgradeRowLabels.Add(rowLabel);

                // Purchase Action Button
                Button rowPurchaseBtn = CreateButton($"Buy_{i}", tabContentPanels[3].transform, "REQUISITION", terminalFont, 12,
                    new Vector2(0.74f, ySlotBottom), new Vector2(0.97f, ySlotTop),
                    () => { ExecutePurchaseUpgrade(currentKey); });
                upgradeRowButtons.Add(rowPurchaseBtn);
                // Keeps the label Text that CreateButton adds as a child, so the refresh can
                // rewrite it with the price and its affordability color.
                upgradeRowButtonTexts.Add(rowPurchaseBtn.GetComponentInChildren<Text>());
            }

            RefreshUpgradesTab();
        }

        /// <summary>
        /// Shared by the row buttons and the keypad keys; a null or empty key does nothing. It asks
        /// the upgrade manager to buy by key, shows the returned message in the feedback line,
        /// plays a click and redraws the rows so tier, cost and balance update. With no manager, it
        /// only shows an offline error.
        /// </summary>
        private void ExecutePurchaseUpgrade(string key)
        {
            if (string.IsNullOrEmpty(key)) return;

            var upgradeManager = UpgradeManager.Instance;
            if (upgradeManager == null)
            {
                upgradeManager = Object.FindFirstObjectByType<UpgradeManager>();
            }

            if (upgradeManager != null)
            {
                string resultMessage;
                upgradeManager.TryPurchase(key, out resultMessage);
                
                if (upgradeStatusFeedbackText != null)
                {
                    upgradeStatusFeedbackText.text = resultMessage;
                }

                PlayClickSound();
                RefreshUpgradesTab();
            }
            else
            {
                if (upgradeStatusFeedbackText != null)
                {
                    upgradeStatusFeedbackText.text = "<color=#ff5555>ERROR: Requisition system offline.</color>";
                }
            }
        }

        private void ConstructSystemStatusPanel(Transform parent)
        {
            tabContentPanels[4] = CreateUIObject("Panel_Status", parent);
            RectTransform panelRect = tabContentPanels[4].GetComponent<RectTransform>();
            panelRect.anchorMin = Vector2.zero;
            panelRect.anchorMax = Vector2.one;
            panelRect.sizeDelta = Vector2.zero;

            facilityStatusReportText = CreateText("StatusReport", tabContentPanels[4].transform, terminalFont, 16, phosphorGreen, TextAnchor.UpperLeft);
            RectTransform statusRect = facilityStatusReportText.GetComponent<RectTransform>();
            statusRect.anchorMin = new Vector2(0.04f, 0.05f);
            statusRect.anchorMax = new Vector2(0.96f, 0.95f);
            statusRect.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// A world-space canvas parented 0.55 units above this object. At a scale of 0.0016, its
        /// 500x180 rectangle measures 0.8 by 0.288 world units. It has no raycaster, so it only
        /// displays text.
        /// </summary>
        private void BuildAmbientDeskDisplay()
        {
            ambientDeskLabelObj = new GameObject("CRT_Desk_Ambient_Screen");
            ambientDeskLabelObj.transform.SetParent(transform, false);
            ambientDeskLabelObj.transform.localPosition = new Vector3(0f, 0.55f, 0f);

            Canvas deskCanvas = ambientDeskLabelObj.AddComponent<Canvas>();
            deskCanvas.renderMode = RenderMode.WorldSpace;
            RectTransform rectTransform = ambientDeskLabelObj.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(500f, 180f);
            ambientDeskLabelObj.transform.localScale = Vector3.one * 0.0016f;

            Image backingPlate = ambientDeskLabelObj.AddComponent<Image>();
            backingPlate.color = new Color(0.02f, 0.06f, 0.02f, 0.92f);

            Text deskScreenText = CreateText("DeskText", ambientDeskLabelObj.transform, terminalFont, 24, phosphorGreen, TextAnchor.MiddleCenter);
            deskScreenText.text = "<b>[ OUTPOST 44 // SECURITY TERMINAL ]</b>\n" +
                                  "<color=#55ff55>SYSTEM: ONLINE | DEFCON-3</color>\n" +
                                  "<color=#ffff55>APPROACH DESK & PRESS [E] TO ACCESS</color>";
            RectTransform txtRect = deskScreenText.GetComponent<RectTransform>();
            txtRect.anchorMin = Vector2.zero;
            txtRect.anchorMax = Vector2.one;
            txtRect.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// Creates the GameObject with a RectTransform from the start and parents it with
        /// worldPositionStays false, so it takes its position from the parent's layout space
        /// instead of keeping a world position.
        /// </summary>
        private GameObject CreateUIObject(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Text wraps horizontally and truncates vertically, so overflowing content such as a long
        /// email body is cut off at the bottom instead of spilling out. Raycasting is off so texts
        /// never block buttons beneath them.
        /// </summary>
        private Text CreateText(string name, Transform parent, Font font, int size, Color color, TextAnchor alignment)
        {
            GameObject go = CreateUIObject(name, parent);
            Text txt = go.AddComponent<Text>();
            txt.font = font;
            txt.fontSize = size;
            txt.color = color;
            txt.alignment = alignment;
            txt.horizontalOverflow = HorizontalWrapMode.Wrap;
            txt.verticalOverflow = VerticalWrapMode.Truncate;
            txt.raycastTarget = false;
            return txt;
        }

        /// <summary>
        /// Builds a button stretched to its anchors: inactive tab color normally, active color on
        /// hover and selection, phosphor green when pressed, and a centered label child. Every
        /// click plays the key click before running onClick; onClick may be null and the click
        /// still sounds.
        /// </summary>
        private Button CreateButton(string name, Transform parent, string label, Font font, int size, Vector2 anchorMin, Vector2 anchorMax, System.Action onClick)
        {
            GameObject go = CreateUIObject(name, parent);
            RectTransform rect = go.GetComponent<RectTransform>();
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.sizeDelta = Vector2.zero;

            Image img = go.AddComponent<Image>();
            img.color = tabInactiveColor;
            img.raycastTarget = true;

            Button btn = go.AddComponent<Button>();
            ColorBlock colors = btn.colors;
            colors.normalColor = tabInactiveColor;
            colors.highlightedColor = tabActiveColor;
            colors.pressedColor = phosphorGreen;
            colors.selectedColor = tabActiveColor;
            // A dim, half-transparent tint for buttons made non-interactable, such as maxed
            // upgrade rows.
            colors.disabledColor = new Color(0.06f, 0.10f, 0.06f, 0.6f);
            btn.colors = colors;

            Text txt = CreateText("Label", go.transform, font, size, phosphorGreen, TextAnchor.MiddleCenter);
            txt.text = label;
            txt.raycastTarget = false;
            RectTransform txtRect = txt.GetComponent<RectTransform>();
            txtRect.anchorMin = Vector2.zero;
            txtRect.anchorMax = Vector2.one;
            txtRect.sizeDelta = Vector2.zero;

            btn.onClick.AddListener(() => { PlayClickSound(); onClick?.Invoke(); });

            return btn;
        }
    }
}

/*
 * Shows a full-screen end-of-campaign screen drawn with immediate-mode GUI. ShowEnding stores the
 * ending type and reason, pauses time, frees the cursor and copies the current stats, taken from
 * CampaignManager when present and otherwise from the day, error and economy managers. While the
 * screen is visible, OnGUI draws the overlay, panel, accent frame, text and stat box. Update and
 * the on-screen buttons share three actions: restart the campaign, reload the last save (offered
 * only when one exists), or reload the current scene. A game loaded through SaveManager hides the
 * screen, and Awake keeps a single instance.
 */
using UnityEngine;
using Project.Core;
using Project.Save;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

namespace Project.Campaign
{
    /// <summary>
    /// Systemic campaign end screens: Exemplary Promotion (Day 3 pass), Conditional Probation (Day 3 risky pass),
    /// SECURITY BREACH (max errors failure), and KILLED IN ACTION (player death).
    /// OnGUI layout with CRT monochrome aesthetics.
    /// </summary>
    [DisallowMultipleComponent]
    public class CampaignEndingUI : MonoBehaviour
    {
        /// <summary>
        /// Gates both Update and OnGUI. Only ShowEnding sets it true; the restart and reload flows
        /// and the game-loaded handler set it false.
        /// </summary>
        [Header("State")]
        [SerializeField] private bool isEndingVisible = false;
        /// <summary>
        /// Picks the texts and accent colour in OnGUI's switch; any value the switch does not list
        /// gets the KilledInAction screen.
        /// </summary>
        [SerializeField] private CampaignEndingType activeEnding = CampaignEndingType.ExemplaryPromotion;

        /// <summary>
        /// These stats are copied once per ShowEnding call, so the screen shows a snapshot rather
        /// than live values. The fallback path leaves the personnel, skinwalker and task counts at
        /// their previous values, which are zero on the first show.
        /// </summary>
        private int daysCompleted = 0;
        private int personnelProcessed = 0;
        private int skinwalkersNeutralized = 0;
        private int tasksCompleted = 0;
        private int errorsAccumulated = 0;
        private int finalTokens = 0;
        /// <summary>
        /// Stays "S" until ShowEnding replaces it.
        /// </summary>
        private string finalGrade = "S";
        /// <summary>
        /// Only the KilledInAction screen prints this. When it is empty, a fixed lockdown line is
        /// printed instead.
        /// </summary>
        private string customReason = string.Empty;

        /// <summary>
        /// Each texture is a 1x1 texture created in Awake and destroyed in OnDestroy; DrawTexture
        /// stretches it over the target rectangle.
        /// </summary>
        private Texture2D overlayTex;
        private Texture2D panelTex;
        /// <summary>
        /// Built lazily by InitStyles from inside OnGUI, because GUI.skin can only be used during
        /// OnGUI.
        /// </summary>
        private GUIStyle headerStyle;
        private GUIStyle subheaderStyle;
        private GUIStyle bodyStyle;
        private GUIStyle statStyle;
        private GUIStyle btnStyle;

        /// <summary>
        /// Set in Awake; CampaignManager.TriggerEnding shows the screen through it.
        /// </summary>
        public static CampaignEndingUI Instance { get; private set; }

        public bool IsEndingVisible => isEndingVisible;

        private void Awake()
        {
            // A second copy destroys its whole GameObject, not just this component, and returns
            // before creating textures.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            // Creating the textures here guarantees they exist before the first OnGUI call can
            // draw them.
            CreateTextures();
        }

        /// <summary>
        /// Loading a save from anywhere takes the ending screen down.
        /// </summary>
        private void Start()
        {
            // Start runs after the Awake calls of objects loaded with the scene, so
            // SaveManager.Instance is set by then if SaveManager assigns it in its Awake. If there
            // is no SaveManager, nothing hides the screen on load.
            if (SaveManager.Instance != null) SaveManager.Instance.OnGameLoaded += HandleGameLoaded;
        }

        private void HandleGameLoaded(SaveData data)
        {
            // Only hides the screen; it does not resume time. ReloadCheckpointFlow resumes time
            // itself.
            isEndingVisible = false;
        }

        private void CreateTextures()
        {
            // Near-opaque dark tint (alpha 0.94) that covers the whole screen behind the panel.
            overlayTex = new Texture2D(1, 1);
            overlayTex.SetPixel(0, 0, new Color(0.02f, 0.04f, 0.02f, 0.94f));
            overlayTex.Apply();

            panelTex = new Texture2D(1, 1);
            panelTex.SetPixel(0, 0, new Color(0.08f, 0.11f, 0.09f, 0.96f));
            panelTex.Apply();
        }

        private void OnDestroy()
        {
            // Textures created at runtime are not freed along with the component, so they are
            // destroyed here explicitly.
            if (SaveManager.Instance != null) SaveManager.Instance.OnGameLoaded -= HandleGameLoaded;
            if (overlayTex != null) Destroy(overlayTex);
            if (panelTex != null) Destroy(panelTex);
        }

        /// <summary>
        /// Can be called again while the screen is already showing; each call overwrites the ending
        /// and reason and takes a new stats snapshot.
        /// </summary>
        public void ShowEnding(CampaignEndingType endingType, string reason = "")
        {
            activeEnding = endingType;
            customReason = reason;
            isEndingVisible = true;

            if (TimeManager.Instance != null)
            {
                // Stays paused until ReloadCheckpointFlow resumes it or the scene reloads.
                TimeManager.Instance.PauseTime();
            }

            // Unlocks and shows the cursor so the player can click the buttons.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            if (CampaignManager.Instance != null)
            {
                CampaignManager mgr = CampaignManager.Instance;
                daysCompleted = mgr.ShiftsCompleted;
                personnelProcessed = mgr.TotalPersonnelProcessed;
                skinwalkersNeutralized = mgr.TotalSkinwalkersStopped;
                tasksCompleted = mgr.TotalTasksCompleted;
                // Tokens and errors fall back to 0 when their managers are absent.
                finalTokens = EconomyManager.Instance != null ? EconomyManager.Instance.CurrentTokens : 0;
                errorsAccumulated = ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0;
                // Stores the labelled grade, such as "A (COMMENDED)", from CalculateCampaignGrade.
                finalGrade = mgr.CalculateCampaignGrade();
            }
            else
            {
                // Fallback without a CampaignManager: the day comes from DayManager, or 1 if it is
                // missing. The grade is "A" at 0 or 1 errors and "B" otherwise; for example, 2
                // errors gives "B".
                daysCompleted = GameManager.Instance != null && GameManager.Instance.DayManager != null ? GameManager.Instance.DayManager.CurrentDay : 1;
                errorsAccumulated = ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0;
                finalTokens = EconomyManager.Instance != null ? EconomyManager.Instance.CurrentTokens : 0;
                finalGrade = errorsAccumulated <= 1 ? "A" : "B";
            }
        }

        /// <summary>
        /// The keys named on the buttons do what the buttons do.
        /// </summary>
        private void Update()
        {
            // Keys do nothing while the screen is hidden.
            if (!isEndingVisible) return;

            // The else-if chain runs at most one action per frame. Key 1 takes priority over 2,
            // and 2 over Escape.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                RestartCampaignFlow();
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) && SaveManager.Instance != null && SaveManager.Instance.HasSaveGame())
            {
                ReloadCheckpointFlow();
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Reloads the active scene by build index without the error and token resets that
                // RestartCampaign performs.
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
        }

        /// <summary>
        /// Each style is created only once, on its first null check; later calls only change text
        /// colours.
        /// </summary>
        private void InitStyles()
        {
            if (headerStyle == null)
            {
                headerStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 20,
                    fontStyle = FontStyle.Bold
                };
            }

            if (subheaderStyle == null)
            {
                subheaderStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 12,
                    fontStyle = FontStyle.Normal
                };
            }

            if (bodyStyle == null)
            {
                bodyStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.UpperLeft,
                    fontSize = 13,
                    wordWrap = true
                };
            }

            if (statStyle == null)
            {
                statStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleLeft,
                    fontSize = 13,
                    fontStyle = FontStyle.Bold
                };
            }

            if (btnStyle == null)
            {
                btnStyle = new GUIStyle(GUI.skin.button)
                {
                    fontSize = 13,
                    fontStyle = FontStyle.Bold
                };
            }
        }

        /// <summary>
        /// Unity can call OnGUI several times per frame (layout and repaint events), so this must
        /// stay free of side effects other than drawing and button handling.
        /// </summary>
        private void OnGUI()
        {
            if (!isEndingVisible) return;

            InitStyles();

            // Resets the tint so the overlay is not coloured by an accent colour left over from
            // the previous pass.
            GUI.color = Color.white;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), overlayTex);

            // The panel is at most 780x600 and keeps a 20px margin on small screens. On a
            // 1920x1080 screen it is 780x600 at (570, 240); on a screen 700 wide it is 660 wide at
            // x = 20.
            float panelWidth = Mathf.Min(780f, Screen.width - 40f);
            float panelHeight = Mathf.Min(600f, Screen.height - 40f);
            float panelX = (Screen.width - panelWidth) * 0.5f;
            float panelY = (Screen.height - panelHeight) * 0.5f;

            GUI.DrawTexture(new Rect(panelX, panelY, panelWidth, panelHeight), panelTex);

            Color accentColor;
            string headerText;
            string subheaderText;
            string description;

            // The four cases each set the accent colour, header, subheader and description before
            // the frame and labels use them.
            switch (activeEnding)
            {
                case CampaignEndingType.ExemplaryPromotion:
                    accentColor = new Color(0.25f, 1.0f, 0.45f, 1f);
                    headerText = "OUTPOST 44 // SECURITY CLEARANCE: EXEMPLARY PROMOTION";
                    subheaderText = "CENTRAL COMMAND PERSONNEL BOARD - SECTOR 4 ARCHIVE";
                    description = "Your performance over the 3-day high-threat quarantine cycle has been designated EXEMPLARY.\n\n" +
                                  "Through precise identity card scrutiny, verbal interrogations of research personnel, and astute memory consistency detection, " +
                                  "all biological mimics (Skinwalkers) attempting checkpoint breach were successfully identified.\n\n" +
                                  "Facility containment cells remained fed, auxiliary power was maintained, and no biological entities compromised the inner complex. " +
                                  "You are hereby granted Level-3 Clearance and transferred to Central Command Directorate.";
                    break;

                case CampaignEndingType.ConditionalProbation:
                    accentColor = new Color(1.0f, 0.82f, 0.20f, 1f);
                    headerText = "OUTPOST 44 // CLEARANCE STATUS: CONDITIONAL PROBATION";
                    subheaderText = "SECURITY ASSESSMENT LOG - PROVISIONAL RETENTION";
                    description = "You survived the designated 3-shift rotation, but telemetry records indicate minor procedural lapses and delayed response times.\n\n" +
                                  "While the facility was not catastrophically breached, registered errors and unhandled containment alarms have raised concerns with Command.\n\n" +
                                  "You remain on active duty under strict probation. Continued employment requires flawless performance in upcoming shifts.";
                    break;

                case CampaignEndingType.SecurityBreach:
                    accentColor = new Color(1.0f, 0.25f, 0.25f, 1f);
                    headerText = "OUTPOST 44 // CRITICAL FAILURE: FACILITY OVERRUN";
                    subheaderText = "IMMEDIATE DISCIPLINARY DISCHARGE - CONTRACT TERMINATED";
                    description = "MAXIMUM SECURITY VIOLATION CAPACITY EXCEEDED.\n\n" +
                                  "Due to erroneous checkpoint decisions or failure to detect disguised biological mimics, the quarantine perimeter of Sector 4 has collapsed.\n\n" +
                                  "Airlock protocols failed to prevent containment infiltration. You are relieved of duty and facing military tribunal inquiry.";
                    break;

                case CampaignEndingType.KilledInAction:
                default:
                    accentColor = new Color(0.9f, 0.10f, 0.10f, 1f);
                    headerText = "OUTPOST 44 // CASUALTY LOG: KILLED IN ACTION";
                    subheaderText = "BIO-SECURITY BREACH - NO VITAL SIGNS DETECTED";
                    // Only this case appends customReason. The SecurityBreach text ignores the
                    // reason that CampaignManager passes with it.
                    description = "SECURITY GUARD OVERCOME IN CORRIDOR AMBUSH.\n\n" +
                                  "A predatory entity exploited doorway blind spots outside the security booth. Guard life signs ceased at post. " +
                                  "Security booth keycards and control credentials were recovered by hostile biomass.\n\n" +
                                  (string.IsNullOrEmpty(customReason) ? "Outpost 44 has triggered emergency airlock lockdown." : customReason);
                    break;
            }

            // The frame is four 2px strips of the built-in white texture, tinted by GUI.color. The
            // colour is then reset so later labels are not tinted.
            float frameThick = 2f;
            GUI.color = accentColor;
            GUI.DrawTexture(new Rect(panelX, panelY, panelWidth, frameThick), Texture2D.whiteTexture);
            GUI.DrawTexture(new Rect(panelX, panelY + panelHeight - frameThick, panelWidth, frameThick), Texture2D.whiteTexture);
            GUI.DrawTexture(new Rect(panelX, panelY, frameThick, panelHeight), Texture2D.whiteTexture);
            GUI.DrawTexture(new Rect(panelX + panelWidth - frameThick, panelY, frameThick, panelHeight), Texture2D.whiteTexture);
            GUI.color = Color.white;

            // Insets the layout area 25px left and right and 20px top and bottom inside the panel.
            GUILayout.BeginArea(new Rect(panelX + 25f, panelY + 20f, panelWidth - 50f, panelHeight - 40f));
            
            // The styles are shared and mutated, so each text colour is set right before the label
            // that uses it.
            headerStyle.normal.textColor = accentColor;
            GUILayout.Label(headerText, headerStyle);

            // The subheader uses the same hue as the accent at 70% opacity.
            subheaderStyle.normal.textColor = new Color(accentColor.r, accentColor.g, accentColor.b, 0.7f);
            GUILayout.Label(subheaderText, subheaderStyle);

            GUILayout.Space(12f);

            bodyStyle.normal.textColor = Color.white;
            GUILayout.Label(description, bodyStyle);

            GUILayout.Space(14f);

            GUILayout.BeginVertical(GUI.skin.box);
            statStyle.normal.textColor = accentColor;
            GUILayout.Label("<b>--- MISSION PERFORMANCE TELEMETRY ---</b>", statStyle);
            GUILayout.Space(4f);
            statStyle.normal.textColor = Color.white;
            // The day total is read live from CampaignManager, or shown as 3 without one; it is
            // not part of the snapshot.
            GUILayout.Label($"<b>Shifts Survived:</b> {daysCompleted} / {(CampaignManager.Instance != null ? CampaignManager.Instance.MaxCampaignDays : 3)} Days");
            GUILayout.Label($"<b>Personnel Processed:</b> {personnelProcessed} Checked");
            GUILayout.Label($"<b>Hostile Mimics Identified & Neutralized:</b> <color=#55ff55>{skinwalkersNeutralized}</color>");
            GUILayout.Label($"<b>Facility Tasks Successfully Resolved:</b> <color=#55ff55>{tasksCompleted}</color>");
            // Shows the violation count in red when above zero and in green at zero.
            GUILayout.Label($"<b>Accumulated Security Violations:</b> <color={(errorsAccumulated > 0 ? "#ff5555" : "#55ff55")}>{errorsAccumulated}</color>");
            GUILayout.Label($"<b>Final Token Credit Balance:</b> <color=#ffff55>{finalTokens} Credits</color>");
            // ToHtmlStringRGB returns hex digits without a '#', so one is prepended to form a
            // valid colour tag.
            GUILayout.Label($"<b>FINAL SECURITY CLEARANCE RATING:</b> <color=#{ColorUtility.ToHtmlStringRGB(accentColor)}>{finalGrade}</color>");
            GUILayout.EndVertical();

            // Pushes the button row to the bottom of the layout area.
            GUILayout.FlexibleSpace();

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("<b>[ 1 ] RESTART CAMPAIGN (DAY 1)</b>", btnStyle, GUILayout.Height(38)))
            {
                RestartCampaignFlow();
            }

            // Uses the same HasSaveGame check as key 2, so the button and the key are offered
            // together.
            if (SaveManager.Instance != null && SaveManager.Instance.HasSaveGame())
            {
                if (GUILayout.Button("<b>[ 2 ] RELOAD LAST CHECKPOINT</b>", btnStyle, GUILayout.Height(38)))
                {
                    ReloadCheckpointFlow();
                }
            }

            if (GUILayout.Button("<b>[ ESC ] RESTART SCENE</b>", btnStyle, GUILayout.Height(38)))
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
            GUILayout.EndHorizontal();

            GUILayout.EndArea();
        }

        /// <summary>
        /// Hides the screen, then either lets CampaignManager reset its counters, errors and tokens
        /// and reload the scene, or simply reloads the scene. It does not resume time itself.
        /// </summary>
        private void RestartCampaignFlow()
        {
            isEndingVisible = false;
            if (CampaignManager.Instance != null)
            {
                CampaignManager.Instance.RestartCampaign();
            }
            else
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
        }

        /// <summary>
        /// Hides the screen, loads the save, and resumes the time that ShowEnding paused. The
        /// SaveManager check is repeated because Update and the button are not the only callers
        /// this method could have.
        /// </summary>
        private void ReloadCheckpointFlow()
        {
            isEndingVisible = false;
            if (SaveManager.Instance != null)
            {
                SaveManager.Instance.LoadGame();
            }
            if (TimeManager.Instance != null)
            {
                TimeManager.Instance.ResumeTime();
            }
        }
    }
}

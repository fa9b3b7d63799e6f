/*
 * Draws an immediate-mode pause console and turns the pause key into pause toggles on the shared
 * game manager. Update reads the key and asks the manager to toggle. The manager's state-change
 * event then reaches HandleGameStateChanged, which sets the time scale and the cursor. OnGUI draws
 * only while the manager reports Paused. The isSettingsSubmenu flag chooses between the main view
 * and the settings view, and the key handler, the state handler and the buttons all change it.
 * Textures made in Awake live until OnDestroy.
 */
using System;
using UnityEngine;
using Project.Core;
using Project.Save;

namespace Project.UI
{
    /// <summary>
    /// A sleek, retro IMGUI Pause Menu System.
    /// Most beginner-friendly: No Inspector setup, no prefabs.
    /// Pauses Time (Time.timeScale = 0), unlocks mouse cursor, and lets players resume or quit.
    /// </summary>
    [DisallowMultipleComponent]
    public class PauseMenuUI : MonoBehaviour
    {
        /// <summary>
        /// The first instance to wake claims this; any later duplicate destroys its whole
        /// GameObject in Awake.
        /// </summary>
        public static PauseMenuUI Instance { get; private set; }

        /// <summary>
        /// Instantly checks whether the system is currently paused (shift is on standby).
        /// </summary>
        public static bool IsPaused => GameManager.Instance != null && GameManager.Instance.CurrentState == GameState.Paused;

        /// <summary>
        /// Serialized, so the Inspector can replace the default Escape binding.
        /// </summary>
        [Header("Keybindings")]
        [SerializeField] private KeyCode pauseKey = KeyCode.Escape;

        // Settings & State
        private bool isSettingsSubmenu;
        /// <summary>
        /// Mirrors AudioListener.volume in the 0 to 1 range; Awake replaces this default with the
        /// listener's current value.
        /// </summary>
        private float masterVolume = 1.0f;
        /// <summary>
        /// Keeps 2.0 only when Start finds no controller; the settings slider clamps it to 0.5
        /// through 5.0.
        /// </summary>
        private float mouseSensitivity = 2.0f;
        /// <summary>
        /// An empty string hides the feedback label; nothing in this class clears it once it is
        /// set.
        /// </summary>
        private string saveFeedbackMessage = string.Empty;

        // Cached Dependencies
        private GameManager gameManager;
        /// <summary>
        /// May stay null; the sensitivity slider then changes only the local value.
        /// </summary>
        private Player.FirstPersonController playerController;

        // Cached textures to avoid texture allocation each frame
        private Texture2D overlayTex;
        /// <summary>
        /// Used both for the panel body and, tinted through GUI.color, for the header bar.
        /// </summary>
        private Texture2D panelTex;

        /// <summary>
        /// The duplicate check comes first, so a rejected copy never allocates textures.
        /// </summary>
        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            // Initialize volume from current system listener
            masterVolume = AudioListener.volume;

            // Initialize GUI textures once
            overlayTex = new Texture2D(1, 1);
            // DrawTexture stretches a 1x1 texture over any rect, and the 0.85 alpha lets the scene
            // show through.
            overlayTex.SetPixel(0, 0, new Color(0.04f, 0.05f, 0.04f, 0.85f));
            // Apply uploads the pixel; without it the SetPixel change would not show when drawn.
            overlayTex.Apply();

            panelTex = new Texture2D(1, 1);
            panelTex.SetPixel(0, 0, new Color(0.1f, 0.12f, 0.11f, 0.96f));
            panelTex.Apply();
        }

        private void Start()
        {
            // Subscribing here rather than in Awake gives the manager's singleton time to be set,
            // with a scene search as fallback. Only changes raised after this subscription reach
            // the handler.
            gameManager = GameManager.Instance != null ? GameManager.Instance : UnityEngine.Object.FindFirstObjectByType<GameManager>();
            if (gameManager != null)
            {
                gameManager.OnGameStateChanged += HandleGameStateChanged;
            }

            // The slider starts from the controller's own sensitivity.
            playerController = UnityEngine.Object.FindFirstObjectByType<Player.FirstPersonController>();
            if (playerController != null) mouseSensitivity = playerController.MouseSensitivity;

            // Lock cursor back into FPS view by default
            LockCursor();
        }

        /// <summary>
        /// Unsubscribing stops the manager from calling a handler on a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            if (gameManager != null)
            {
                gameManager.OnGameStateChanged -= HandleGameStateChanged;
            }

            // Clean up textures
            if (overlayTex != null) Destroy(overlayTex);
            if (panelTex != null) Destroy(panelTex);
        }

        private void Update()
        {
            HandlePauseInput();
        }

        private void HandlePauseInput()
        {
            // The guards below return in order for the shift report, terminal, ID card and
            // dialogue views. Each also returns while that view's JustClosedThisFrame is set, so
            // on that frame the key never reaches TogglePause.
            if (Input.GetKeyDown(pauseKey))
            {
                // Do not open pause menu if Shift Report is open
                if (ShiftReportUI.Instance != null && ShiftReportUI.Instance.IsReportVisible)
                    return;

                // PREVENT PAUSING WHEN INTERACTING WITH TERMINALS, PAPER, OR SCIENTIST
                if (Interaction.SecurityTerminal.IsAnyAccessing || Interaction.SecurityTerminal.JustClosedThisFrame) return;
                if (Interaction.IDCardPhysical.IsAnyInspecting || Interaction.IDCardPhysical.JustClosedThisFrame) return;
                if (Scientist.ScientistDialogueUI.IsOpen || Scientist.ScientistDialogueUI.JustClosedThisFrame) return;

                // Without a game manager the key does nothing.
                if (gameManager != null)
                {
                    // If we are pressing ESC in settings submenu, return back to pause menu main view
                    if (gameManager.CurrentState == GameState.Paused && isSettingsSubmenu)
                    {
                        isSettingsSubmenu = false;
                        return;
                    }

                    gameManager.TogglePause();
                }
            }
        }

        /// <summary>
        /// Example: Paused to ShiftActive sets timeScale to 1, locks the cursor and resets the
        /// submenu. ShiftActive to ShiftEnded leaves timeScale alone and unlocks the cursor.
        /// </summary>
        private void HandleGameStateChanged(GameState previousState, GameState newState)
        {
            // Scaled time stops while paused, so creatures, visitors and the player stand still;
            // leaving the pause restores it.
            if (newState == GameState.Paused)
            {
                Time.timeScale = 0f;
            }
            else if (previousState == GameState.Paused)
            {
                // Restores 1 only when leaving Paused, so moves between other states keep whatever
                // scale they already had.
                Time.timeScale = 1f;
            }

            // The cursor is freed for every non-playing state and not just Paused, because the
            // shift report and game-over screens need the mouse too.
            if (newState == GameState.Paused || newState == GameState.ShiftEnded || newState == GameState.GameOver)
            {
                UnlockCursor();
            }
            else if (newState == GameState.ShiftActive)
            {
                LockCursor();
                // Resetting here makes the next pause open on the main view.
                isSettingsSubmenu = false;
            }
        }

        public void LockCursor()
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        public void UnlockCursor()
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        /// <summary>
        /// Unity can call this several times per frame for layout and repaint, and the GUIStyles
        /// below are built anew on each call.
        /// </summary>
        private void OnGUI()
        {
            if (gameManager == null || gameManager.CurrentState != GameState.Paused)
                return;

            // Dimmed translucent overlay
            if (overlayTex != null)
            {
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), overlayTex);
            }

            // Centered Console Box
            float panelWidth = 430f;
            float panelHeight = 410f;
            // Centres the panel. On 1920x1080 it sits at x = (1920 - 430) / 2 = 745 and y = (1080
            // - 410) / 2 = 335.
            Rect panelRect = new Rect(
                (Screen.width - panelWidth) * 0.5f,
                (Screen.height - panelHeight) * 0.5f,
                panelWidth,
                panelHeight
            );

            // Draw main dark tactical panel
            if (panelTex != null)
            {
                GUI.DrawTexture(panelRect, panelTex);
            }
            else
            {
                GUI.Box(panelRect, string.Empty);
            }

            // Tactical Header Section
            GUI.color = new Color(0.18f, 0.28f, 0.2f, 1f); // Dark Green bar
            GUI.DrawTexture(new Rect(panelRect.x, panelRect.y, panelWidth, 40f), panelTex != null ? panelTex : Texture2D.whiteTexture);
            GUI.color = Color.white;

            GUIStyle headerStyle = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter,
                fontSize = 15,
                fontStyle = FontStyle.Bold
            };
            headerStyle.normal.textColor = Color.white;
            GUI.Label(new Rect(panelRect.x, panelRect.y + 4f, panelWidth, 20f), "OUTPOST 44 // SECURITY CONSOLE", headerStyle);

            // Subheader status
            GUIStyle subHeaderStyle = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter,
                fontSize = 10
            };
            subHeaderStyle.normal.textColor = new Color(0.7f, 0.9f, 0.75f);
            GUI.Label(new Rect(panelRect.x, panelRect.y + 22f, panelWidth, 16f), "[SYSTEM STANDBY // SHIFT PAUSED]", subHeaderStyle);

            // Insets 24 px on each side and starts 48 px down, below the 40 px header. The
            // remaining area is 410 - 60 = 350 px tall.
            GUILayout.BeginArea(new Rect(panelRect.x + 24f, panelRect.y + 48f, panelWidth - 48f, panelHeight - 60f));

            if (!isSettingsSubmenu)
            {
                GUILayout.Space(6f);

                // Shift Metrics Block
                int currentDay = gameManager.DayManager != null ? gameManager.DayManager.CurrentDay : 1;
                // Each metric falls back to a fixed value when its manager is missing, so the
                // panel still draws.
                string currentTime = TimeManager.Instance != null ? TimeManager.Instance.FormattedTime : "22:00";
                int tokens = EconomyManager.Instance != null ? EconomyManager.Instance.CurrentTokens : 0;
                int errors = ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0;
                int maxErrors = ErrorManager.Instance != null ? ErrorManager.Instance.MaxErrorCapacity : 3;

                GUILayout.BeginVertical(GUI.skin.box);
                GUILayout.Label($"<b>Work Shift:</b> Day {currentDay}  |  <b>Time:</b> {currentTime}");
                // The violation count turns red once errors exceed 0. For example, 1/3 shows red
                // and 0/3 shows green.
                GUILayout.Label($"<b>Credits:</b> <color=#ffff55>{tokens} Tokens</color>  |  <b>Violations:</b> <color={(errors > 0 ? "#ff5555" : "#55ff55")}>{errors}/{maxErrors}</color>");
                GUILayout.EndVertical();

                GUILayout.Space(10f);

                // 1. Resume button
                if (GUILayout.Button("<b>RESUME SHIFT (DEVAM ET)</b>", GUILayout.Height(36f)))
                {
                    gameManager.ResumeGame();
                }

                GUILayout.Space(4f);

                GUILayout.BeginHorizontal();
                // 2. Save button
                if (GUILayout.Button("SAVE SHIFT", GUILayout.Height(30f)))
                {
                    if (SaveManager.Instance != null)
                    {
                        SaveManager.Instance.SaveGame();
                        // Set right after SaveGame returns, without checking its outcome, and only
                        // when a SaveManager exists.
                        saveFeedbackMessage = "<color=#55ff55>PROGRESS SAVED TO DISK</color>";
                    }
                }

                // 3. Load button
                GUI.enabled = SaveManager.Instance != null && SaveManager.Instance.HasSaveGame();
                if (GUILayout.Button("LOAD SAVE", GUILayout.Height(30f)))
                {
                    // Resumes only when LoadGame returns true; otherwise the menu stays open.
                    if (SaveManager.Instance != null && SaveManager.Instance.LoadGame())
                    {
                        gameManager.ResumeGame();
                    }
                }
                GUI.enabled = true;
                GUILayout.EndHorizontal();

                if (!string.IsNullOrEmpty(saveFeedbackMessage))
                {
                    GUILayout.Label(saveFeedbackMessage, new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter, fontSize = 10 });
                }

                GUILayout.Space(4f);

                // 4. Settings button
                if (GUILayout.Button("AUDIO & CONTROL SETTINGS (AYARLAR)", GUILayout.Height(30f)))
                {
                    isSettingsSubmenu = true;
                }

                GUILayout.Space(4f);

                // 5. Restart button
                if (GUILayout.Button("RESTART SHIFT (BASTAN BASLAT)", GUILayout.Height(28f)))
                {
                    // Resuming before restarting means the day manager starts the day with the
                    // game already unpaused. With no DayManager, the button only unpauses.
                    gameManager.ResumeGame(); // Unpause first
                    if (gameManager.DayManager != null)
                    {
                        // Passing the current day number restarts that same day, and then the
                        // shift starts.
                        gameManager.DayManager.StartDay(gameManager.DayManager.CurrentDay);
                        gameManager.DayManager.StartShift();
                    }
                }

                GUILayout.Space(4f);

                // 6. Quit button
                if (GUILayout.Button("QUIT TO DESKTOP (CIKIS)", GUILayout.Height(28f)))
                {
                    // Application.Quit does nothing inside the Unity Editor.
                    Application.Quit();
                }
            }
            else
            {
                // SETTINGS SUBMENU VIEW
                GUILayout.Space(8f);
                GUILayout.Label("<b>AUDIO & CONTROL CONFIGURATION</b>");
                GUILayout.Space(8f);

                // Volume Slider
                GUILayout.Label($"<b>Master Volume:</b> %{(masterVolume * 100f):F0}");
                masterVolume = GUILayout.HorizontalSlider(masterVolume, 0f, 1f);
                // Written on every OnGUI call while settings are open, not only when the slider
                // moves.
                AudioListener.volume = masterVolume;

                GUILayout.Space(14f);

                // Sensitivity Slider
                GUILayout.Label($"<b>Mouse Look Sensitivity:</b> {mouseSensitivity:F1}");
                // From 0.5 to 5.0, handed to the player's controller like the volume above.
                mouseSensitivity = GUILayout.HorizontalSlider(mouseSensitivity, 0.5f, 5.0f);
                // Pushed to the controller on every call, like the volume.
                if (playerController != null) playerController.MouseSensitivity = mouseSensitivity;

                GUILayout.Space(14f);

                // CRT Effect Toggle
                if (PlayerHUD.Instance != null)
                {
                    // The toggle reads the HUD's current flag and writes the result straight back.
                    PlayerHUD.Instance.EnableRetroScanlines = GUILayout.Toggle(PlayerHUD.Instance.EnableRetroScanlines, " CRT Monitor Scanlines (Retro Ekran Efekti)");
                }

                // Flexible space pushes the Back button to the bottom of the area.
                GUILayout.FlexibleSpace();

                // Back button
                if (GUILayout.Button("<b>[ BACK TO PAUSE MENU ]</b>", GUILayout.Height(36f)))
                {
                    isSettingsSubmenu = false;
                }
            }

            // Both views fall through to here, so BeginArea and EndArea always stay paired.
            GUILayout.EndArea();
        }
    }
}

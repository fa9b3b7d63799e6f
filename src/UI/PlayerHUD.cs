/*
 * Draws the player's whole on-screen HUD with Unity's immediate-mode GUI: a damage vignette,
 * crosshair and interaction prompt, UV-scan feedback, day/clock and credits panels, a save/load
 * toast, the inventory bar and a vitals panel, with a scanline overlay on top. Awake claims the
 * singleton and builds the textures, Start finds the player components and subscribes to save
 * events, and Update counts down the toast timer. OnGUI draws each layer in a fixed order from
 * shared state, reading game managers through their static instances and showing fallback values
 * when a manager is absent. Nearly every shape is a small white texture tinted by GUI.color, so
 * each tinted draw resets GUI.color to white afterwards.
 */
using UnityEngine;
using Project.Player;
using Project.Core;
using Project.Inventory;
using Project.Data;
using Project.Interaction;
using Project.Scientist;
using UnityEngine.UI;
using Project.Save;

namespace Project.UI
{
    /// <summary>
    /// Only one HUD may exist per GameObject; Awake also removes any second HUD anywhere in the
    /// scene.
    /// </summary>
    [DisallowMultipleComponent]
    public class PlayerHUD : MonoBehaviour
    {
        /// <summary>
        /// Set by the first HUD to run Awake; later copies destroy themselves and leave it
        /// unchanged.
        /// </summary>
        public static PlayerHUD Instance { get; private set; }

        [Header("Crosshair Settings")]
        [SerializeField] private bool showCrosshair = true;
        /// <summary>
        /// Side length in pixels of the idle centre dot; the targeted reticle uses its own fixed
        /// sizes instead.
        /// </summary>
        [SerializeField] private float crosshairDotSize = 4f;
        [SerializeField] private Color normalCrosshairColor = new Color(0.9f, 0.9f, 0.95f, 0.75f);
        [SerializeField] private Color interactCrosshairColor = new Color(0.2f, 1f, 0.4f, 0.95f);
        [Header("Retro Atmosphere")]
        [SerializeField] private bool enableRetroScanlines = true;
        /// <summary>
        /// Runtime switch read by DrawRetroScanlines each frame, so toggling it takes effect on the
        /// next OnGUI pass.
        /// </summary>
        public bool EnableRetroScanlines { get => enableRetroScanlines; set => enableRetroScanlines = value; }

        [Header("HUD Styling")]
        [SerializeField] private Color phosphorGreen = new Color(0.2f, 1f, 0.45f, 1f);
        /// <summary>
        /// Used for the credits panel and selected slot number, and as the middle band colour for
        /// health and tool durability.
        /// </summary>
        [SerializeField] private Color amberWarning = new Color(1f, 0.75f, 0.15f, 1f);
        [SerializeField] private Color darkPanelBg = new Color(0.08f, 0.10f, 0.09f, 0.88f);

        /// <summary>
        /// Cached from Start and looked up again on demand in the draw methods while still null, so
        /// a player that spawns late is still found.
        /// </summary>
        private PlayerInteraction playerInteraction;
        private PlayerHealth playerHealth;
        private FirstPersonController playerController;

        /// <summary>
        /// Owned by this component: created in Awake and destroyed in OnDestroy. Most panels are
        /// drawn with whiteTex tinted through GUI.color.
        /// </summary>
        private Texture2D whiteTex;
        private Texture2D panelBgTex;
        private Texture2D healthBarTex;
        private Texture2D bloodVignetteTex;
        private Texture2D scanlineTex;

        /// <summary>
        /// Built lazily by InitStyles on the first OnGUI pass and then reused; draw methods change
        /// only the text colour before each label.
        /// </summary>
        private GUIStyle promptStyle;
        private GUIStyle tokenStyle;
        private GUIStyle clockStyle;
        private GUIStyle slotStyle;
        private GUIStyle slotItemStyle;
        private GUIStyle healthTextStyle;

        /// <summary>
        /// Toast text and its countdown in seconds. The save and load handlers set both, Update
        /// counts the timer down, and DrawSaveToast reads them.
        /// </summary>
        private string activeSaveToast = string.Empty;
        private float saveToastTimer = 0f;

        /// <summary>
        /// Singleton claim: a duplicate destroys its whole GameObject and returns before allocating
        /// textures, so its OnDestroy finds every texture null.
        /// </summary>
        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            // Textures are built here rather than in OnGUI so they exist once, before the first
            // draw.
            CreateTextures();
        }

        /// <summary>
        /// Runs after every Awake in the scene, so the player components and SaveManager.Instance
        /// have had a chance to initialise before they are looked up.
        /// </summary>
        private void Start()
        {
            FindReferences();
            BindSaveEvents();
        }

        /// <summary>
        /// Subscribes only if SaveManager exists when Start runs; if it appears later, no toast is
        /// ever shown for saves or loads.
        /// </summary>
        private void BindSaveEvents()
        {
            if (SaveManager.Instance != null)
            {
                SaveManager.Instance.OnGameSaved += HandleSaveEvent;
                SaveManager.Instance.OnGameLoaded += HandleLoadEvent;
            }
        }

        /// <summary>
        /// Replaces any toast already showing and restarts the 3.5 second timer.
        /// </summary>
        private void HandleSaveEvent()
        {
            activeSaveToast = "CAMPAIGN PROGRESS SAVED TO DISK";
            saveToastTimer = 3.5f;
        }

        private void HandleLoadEvent(SaveData data)
        {
            // Shows the day from the loaded save data, e.g. currentDay 4 reads "CAMPAIGN LOADED //
            // DAY 4 RESTORED".
            activeSaveToast = $"CAMPAIGN LOADED // DAY {data.currentDay} RESTORED";
            saveToastTimer = 3.5f;
        }

        /// <summary>
        /// The countdown runs here instead of in OnGUI, so it still expires while the HUD is hidden
        /// by a terminal, a pause or a dialogue. It also runs once per frame, whereas OnGUI can run
        /// several times per frame.
        /// </summary>
        private void Update()
        {
            if (saveToastTimer > 0f)
            {
                saveToastTimer -= Time.deltaTime;
                if (saveToastTimer <= 0f)
                {
                    // Clearing the text as well as the timer lets DrawSaveToast skip on either
                    // check.
                    activeSaveToast = string.Empty;
                }
            }
        }

        /// <summary>
        /// Each lookup runs only while its field is null, so repeated calls cost nothing once all
        /// three are found. FindFirstObjectByType returns null when no such object exists yet.
        /// </summary>
        private void FindReferences()
        {
            if (playerInteraction == null)
            {
                playerInteraction = FindFirstObjectByType<PlayerInteraction>();
            }

            if (playerHealth == null)
            {
                playerHealth = FindFirstObjectByType<PlayerHealth>();
            }

            if (playerController == null)
            {
                playerController = FindFirstObjectByType<FirstPersonController>();
            }
        }

        /// <summary>
        /// Most of the bar and vignette art is a single flat colour, so each one is a tiny solid
        /// texture that gets stretched and tinted at draw time.
        /// </summary>
        private void CreateTextures()
        {
            whiteTex = CreateSolidTexture(Color.white);
            panelBgTex = CreateSolidTexture(darkPanelBg);
            healthBarTex = CreateSolidTexture(new Color(0.15f, 0.85f, 0.3f, 1f));
            bloodVignetteTex = CreateSolidTexture(new Color(0.75f, 0.05f, 0.05f, 0.5f));
            CreateScanlineTexture();
        }

        /// <summary>
        /// Fills a 4x4 texture with one colour. Apply uploads the pixels, and without it the
        /// SetPixels change would not appear when drawn.
        /// </summary>
        private Texture2D CreateSolidTexture(Color col)
        {
            Texture2D tex = new Texture2D(4, 4);
            Color[] pixels = new Color[16];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = col;
            }
            tex.SetPixels(pixels);
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// Releases the runtime textures this HUD created; they are not scene assets and would
        /// otherwise stay in memory after the HUD is gone.
        /// </summary>
        private void OnDestroy()
        {
            if (whiteTex != null) Destroy(whiteTex);
            if (panelBgTex != null) Destroy(panelBgTex);
            if (healthBarTex != null) Destroy(healthBarTex);
            if (bloodVignetteTex != null) Destroy(bloodVignetteTex);
            if (scanlineTex != null) Destroy(scanlineTex);
        }

        /// <summary>
        /// Any of these early returns hides the entire HUD, including the damage vignette and
        /// scanlines, while another full-screen interface or the pause state is active.
        /// </summary>
        private void OnGUI()
        {
            if (SecurityTerminal.IsAnyAccessing)
            {
                return;
            }

            if (IDCardPhysical.IsAnyInspecting)
            {
                return;
            }

            if (GameManager.Instance != null && GameManager.Instance.CurrentState == GameState.Paused)
            {
                return;
            }

            if (ShiftReportUI.Instance != null && ShiftReportUI.Instance.IsReportVisible)
            {
                return;
            }

            if (ScientistDialogueUI.IsOpen)
            {
                return;
            }

            // Styles must be built here, because GUI.skin can only be read during OnGUI.
            InitStyles();

            // Draw order sets the layering: the vignette goes first so everything else sits over
            // it, and the scanlines go last so they cover every HUD element.
            DrawDamageVignette();
            DrawCrosshairAndPrompt();
            DrawUVFeedback();
            DrawTopStatusBar();
            DrawSaveToast();
            DrawInventoryBar();
            DrawVitalsHUD();
            DrawRetroScanlines();
        }

        /// <summary>
        /// Each style is created once from the current skin's label style. Later calls only check
        /// for null, so the font sizes and alignments here are fixed after the first pass.
        /// </summary>
        private void InitStyles()
        {
            if (promptStyle == null)
            {
                promptStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 13,
                    fontStyle = FontStyle.Bold
                };
            }

            if (tokenStyle == null)
            {
                tokenStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleRight,
                    fontSize = 14,
                    fontStyle = FontStyle.Bold
                };
            }

            if (clockStyle == null)
            {
                clockStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleLeft,
                    fontSize = 13,
                    fontStyle = FontStyle.Bold
                };
            }

            if (slotStyle == null)
            {
                slotStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.UpperLeft,
                    fontSize = 9,
                    fontStyle = FontStyle.Bold
                };
            }

            if (slotItemStyle == null)
            {
                slotItemStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 10,
                    wordWrap = true,
                    fontStyle = FontStyle.Bold
                };
            }

            if (healthTextStyle == null)
            {
                healthTextStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleLeft,
                    fontSize = 11,
                    fontStyle = FontStyle.Bold
                };
            }
        }

        /// <summary>
        /// Draws nothing at full health or above. Below that, the whole screen is tinted red and
        /// thicker red bands are drawn along all four edges, both scaled by the fraction of health
        /// lost.
        /// </summary>
        private void DrawDamageVignette()
        {
            if (playerHealth == null)
            {
                playerHealth = FindFirstObjectByType<PlayerHealth>();
            }

            if (playerHealth == null || playerHealth.CurrentHealth >= playerHealth.MaxHealth)
            {
                return;
            }

            // damagePct is the fraction of health missing, 0 at full health and 1 at zero health.
            float damagePct = 1f - (playerHealth.CurrentHealth / playerHealth.MaxHealth);
            // Oscillates between 0.64 and 1.0 about once per second. With damagePct 0.5, alpha
            // swings from about 0.23 to 0.36.
            float pulsate = 0.82f + 0.18f * Mathf.Sin(Time.time * 6f);
            float alpha = Mathf.Clamp01(damagePct * 0.72f * pulsate);

            // GUI.color multiplies the texture colour, so the texture's own 0.5 alpha further
            // halves this alpha.
            GUI.color = new Color(0.8f, 0.02f, 0.02f, alpha);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), bloodVignetteTex);

            // The edge bands widen with damage. On a 1920x1080 screen at damagePct 0.5 they are
            // 1080 × 0.22 × 0.5 ≈ 119 px thick.
            float borderWidth = Mathf.Min(Screen.width, Screen.height) * 0.22f * damagePct;
            float strongAlpha = Mathf.Clamp01(damagePct * 0.9f * pulsate);
            GUI.color = new Color(0.95f, 0.01f, 0.01f, strongAlpha);

            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, borderWidth), bloodVignetteTex);
            GUI.DrawTexture(new Rect(0f, Screen.height - borderWidth, Screen.width, borderWidth), bloodVignetteTex);
            GUI.DrawTexture(new Rect(0f, 0f, borderWidth, Screen.height), bloodVignetteTex);
            GUI.DrawTexture(new Rect(Screen.width - borderWidth, 0f, borderWidth, Screen.height), bloodVignetteTex);

            GUI.color = Color.white;
        }

        /// <summary>
        /// With a target, draws two bracket shapes and a small centre dot in the interact colour;
        /// without one, draws a single dot of crosshairDotSize. A non-empty prompt adds a text box
        /// below the centre.
        /// </summary>
        private void DrawCrosshairAndPrompt()
        {
            if (!showCrosshair)
            {
                return;
            }

            float cx = Screen.width * 0.5f;
            float cy = Screen.height * 0.5f;

            if (playerInteraction == null)
            {
                playerInteraction = FindFirstObjectByType<PlayerInteraction>();
            }

            // Both values fall back to "no target" and an empty prompt when no PlayerInteraction
            // is found, so only the idle dot is drawn.
            bool hasTarget = playerInteraction != null && playerInteraction.HasInteractableTarget;
            string promptText = playerInteraction != null ? playerInteraction.CurrentPrompt : string.Empty;

            GUI.color = hasTarget ? interactCrosshairColor : normalCrosshairColor;

            if (hasTarget)
            {
                // Each bracket is a 2 px vertical bar 24 px tall with 4 px ticks at top and
                // bottom. The left bracket spans cx-16 to cx-12 and the right one mirrors it from
                // cx+12 to cx+16.
                float reticleSize = 12f;
                float thickness = 2f;

                GUI.DrawTexture(new Rect(cx - reticleSize - 4f, cy - reticleSize, thickness, reticleSize * 2f), whiteTex);
                GUI.DrawTexture(new Rect(cx - reticleSize - 4f, cy - reticleSize, 4f, thickness), whiteTex);
                GUI.DrawTexture(new Rect(cx - reticleSize - 4f, cy + reticleSize - thickness, 4f, thickness), whiteTex);

                // The right bar is offset by the thickness so its outer edge lands at cx+16,
                // matching the left bracket's outer edge at cx-16.
                GUI.DrawTexture(new Rect(cx + reticleSize + 4f - thickness, cy - reticleSize, thickness, reticleSize * 2f), whiteTex);
                GUI.DrawTexture(new Rect(cx + reticleSize, cy - reticleSize, 4f, thickness), whiteTex);
                GUI.DrawTexture(new Rect(cx + reticleSize, cy + reticleSize - thickness, 4f, thickness), whiteTex);

                GUI.DrawTexture(new Rect(cx - 2f, cy - 2f, 4f, 4f), whiteTex);
            }
            else
            {
                GUI.DrawTexture(new Rect(cx - crosshairDotSize * 0.5f, cy - crosshairDotSize * 0.5f, crosshairDotSize, crosshairDotSize), whiteTex);
            }

            GUI.color = Color.white;

            // The prompt box is drawn even when there is no target, if the prompt text is
            // non-empty.
            if (!string.IsNullOrEmpty(promptText))
            {
                // A 320x32 box centred horizontally, starting 28 px below the screen centre, with
                // a 2 px green underline.
                float pWidth = 320f;
                float pHeight = 32f;
                float pX = cx - pWidth * 0.5f;
                float pY = cy + 28f;

                GUI.color = new Color(0.08f, 0.12f, 0.1f, 0.9f);
                GUI.DrawTexture(new Rect(pX, pY, pWidth, pHeight), whiteTex);
                GUI.color = Color.white;

                GUI.color = interactCrosshairColor;
                GUI.DrawTexture(new Rect(pX, pY + pHeight - 2f, pWidth, 2f), whiteTex);
                GUI.color = Color.white;

                promptStyle.normal.textColor = Color.white;
                GUI.Label(new Rect(pX, pY + 4f, pWidth, pHeight - 8f), promptText, promptStyle);
            }
        }

        /// <summary>
        /// Draws two matching 220x36 panels 18 px from the top: day and clock on the left, credits
        /// on the right, each with a 2 px coloured underline.
        /// </summary>
        private void DrawTopStatusBar()
        {
            float panelWidth = 220f;
            float panelHeight = 36f;
            float paddingY = 18f;
            float padX = 22f;

            GUI.color = new Color(0.08f, 0.10f, 0.09f, 0.85f);
            GUI.DrawTexture(new Rect(padX, paddingY, panelWidth, panelHeight), whiteTex);
            GUI.color = new Color(0.2f, 0.7f, 0.35f, 0.8f);
            GUI.DrawTexture(new Rect(padX, paddingY + panelHeight - 2f, panelWidth, 2f), whiteTex);
            GUI.color = Color.white;

            // Falls back to day 1, "22:00" and 0 credits when the matching manager or DayManager
            // is missing.
            int day = GameManager.Instance != null && GameManager.Instance.DayManager != null ? GameManager.Instance.DayManager.CurrentDay : 1;
            string timeStr = TimeManager.Instance != null ? TimeManager.Instance.FormattedTime : "22:00";

            clockStyle.normal.textColor = phosphorGreen;
            GUI.Label(new Rect(padX + 12f, paddingY + 7f, panelWidth - 24f, 22f), $"DAY {day}  //  {timeStr}", clockStyle);

            // Mirrors the left panel's 22 px inset from the right edge, e.g. x = 1920 − 220 − 22 =
            // 1678 on a 1920-wide screen.
            float rightPanelX = Screen.width - panelWidth - padX;
            int tokens = EconomyManager.Instance != null ? EconomyManager.Instance.CurrentTokens : 0;

            GUI.color = new Color(0.08f, 0.10f, 0.09f, 0.85f);
            GUI.DrawTexture(new Rect(rightPanelX, paddingY, panelWidth, panelHeight), whiteTex);
            GUI.color = amberWarning;
            GUI.DrawTexture(new Rect(rightPanelX, paddingY + panelHeight - 2f, panelWidth, 2f), whiteTex);
            GUI.color = Color.white;

            tokenStyle.normal.textColor = amberWarning;
            GUI.Label(new Rect(rightPanelX + 12f, paddingY + 7f, panelWidth - 24f, 22f), $"{tokens} CREDITS (T)", tokenStyle);
        }

        /// <summary>
        /// Shows the latest save or load message in a 380x34 bar centred at y 64, just below the 18
        /// to 54 px band used by the top panels.
        /// </summary>
        private void DrawSaveToast()
        {
            if (saveToastTimer <= 0f || string.IsNullOrEmpty(activeSaveToast))
            {
                return;
            }

            float toastWidth = 380f;
            float toastHeight = 34f;
            float toastX = (Screen.width - toastWidth) * 0.5f;
            float toastY = 64f;

            GUI.color = new Color(0.08f, 0.16f, 0.1f, 0.94f);
            GUI.DrawTexture(new Rect(toastX, toastY, toastWidth, toastHeight), whiteTex);

            GUI.color = phosphorGreen;
            GUI.DrawTexture(new Rect(toastX, toastY + toastHeight - 2f, toastWidth, 2f), whiteTex);
            GUI.color = Color.white;

            // A fresh style is built on every call rather than cached like the others.
            GUIStyle toastStyle = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter,
                fontSize = 11,
                fontStyle = FontStyle.Bold
            };
            toastStyle.normal.textColor = Color.white;
            GUI.Label(new Rect(toastX, toastY + 6f, toastWidth, 20f), "DISK: " + activeSaveToast, toastStyle);
        }

        /// <summary>
        /// Draws a centred row of MaxSlots square slots near the bottom edge, with a description
        /// line above it for the selected item. Counted items read their counts from
        /// ItemUsageManager.
        /// </summary>
        private void DrawInventoryBar()
        {
            if (InventoryManager.Instance == null)
            {
                return;
            }

            int maxSlots = InventoryManager.Instance.MaxSlots;
            int selected = InventoryManager.Instance.SelectedSlotIndex;
            System.Collections.Generic.IReadOnlyList<InventorySlot> slots = InventoryManager.Instance.Slots;

            float slotSize = 68f;
            float barHeight = 68f;
            float gap = 8f;
            // Slot widths plus the gaps between them. For 5 slots: 5 × 68 + 4 × 8 = 372 px, so on
            // a 1920-wide screen startX = (1920 − 372) / 2 = 774.
            float totalWidth = (maxSlots * slotSize) + ((maxSlots - 1) * gap);
            float startX = (Screen.width - totalWidth) * 0.5f;
            // Slots sit 22 px above the bottom edge; the description line is drawn 28 px above
            // them.
            float startY = Screen.height - barHeight - 22f;

            ItemDataSO selectedData = InventoryManager.Instance.SelectedItem;
            if (selectedData != null)
            {
                float descWidth = 420f;
                float descHeight = 24f;
                float descX = (Screen.width - descWidth) * 0.5f;
                float descY = startY - 28f;

                GUI.color = new Color(0.06f, 0.08f, 0.07f, 0.88f);
                GUI.DrawTexture(new Rect(descX, descY, descWidth, descHeight), whiteTex);
                GUI.color = Color.white;

                GUIStyle descStyle = new GUIStyle(GUI.skin.label)
                {
                    alignment = TextAnchor.MiddleCenter,
                    fontSize = 11,
                    fontStyle = FontStyle.Bold
                };

                // The item type picks the description text. Shotgun, food and tool fall back to
                // 2/2, 3/3 and 3/3 when ItemUsageManager is missing, and any other type just shows
                // its upper-cased name.
                if (selectedData.ItemType == ItemType.Shotgun)
                {
                    int shells = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.CurrentShotgunAmmo : 2;
                    int maxShells = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxShotgunAmmo : 2;
                    // An empty shotgun turns the line red and switches the hint to the explicit
                    // reload prompt.
                    bool isEmpty = shells <= 0;
                    descStyle.normal.textColor = isEmpty ? new Color(1f, 0.35f, 0.35f) : phosphorGreen;
                    string reloadHint = isEmpty ? " [EMPTY - PRESS R TO RELOAD]" : " [R: RELOAD]";
                    GUI.Label(new Rect(descX, descY + 2f, descWidth, 20f), $"EQUIPPED: SHOTGUN // SHELLS: {shells}/{maxShells}{reloadHint}  [G: DROP]", descStyle);
                }
                else if (selectedData.ItemType == ItemType.Food)
                {
                    int foodLeft = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.FoodRationsInCrate : 3;
                    int maxFood = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxFoodRations : 3;
                    descStyle.normal.textColor = phosphorGreen;
                    GUI.Label(new Rect(descX, descY + 2f, descWidth, 20f), $"EQUIPPED: FOOD CRATE // {foodLeft}/{maxFood} RATIONS REMAINING  [G: DROP]", descStyle);
                }
                else if (selectedData.ItemType == ItemType.GeneratorTool)
                {
                    int toolUses = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.ToolUsesRemaining : 3;
                    int maxToolUses = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxToolUses : 3;
                    // Durability is a 0–1 fraction, printed as a whole percentage (0.426 shows
                    // "43%") and used as the fill width of the bar below.
                    float durabilityPct = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.ToolDurabilityPercent : 1f;
                    descStyle.normal.textColor = phosphorGreen;
                    GUI.Label(new Rect(descX, descY + 2f, descWidth, 20f), $"EQUIPPED: MAINTENANCE TOOL // {toolUses}/{maxToolUses} USES ({(durabilityPct * 100f):F0}%)  [G: DROP]", descStyle);

                    float barW = 180f;
                    float barH = 7f;
                    float barX = (Screen.width - barW) * 0.5f;
                    // The 7 px durability bar sits 11 px above the description line, leaving a 4
                    // px gap.
                    float barY = descY - 11f;

                    GUI.color = new Color(0.1f, 0.12f, 0.11f, 0.95f);
                    GUI.DrawTexture(new Rect(barX, barY, barW, barH), whiteTex);

                    // Green above 65%, amber above 30%, otherwise red; exactly 0.65 is already
                    // amber.
                    GUI.color = durabilityPct > 0.65f ? phosphorGreen : (durabilityPct > 0.3f ? amberWarning : Color.red);
                    GUI.DrawTexture(new Rect(barX, barY, barW * durabilityPct, barH), whiteTex);
                    GUI.color = Color.white;
                }
                else if (selectedData.ItemType == ItemType.UVDetector)
                {
                    descStyle.normal.textColor = new Color(0.75f, 0.4f, 1f);
                    GUI.Label(new Rect(descX, descY + 2f, descWidth, 20f), $"EQUIPPED: UV ANALYZER [HOLD RMB / LMB TO SCAN]  [G: DROP]", descStyle);
                }
                else
                {
                    descStyle.normal.textColor = phosphorGreen;
                    GUI.Label(new Rect(descX, descY + 2f, descWidth, 20f), $"EQUIPPED: {selectedData.ItemName.ToUpper()}  [G: DROP]", descStyle);
                }
            }

            // Loops over MaxSlots, not over Slots.Count; slots with no entry or no item are drawn
            // as empty.
            for (int i = 0; i < maxSlots; i++)
            {
                float slotX = startX + (i * (slotSize + gap));
                Rect slotRect = new Rect(slotX, startY, slotSize, barHeight);

                bool isSelected = i == selected;

                // The selected slot gets a brighter fill, a 2.5 px phosphor border and an amber
                // number; the others get a 1 px muted border.
                GUI.color = isSelected ? new Color(0.12f, 0.22f, 0.15f, 0.92f) : new Color(0.06f, 0.08f, 0.07f, 0.85f);
                GUI.DrawTexture(slotRect, whiteTex);

                Color borderCol = isSelected ? phosphorGreen : new Color(0.25f, 0.35f, 0.28f, 0.65f);
                float border = isSelected ? 2.5f : 1f;

                GUI.color = borderCol;
                GUI.DrawTexture(new Rect(slotX, startY, slotSize, border), whiteTex);
                GUI.DrawTexture(new Rect(slotX, startY + barHeight - border, slotSize, border), whiteTex);
                GUI.DrawTexture(new Rect(slotX, startY, border, barHeight), whiteTex);
                GUI.DrawTexture(new Rect(slotX + slotSize - border, startY, border, barHeight), whiteTex);
                GUI.color = Color.white;

                slotStyle.normal.textColor = isSelected ? amberWarning : new Color(0.6f, 0.7f, 0.65f);
                // Slot numbers start at 1, so index 0 shows "1".
                GUI.Label(new Rect(slotX + 4f, startY + 2f, 20f, 16f), $"{i + 1}", slotStyle);

                // The Count check guards against a Slots list shorter than MaxSlots; the null
                // checks treat missing slot data as an empty slot.
                if (i < slots.Count && slots[i] != null && slots[i].ItemData != null)
                {
                    ItemDataSO itemData = slots[i].ItemData;
                    float iconSize = 24f;
                    float iconX = slotX + (slotSize - iconSize) * 0.5f;
                    float iconY = startY + 12f;
                    // The item icon is a 24 px square in the item's DebugColor, centred
                    // horizontally 12 px below the slot top.
                    GUI.color = itemData.DebugColor;
                    GUI.DrawTexture(new Rect(iconX, iconY, iconSize, iconSize), whiteTex);
                    GUI.color = Color.white;

                    string slotLabel = itemData.ItemName;
                    // Counted items get a two-line label with their count under the name, which
                    // the word-wrapping style and 28 px label height make room for.
                    if (itemData.ItemType == ItemType.Shotgun)
                    {
                        int shells = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.CurrentShotgunAmmo : 2;
                        int maxShells = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxShotgunAmmo : 2;
                        slotLabel = $"Shotgun\n[{shells}/{maxShells}]";
                    }
                    else if (itemData.ItemType == ItemType.Food)
                    {
                        int foodLeft = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.FoodRationsInCrate : 3;
                        int maxFood = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxFoodRations : 3;
                        slotLabel = $"Food\n[{foodLeft}/{maxFood}]";
                    }
                    else if (itemData.ItemType == ItemType.GeneratorTool)
                    {
                        int toolUses = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.ToolUsesRemaining : 3;
                        int maxToolUses = ItemUsageManager.Instance != null ? ItemUsageManager.Instance.MaxToolUses : 3;
                        slotLabel = $"Tools\n[{toolUses}/{maxToolUses}]";
                    }
                    else if (slotLabel.Length > 12)
                    {
                        slotLabel = slotLabel.Substring(0, 10) + "..";
                    }

                    slotItemStyle.normal.textColor = Color.white;
                    GUI.Label(new Rect(slotX + 2f, startY + 38f, slotSize - 4f, 28f), slotLabel, slotItemStyle);
                }
                else
                {
                    // Empty slots show a dim dash placed higher than item labels, since there is
                    // no icon above it.
                    slotItemStyle.normal.textColor = new Color(0.35f, 0.42f, 0.38f);
                    GUI.Label(new Rect(slotX + 2f, startY + 24f, slotSize - 4f, 20f), "-", slotItemStyle);
                }
            }
        }

        /// <summary>
        /// Draws a 190x54 panel in the bottom-left corner with a status word, a percentage and a
        /// filled bar, coloured by the same thresholds.
        /// </summary>
        private void DrawVitalsHUD()
        {
            if (playerHealth == null)
            {
                playerHealth = FindFirstObjectByType<PlayerHealth>();
            }

            if (playerHealth == null)
            {
                return;
            }

            float currentHealth = playerHealth.CurrentHealth;
            float maxHealth = playerHealth.MaxHealth;
            // Clamped so overheal or negative health keeps the bar inside its box; the label
            // prints the same percentage.
            float healthPercent = Mathf.Clamp01(currentHealth / maxHealth);

            float hudWidth = 190f;
            float hudHeight = 54f;
            float paddingX = 22f;
            float baseY = Screen.height - hudHeight - 22f;

            GUI.color = new Color(0.08f, 0.10f, 0.09f, 0.88f);
            GUI.DrawTexture(new Rect(paddingX, baseY, hudWidth, hudHeight), whiteTex);
            GUI.color = Color.white;

            // Above 65% is NORMAL and green, above 35% is INJURED and amber, and anything else is
            // CRITICAL and red. For example, 0.5 reads "VITALS // INJURED (50%)".
            string condition = healthPercent > 0.65f ? "NORMAL" : (healthPercent > 0.35f ? "INJURED" : "CRITICAL");
            Color barColor = healthPercent > 0.65f ? phosphorGreen : (healthPercent > 0.35f ? amberWarning : Color.red);

            healthTextStyle.normal.textColor = barColor;
            GUI.Label(new Rect(paddingX + 10f, baseY + 6f, hudWidth - 20f, 18f), $"VITALS // {condition} ({healthPercent * 100f:F0}%)", healthTextStyle);

            float barBoxX = paddingX + 10f;
            float barBoxY = baseY + 28f;
            float barBoxWidth = hudWidth - 20f;
            float barBoxHeight = 14f;

            GUI.color = new Color(0.15f, 0.18f, 0.16f, 1f);
            GUI.DrawTexture(new Rect(barBoxX, barBoxY, barBoxWidth, barBoxHeight), whiteTex);

            GUI.color = barColor;
            // The fill is inset 1 px inside the 170x14 track, so at 50% it is (170 − 2) × 0.5 = 84
            // px wide.
            GUI.DrawTexture(new Rect(barBoxX + 1f, barBoxY + 1f, (barBoxWidth - 2f) * healthPercent, barBoxHeight - 2f), whiteTex);
            GUI.color = Color.white;
        }

        /// <summary>
        /// A one-pixel-wide, four-pixel-tall pattern: three clear rows and one dark row at 0.65
        /// alpha. Point filtering keeps the rows sharp, and Repeat wrapping lets the pattern tile.
        /// </summary>
        private void CreateScanlineTexture()
        {
            scanlineTex = new Texture2D(1, 4, TextureFormat.RGBA32, false);
            scanlineTex.filterMode = FilterMode.Point;
            scanlineTex.wrapMode = TextureWrapMode.Repeat;
            scanlineTex.SetPixel(0, 0, new Color(0f, 0f, 0f, 0f));
            scanlineTex.SetPixel(0, 1, new Color(0f, 0f, 0f, 0f));
            scanlineTex.SetPixel(0, 2, new Color(0f, 0f, 0f, 0f));
            scanlineTex.SetPixel(0, 3, new Color(0f, 0f, 0f, 0.65f));
            scanlineTex.Apply();
        }

        /// <summary>
        /// Tiles the scanline pattern over the full screen and adds small L-shaped marks in each
        /// corner.
        /// </summary>
        private void DrawRetroScanlines()
        {
            if (!enableRetroScanlines || scanlineTex == null)
            {
                return;
            }

            GUI.color = new Color(0.02f, 0.04f, 0.02f, 0.16f);
            // A texture-coordinate height of Screen.height / 4 repeats the 4-pixel pattern once
            // per 4 screen rows, e.g. 270 times at 1080 px, so every fourth row is darkened. The
            // 0.16 tint alpha times the texture's 0.65 gives about 0.10 darkness.
            GUI.DrawTextureWithTexCoords(new Rect(0f, 0f, Screen.width, Screen.height), scanlineTex, new Rect(0f, 0f, 1f, Screen.height / 4f));

            // Each corner gets a 14 px horizontal and a 14 px vertical stroke, 3 px thick, meeting
            // at the screen corner.
            float cornerMarkLength = 14f;
            GUI.color = new Color(0.01f, 0.02f, 0.01f, 0.45f);
            GUI.DrawTexture(new Rect(0f, 0f, cornerMarkLength, 3f), whiteTex);
            GUI.DrawTexture(new Rect(0f, 0f, 3f, cornerMarkLength), whiteTex);
            GUI.DrawTexture(new Rect(Screen.width - cornerMarkLength, 0f, cornerMarkLength, 3f), whiteTex);
            GUI.DrawTexture(new Rect(Screen.width - 3f, 0f, 3f, cornerMarkLength), whiteTex);
            GUI.DrawTexture(new Rect(0f, Screen.height - 3f, cornerMarkLength, 3f), whiteTex);
            GUI.DrawTexture(new Rect(0f, Screen.height - cornerMarkLength, 3f, cornerMarkLength), whiteTex);
            GUI.DrawTexture(new Rect(Screen.width - cornerMarkLength, Screen.height - 3f, cornerMarkLength, 3f), whiteTex);
            GUI.DrawTexture(new Rect(Screen.width - 3f, Screen.height - cornerMarkLength, 3f, cornerMarkLength), whiteTex);
            GUI.color = Color.white;
        }

        /// <summary>
        /// Looks up the scanner on every call and draws only while it reports scanning. It adds
        /// purple bands along every edge and a status line below the screen centre.
        /// </summary>
        private void DrawUVFeedback()
        {
            PlayerUVScanner uvScanner = Object.FindFirstObjectByType<PlayerUVScanner>();
            if (uvScanner == null || !uvScanner.IsScanning)
            {
                return;
            }

            // The bands are 16% of the shorter screen side, e.g. about 173 px at 1080 px tall.
            float vignetteWidth = Mathf.Min(Screen.width, Screen.height) * 0.16f;
            GUI.color = new Color(0.55f, 0.05f, 0.95f, 0.14f);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, vignetteWidth), whiteTex);
            GUI.DrawTexture(new Rect(0f, Screen.height - vignetteWidth, Screen.width, vignetteWidth), whiteTex);
            GUI.DrawTexture(new Rect(0f, 0f, vignetteWidth, Screen.height), whiteTex);
            GUI.DrawTexture(new Rect(Screen.width - vignetteWidth, 0f, vignetteWidth, Screen.height), whiteTex);
            GUI.color = Color.white;

            float alertWidth = 420f;
            float alertHeight = 26f;
            float alertX = (Screen.width - alertWidth) * 0.5f;
            // The status box is 420x26, centred horizontally and starting 42 px below the screen
            // centre.
            float alertY = (Screen.height * 0.5f) + 42f;

            GUI.color = new Color(0.06f, 0.04f, 0.1f, 0.88f);
            GUI.DrawTexture(new Rect(alertX, alertY, alertWidth, alertHeight), whiteTex);
            GUI.color = Color.white;

            GUIStyle alertStyle = new GUIStyle(GUI.skin.label)
            {
                alignment = TextAnchor.MiddleCenter,
                fontSize = 11,
                fontStyle = FontStyle.Bold
            };

            // A detected trace shows a steady green alert. Otherwise a purple scanning line pulses
            // its alpha between 0.7 and 1.0, slightly faster than the damage pulse.
            if (uvScanner.HasDetectedTrace)
            {
                alertStyle.normal.textColor = new Color(0.2f, 1f, 0.4f);
                GUI.Label(new Rect(alertX, alertY + 3f, alertWidth, 20f), ">>> [ !!! UV REACTION: BIOLOGICAL ANOMALY DETECTED !!! ] <<<", alertStyle);
            }
            else
            {
                float pulsate = 0.7f + 0.3f * Mathf.Sin(Time.time * 8f);
                alertStyle.normal.textColor = new Color(0.75f, 0.35f, 1f, pulsate);
                GUI.Label(new Rect(alertX, alertY + 3f, alertWidth, 20f), "[ UV BLACKLIGHT ACTIVE // 365nm // SCANNING... ]", alertStyle);
            }
        }
    }
}

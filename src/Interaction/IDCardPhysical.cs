/*
 * Shows a physical ID badge as a full-screen card overlay: Interact opens the inspection, and
 * Update closes it again on Escape or E, as does the on-screen button. While the card is open, the
 * player's movement is locked and the cursor freed, and static state records which badge is open
 * and whether one closed this frame. All textures and sound clips are generated in Awake and
 * destroyed in OnDestroy. OnGUI redraws the card every GUI event. It overlays glowing stains when
 * the player's UV scanner is active and the current checkpoint NPC's SkinwalkerComponent reports a
 * UV trace.
 */
using UnityEngine;
using Project.Data;
using Project.Player;
using Project.Checkpoint;
using Project.Skinwalker;

namespace Project.Interaction
{
    /// <summary>
    /// 3D physical ID card item placed on back-room desks in the airlock/security break room.
    /// Recording exact name, ID No, Department, Shift Date, and an atmospheric portrait placeholder.
    /// Clicking interact opens a detailed inspection overlay panel letting you examine it visually.
    /// Clue: if the current checkpoint NPC is a skinwalker, 
    /// UV BlackLight will reveal traces on the ID card overlay!
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class IDCardPhysical : MonoBehaviour, IInteractable
    {
        /// <summary>
        /// Identity shown on the card. An empty EmployeeName makes CanInteract false, and
        /// SetCardData replaces this at runtime and rebuilds the photo texture.
        /// </summary>
        [Header("Card Identity Data")]
        [Tooltip("The ID card credentials attached to this physical badge.")]
        [SerializeField] private IDCardData cardData = new IDCardData();

        [Header("Prompts")]
        [SerializeField] private string inspectPrompt = "E - Inspect ID Badge";

        /// <summary>
        /// True between OpenInspection and CloseInspection; gates Update, OnGUI and repeat Interact
        /// calls.
        /// </summary>
        private bool isInspecting = false;
        /// <summary>
        /// Set on open and cleared by the next Update that sees it, so the key press that opened
        /// the card cannot also close it in the same frame.
        /// </summary>
        private bool openedThisFrame = false;
        private FirstPersonController cachedPlayerController;
        /// <summary>
        /// One pixel of the card's placeholder colour, stretched over the whole photo box in OnGUI.
        /// </summary>
        private Texture2D photoColorTexture;
        private Texture2D uvStainTexture;
        private Texture2D barcodeTexture;
        private Texture2D cardBgTexture;

        private AudioSource audioSource;
        private AudioClip pickupClip;
        private AudioClip putdownClip;

        /// <summary>
        /// Static and shared by every badge: the badge opened most recently, or null once that
        /// badge closes or is destroyed.
        /// </summary>
        public static IDCardPhysical ActiveBadge { get; private set; }
        public static bool IsAnyInspecting => ActiveBadge != null && ActiveBadge.IsInspecting;
        /// <summary>
        /// Set by CloseInspection and reset in LateUpdate, so code that runs later in the same
        /// frame can see that a badge was just put down.
        /// </summary>
        public static bool JustClosedThisFrame { get; private set; }

        public IDCardData CardData => cardData;
        public bool IsInspecting => isInspecting;
        /// <summary>
        /// A badge with no data or a blank employee name cannot be picked up.
        /// </summary>
        public bool CanInteract => cardData != null && !string.IsNullOrEmpty(cardData.EmployeeName);

        /// <summary>
        /// Builds the clips and textures up front, so OnGUI and the open/close paths only read
        /// them.
        /// </summary>
        private void Awake()
        {
            SetupAudio();
            UpdatePhotoTexture();
            CreateProceduralTextures();
        }

        private void SetupAudio()
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;
            // Half 2D, half 3D, so the card sounds stay audible near the listener wherever the
            // badge sits.
            audioSource.spatialBlend = 0.5f; // Mix of 2D and 3D

            // Two distinct clips from one generator: a rising sweep for pickup and a falling one
            // for putdown.
            pickupClip = GenerateCardAudioClip(true);
            putdownClip = GenerateCardAudioClip(false);
        }

        private void CreateProceduralTextures()
        {
            // Card background: soft solid premium white/transparent
            cardBgTexture = new Texture2D(2, 2);
            // Four pixels because the texture is 2x2; OnGUI stretches it to the full card size.
            Color cardBg = new Color(0.92f, 0.93f, 0.94f, 1f);
            cardBgTexture.SetPixels(new Color[] { cardBg, cardBg, cardBg, cardBg });
            cardBgTexture.Apply();

            // Generate procedural 1-bit barcode strip
            barcodeTexture = new Texture2D(128, 20);
            for (int x = 0; x < 128; x++)
            {
                // A column is dark when any of the three modular tests holds, e.g. x = 0 is dark
                // (0 % 3 == 0), x = 1 is dark ((7 + 3) % 5 == 0), x = 2 is light since 17 % 5, 22
                // % 7 and 2 % 3 are all non-zero.
                Color barColor = ((x * 7 + 3) % 5 == 0 || (x * 11) % 7 == 0 || (x % 3 == 0))
                    ? new Color(0.1f, 0.1f, 0.1f, 1f)
                    : new Color(0.92f, 0.93f, 0.94f, 1f);
                for (int y = 0; y < 20; y++)
                {
                    barcodeTexture.SetPixel(x, y, barColor);
                }
            }
            barcodeTexture.Apply();

            // UV BlackLight trace texture: glowing blue-green biological polymer seepage folds
            uvStainTexture = new Texture2D(64, 64);
            Color transparent = new Color(0, 0, 0, 0);
            for (int x = 0; x < 64; x++)
            {
                for (int y = 0; y < 64; y++)
                {
                    // Create an organic fractured wavy ellipse sedimentation folds look
                    float dist = Vector2.Distance(new Vector2(x, y), new Vector2(32, 32)) / 30f;
                    float noise = Mathf.PerlinNoise(x * 0.15f, y * 0.15f);
                    // dist is the distance from the centre scaled so 1 equals 30 pixels. Only
                    // pixels inside that circle whose Perlin value passes 0.35 are tinted; the
                    // rest stay fully transparent.
                    if (dist < 1f && noise > 0.35f)
                    {
                        // Alpha fades towards the rim and rises with noise, e.g. dist 0 and noise
                        // 0.6 give (1)(0.4)(2.5) = 1, while dist 0.5 and noise 0.5 give 0.375.
                        float alpha = Mathf.Clamp01((1f - dist) * (noise - 0.2f) * 2.5f);
                        uvStainTexture.SetPixel(x, y, new Color(0.2f, 1f, 0.45f, alpha));
                    }
                    else
                    {
                        uvStainTexture.SetPixel(x, y, transparent);
                    }
                }
            }
            uvStainTexture.Apply();
        }

        /// <summary>
        /// Swapping the data also replaces the photo texture, so an open overlay shows the new
        /// colour on its next draw.
        /// </summary>
        public void SetCardData(IDCardData newCardData)
        {
            cardData = newCardData;
            UpdatePhotoTexture();
        }

        public string GetInteractionPrompt()
        {
            if (!isInspecting)
            {
                return inspectPrompt;
            }
            return string.Empty;
        }

        /// <summary>
        /// Ignored while already open or without a usable employee name. The interactor's
        /// FirstPersonController is cached so CloseInspection can undo the movement lock later.
        /// </summary>
        public void Interact(GameObject interactor)
        {
            if (isInspecting || !CanInteract) return;

            // If the interactor has no FirstPersonController this stays null, and the card opens
            // without locking movement or freeing the cursor.
            cachedPlayerController = interactor.GetComponent<FirstPersonController>();
            OpenInspection();
        }

        private void OpenInspection()
        {
            isInspecting = true;
            openedThisFrame = true;
            // Overwrites any other badge as the active one; the other badge's own isInspecting is
            // left unchanged.
            ActiveBadge = this;

            if (audioSource != null && pickupClip != null)
            {
                audioSource.PlayOneShot(pickupClip, 0.7f);
            }

            if (cachedPlayerController != null)
            {
                cachedPlayerController.IsMovementLocked = true;
                cachedPlayerController.UnlockCursor();
            }
        }

        public void CloseInspection()
        {
            // Repeat calls, e.g. the button and a key press in the same frame, do nothing after
            // the first close.
            if (!isInspecting) return;

            isInspecting = false;
            // Cleared only if this badge is still the active one, so a badge opened later keeps
            // its place.
            if (ActiveBadge == this)
            {
                ActiveBadge = null;
            }

            if (audioSource != null && putdownClip != null)
            {
                audioSource.PlayOneShot(putdownClip, 0.65f);
            }

            if (cachedPlayerController != null)
            {
                cachedPlayerController.IsMovementLocked = false;
                cachedPlayerController.LockCursor();
            }
            // Raised after movement and cursor are restored; LateUpdate resets it at the end of
            // the frame.
            JustClosedThisFrame = true;
        }

        private void Update()
        {
            if (!isInspecting) return;

            // Skips exactly one Update after opening, which also swallows the opening E press.
            if (openedThisFrame)
            {
                openedThisFrame = false;
                return;
            }

            // E both opens and closes the card, and Escape only closes it.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.E))
            {
                CloseInspection();
            }
        }

        private void LateUpdate()
        {
            // Runs on every badge, so whichever LateUpdate comes first clears the shared flag for
            // all of them.
            if (JustClosedThisFrame)
            {
                JustClosedThisFrame = false;
            }
        }

        private void UpdatePhotoTexture()
        {
            if (photoColorTexture != null)
            {
                // The old one-pixel texture is destroyed before it is replaced, so repeated
                // SetCardData calls do not pile up textures.
                Destroy(photoColorTexture);
            }
            photoColorTexture = new Texture2D(1, 1);
            // No data falls back to a grey photo.
            Color photoColor = cardData != null ? cardData.PhotoColorPlaceholder : Color.gray;
            photoColorTexture.SetPixel(0, 0, photoColor);
            photoColorTexture.Apply();
        }

        private void OnGUI()
        {
            if (!isInspecting || cardData == null) return;

            float cardWidth = 440f;
            float cardHeight = 290f;
            // Centres the card, e.g. on 1920x1080 it starts at (740, 395).
            float posX = (Screen.width - cardWidth) * 0.5f;
            float posY = (Screen.height - cardHeight) * 0.5f;

            // Drop Shadow
            GUI.color = new Color(0, 0, 0, 0.65f);
            GUI.Box(new Rect(posX + 4f, posY + 4f, cardWidth, cardHeight), string.Empty);
            GUI.color = Color.white;

            // Card Background Base
            if (cardBgTexture != null)
            {
                GUI.DrawTexture(new Rect(posX, posY, cardWidth, cardHeight), cardBgTexture);
            }
            else
            {
                GUI.Box(new Rect(posX, posY, cardWidth, cardHeight), string.Empty);
            }

            // Colored Top Header Stripe (Dark Navy Blue)
            GUI.color = new Color(0.1f, 0.18f, 0.28f, 1f);
            GUI.Box(new Rect(posX, posY, cardWidth, 42f), string.Empty);
            GUI.color = Color.white;

            // Card Header texts inside header stripe
            GUIStyle headerStyle = new GUIStyle(GUI.skin.label);
            headerStyle.alignment = TextAnchor.MiddleCenter;
            headerStyle.fontSize = 12;
            headerStyle.fontStyle = FontStyle.Bold;
            headerStyle.normal.textColor = Color.white;
            GUI.Label(new Rect(posX, posY + 4f, cardWidth, 18f), "OUTPOST 44 // SECURITY IDENTIFICATION PASS", headerStyle);

            GUIStyle subHeaderStyle = new GUIStyle(GUI.skin.label);
            subHeaderStyle.alignment = TextAnchor.MiddleCenter;
            subHeaderStyle.fontSize = 9;
            subHeaderStyle.normal.textColor = new Color(0.75f, 0.85f, 0.95f);
            GUI.Label(new Rect(posX, posY + 22f, cardWidth, 16f), "BIOLOGICAL CONTAINMENT & RESEARCH DIVISION", subHeaderStyle);

            // Photo Portrait Placeholder (Left column)
            float photoBoxY = posY + 50f;
            float photoBoxWidth = 100f;
            float photoBoxHeight = 125f;
            float photoBoxX = posX + 22f;

            // Photo rim
            GUI.color = new Color(0.2f, 0.2f, 0.2f, 1f);
            GUI.Box(new Rect(photoBoxX - 2f, photoBoxY - 2f, photoBoxWidth + 4f, photoBoxHeight + 4f), string.Empty);
            GUI.color = Color.white;

            // Polaroid color placeholder map
            if (photoColorTexture != null)
            {
                GUI.DrawTexture(new Rect(photoBoxX, photoBoxY, photoBoxWidth, photoBoxHeight), photoColorTexture);
            }

            GUIStyle photoTextStyle = new GUIStyle(GUI.skin.label);
            photoTextStyle.alignment = TextAnchor.MiddleCenter;
            photoTextStyle.fontSize = 8;
            photoTextStyle.normal.textColor = new Color(0.3f, 0.3f, 0.3f);
            photoTextStyle.hover.textColor = photoTextStyle.normal.textColor;
            GUI.Label(new Rect(photoBoxX, photoBoxY + photoBoxHeight + 4f, photoBoxWidth, 14f), "VERIFIED BIOMETRIC", photoTextStyle);

            // Employee Details Column
            float detailsX = photoBoxX + photoBoxWidth + 24f;
            // With the photo at posX + 22 and 100 wide, the details start at posX + 146 and get
            // 440 - 146 - 20 = 274 pixels.
            float detailsMaxW = cardWidth - (detailsX - posX) - 20f;
            float currentLineY = posY + 52f;

            // Each field advances currentLineY by its font size + 19, so the five fields take 33 +
            // 32 + 30 + 30 + 29 = 154 pixels from posY + 52.
            DrawCardField("EMPLOYEE NAME", cardData.EmployeeName, detailsX, ref currentLineY, detailsMaxW, 14, FontStyle.Bold, Color.black);
            DrawCardField("STAFF ID NO", cardData.EmployeeId, detailsX, ref currentLineY, detailsMaxW, 13, FontStyle.Bold, new Color(0.1f, 0.45f, 0.15f));
            DrawCardField("DEPARTMENT", cardData.Department, detailsX, ref currentLineY, detailsMaxW, 11, FontStyle.Normal, new Color(0.2f, 0.2f, 0.2f));
            DrawCardField("SHIFT DATE", cardData.ShiftDate, detailsX, ref currentLineY, detailsMaxW, 11, FontStyle.Normal, new Color(0.2f, 0.2f, 0.2f));
            DrawCardField("SECURITY CLEARANCE", "LEVEL 2 - BOOTH PASS", detailsX, ref currentLineY, detailsMaxW, 10, FontStyle.Bold, new Color(0.6f, 0.1f, 0.1f));

            // Barcode at bottom
            if (barcodeTexture != null)
            {
                GUI.DrawTexture(new Rect(posX + 22f, posY + cardHeight - 48f, cardWidth - 44f, 18f), barcodeTexture);
            }

            GUIStyle barcodeTextStyle = new GUIStyle(GUI.skin.label);
            barcodeTextStyle.alignment = TextAnchor.MiddleCenter;
            barcodeTextStyle.fontSize = 8;
            barcodeTextStyle.normal.textColor = new Color(0.45f, 0.45f, 0.45f);
            barcodeTextStyle.hover.textColor = barcodeTextStyle.normal.textColor;
            GUI.Label(new Rect(posX + 22f, posY + cardHeight - 28f, cardWidth - 44f, 14f), "OUTPOST-44 BIO-SECURE // FORGERY SUBJECT TO IMMEDIATE LIQUIDATION", barcodeTextStyle);

            // -------------------------------------------------------------
            // DYNAMIC UV-BLACKLIGHT CLUES (DETECTING SKINWALKER CLOTHING)
            // -------------------------------------------------------------
            bool isPlayerScanningUV = false;
            // Looked up on every OnGUI call while the card is open, so a scanner that appears or
            // stops mid-inspection takes effect on the next draw.
            PlayerUVScanner uvScanner = FindFirstObjectByType<PlayerUVScanner>();
            if (uvScanner != null && uvScanner.IsScanning)
            {
                isPlayerScanningUV = true;
            }

            if (isPlayerScanningUV)
            {
                bool currentNPCHasUVTrace = false;
                // The stain depends on the NPC currently at the checkpoint, not on this card's
                // data.
                if (CheckpointManager.Instance != null && CheckpointManager.Instance.CurrentNPC != null)
                {
                    SkinwalkerComponent skinwalker = CheckpointManager.Instance.CurrentNPC.GetComponent<SkinwalkerComponent>();
                    if (skinwalker != null && skinwalker.HasUVTrace)
                    {
                        currentNPCHasUVTrace = true;
                    }
                }

                // Two stain patches, one over the photo and one over the details column, plus a
                // caption just above the barcode.
                if (currentNPCHasUVTrace && uvStainTexture != null)
                {
                    // Glowing traces!
                    GUI.DrawTexture(new Rect(posX + 18f, photoBoxY + 15f, 110f, 110f), uvStainTexture);
                    GUI.DrawTexture(new Rect(posX + cardWidth - 110f, photoBoxY + 40f, 90f, 90f), uvStainTexture);

                    GUIStyle uvStampStyle = new GUIStyle(GUI.skin.label);
                    uvStampStyle.fontSize = 10;
                    uvStampStyle.fontStyle = FontStyle.Bold;
                    uvStampStyle.normal.textColor = new Color(0.2f, 1f, 0.4f);
                    GUI.Label(new Rect(posX + 22f, posY + cardHeight - 64f, cardWidth - 44f, 16f), "[UV FLUORESCENCE: BIOLOGICAL RESIDUE VISIBLE ON SURFACE]", uvStampStyle);
                }
            }

            // Inspect panel controls / close button
            float btnWidth = 140f;
            float btnHeight = 34f;
            float btnX = (Screen.width - btnWidth) * 0.5f;
            // The button sits 14 pixels below the card, centred horizontally on the screen.
            float btnY = posY + cardHeight + 14f;

            // Mouse alternative to the E/Escape keys; both paths go through CloseInspection.
            if (GUI.Button(new Rect(btnX, btnY, btnWidth, btnHeight), "<b>[E / ESC] Put Down</b>"))
            {
                CloseInspection();
            }
        }

        private void DrawCardField(string label, string val, float x, ref float y, float w, int size, FontStyle style, Color color)
        {
            // lineH equals the total y advance (12 for the caption + size + 7 for the value), so
            // hover boxes of stacked fields line up without gaps.
            float lineH = size + 19f;
            Rect hoverRect = new Rect(x - 6f, y - 2f, w + 12f, lineH);
            // Evaluated in GUI coordinates during each OnGUI pass, so the highlight follows the
            // mouse while the cursor is unlocked.
            bool hover = hoverRect.Contains(Event.current.mousePosition);

            if (hover)
            {
                GUI.color = new Color(0.12f, 0.35f, 0.65f, 0.15f);
                GUI.DrawTexture(hoverRect, Texture2D.whiteTexture);
                GUI.color = Color.white;
            }

            GUIStyle lStyle = new GUIStyle(GUI.skin.label);
            lStyle.fontSize = 9;
            // The caption and the value both switch to blue while hovered; every style state gets
            // the same colour so Unity's own hover tint does not override it.
            Color lColor = hover ? new Color(0.12f, 0.3f, 0.55f) : new Color(0.45f, 0.45f, 0.45f);
            lStyle.normal.textColor = lColor;
            lStyle.hover.textColor = lColor;
            lStyle.active.textColor = lColor;
            GUI.Label(new Rect(x, y, w, 14f), label, lStyle);
            y += 12f;

            GUIStyle vStyle = new GUIStyle(GUI.skin.label);
            vStyle.fontSize = size;
            vStyle.fontStyle = style;
            Color vColor = hover ? new Color(0.04f, 0.28f, 0.68f) : color;
            vStyle.normal.textColor = vColor;
            vStyle.hover.textColor = vColor;
            vStyle.active.textColor = vColor;
            vStyle.focused.textColor = vColor;
            vStyle.onHover.textColor = vColor;
            // A null field is shown as three dashes.
            GUI.Label(new Rect(x, y, w, size + 6f), val ?? "---", vStyle);
            y += (size + 7f);
        }

        // ---------------------------------------------------------
        // PROCEDURAL BIOMETRIC PAPER SWOOSH AUDIO FEEDBACK
        // ---------------------------------------------------------
        private AudioClip GenerateCardAudioClip(bool pickup)
        {
            int sampleRate = 44100;
            float duration = 0.25f;
            // 0.25 s at 44100 Hz gives 11025 mono samples.
            int sampleLength = Mathf.FloorToInt(sampleRate * duration);
            float[] samples = new float[sampleLength];
            float phase = 0f;

            for (int i = 0; i < sampleLength; i++)
            {
                float t = (float)i / sampleRate;
                // Fades fast: by t = 0.25 s the envelope is e^-4, about 0.018. Pickup sweeps from
                // 240 to 315 Hz, and putdown falls from 400 to 337.5 Hz.
                float decay = Mathf.Exp(-t * 16f);

                // Sliding dry paper swoosh (filtered white noise)
                float freq = pickup ? (240f + (t * 300f)) : (400f - (t * 250f));
                float noise = (UnityEngine.Random.value * 2f - 1f) * 0.3f;
                // The phase is accumulated sample by sample, so the heard pitch follows freq.
                phase = (phase + Mathf.PI * 2f * freq / sampleRate) % (Mathf.PI * 2f);
                float swooshTone = Mathf.Sin(phase) * 0.4f;

                // Noise reaches at most 0.3 and the tone 0.4, so samples stay within ±0.315.
                samples[i] = (noise + swooshTone) * decay * 0.45f;
            }

            AudioClip clip = AudioClip.Create(pickup ? "CardPickup" : "CardPutdown", sampleLength, 1, sampleRate, false);
            clip.SetData(samples, 0);
            return clip;
        }

        /// <summary>
        /// Clears the shared active badge if it points here. It also destroys the runtime textures
        /// and clips created in Awake, which are not freed along with the component.
        /// </summary>
        private void OnDestroy()
        {
            if (ActiveBadge == this)
            {
                ActiveBadge = null;
            }
            if (photoColorTexture != null) Destroy(photoColorTexture);
            if (cardBgTexture != null) Destroy(cardBgTexture);
            if (barcodeTexture != null) Destroy(barcodeTexture);
            if (uvStainTexture != null) Destroy(uvStainTexture);
            if (pickupClip != null) Destroy(pickupClip);
            if (putdownClip != null) Destroy(putdownClip);
        }
    }
}

/*
 * Turns ErrorManager events into booth alarms: a strike sets a 4.5 s banner message, plays a
 * synthesized buzzer, recolours the optional scene lights and restarts a flash coroutine; reaching
 * capacity sets a longer message and a siren; a reset clears the message and lights. The first
 * instance to wake claims the static Instance and builds the audio clips and bulb textures once.
 * Update only counts the banner timer down, while OnGUI reads ErrorManager on every call to draw
 * the strike bulbs and, while a message is set, the flashing banner.
 */
using System.Collections;
using Project.Core;
using UnityEngine;

namespace Project.UI
{
    /// <summary>
    /// Manages physical visual indicators on the booth dashboard and synthesizes warning/alarm sounds
    /// dynamically at runtime. Plays a warning tone on each strike and a siren when the strike capacity is reached.
    /// </summary>
    [DisallowMultipleComponent]
    public class BoothAlarmSystem : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; a later one destroys its own GameObject before
        /// building any audio or textures.
        /// </summary>
        public static BoothAlarmSystem Instance { get; private set; }

        /// <summary>
        /// Null slots are skipped, and the array length, not the strike capacity, bounds every
        /// light loop.
        /// </summary>
        [Header("Physical Indicator References (Optional)")]
        [Tooltip("Optional scene lights representing the 3 strikes. If unassigned, synthesized indicators are created on the booth console.")]
        [SerializeField] private Light[] strikeLights = new Light[3];

        [Header("Audio Settings")]
        [SerializeField] private float buzzerVolume = 0.85f;

        private AudioSource audioSource;
        private AudioClip warningBuzzerClip;
        private AudioClip alarmSirenClip;
        /// <summary>
        /// Kept so a new alert can stop the running flash first; otherwise two routines would pulse
        /// the same lights at once.
        /// </summary>
        private Coroutine alertFlashRoutine;

        // On-screen alert message state
        private string activeAlertMessage = string.Empty;
        /// <summary>
        /// Seconds until Update clears the banner; an empty message means OnGUI draws none.
        /// </summary>
        private float alertMessageTimer = 0f;

        // Solid-colour bulb textures for the on-screen indicators
        private Texture2D bulbRedTex;
        private Texture2D bulbGreenTex;
        private Texture2D bulbOffTex;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            SetupAudio();
            SetupTextures();
        }

        private void Start()
        {
            // Subscription happens only here, so a manager created after Start sends this
            // component no events.
            if (ErrorManager.Instance != null)
            {
                ErrorManager.Instance.OnErrorAdded += HandleErrorAdded;
                ErrorManager.Instance.OnMaxErrorsReached += HandleMaxErrorsReached;
                ErrorManager.Instance.OnErrorsReset += HandleErrorsReset;
            }

            UpdatePhysicalLights(ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0);
        }

        private void OnDestroy()
        {
            if (ErrorManager.Instance != null)
            {
                // Removing a handler that was never added leaves the event unchanged, so an
                // instance that never subscribed passes through here without effect.
                ErrorManager.Instance.OnErrorAdded -= HandleErrorAdded;
                ErrorManager.Instance.OnMaxErrorsReached -= HandleMaxErrorsReached;
                ErrorManager.Instance.OnErrorsReset -= HandleErrorsReset;
            }

            // Runtime textures are not freed with the component, so the ones from SetupTextures
            // are destroyed here.
            if (bulbRedTex != null) Destroy(bulbRedTex);
            if (bulbGreenTex != null) Destroy(bulbGreenTex);
            if (bulbOffTex != null) Destroy(bulbOffTex);
        }

        private void Update()
        {
            // Example: the 4.5 s strike timer at 60 frames per second clears the message after
            // about 270 frames.
            if (alertMessageTimer > 0f)
            {
                alertMessageTimer -= Time.deltaTime;
                if (alertMessageTimer <= 0f)
                {
                    activeAlertMessage = string.Empty;
                }
            }
        }

        private void SetupAudio()
        {
            // Reuses an AudioSource already on the object, adding one only if none exists.
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

            audioSource.playOnAwake = false;
            // A blend of 0.4 leans toward 2D, so position and distance only partly affect the
            // sound.
            audioSource.spatialBlend = 0.4f;

            // Synthesize procedural audio clips at Awake
            warningBuzzerClip = GenerateWarningBuzzerClip();
            alarmSirenClip = GenerateAlarmSirenClip();
        }

        private void SetupTextures()
        {
            bulbRedTex = CreateSolidTexture(new Color(1.0f, 0.15f, 0.15f, 1f));
            bulbGreenTex = CreateSolidTexture(new Color(0.15f, 0.9f, 0.25f, 1f));
            bulbOffTex = CreateSolidTexture(new Color(0.2f, 0.22f, 0.2f, 1f));
        }

        private Texture2D CreateSolidTexture(Color color)
        {
            // 256 matches the 16 × 16 pixels; Apply uploads the filled pixels so the texture draws
            // in that colour.
            Texture2D tex = new Texture2D(16, 16);
            Color[] pixels = new Color[256];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }
            tex.SetPixels(pixels);
            tex.Apply();
            return tex;
        }

        private void HandleErrorAdded(int amount, int totalErrors)
        {
            // Falls back to 3 without a manager, matching the bulb count OnGUI draws then.
            int maxErr = ErrorManager.Instance != null ? ErrorManager.Instance.MaxErrorCapacity : 3;
            activeAlertMessage = $"SECURITY PROTOCOL VIOLATION // STRIKE {totalErrors} OF {maxErr}";
            // A later strike restarts the countdown, keeping the banner up 4.5 s from the newest
            // strike.
            alertMessageTimer = 4.5f;

            PlayWarningSound();
            UpdatePhysicalLights(totalErrors);

            if (alertFlashRoutine != null)
            {
                StopCoroutine(alertFlashRoutine);
            }
            // With a capacity of 3, strikes 1 and 2 give 3 pulses (about 1.1 s) and strike 3 gives
            // 8 (about 2.9 s).
            alertFlashRoutine = StartCoroutine(FlashWarningRoutine(totalErrors < maxErr ? 3 : 8));
        }

        private void HandleMaxErrorsReached()
        {
            // Replaces any strike message and keeps it up 8 s instead of 4.5 s.
            activeAlertMessage = "CRITICAL BREACH // MAXIMUM STRIKE CAPACITY EXCEEDED // LOCKDOWN";
            alertMessageTimer = 8.0f;

            PlayAlarmSiren();
            // Turns the first three assigned lights red whatever MaxErrorCapacity is.
            UpdatePhysicalLights(3);

            if (alertFlashRoutine != null)
            {
                StopCoroutine(alertFlashRoutine);
            }
            // 12 pulses last about 4.3 s before the lights are re-synced.
            alertFlashRoutine = StartCoroutine(FlashWarningRoutine(12));
        }

        private void HandleErrorsReset()
        {
            // A flash routine still running is not stopped; it keeps pulsing and then re-syncs the
            // lights from the count.
            activeAlertMessage = string.Empty;
            alertMessageTimer = 0f;
            UpdatePhysicalLights(0);
        }

        private void UpdatePhysicalLights(int errorCount)
        {
            // With 3 lights and errorCount 2, lights 0 and 1 go red at intensity 2 and light 2
            // goes dim green; all stay enabled.
            for (int i = 0; i < strikeLights.Length; i++)
            {
                if (strikeLights[i] == null) continue;

                if (i < errorCount)
                {
                    strikeLights[i].enabled = true;
                    strikeLights[i].color = Color.red;
                    strikeLights[i].intensity = 2.0f;
                }
                else
                {
                    strikeLights[i].enabled = true;
                    strikeLights[i].color = new Color(0.1f, 0.8f, 0.2f);
                    strikeLights[i].intensity = 0.4f;
                }
            }
        }

        private IEnumerator FlashWarningRoutine(int pulses)
        {
            // Each pulse holds intensity 3.5 then 0.2 for 0.18 s each, 0.36 s in all; only
            // intensity changes, so the colours set before the routine remain.
            for (int p = 0; p < pulses; p++)
            {
                for (int i = 0; i < strikeLights.Length; i++)
                {
                    if (strikeLights[i] != null)
                    {
                        strikeLights[i].intensity = 3.5f;
                    }
                }
                yield return new WaitForSeconds(0.18f);

                for (int i = 0; i < strikeLights.Length; i++)
                {
                    if (strikeLights[i] != null)
                    {
                        strikeLights[i].intensity = 0.2f;
                    }
                }
                yield return new WaitForSeconds(0.18f);
            }

            // The loop leaves every light at 0.2, so the steady intensities are restored from the
            // live count.
            UpdatePhysicalLights(ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0);
        }

        // --- Synthesized Sound Generators ---

        public void PlayWarningSound()
        {
            // PlayOneShot keeps the source's clip, so buzzes can overlap; its scale multiplies the
            // source volume, which PlayAlarmSiren sets to buzzerVolume × 1.1.
            if (audioSource != null && warningBuzzerClip != null)
            {
                audioSource.PlayOneShot(warningBuzzerClip, buzzerVolume);
            }
        }

        public void PlayAlarmSiren()
        {
            if (audioSource != null && alarmSirenClip != null)
            {
                // The siren becomes the source's own clip, and the volume set here stays on the
                // source for later sounds.
                audioSource.clip = alarmSirenClip;
                audioSource.loop = false;
                audioSource.volume = buzzerVolume * 1.1f;
                audioSource.Play();
            }
        }

        private AudioClip GenerateWarningBuzzerClip()
        {
            int sampleRate = 44100;
            float durationSeconds = 0.65f;
            // 0.65 s at 44100 Hz comes to about 28665 mono samples.
            int sampleCount = Mathf.FloorToInt(sampleRate * durationSeconds);
            float[] data = new float[sampleCount];

            for (int i = 0; i < sampleCount; i++)
            {
                float t = i / (float)sampleRate;
                // 180Hz square wave modulated mix with 360Hz harmonic
                float sq = Mathf.Sign(Mathf.Sin(2.0f * Mathf.PI * 180.0f * t));
                float harm = Mathf.Sin(2.0f * Mathf.PI * 360.0f * t);
                // Falls linearly from 1.0 to 0.6, so peaks shrink from 0.6 to 0.36 and stay inside
                // −1 to 1.
                float envelope = 1.0f - (t / durationSeconds * 0.4f);
                data[i] = (sq * 0.4f + harm * 0.2f) * envelope;
            }

            AudioClip clip = AudioClip.Create("WarningBuzzer", sampleCount, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        private AudioClip GenerateAlarmSirenClip()
        {
            int sampleRate = 44100;
            float durationSeconds = 2.4f;
            // About 105840 samples, covering 3.6 cycles of the 1.5 Hz sweep.
            int sampleCount = Mathf.FloorToInt(sampleRate * durationSeconds);
            float[] data = new float[sampleCount];
            float phase = 0f;

            for (int i = 0; i < sampleCount; i++)
            {
                float t = i / (float)sampleRate;
                // Sweeping oscillator between 150Hz and 850Hz
                float sweepFreq = 500.0f + 350.0f * Mathf.Sin(t * Mathf.PI * 3.0f); // 1.5Hz sweep cycle
                // The phase is accumulated sample by sample, so the heard pitch follows sweepFreq
                // and stays within 150 to 850 Hz.
                phase = (phase + 2.0f * Mathf.PI * sweepFreq / sampleRate) % (2.0f * Mathf.PI);
                // The modulo keeps the phase small so float precision holds over the clip; the
                // sign of its sine gives a square wave at amplitude 0.35.
                float sq = Mathf.Sign(Mathf.Sin(phase));
                data[i] = sq * 0.35f;
            }

            AudioClip clip = AudioClip.Create("AlarmSiren", sampleCount, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // --- UI Overlay Rendering ---

        private void OnGUI()
        {
            // Read on every call rather than through events; without a manager, three green bulbs
            // are drawn.
            int errorCount = ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0;
            int maxErrors = ErrorManager.Instance != null ? ErrorManager.Instance.MaxErrorCapacity : 3;

            float panelW = 260f;
            float panelH = 70f;
            // Anchors the panel 25 px from the right screen edge, below the HUD's credits panel
            // (18 to 54 px).
            float panelX = Screen.width - panelW - 25f;
            float panelY = 62f;

            // Draw sleek dark box
            GUI.color = new Color(0.12f, 0.12f, 0.14f, 0.92f);
            GUI.Box(new Rect(panelX, panelY, panelW, panelH), string.Empty);
            // Resetting the tint keeps the box colour from darkening the label and bulbs.
            GUI.color = Color.white;

            // Label
            GUIStyle lblStyle = new GUIStyle(GUI.skin.label);
            lblStyle.alignment = TextAnchor.MiddleCenter;
            lblStyle.fontSize = 11;
            lblStyle.fontStyle = FontStyle.Bold;
            lblStyle.normal.textColor = new Color(0.8f, 0.82f, 0.85f);
            GUI.Label(new Rect(panelX + 10, panelY + 6, panelW - 20, 18), "OUTPOST 44 // SECURITY INFRACTION MONITOR", lblStyle);

            // Bulb indicators
            float bulbSize = 22f;
            float bulbGap = 18f;
            // With 3 bulbs the row is 3×22 + 2×18 = 102 px wide, so it starts (260 − 102) / 2 = 79
            // px in, with bulbs at 79, 119 and 159.
            float bulbStartX = panelX + (panelW - ((maxErrors * bulbSize) + ((maxErrors - 1) * bulbGap))) * 0.5f;
            float bulbY = panelY + 30f;

            for (int i = 0; i < maxErrors; i++)
            {
                Rect bulbRect = new Rect(bulbStartX + i * (bulbSize + bulbGap), bulbY, bulbSize, bulbSize);
                
                // A count above the capacity makes every bulb red.
                if (i < errorCount)
                {
                    // Active Strike (Red)
                    if (bulbRedTex != null)
                    {
                        GUI.DrawTexture(bulbRect, bulbRedTex);
                    }

                    GUIStyle exclStyle = new GUIStyle(GUI.skin.label);
                    exclStyle.alignment = TextAnchor.MiddleCenter;
                    exclStyle.fontSize = 11;
                    exclStyle.fontStyle = FontStyle.Bold;
                    exclStyle.normal.textColor = Color.white;
                    GUI.Label(bulbRect, "!", exclStyle);
                }
                else
                {
                    // Safe Slot (Green)
                    if (bulbGreenTex != null)
                    {
                        GUI.DrawTexture(bulbRect, bulbGreenTex);
                    }

                    GUIStyle slotNumberStyle = new GUIStyle(GUI.skin.label);
                    slotNumberStyle.alignment = TextAnchor.MiddleCenter;
                    slotNumberStyle.fontSize = 10;
                    slotNumberStyle.normal.textColor = new Color(0.05f, 0.25f, 0.05f);
                    GUI.Label(bulbRect, $"{i + 1}", slotNumberStyle);
                }
            }

            // On-Screen Warning Banner
            if (!string.IsNullOrEmpty(activeAlertMessage))
            {
                float alertW = 600f;
                float alertH = 46f;
                float alertX = (Screen.width - alertW) * 0.5f;
                float alertY = 85f;

                // Flashing backdrop (Alternating Red)
                bool isRed = (Mathf.FloorToInt(Time.time * 4f) % 2) == 0;
                // Time.time × 4 floored changes parity every 0.25 s: at 0.3 s the backdrop is
                // dark, at 0.6 s red.
                GUI.color = isRed ? new Color(0.7f, 0.08f, 0.08f, 0.95f) : new Color(0.2f, 0.02f, 0.02f, 0.92f);
                GUI.Box(new Rect(alertX, alertY, alertW, alertH), string.Empty);
                GUI.color = Color.white;

                // Built on the first banner draw, since GUI.skin is read only inside OnGUI; the
                // colour is set each call to follow the backdrop.
                if (alertTextStyle == null)
                {
                    alertTextStyle = new GUIStyle(GUI.skin.label);
                    alertTextStyle.alignment = TextAnchor.MiddleCenter;
                    alertTextStyle.fontSize = 13;
                    alertTextStyle.fontStyle = FontStyle.Bold;
                }

                alertTextStyle.normal.textColor = isRed ? Color.yellow : Color.white;
                GUI.Label(new Rect(alertX + 10f, alertY + 10f, alertW - 20f, 26f), "! " + activeAlertMessage + " !", alertTextStyle);
            }
        }

        private GUIStyle alertBoxStyle;
        private GUIStyle alertTextStyle;
    }
}

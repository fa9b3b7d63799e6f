/*
 * Drives a UV scanning tool that works only while the selected inventory item is a UV detector and
 * the scan input is held. Awake resolves the camera, then builds a spot light and two audio
 * sources with clips synthesized in code; Update uses them through HandleScanning. On the first
 * held frame the light is turned on and a looping hum starts. Every held frame the light intensity
 * flickers and PerformScan sweeps a sphere from the screen centre, lighting each detectable that
 * has an active trace and playing a rate-limited chirp. On release the light, hum and detection
 * flag are reset.
 */
using UnityEngine;
using Project.Inventory;
using Project.Data;
using Project.UV;

namespace Project.Player
{
    /// <summary>
    /// Orchestrates UV Scanner ability, illuminating nearby forensic evidence traces.
    /// </summary>
    [DisallowMultipleComponent]
    public class PlayerUVScanner : MonoBehaviour
    {
        [Header("Scanning Parameters")]
        [Tooltip("Effective reach of the UV scanner beam.")]
        [SerializeField] private float scanRange = 6.0f;

        [Tooltip("Beam radius for SphereCast tolerance.")]
        [SerializeField] private float scanRadius = 0.85f;

        [Tooltip("Layer mask checked for detectable entities.")]
        [SerializeField] private LayerMask scanLayer = ~0;

        [Header("Scanner Input")]
        [Tooltip("Input key used to emit UV beam (Default: Right Mouse Button or Left Mouse Button).")]
        [SerializeField] private KeyCode scanKey = KeyCode.Mouse1;

        [Header("Lighting & Visual Feedback")]
        [Tooltip("Optional UV spot light attached to camera or hand.")]
        [SerializeField] private Light uvLight;

        [SerializeField] private Color uvColor = new Color(0.55f, 0.05f, 1.0f, 1.0f);

        [Header("References")]
        [SerializeField] private Camera playerCamera;

        /// <summary>
        /// True if the UV scanner beam is actively projecting.
        /// </summary>
        public bool IsScanning => isScanning;

        /// <summary>
        /// True if an active UV trace was illuminated this frame.
        /// </summary>
        public bool HasDetectedTrace => hasDetectedTraceThisFrame;

        /// <summary>
        /// Current active beam scanning reach in meters.
        /// </summary>
        public float ScanRange
        {
            get => scanRange;
            set
            {
                scanRange = value;
                // The light's reach is kept 2 m beyond the scan reach, so setting 6 gives a light
                // range of 8.
                if (uvLight != null)
                {
                    uvLight.range = scanRange + 2f;
                }
            }
        }

        /// <summary>
        /// Current active beam scanning radius in meters.
        /// </summary>
        public float ScanRadius
        {
            get => scanRadius;
            set => scanRadius = value;
        }

        private bool isScanning;
        private bool hasDetectedTraceThisFrame;

        // Runtime Synthesized Audio Sources
        private AudioSource uvHumSource;
        private AudioSource uvChirpSource;
        private AudioClip uvHumClip;
        private AudioClip uvDetectionChirpClip;
        /// <summary>
        /// Starting far in the past means the first detection always chirps: Time.time minus -999
        /// is well above the 0.32 s gap.
        /// </summary>
        private float lastChirpTime = -999f;

        private void Awake()
        {
            if (playerCamera == null)
            {
                playerCamera = GetComponentInChildren<Camera>();
            }

            SetupUVLight();
            SetupUVAudio();
        }

        private void SetupUVLight()
        {
            // A light is built only when none is assigned and a camera exists. Either way it ends
            // disabled until scanning starts.
            if (uvLight == null && playerCamera != null)
            {
                GameObject lightGo = new GameObject("Runtime_UV_Light");
                lightGo.transform.SetParent(playerCamera.transform);
                lightGo.transform.localPosition = new Vector3(0.2f, -0.2f, 0.4f);
                lightGo.transform.localRotation = Quaternion.identity;

                uvLight = lightGo.AddComponent<Light>();
                uvLight.type = LightType.Spot;
                uvLight.spotAngle = 55f;
                // With the default scanRange of 6 the light range is 8 m.
                uvLight.range = scanRange + 2f;
                uvLight.color = uvColor;
                uvLight.intensity = 3.6f;
            }

            if (uvLight != null)
            {
                uvLight.enabled = false;
            }
        }

        private void SetupUVAudio()
        {
            // The hum gets its own looping source at volume 0.28. The chirp uses a second source,
            // so its one-shots never replace the hum's clip or change its settings.
            uvHumSource = gameObject.AddComponent<AudioSource>();
            uvHumSource.playOnAwake = false;
            uvHumSource.loop = true;
            uvHumSource.volume = 0.28f;

            uvChirpSource = gameObject.AddComponent<AudioSource>();
            uvChirpSource.playOnAwake = false;

            uvHumClip = SynthesizeUVHum();
            uvDetectionChirpClip = SynthesizeUVReactionChirp();

            if (uvHumClip != null)
            {
                uvHumSource.clip = uvHumClip;
            }
        }

        private void Update()
        {
            HandleScanning();
        }

        /// <summary>
        /// Evaluates current tool equippings, key inputs, and performs illumination scans.
        /// </summary>
        private void HandleScanning()
        {
            // Check if active hotbar item is the UV Scanner
            bool holdingUVDetector = InventoryManager.Instance != null &&
                                     InventoryManager.Instance.SelectedItem != null &&
                                     InventoryManager.Instance.SelectedItem.ItemType == ItemType.UVDetector;

            // The scan key or the left mouse button each start a scan, so both inputs count even
            // when scanKey is changed.
            bool pressingScanInput = Input.GetKey(scanKey) || Input.GetMouseButton(0);

            if (holdingUVDetector && pressingScanInput)
            {
                // isScanning limits the light and hum start-up to the first held frame. Later
                // frames only flicker the light and scan.
                if (!isScanning)
                {
                    // First frame activation
                    isScanning = true;
                    if (uvLight != null) uvLight.enabled = true;

                    // Start Magnetic Hum
                    if (uvHumSource != null && !uvHumSource.isPlaying)
                    {
                        uvHumSource.Play();
                    }
                }

                // Subtle wavering of light intensity for simulating transformer wave flicker
                if (uvLight != null)
                {
                    // Intensity is picked each frame in the range 3.2 to 4.0 around the 3.6 base.
                    // This also replaces the intensity of a light assigned in the Inspector.
                    uvLight.intensity = 3.6f + Random.Range(-0.25f, 0.25f);
                }

                PerformScan();
            }
            else
            {
                if (isScanning)
                {
                    // First frame deactivation
                    isScanning = false;
                    // PerformScan runs only while scanning, so the flag is cleared here. Otherwise
                    // HasDetectedTrace would stay true after the beam is released.
                    hasDetectedTraceThisFrame = false;

                    if (uvLight != null) uvLight.enabled = false;

                    // Stop Magnetic Hum
                    if (uvHumSource != null && uvHumSource.isPlaying)
                    {
                        uvHumSource.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Casts camera-aligned beam to illuminate matching detectors.
        /// </summary>
        private void PerformScan()
        {
            if (playerCamera == null) return;

            Ray ray = playerCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));

            // Cleared before the cast so the flag reflects only hits from this frame.
            hasDetectedTraceThisFrame = false;

            // Every collider along the 0.85 m radius, 6 m beam is returned, not only the nearest.
            // Looking up the parent lets a child collider count for its detectable, so one
            // detectable with several hit colliders is illuminated once per collider.
            RaycastHit[] hits = Physics.SphereCastAll(ray, scanRadius, scanRange, scanLayer);
            foreach (RaycastHit hit in hits)
            {
                IUVDetectable detectable = hit.collider.GetComponentInParent<IUVDetectable>();
                if (detectable != null && detectable.HasActiveTrace)
                {
                    detectable.Illuminate(1.0f);
                    hasDetectedTraceThisFrame = true;
                }
            }

            // Play a clean high-pitch click whenever activating on a standing forensic trace
            if (hasDetectedTraceThisFrame && Time.time - lastChirpTime > 0.32f)
            {
                // Chirps are limited to one per 0.32 s, so a trace held in the beam chirps about
                // three times a second, not every frame.
                lastChirpTime = Time.time;
                if (uvChirpSource != null && uvDetectionChirpClip != null)
                {
                    // 0.65 scales this one-shot's volume relative to the source volume.
                    uvChirpSource.PlayOneShot(uvDetectionChirpClip, 0.65f);
                }
            }
        }

        // ── Programmatic Synthesized Audio Generators ───────────────────────────

        private AudioClip SynthesizeUVHum()
        {
            int sampleRate = 22050;
            float dur = 1.0f;
            // 22050 × 1.0 gives 22050 mono samples. 380 Hz and 760 Hz complete whole cycles in
            // exactly one second, so the looped clip joins without a jump apart from the noise.
            int length = (int)(sampleRate * dur);
            float[] data = new float[length];

            for (int i = 0; i < length; i++)
            {
                float t = (float)i / sampleRate;
                float tone1 = Mathf.Sin(2.0f * Mathf.PI * 380.0f * t) * 0.20f;
                float tone2 = Mathf.Sin(2.0f * Mathf.PI * 760.0f * t) * 0.12f;
                float noise = (Random.value * 2f - 1f) * 0.04f; // Electrical noise
                // The peak sum is at most 0.20 + 0.12 + 0.04 = 0.36, well inside the -1 to 1
                // sample range.
                data[i] = tone1 + tone2 + noise;
            }

            AudioClip clip = AudioClip.Create("UV_TransformerHum", length, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        private AudioClip SynthesizeUVReactionChirp()
        {
            int sampleRate = 44100;
            float dur = 0.18f;
            // 44100 × 0.18 gives roughly 7938 samples of mono audio.
            int length = (int)(sampleRate * dur);
            float[] data = new float[length];
            float wavePhase = 0f;

            for (int i = 0; i < length; i++)
            {
                float t = (float)i / sampleRate;
                // Rapid upward frequency glide; the wave's phase is accumulated sample by sample,
                // so the heard pitch follows freq.
                float freq = Mathf.Lerp(1400f, 2400f, t / dur);
                // The phase is wrapped into 0 to 2π so float precision does not drift as it grows.
                // At 1400 Hz each step adds about 0.1995 radians.
                wavePhase = (wavePhase + 2.0f * Mathf.PI * freq / sampleRate) % (2.0f * Mathf.PI);
                float progress = t / dur;
                // The envelope is 0 at both ends and reaches 1 halfway through, at 0.09 s. That
                // limits the peak to 0.5 and avoids clicks at the clip edges.
                float envelope = Mathf.Sin(progress * Mathf.PI); // Smooth fade in/out bell envelope
                data[i] = Mathf.Sin(wavePhase) * envelope * 0.5f;
            }

            AudioClip clip = AudioClip.Create("UV_ReactionChirp", length, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}

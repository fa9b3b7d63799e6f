/*
 * Reacts to facility events through lighting and sound, without on-screen text. A static hook run
 * after scene loads creates a manager whenever a scene has none. In Start the manager records the
 * color and intensity of the scene's lights, builds two hidden red point lights, and subscribes to
 * TaskManager and ErrorManager. A started GeneratorTask dims and tints the recorded lights; Update
 * then strobes the emergency light and flickers the recorded lights until the task resolves, when
 * a short coroutine surges and restores them. Each added error restarts a flashing booth light,
 * and Update separately plays a synthesized low groan at random intervals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Project.Tasks;

namespace Project.Core
{
    /// <summary>
    /// Instinctive low-level horror atmosphere director.
    /// Operates lights to dim on generator failures, strobe blood-red during systemic failure,
    /// toggles booth-level flash alarms on errors, and spawns distant procedural monster cries.
    /// Does NOT pollute screens with massive text.
    /// </summary>
    [DisallowMultipleComponent]
    public class FacilityAtmosphereManager : MonoBehaviour
    {
        /// <summary>
        /// Single live instance; created automatically after each scene load if none exists.
        /// </summary>
        public static FacilityAtmosphereManager Instance { get; private set; }

        [Header("Emergency Lighting")]
        [SerializeField] private Color emergencyRedColor = new Color(1.0f, 0.08f, 0.05f);
        /// <summary>
        /// Used as the angular speed inside Mathf.Sin, so 3.5 gives one strobe cycle about every
        /// 2π/3.5 ≈ 1.8 seconds.
        /// </summary>
        [SerializeField] private float emergencyStrobeSpeed = 3.5f;

        [Header("Ambient Random Horror Sounds")]
        [SerializeField] private float minAmbientInterval = 25f;
        /// <summary>
        /// Each ambient cue is scheduled a random 25 to 48 seconds after the previous one, using
        /// the default values.
        /// </summary>
        [SerializeField] private float maxAmbientInterval = 48f;

        /// <summary>
        /// A snapshot taken once in Start. Lights created later are never dimmed, and every restore
        /// writes back these recorded values.
        /// </summary>
        private List<OriginalLightData> cachedLights = new List<OriginalLightData>();
        private Light emergencyStrobeLight;
        private Light boothAlarmLight;
        /// <summary>
        /// Set only when a GeneratorTask starts and cleared only when a GeneratorTask resolves.
        /// </summary>
        private bool isGeneratorFailed = false;
        private float nextAmbientSoundTime;
        private AudioSource atmosphericSfxSource;
        /// <summary>
        /// Kept so that a new error can stop a flash still in progress before starting the next
        /// one.
        /// </summary>
        private Coroutine errorFlashCoroutine;

        private struct OriginalLightData
        {
            public Light light;
            public Color color;
            public float intensity;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void EnsureInstance()
        {
            // Runs once after the first scene has loaded, and again through sceneLoaded after every
            // later one, since the manager goes with its scene; builds a manager only if the scene
            // had none.
            SceneManager.sceneLoaded -= HandleSceneLoaded;
            // Removing the handler before adding it keeps exactly one subscription, even though
            // this method runs again on every load.
            SceneManager.sceneLoaded += HandleSceneLoaded;
            if (Instance == null && FindFirstObjectByType<FacilityAtmosphereManager>() == null)
            {
                GameObject obj = new GameObject("FacilityAtmosphereManager");
                // AddComponent runs Awake right away on the active new object, which sets
                // Instance.
                obj.AddComponent<FacilityAtmosphereManager>();
            }
        }

        private static void HandleSceneLoaded(Scene scene, LoadSceneMode mode) => EnsureInstance();

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            // Dedicated AudioSource for distant procedural horror sounds
            atmosphericSfxSource = gameObject.AddComponent<AudioSource>();
            atmosphericSfxSource.playOnAwake = false;

            // The first ambient cue comes a random interval after wake, not at once.
            ScheduleNextAmbientSound();
        }

        private void Start()
        {
            // Lights are cached before the emergency lights are created, so the manager's own two
            // lights are not in cachedLights and are never dimmed or flickered.
            CacheSceneLights();
            SetupEmergencyLights();
            BindEvents();
        }

        private void OnDestroy()
        {
            UnbindEvents();
        }

        private void CacheSceneLights()
        {
            cachedLights.Clear();
            Light[] lights = FindObjectsByType<Light>(FindObjectsSortMode.None);
            foreach (Light sceneLight in lights)
            {
                // Directional lights are skipped, as are lights whose names contain the two listed
                // substrings. Contains here is case-sensitive.
                if (sceneLight.type != LightType.Directional && 
                    !sceneLight.name.Contains("StatusLight") && 
                    !sceneLight.name.Contains("MuzzleFlash"))
                {
                    cachedLights.Add(new OriginalLightData
                    {
                        light = sceneLight,
                        color = sceneLight.color,
                        intensity = sceneLight.intensity
                    });
                }
            }
        }

        private void SetupEmergencyLights()
        {
            // Strobe Red Emergency Light for Generator Failure
            GameObject emergencyGo = new GameObject("Facility_EmergencyStrobeLight");
            emergencyGo.transform.SetParent(transform, false);
            // SetParent keeps the local transform, and the position is then set in world space, so
            // the light lands at a fixed world point wherever the manager sits.
            emergencyGo.transform.position = new Vector3(0f, 3.2f, 2f);
            emergencyStrobeLight = emergencyGo.AddComponent<Light>();
            emergencyStrobeLight.type = LightType.Point;
            emergencyStrobeLight.color = emergencyRedColor;
            emergencyStrobeLight.intensity = 0f; // Inactive by default
            emergencyStrobeLight.range = 14f;
            // Stays off until a generator failure enables it.
            emergencyStrobeLight.enabled = false;

            // Small Flashing Booth Alarm Light for Error Recording
            GameObject boothGo = new GameObject("Booth_SecurityViolationLight");
            boothGo.transform.SetParent(transform, false);
            boothGo.transform.position = new Vector3(0f, 2.4f, 0f); // Inside booth
            boothAlarmLight = boothGo.AddComponent<Light>();
            boothAlarmLight.type = LightType.Point;
            boothAlarmLight.color = new Color(1.0f, 0.15f, 0.05f);
            boothAlarmLight.intensity = 0f;
            boothAlarmLight.range = 6.5f;
            // Enabled only while BoothErrorAlarmRoutine is running.
            boothAlarmLight.enabled = false;
        }

        private void BindEvents()
        {
            // As in the other managers, a TaskManager or ErrorManager missing at Start is skipped
            // and never bound later.
            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskStarted += HandleTaskStarted;
                TaskManager.Instance.OnTaskResolved += HandleTaskResolved;
            }

            if (ErrorManager.Instance != null)
            {
                ErrorManager.Instance.OnErrorAdded += HandleErrorAdded;
            }
        }

        private void UnbindEvents()
        {
            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskStarted -= HandleTaskStarted;
                TaskManager.Instance.OnTaskResolved -= HandleTaskResolved;
            }

            if (ErrorManager.Instance != null)
            {
                ErrorManager.Instance.OnErrorAdded -= HandleErrorAdded;
            }
        }

        private void Update()
        {
            HandleGeneratorEmergencyLighting();
            HandleDistantAtmosphericAudio();
        }

        private void HandleGeneratorEmergencyLighting()
        {
            if (!isGeneratorFailed) return;

            // 1. Emergency Strobe Cycle Red
            if (emergencyStrobeLight != null)
            {
                // pulse runs from 0 to 1, so intensity moves between 0.8 and 3.8. For example,
                // when the sine is 0, pulse is 0.5 and intensity is 2.3.
                float pulse = (Mathf.Sin(Time.time * emergencyStrobeSpeed) + 1f) * 0.5f;
                emergencyStrobeLight.intensity = Mathf.Lerp(0.8f, 3.8f, pulse);
            }

            // 2. Unstable procedural flickering and dimming of scene lights
            if (UnityEngine.Random.value < 0.12f)
            {
                // On about 12% of frames, each recorded light jumps to 5–28% of its recorded
                // intensity and holds that value until the next such frame. The flicker rate
                // therefore rises with the frame rate. For example, a light recorded at 2 with a
                // factor of 0.1 drops to 0.2.
                foreach (var data in cachedLights)
                {
                    if (data.light == null) continue;
                    float flickerFactor = UnityEngine.Random.Range(0.05f, 0.28f);
                    // Only intensity changes here, so the red tint applied when the task started
                    // stays in place.
                    data.light.intensity = data.intensity * flickerFactor;
                }
            }
        }

        private void HandleDistantAtmosphericAudio()
        {
            if (Time.time >= nextAmbientSoundTime)
            {
                PlayDistantAmbientHorrorCue();
                ScheduleNextAmbientSound();
            }
        }

        private void ScheduleNextAmbientSound()
        {
            // The interval is added to Time.time, so it is measured in scaled game time.
            nextAmbientSoundTime = Time.time + UnityEngine.Random.Range(minAmbientInterval, maxAmbientInterval);
        }

        private void PlayDistantAmbientHorrorCue()
        {
            if (atmosphericSfxSource == null) return;

            // Synthesizes a deep, distant monster screech / low pitch cavern rumble at low volume
            AudioClip distantClip = SynthesizeDistantGroan();
            // Played as a one-shot at 0.45 volume, so a cue can overlap the previous one if it is
            // still sounding.
            atmosphericSfxSource.PlayOneShot(distantClip, 0.45f);
            // Each cue makes a new clip, so it is released once it has played.
            Destroy(distantClip, distantClip.length);
        }

        private void HandleTaskStarted(TaskBase task)
        {
            // Other task types leave the lighting untouched.
            if (task is GeneratorTask)
            {
                isGeneratorFailed = true;
                if (emergencyStrobeLight != null) emergencyStrobeLight.enabled = true;
                
                // Instantly dim all facility lights to 15% intensity and tint red
                foreach (var data in cachedLights)
                {
                    if (data.light != null)
                    {
                        data.light.intensity = data.intensity * 0.15f;
                        // Blends 55% of the way from each light's recorded color toward
                        // emergencyRedColor.
                        data.light.color = Color.Lerp(data.color, emergencyRedColor, 0.55f);
                    }
                }
                Debug.Log("<color=#ff2222><b>[ATMOSPHERE] Jeneratör arızası! Acil durum kırmızı aydınlatması devrede.</b></color>");
            }
        }

        private void HandleTaskResolved(TaskBase task)
        {
            // Any resolution of a GeneratorTask restores power, because the task's final state is
            // not checked here.
            if (task is GeneratorTask)
            {
                isGeneratorFailed = false;
                if (emergencyStrobeLight != null)
                {
                    emergencyStrobeLight.enabled = false;
                    emergencyStrobeLight.intensity = 0f;
                }

                // Smooth power restoration surge routine
                StartCoroutine(PowerRestorationSurgeRoutine());
                Debug.Log("<color=#55ff55><b>[ATMOSPHERE] Jeneratör onarıldı! Şebeke gücü geri geldi.</b></color>");
            }
        }

        /// <summary>
        /// Raises lights to 140% of their recorded intensity for 0.12 s, then drops them to 30% for
        /// 0.08 s, then sets them back to their recorded intensity and color. The coroutine is not
        /// stored, so nothing can stop it early.
        /// </summary>
        private IEnumerator PowerRestorationSurgeRoutine()
        {
            // Quick bright surge -> brief normal lighting -> redundant backup generator drops
            foreach (var data in cachedLights)
            {
                if (data.light != null)
                {
                    data.light.intensity = data.intensity * 1.4f;
                    data.light.color = data.color; // Restore pure original
                }
            }
            yield return new WaitForSeconds(0.12f);
            
            foreach (var data in cachedLights)
            {
                if (data.light != null)
                {
                    data.light.intensity = data.intensity * 0.3f; // Redundant backup generator
                }
            }
            yield return new WaitForSeconds(0.08f);
            
            foreach (var data in cachedLights)
            {
                if (data.light != null)
                {
                    data.light.intensity = data.intensity; // Stable full restoration
                    data.light.color = data.color;
                }
            }
        }

        private void HandleErrorAdded(int addedAmount, int totalErrors)
        {
            // Restarting means overlapping errors do not run two flash loops at once. The new
            // routine takes over the light and switches it off when it ends.
            if (errorFlashCoroutine != null) StopCoroutine(errorFlashCoroutine);
            errorFlashCoroutine = StartCoroutine(BoothErrorAlarmRoutine());
        }

        private IEnumerator BoothErrorAlarmRoutine()
        {
            if (boothAlarmLight == null) yield break;
            
            boothAlarmLight.enabled = true;
            float duration = 1.35f;
            float elapsed = 0f;
            
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // PingPong(elapsed * 6, 1) goes from 0 up to 1 and back every 1/3 s, so 1.35 s
                // gives about four flashes between intensities 0.2 and 3.2.
                float t = Mathf.PingPong(elapsed * 6f, 1f);
                boothAlarmLight.intensity = Mathf.Lerp(0.2f, 3.2f, t);
                yield return null;
            }
            
            // Resetting intensity before disabling leaves the light dark for the next flash.
            boothAlarmLight.intensity = 0f;
            boothAlarmLight.enabled = false;
        }

        private AudioClip SynthesizeDistantGroan()
        {
            int sampleRate = 22050;
            float duration = 2.4f;
            // 22050 × 2.4 gives 52920 mono samples.
            int numSamples = (int)(sampleRate * duration);
            float[] data = new float[numSamples];
            float phase = 0f;

            for (int i = 0; i < numSamples; i++)
            {
                float time = (float)i / sampleRate;
                
                // Smooth dynamic fading envelope (fades in and out slowly)
                float envelope = Mathf.Sin((time / duration) * Mathf.PI);

                // Low pitch descending frequency (from 45Hz down to 28Hz)
                float freq = Mathf.Lerp(45f, 28f, time / duration);
                
                // Smooth sine wave base; the phase is accumulated sample by sample, so the heard
                // pitch follows freq down to 28Hz.
                phase = (phase + 2f * Mathf.PI * freq / sampleRate) % (2f * Mathf.PI);
                // Wrapping the phase at 2π keeps it small, so float precision holds over tens of
                // thousands of samples.
                float sine = Mathf.Sin(phase);
                
                // Soft background noise layer (deep breath/cavern sound)
                float noise = (UnityEngine.Random.value * 2f - 1f) * 0.08f;
                
                // The envelope is half a sine over the clip, so the sound starts and ends silent
                // and peaks at 1.2 s. Noise is scaled by the envelope as well, so the peak level
                // stays under 0.78.
                data[i] = (sine * 0.7f + noise) * envelope;
            }

            // A new clip is made for each cue, and PlayDistantAmbientHorrorCue destroys it once it
            // has played.
            AudioClip clip = AudioClip.Create("Procedural_DistantGroan", numSamples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}

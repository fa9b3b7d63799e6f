using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Environment
{
    using Project.Tasks;

    /// <summary>
    /// Switches facility lights between normal and red flickering emergency states in response to
    /// generator task start and resolution.
    /// </summary>
    [DisallowMultipleComponent]
    public class FacilityLightingEffects : MonoBehaviour
    {
        [Header("Primary Facility Lights")]
        [Tooltip("Normalde yanan ana floresan ve tavan ışıkları.")]
        [SerializeField] private List<Light> normalFacilityLights = new List<Light>();
        [SerializeField] private float normalIntensity = 1f;

        [Header("Emergency Alarm Lights")]
        [Tooltip("Jeneratör arızalandığında devreye giren kırmızı alarm ışıkları.")]
        [SerializeField] private List<Light> emergencyLights = new List<Light>();
        [SerializeField] private Color emergencyColor = Color.red;
        [SerializeField] private float maxEmergencyIntensity = 1.5f;

        [Header("Flicker Settings")]
        [Tooltip("Acil durum ışıklarının titreme sıklığı.")]
        [SerializeField] private float flickerSpeed = 16f;
        [SerializeField] private float minFlickerIntensity = 0.2f;

        private bool isGeneratorFailing = false;
        private Coroutine lightTransitionCoroutine;

        private void Start()
        {
            InitializeLights();
            // Binding happens in Start rather than OnEnable, so the task manager instance must
            // already exist by then or no events are received.
            BindTaskEvents();
        }

        private void OnDestroy()
        {
            // Unsubscribes so the task manager does not keep calling handlers on a destroyed
            // component.
            UnbindTaskEvents();
        }

        /// <summary>
        /// Varsayılan ışık durumunu kurar.
        /// </summary>
        private void InitializeLights()
        {
            SetNormalLightsState(true, normalIntensity);
            SetEmergencyLightsState(false, 0f);
        }

        /// <summary>
        /// GeneratorTask yaşam döngüsü olaylarına abone olur.
        /// </summary>
        private void BindTaskEvents()
        {
            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskStarted += HandleTaskStarted;
                TaskManager.Instance.OnTaskResolved += HandleTaskResolved;
            }
        }

        private void UnbindTaskEvents()
        {
            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskStarted -= HandleTaskStarted;
                TaskManager.Instance.OnTaskResolved -= HandleTaskResolved;
            }
        }

        private void Update()
        {
            if (isGeneratorFailing)
            {
                // Flicker runs every frame while failing, including during the fade-in routine,
                // overriding the intensity that routine sets.
                ApplyEmergencyFlicker();
            }
        }

        /// <summary>
        /// Jeneratörde bir görev başladığında alarmı devreye sokar.
        /// </summary>
        private void HandleTaskStarted(TaskBase task)
        {
            // Only generator tasks affect lighting; every other task type is ignored.
            if (task is GeneratorTask)
            {
                TriggerEmergencyLighting();
            }
        }

        /// <summary>
        /// Jeneratör görevi tamamlanıp enerji geri geldiğinde normal ışıklara döner.
        /// </summary>
        private void HandleTaskResolved(TaskBase task)
        {
            if (task is GeneratorTask)
            {
                RestoreNormalLighting();
            }
        }

        /// <summary>
        /// Acil durum alarmını başlatır ve normal ışıkları söndürür.
        /// </summary>
        public void TriggerEmergencyLighting()
        {
            isGeneratorFailing = true;

            // Any running transition is stopped first so two fades never write intensities at the
            // same time.
            if (lightTransitionCoroutine != null)
            {
                StopCoroutine(lightTransitionCoroutine);
            }

            lightTransitionCoroutine = StartCoroutine(TransitionToEmergencyRoutine());
        }

        /// <summary>
        /// Acil durum ışıklarını kapatıp normal ışıkları geri getirir.
        /// </summary>
        public void RestoreNormalLighting()
        {
            // Cleared before starting the fade so Update stops driving emergency intensity
            // immediately.
            isGeneratorFailing = false;

            if (lightTransitionCoroutine != null)
            {
                StopCoroutine(lightTransitionCoroutine);
            }

            lightTransitionCoroutine = StartCoroutine(TransitionToNormalRoutine());
        }

        /// <summary>
        /// Acil durum kırmızı ışıklarına elektrik hatası titreme efekti (Perlin Noise) uygular.
        /// </summary>
        private void ApplyEmergencyFlicker()
        {
            // Perlin noise sampled along one axis gives a smooth value in roughly 0 to 1; speed 16
            // makes it vary several times per second.
            float noise = Mathf.PerlinNoise(Time.time * flickerSpeed, 0f);
            // With defaults, intensity ranges from 0.2 to 1.5.
            float targetIntensity = Mathf.Lerp(minFlickerIntensity, maxEmergencyIntensity, noise);

            for (int i = 0; i < emergencyLights.Count; i++)
            {
                if (emergencyLights[i] != null)
                {
                    emergencyLights[i].intensity = targetIntensity;
                }
            }
        }

        /// <summary>
        /// Normal ışıkları şiddetini azaltarak korkutucu bir şekilde ekranı karartır, kırmızı ışığı açar.
        /// </summary>
        private IEnumerator TransitionToEmergencyRoutine()
        {
            float elapsed = 0f;
            float duration = 0.6f; // Normal ışıkların sönme süresi

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                // t can slightly exceed 1 on the last frame; Mathf.Lerp clamps it, so intensity
                // never passes the target.
                float t = elapsed / duration;

                for (int i = 0; i < normalFacilityLights.Count; i++)
                {
                    if (normalFacilityLights[i] != null)
                    {
                        // Lights dim to 0.05 rather than zero during the fade, then are disabled
                        // entirely after the loop.
                        normalFacilityLights[i].intensity = Mathf.Lerp(normalIntensity, 0.05f, t);
                    }
                }

                yield return null;
            }

            // Normal lights are switched off only once the fade completes, and red lights appear
            // at that same moment.
            SetNormalLightsState(false, 0f);
            SetEmergencyLightsState(true, maxEmergencyIntensity);
        }

        /// <summary>
        /// Kırmızı ışıkları söndürüp normal ışıkları şiddetlerini artırarak geri getirir.
        /// </summary>
        private IEnumerator TransitionToNormalRoutine()
        {
            // Red lights turn off at once, and the normal lights are switched back on at zero so
            // the fade below is seen.
            SetEmergencyLightsState(false, 0f);
            SetNormalLightsState(true, 0f);

            float elapsed = 0f;
            float duration = 1f; // Normal floresan ışıkların yanma süresi

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float t = elapsed / duration;

                for (int i = 0; i < normalFacilityLights.Count; i++)
                {
                    if (normalFacilityLights[i] != null)
                    {
                        normalFacilityLights[i].intensity = Mathf.Lerp(0f, normalIntensity, t);
                    }
                }

                yield return null;
            }

            // Final set pins exact normal intensity.
            SetNormalLightsState(true, normalIntensity);
        }

        /// <summary>
        /// Tüm normal ışıkların aktiflik ve şiddet durumlarını günceller.
        /// </summary>
        private void SetNormalLightsState(bool enabled, float intensity)
        {
            for (int i = 0; i < normalFacilityLights.Count; i++)
            {
                if (normalFacilityLights[i] != null)
                {
                    normalFacilityLights[i].enabled = enabled;
                    normalFacilityLights[i].intensity = intensity;
                }
            }
        }

        /// <summary>
        /// Tüm acil durum ışıklarının aktiflik, şiddet ve kırmızı renk durumlarını günceller.
        /// </summary>
        private void SetEmergencyLightsState(bool enabled, float intensity)
        {
            for (int i = 0; i < emergencyLights.Count; i++)
            {
                if (emergencyLights[i] != null)
                {
                    emergencyLights[i].enabled = enabled;
                    // Colour is reapplied every time so the red tint holds even if the light asset
                    // was set differently.
                    emergencyLights[i].color = emergencyColor;
                    emergencyLights[i].intensity = intensity;
                }
            }
        }
    }
}

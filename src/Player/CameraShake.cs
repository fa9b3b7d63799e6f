using System.Collections;
using UnityEngine;
using Project.Core;

namespace Project.Player
{
    /// <summary>
    /// Trauma-based camera shake driven by smooth, continuous noise.
    /// Applied to the camera's local transform so it stays independent of the player root.
    /// Also provides a hit-stop (brief time slowdown) effect.
    /// </summary>
    [DisallowMultipleComponent]
    public class CameraShake : MonoBehaviour
    {
        /// <summary>
        /// Only one shake source: extra components remove themselves, not their GameObject.
        /// </summary>
        public static CameraShake Instance { get; private set; }

        [Header("Trauma Decay")]
        [Tooltip("Trauma lost per second.")]
        [SerializeField] private float decay = 1.35f;

        [Header("Max Shake Limits")]
        [Tooltip("Maximum positional offset at trauma = 1.0")]
        [SerializeField] private Vector3 maxOffset = new Vector3(0.08f, 0.08f, 0.04f);
        [Tooltip("Maximum rotational angle in degrees at trauma = 1.0")]
        [SerializeField] private Vector3 maxAngles = new Vector3(4.0f, 4.0f, 5.5f);

        [Header("Noise Settings")]
        [SerializeField] private float frequency = 26.0f;

        private float trauma = 0.0f;
        private float timeSeed;
        private Vector3 initialLocalPos;
        private bool hasInitialPos;
        private Quaternion restLocalRot;
        private Quaternion shakenLocalRot;
        private bool isHitStopping;

        public float CurrentTrauma => trauma;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(this);
                return;
            }

            Instance = this;
            // A random offset so separate runs do not sample the same noise path.
            timeSeed = Random.Range(0f, 100f);
        }

        private void Start()
        {
            // The rest position is taken once; moving the camera's local position later makes the
            // shake return it to this stored point.
            initialLocalPos = transform.localPosition;
            hasInitialPos = true;
        }

        /// <summary>
        /// Adds stress/impact trauma remainder. (Value bounded in [0.0, 1.0])
        /// </summary>
        public void AddTrauma(float amount)
        {
            // Clamped so repeated hits saturate at 1; a negative amount lowers trauma but never
            // below 0.
            trauma = Mathf.Clamp01(trauma + amount);
        }

        public void Shake(float amount)
        {
            AddTrauma(amount);
        }

        /// <summary>
        /// Temporarily slows down game time (Hit Stop / Time Scale spike effect) to heighten impact tactile sensation.
        /// </summary>
        public void DoHitStop(float duration = 0.05f, float slowScale = 0.05f)
        {
            // Overlapping hit stops are dropped rather than extended, so the first one in progress
            // wins.
            if (isHitStopping || duration <= 0f) return;
            StartCoroutine(HitStopRoutine(duration, slowScale));
        }

        private IEnumerator HitStopRoutine(float duration, float slowScale)
        {
            isHitStopping = true;
            
            // Slow down game time
            Time.timeScale = slowScale;
            
            // Wait in real-time independent of timeScale
            yield return new WaitForSecondsRealtime(duration);

            // Restore time scale based on GameManager state tracking
            if (GameManager.Instance == null || GameManager.Instance.CurrentState != GameState.Paused)
            {
                Time.timeScale = 1.0f;
            }
            else
            {
                Time.timeScale = 0.0f;
            }

            isHitStopping = false;
        }

        private void LateUpdate()
        {
            // Maintain base coordinate state if not ready
            if (!hasInitialPos)
            {
                initialLocalPos = transform.localPosition;
                hasInitialPos = true;
            }

            // A rotation set by anything else since the last shake frame, such as the pitch
            // FirstPersonController sets while the cursor is locked, is the new rest rotation;
            // otherwise the stored one is kept, so the shake never compounds.
            if (transform.localRotation != shakenLocalRot) restLocalRot = transform.localRotation;

            if (trauma > 0f)
            {
                // Linear trauma decay
                trauma = Mathf.Max(0f, trauma - decay * Time.deltaTime);

                // Shake is trauma squared for a smoother falloff
                float shakeIntensity = trauma * trauma;

                // Generate highly smooth, continuous Perlin displacement
                float noiseTime = (Time.time + timeSeed) * frequency;
                
                // Perlin returns 0..1; remapping to -1..1 centres the offset on the rest position.
                float offsetX = maxOffset.x * shakeIntensity * (Mathf.PerlinNoise(noiseTime, 0.5f) * 2f - 1f);
                float offsetY = maxOffset.y * shakeIntensity * (Mathf.PerlinNoise(0.5f, noiseTime) * 2f - 1f);
                float offsetZ = maxOffset.z * shakeIntensity * (Mathf.PerlinNoise(noiseTime, noiseTime) * 2f - 1f);
                
                float rotX = maxAngles.x * shakeIntensity * Mathf.Sin(noiseTime * 1.3f);
                float rotY = maxAngles.y * shakeIntensity * Mathf.Cos(noiseTime * 1.7f);
                float rotZ = maxAngles.z * shakeIntensity * Mathf.Sin(noiseTime * 0.9f);

                // Superimpose baseline positioning and rotation smoothly
                transform.localPosition = initialLocalPos + new Vector3(offsetX, offsetY, offsetZ);
                // The rotation is laid on the rest rotation instead of replacing it, so it builds
                // on the pitch FirstPersonController sets each frame.
                shakenLocalRot = restLocalRot * Quaternion.Euler(rotX, rotY, rotZ);
                transform.localRotation = shakenLocalRot;
            }
            else
            {
                // Reset to the local rest position and rotation
                transform.localPosition = initialLocalPos;
                transform.localRotation = restLocalRot;
                shakenLocalRot = restLocalRot;
            }
        }
    }
}

/*
 * Opens, closes and locks a door by turning a hinge transform between a rest rotation captured in
 * Awake and that rotation combined with a local Euler offset. Interact does nothing while the door
 * is swinging, plays a rattle instead while it is locked, and otherwise toggles. SetDoorState is
 * the path that flips the flag, plays the open or close clip, restarts the eased rotation
 * coroutine and raises OnDoorStateChanged. The coroutine handle doubles as the busy flag read by
 * CanInteract, and the coroutine clears it when it ends. All three sounds are synthesised once in
 * Awake.
 */
using System;
using UnityEngine;

namespace Project.Interaction
{
    /// <summary>
    /// Interactable door featuring hinge-based rotation, open/closed states, and lock state.
    /// Uses a smooth Coroutine animation to rotate the door hinge transform.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class Door : MonoBehaviour, IInteractable
    {
        [Header("Door Configuration")]
        [Tooltip("The transform that rotates as a hinge. If null, this object itself rotates.")]
        [SerializeField] private Transform doorHinge;

        [Tooltip("Local rotation offset applied when the door is opened.")]
        [SerializeField] private Vector3 openRotationOffset = new Vector3(0f, 90f, 0f);

        [Tooltip("Duration of the opening/closing animation in seconds.")]
        [SerializeField] private float animationDuration = 0.45f;

        [Header("Initial State")]
        [SerializeField] private bool isOpen = false;
        [SerializeField] private bool isLocked = false;

        [Header("Prompts")]
        [SerializeField] private string openPrompt = "E - Open Door";
        [SerializeField] private string closePrompt = "E - Close Door";
        [SerializeField] private string lockedPrompt = "Door is Locked";

        [Header("Audio Feedback")]
        [SerializeField] private float doorAudioVolume = 0.8f;
        /// <summary>
        /// The hinge rotation read in Awake. Both targets derive from it (open is this times the
        /// offset), so the hinge must be placed in its closed pose even when isOpen starts true.
        /// </summary>
        private Quaternion closedRotation;
        /// <summary>
        /// Non-null while a swing runs; CanInteract and Interact read it to reject input mid-swing.
        /// </summary>
        private Coroutine animationCoroutine;
        private AudioSource audioSource;
        private AudioClip openAudioClip;
        private AudioClip closeAudioClip;
        private AudioClip lockedAudioClip;

        public event Action<bool> OnDoorStateChanged;

        public bool IsOpen => isOpen;
        public bool IsLocked => isLocked;
        /// <summary>
        /// Being locked or mid-swing blocks interaction, but SetDoorState checks neither, so
        /// scripted calls still move the door.
        /// </summary>
        public bool CanInteract => !isLocked && animationCoroutine == null;

        private void Awake()
        {
            if (doorHinge == null)
            {
                doorHinge = transform;
            }

            closedRotation = doorHinge.localRotation;

            // Apply initial state directly
            if (isOpen)
            {
                // A door that starts open snaps straight to the open pose, with no sound and no
                // event.
                doorHinge.localRotation = closedRotation * Quaternion.Euler(openRotationOffset);
            }

            SetupAudio();
        }

        private void SetupAudio()
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
            audioSource.playOnAwake = false;
            audioSource.spatialBlend = 0.90f;
            audioSource.minDistance = 1.5f;
            audioSource.maxDistance = 15.0f;

            openAudioClip = GenerateDoorClip(true);
            closeAudioClip = GenerateDoorClip(false);
            lockedAudioClip = GenerateLockedRattleClip();
        }

        public string GetInteractionPrompt()
        {
            if (isLocked)
            {
                return lockedPrompt;
            }

            return isOpen ? closePrompt : openPrompt;
        }

        public void Interact(GameObject interactor)
        {
            if (isLocked)
            {
                // The rattle plays on each press while locked, even during a swing, because this
                // check comes before the busy check.
                PlayAudio(lockedAudioClip);
                return;
            }

            if (animationCoroutine != null)
            {
                return;
            }

            ToggleDoor();
        }

        public void ToggleDoor()
        {
            // Flips the logical state, which SetDoorState changes at once, not the hinge's current
            // pose.
            SetDoorState(!isOpen);
        }

        public void SetDoorState(bool open)
        {
            isOpen = open;
            // Starts from the hinge's current pose, so reversing mid-swing carries on from where
            // the door is instead of jumping.
            Quaternion fromRotation = doorHinge.localRotation;
            Quaternion toRotation = isOpen ? closedRotation * Quaternion.Euler(openRotationOffset) : closedRotation;

            PlayAudio(isOpen ? openAudioClip : closeAudioClip);

            if (animationCoroutine != null)
            {
                // Stops a running swing so two coroutines never drive the hinge at the same time.
                StopCoroutine(animationCoroutine);
            }

            // A duration of zero or less finishes the coroutine inside StartCoroutine, before its
            // handle could be cleared, so no handle is kept for it.
            Coroutine started = StartCoroutine(AnimateDoor(fromRotation, toRotation));
            animationCoroutine = animationDuration > 0f ? started : null;
            // Fires when the swing starts, not when it ends, so listeners see the new state while
            // the door is still moving.
            OnDoorStateChanged?.Invoke(isOpen);
        }

        public void SetLocked(bool locked)
        {
            // Locking only affects later interaction: an open door stays open, and a swing in
            // progress still finishes.
            isLocked = locked;
        }

        private void PlayAudio(AudioClip clip)
        {
            if (audioSource != null && clip != null)
            {
                audioSource.PlayOneShot(clip, doorAudioVolume);
            }
        }

        private System.Collections.IEnumerator AnimateDoor(Quaternion from, Quaternion to)
        {
            float elapsed = 0f;

            // With the default 0.45 s at 60 fps, each frame adds about 0.0167 s, so the loop runs
            // about 27 frames; SmoothStep eases the start and end of the swing.
            while (elapsed < animationDuration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / animationDuration);
                float smoothedT = Mathf.SmoothStep(0f, 1f, t);

                doorHinge.localRotation = Quaternion.Slerp(from, to, smoothedT);
                yield return null;
            }

            // Sets the exact target even when the loop body never ran, as with a duration of zero
            // or less.
            doorHinge.localRotation = to;
            // Clearing the handle here makes CanInteract true again.
            animationCoroutine = null;
        }

        private AudioClip GenerateDoorClip(bool open)
        {
            int sampleRate = 44100;
            float duration = 0.42f;
            // 44100 Hz times 0.42 s gives 18522 samples.
            int sampleCount = Mathf.FloorToInt(sampleRate * duration);
            float[] samples = new float[sampleCount];

            for (int i = 0; i < sampleCount; i++)
            {
                float t = (float)i / sampleRate;
                
                // Heavy steel movement base (85-120Hz sine decay)
                float baseFreq = open ? 120f : 85f;
                // Open swings use a 120 Hz tone and close swings 85 Hz; apart from their random
                // noise, the two clips differ only in this pitch.
                float thud = Mathf.Sin(2f * Mathf.PI * baseFreq * t) * Mathf.Exp(-t * 14f);
                
                // Metallic grating/scraping rumble (fading noise)
                float rumble = (UnityEngine.Random.value * 2f - 1f) * 0.25f * Mathf.Clamp01(1f - t / duration);
                
                // Lock click snap
                float snap = Mathf.Sin(2f * Mathf.PI * 340f * t) * Mathf.Exp(-t * 28f) * 0.4f;
                
                // The noise fades linearly to zero at the end of the clip, while the tone and the
                // snap decay exponentially.
                samples[i] = thud * 0.5f + rumble * 0.25f + snap * 0.35f;
            }

            AudioClip clip = AudioClip.Create(open ? "DoorOpen" : "DoorClose", sampleCount, 1, sampleRate, false);
            clip.SetData(samples, 0);
            return clip;
        }

        private AudioClip GenerateLockedRattleClip()
        {
            int sampleRate = 44100;
            float duration = 0.22f;
            // 0.22 s gives 9702 samples, a short burst for the denial sound.
            int sampleCount = Mathf.FloorToInt(sampleRate * duration);
            float[] samples = new float[sampleCount];

            for (int i = 0; i < sampleCount; i++)
            {
                float t = (float)i / sampleRate;
                // Sharp electronic lock denial buzz + clank
                float buzz = Mathf.Sin(2f * Mathf.PI * 520f * t) * Mathf.Exp(-t * 30f);
                float clank = (UnityEngine.Random.value * 2f - 1f) * 0.3f * Mathf.Exp(-t * 40f);
                // The 520 Hz buzz decays with exp(-30t) and the noise clank faster with exp(-40t),
                // so both are nearly silent well before the clip ends.
                samples[i] = buzz * 0.6f + clank * 0.4f;
            }

            AudioClip clip = AudioClip.Create("DoorLockedRattle", sampleCount, 1, sampleRate, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}

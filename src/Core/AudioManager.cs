/*
 * Supplies all of the game's sound effects from one scene-wide instance, and builds any clip left
 * unassigned in code as a mono 44.1 kHz buffer. Awake keeps the first instance, adds any missing
 * audio sources and fills empty clip fields. Start then finds the tagged player's health and the
 * first Door, and subscribes to player, door, task, economy, error and creature events. It also
 * starts a muted heartbeat loop and the ambient drone. The handlers turn events into one-shot
 * sounds on a shared source, drive the heartbeat's volume and pitch from health, and run the
 * generator alarm on the looping source; OnDestroy removes the same subscriptions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Project.Player;
using Project.Interaction;
using Project.Tasks;
using Project.Creature;

namespace Project.Core
{
    /// <summary>
    /// Handles game audio mixing and playback without needing manual audio file assignments!
    /// Automatically synthesizes tones for shotgun shots, player hits, heartbeats, alarms, and ambient drones.
    /// </summary>
    [DisallowMultipleComponent]
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; a later duplicate destroys its own GameObject
        /// and leaves this value unchanged.
        /// </summary>
        public static AudioManager Instance { get; private set; }

        /// <summary>
        /// sfxSource serves every one-shot effect through PlayOneShot, so overlapping effects layer
        /// on each other instead of cutting each other off.
        /// </summary>
        [Header("Audio Sources")]
        [SerializeField] private AudioSource sfxSource;
        /// <summary>
        /// Used only for the generator alarm; setting its clip and calling Play restarts the loop
        /// from the beginning.
        /// </summary>
        [SerializeField] private AudioSource loopSource;
        [SerializeField] private AudioSource heartbeatSource;
        [SerializeField] private AudioSource ambientDroneSource;

        /// <summary>
        /// Any clip left empty in the inspector is generated in Awake; an assigned clip is kept as
        /// it is.
        /// </summary>
        [Header("Combat & Player Clips")]
        [SerializeField] private AudioClip shotgunFireClip;
        [SerializeField] private AudioClip playerHitClip;
        [SerializeField] private AudioClip heartbeatLoopClip;
        [SerializeField] private AudioClip playerDeathClip;

        [Header("Facility & Tasks Clips")]
        [SerializeField] private AudioClip doorMoveClip;
        [SerializeField] private AudioClip generatorAlarmLoopClip;
        [SerializeField] private AudioClip taskSuccessClip;
        [SerializeField] private AudioClip taskFailClip;
        [SerializeField] private AudioClip ambientHumLoopClip;

        [Header("Creature Clips")]
        [SerializeField] private AudioClip creatureGrowlClip;
        [SerializeField] private AudioClip creatureNeutralizedClip;

        [Header("Feedback & Economy Clips")]
        [SerializeField] private AudioClip tokenEarnedClip;
        [SerializeField] private AudioClip errorBuzzerClip;
        [SerializeField] private AudioClip legitimateAllowChimeClip;

        // ==========================================
        // State Variables
        // ==========================================
        private PlayerHealth playerHealth;
        /// <summary>
        /// Previous health value, seeded in BindEvents and compared in HandleHealthChanged so the
        /// hit sound plays only on a drop.
        /// </summary>
        private float lastKnownHealth;
        /// <summary>
        /// Only the first Door found in the scene is listened to, so other doors make no sound
        /// through this class.
        /// </summary>
        private Door securityDoor;

        // ==========================================
        // Lifecycle Methods
        // ==========================================
        private void Awake()
        {
            // A second AudioManager destroys its whole GameObject and returns before creating
            // sources or clips, so only the first instance's setup runs.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            // Sources and clips are both ready by the end of Awake, so code calling PlaySFX from
            // its own Start finds them in place.
            EnsureAudioSources();
            EnsureProceduralClips();
        }

        private void Start()
        {
            // Scene lookups and subscriptions wait until Start, after the Awake of objects loaded
            // with the scene. A manager whose Instance is still null here is never subscribed to,
            // and nothing retries later.
            FindSceneReferences();
            BindEvents();
            SetupHeartbeat();
            StartAmbientDrone();
        }

        private void OnDestroy()
        {
            // Removing a handler that was never added does nothing for C# events, so a destroyed
            // duplicate can run this too.
            UnbindEvents();
        }

        private void EnsureAudioSources()
        {
            // Only missing sources are created; sources assigned in the inspector keep their own
            // settings.
            if (sfxSource == null)
            {
                sfxSource = gameObject.AddComponent<AudioSource>();
                sfxSource.playOnAwake = false;
            }

            if (loopSource == null)
            {
                loopSource = gameObject.AddComponent<AudioSource>();
                loopSource.playOnAwake = false;
                loopSource.loop = true;
            }

            if (heartbeatSource == null)
            {
                heartbeatSource = gameObject.AddComponent<AudioSource>();
                heartbeatSource.playOnAwake = false;
                heartbeatSource.loop = true;
            }

            if (ambientDroneSource == null)
            {
                ambientDroneSource = gameObject.AddComponent<AudioSource>();
                ambientDroneSource.playOnAwake = false;
                ambientDroneSource.loop = true;
                // StartAmbientDrone later sets the drone volume to 0.32 on any drone source,
                // including one assigned in the inspector.
                ambientDroneSource.volume = 0.35f;
            }
        }

        /// <summary>
        /// Each missing clip is synthesized once here, so its random noise is fixed for the session
        /// and every playback of that clip has the same samples.
        /// </summary>
        private void EnsureProceduralClips()
        {
            // Construct procedural Sound FX in memory at 44.1kHz
            if (shotgunFireClip == null) shotgunFireClip = SynthesizeShotgunSound();
            if (playerHitClip == null) playerHitClip = SynthesizeHitSound();
            if (heartbeatLoopClip == null) heartbeatLoopClip = SynthesizeHeartbeatSound();
            if (playerDeathClip == null) playerDeathClip = SynthesizeDeathSound();
            if (doorMoveClip == null) doorMoveClip = SynthesizeDoorSound();
            if (generatorAlarmLoopClip == null) generatorAlarmLoopClip = SynthesizeAlarmSound();
            if (taskSuccessClip == null) taskSuccessClip = SynthesizeSuccessSound();
            if (taskFailClip == null) taskFailClip = SynthesizeFailSound();
            if (tokenEarnedClip == null) tokenEarnedClip = SynthesizeTokenSound();
            if (errorBuzzerClip == null) errorBuzzerClip = SynthesizeBuzzerSound();
            if (creatureGrowlClip == null) creatureGrowlClip = SynthesizeCreatureGrowl();
            if (creatureNeutralizedClip == null) creatureNeutralizedClip = SynthesizeCreatureDeath();
            if (ambientHumLoopClip == null) ambientHumLoopClip = SynthesizeAmbientHum();
        }

        private void StartAmbientDrone()
        {
            if (ambientDroneSource != null && ambientHumLoopClip != null)
            {
                ambientDroneSource.clip = ambientHumLoopClip;
                ambientDroneSource.volume = 0.32f;
                ambientDroneSource.Play();
            }
        }

        private void FindSceneReferences()
        {
            // The player is found by the Player tag; with no such object, or no PlayerHealth on
            // it, health-based sounds never play.
            var playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                playerHealth = playerObj.GetComponent<PlayerHealth>();
            }

            securityDoor = FindFirstObjectByType<Door>();
        }

        private void BindEvents()
        {
            if (playerHealth != null)
            {
                // Seeding from the current health keeps the first event from being compared
                // against the default 0, which would never count as damage.
                lastKnownHealth = playerHealth.CurrentHealth;
                playerHealth.OnHealthChanged += HandleHealthChanged;
                playerHealth.OnPlayerDied += HandlePlayerDied;
            }

            if (securityDoor != null)
            {
                securityDoor.OnDoorStateChanged += HandleDoorStateChanged;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskStarted += HandleTaskStarted;
                TaskManager.Instance.OnTaskResolved += HandleTaskResolved;
            }

            if (EconomyManager.Instance != null)
            {
                EconomyManager.Instance.OnTokensChanged += HandleTokensChanged;
            }

            if (ErrorManager.Instance != null)
            {
                ErrorManager.Instance.OnErrorAdded += HandleErrorAdded;
            }

            // Subscribe to global creature combat death clip playback events
            CreatureController.OnAnyCreatureNeutralized += HandleCreatureNeutralized;
        }

        private void UnbindEvents()
        {
            if (playerHealth != null)
            {
                playerHealth.OnHealthChanged -= HandleHealthChanged;
                playerHealth.OnPlayerDied -= HandlePlayerDied;
            }

            if (securityDoor != null)
            {
                securityDoor.OnDoorStateChanged -= HandleDoorStateChanged;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskStarted -= HandleTaskStarted;
                TaskManager.Instance.OnTaskResolved -= HandleTaskResolved;
            }

            if (EconomyManager.Instance != null)
            {
                EconomyManager.Instance.OnTokensChanged -= HandleTokensChanged;
            }

            if (ErrorManager.Instance != null)
            {
                ErrorManager.Instance.OnErrorAdded -= HandleErrorAdded;
            }

            // The static creature event holds a reference to this handler until it is removed,
            // even after this component is destroyed.
            CreatureController.OnAnyCreatureNeutralized -= HandleCreatureNeutralized;
        }

        private void SetupHeartbeat()
        {
            // The clip starts at zero volume and loops for the whole session. HandleHealthChanged
            // only changes volume and pitch, so the beat never restarts when damage is taken.
            if (heartbeatSource != null && heartbeatLoopClip != null)
            {
                heartbeatSource.clip = heartbeatLoopClip;
                heartbeatSource.volume = 0.0f; // Muted until health is low
                heartbeatSource.Play();
            }
        }

        // ==========================================
        // Public API
        // ==========================================
        public void PlaySFX(AudioClip clip, float volume = 1.0f)
        {
            // A null clip or missing source is ignored, so callers need no checks of their own.
            if (clip == null || sfxSource == null) return;
            sfxSource.PlayOneShot(clip, volume);
        }

        public void PlayShotgunFire()
        {
            PlaySFX(shotgunFireClip, 1.0f);
        }

        public void PlayCreatureGrowl()
        {
            PlaySFX(creatureGrowlClip, 0.9f);
        }

        // ==========================================
        // Event Handlers
        // ==========================================
        private void HandleHealthChanged(float currentHealth)
        {
            // Nothing happens without a PlayerHealth, because the percentage below needs its
            // MaxHealth.
            if (playerHealth == null) return;

            // Scale heartbeat volume and speed based on heavy damage state!
            float percent = currentHealth / playerHealth.MaxHealth;
            // The heartbeat is audible only below 35% health and while health is above 0. At
            // exactly 0 the else branch mutes it, and HandlePlayerDied stops it.
            if (percent < 0.35f && currentHealth > 0f)
            {
                if (heartbeatSource != null)
                {
                    float intensity = 1.0f - (percent / 0.35f); // 0.0 at 35% health, 1.0 at 0% health
                    // Example with MaxHealth 100 and health 20: percent 0.2, intensity about 0.43,
                    // volume 0.85 × 0.43 ≈ 0.36. Just under 35% the product is near 0, so the 0.25
                    // floor makes the beat come in at a clearly audible level.
                    heartbeatSource.volume = Mathf.Clamp(intensity * 0.85f, 0.25f, 0.95f);
                    // Raising pitch also speeds up the one-second loop. At 20% health the pitch is
                    // about 1.17; at pitch 1.4 the loop repeats roughly every 0.71 s, so the beat
                    // quickens as health falls.
                    heartbeatSource.pitch = Mathf.Clamp(1.0f + (intensity * 0.4f), 1.0f, 1.4f);
                }
            }
            else if (heartbeatSource != null)
            {
                // Muting instead of stopping keeps the loop running, ready for the next time
                // health drops low.
                heartbeatSource.volume = 0.0f;
            }

            // Play sharp hit sound only when health drops, not while it regenerates
            if (currentHealth < lastKnownHealth)
            {
                PlaySFX(playerHitClip, 0.7f);
            }
            // Updated on every event, rises included, so each drop is measured from the latest
            // value.
            lastKnownHealth = currentHealth;
        }

        private void HandlePlayerDied()
        {
            if (heartbeatSource != null)
            {
                // Once stopped, later health events cannot make the heartbeat audible again, since
                // they only change volume and pitch.
                heartbeatSource.Stop();
            }
            if (ambientDroneSource != null)
            {
                // The drone keeps playing, only quieter, under the death clip.
                ambientDroneSource.volume = 0.1f;
            }
            PlaySFX(playerDeathClip, 1.0f);
        }

        private void HandleDoorStateChanged(bool isOpen)
        {
            PlaySFX(doorMoveClip, 0.75f);
        }

        private void HandleTaskStarted(TaskBase task)
        {
            // Only a GeneratorTask starts the alarm; a second one restarts the shared loop from
            // the top.
            if (task is GeneratorTask && generatorAlarmLoopClip != null && loopSource != null)
            {
                loopSource.clip = generatorAlarmLoopClip;
                loopSource.volume = 0.85f;
                loopSource.Play();
            }
        }

        private void HandleTaskResolved(TaskBase task)
        {
            // Any resolved GeneratorTask stops the looping source, whichever task started it.
            if (task is GeneratorTask && loopSource != null && loopSource.isPlaying)
            {
                loopSource.Stop();
            }

            // Tasks resolved in a state other than Completed or Failed make no sound.
            if (task.CurrentState == TaskState.Completed)
            {
                PlaySFX(taskSuccessClip, 0.8f);
            }
            else if (task.CurrentState == TaskState.Failed)
            {
                PlaySFX(taskFailClip, 0.9f);
            }
        }

        private void HandleTokensChanged(int changedAmount, int currentTotal)
        {
            // Only gains play the sound; negative changes from spending and zero changes stay
            // silent.
            if (changedAmount > 0)
            {
                PlaySFX(tokenEarnedClip, 0.8f);
            }
        }

        private void HandleErrorAdded(int addedAmount, int totalErrors)
        {
            // The buzzer plays once per event, whatever amount was added.
            PlaySFX(errorBuzzerClip, 0.95f);
        }

        private void HandleCreatureNeutralized(CreatureController creature)
        {
            PlaySFX(creatureNeutralizedClip, 0.9f);
        }

        // ==========================================
        // Procedural Sound Synthesizer (44.1kHz)
        // ==========================================

        // 1. Shotgun Fire: A cracking shock burst at 44,100 Hz!
        private AudioClip SynthesizeShotgunSound()
        {
            int sampleRate = 44100;
            float duration = 0.55f;
            // Every generator follows this pattern: samples is sampleRate × duration truncated to
            // an int (0.25 s gives 11,025), and t is each sample's time in seconds. The buffer
            // becomes a one-channel, non-streamed clip filled from offset 0.
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                // Because it is applied on top of the noise's own decay, the noise fades as
                // exp(-22.5 t), about 0.11 of its start at t = 0.1 s.
                float decay = Mathf.Exp(-t * 9.5f); // Sharp exponential drop
                
                // Oscillator 1: Heavy cannon sub-bass pulse (85Hz sweeping down to 28Hz)
                float sub = Mathf.Sin(2.0f * Mathf.PI * Mathf.Lerp(85f, 28f, t) * t);
                
                // Oscillator 2: Carbide bite / broadband cracking noise burst
                float bite = (UnityEngine.Random.value * 2f - 1f) * Mathf.Exp(-t * 13.0f);
                
                // Blend bodies together with high-frequency sharpness
                data[i] = Mathf.Clamp((sub * 0.75f + bite * 0.85f) * decay, -1f, 1f);
            }

            AudioClip clip = AudioClip.Create("Procedural_ShotgunFire", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 2. Player Hit: Sharp impact tone
        private AudioClip SynthesizeHitSound()
        {
            int sampleRate = 44100;
            float duration = 0.25f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                float decay = Mathf.Exp(-t * 14f);
                // Lerp takes raw seconds here, so in this 0.25 s clip the frequency term moves
                // only a quarter of the way, from 150 to about 124.
                float tone = Mathf.Sin(2.0f * Mathf.PI * Mathf.Lerp(150f, 45f, t) * t);
                // The crack fades as exp(-22 t) and the overall decay multiplies it further, so it
                // dies out well before the tone.
                float crack = (UnityEngine.Random.value * 2f - 1f) * Mathf.Exp(-t * 22f);
                data[i] = (tone * 0.6f + crack * 0.5f) * decay;
            }

            AudioClip clip = AudioClip.Create("Procedural_PlayerHit", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 3. Sub-Bass Heartbeat Pulse
        private AudioClip SynthesizeHeartbeatSound()
        {
            int sampleRate = 44100;
            float duration = 1.0f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                float sample = 0f;

                // First beat (Lub) at t=0.0 - 0.12s
                if (t >= 0f && t < 0.12f)
                {
                    // Each beat is a sine burst shaped by sin(env · π), which is zero at both
                    // ends, so the burst starts and stops without a click. 55 Hz over 0.12 s is
                    // about 6.6 cycles.
                    float env = t / 0.12f;
                    sample += Mathf.Sin(2.0f * Mathf.PI * 55f * t) * Mathf.Sin(env * Mathf.PI) * 0.9f;
                }
                // Second beat (Dub) at t=0.2 - 0.32s
                else if (t >= 0.2f && t < 0.32f)
                {
                    float env = (t - 0.2f) / 0.12f;
                    // The second beat is higher (65 Hz) and quieter (0.75 against 0.9).
                    sample += Mathf.Sin(2.0f * Mathf.PI * 65f * t) * Mathf.Sin(env * Mathf.PI) * 0.75f;
                }

                // Samples outside both beats stay 0, so 0.32–1.0 s is silence and the loop gives
                // one lub-dub per second at pitch 1.
                data[i] = sample;
            }

            AudioClip clip = AudioClip.Create("Procedural_Heartbeat", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 4. Player Death - Collapse SFX
        private AudioClip SynthesizeDeathSound()
        {
            int sampleRate = 44100;
            float duration = 1.8f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                float decay = Mathf.Exp(-t * 1.5f);
                
                // Here Lerp uses t / duration, so the sweep covers the whole 1.8 s: 110 at the
                // start, 70 at 0.9 s and 30 at the end.
                float sweep = Mathf.Sin(2.0f * Mathf.PI * Mathf.Lerp(110f, 30f, t / duration) * t);
                
                // Add a final electronic glitch chirp
                float glitch = t > 0.6f ? Mathf.Sin(2.0f * Mathf.PI * 440f * t) * 0.2f * Mathf.Clamp01((t - 0.6f) * 2f) : 0f;

                // The 440 Hz glitch is added after the decay and is not faded. It ramps from 0 at
                // 0.6 s to its full 0.2 at 1.1 s and stays there while the sweep dies away.
                data[i] = (sweep * 0.6f) * decay + glitch;
            }

            AudioClip clip = AudioClip.Create("Procedural_PlayerDeath", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 5. Maintenance Blast Door - Movement mechanical hiss & clank
        private AudioClip SynthesizeDoorSound()
        {
            int sampleRate = 44100;
            float duration = 0.85f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                // The hiss fades linearly to zero at 0.8 s, just before the clip ends at 0.85 s.
                float hiss = (UnityEngine.Random.value * 2f - 1f) * 0.25f * Mathf.Clamp01(1f - (t / 0.8f));
                // The 90 Hz lock tone keeps its 0.3 level for the whole clip.
                float lockTone = Mathf.Sin(2.0f * Mathf.PI * 90f * t) * 0.3f;
                
                // Hard metallic clank at the end of sequence (t=0.72s - 0.76s)
                float clank = t > 0.72f && t < 0.76f ? (UnityEngine.Random.value * 2f - 1f) * 0.8f : 0f;

                // The clank is added after the 0.7 scaling, so its 40 ms burst keeps its full 0.8
                // level.
                data[i] = (hiss + lockTone) * 0.7f + clank;
            }

            AudioClip clip = AudioClip.Create("Procedural_DoorMove", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 6. Generator Alarm - Looping high-pitch security warning square wave
        private AudioClip SynthesizeAlarmSound()
        {
            int sampleRate = 44100;
            float duration = 1.0f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                // Two-tone square hardware siren (720Hz up, 540Hz down)
                float freq = t < 0.5f ? 720f : 540f;
                // Taking only the sign of the sine turns it into a square wave of ±0.45.
                float tone = Mathf.Sin(2.0f * Mathf.PI * freq * t) >= 0f ? 0.45f : -0.45f;
                // At the 0.5 s switch both 720 × 0.5 and 540 × 0.5 are whole cycle counts, and 540
                // Hz ends on a whole cycle at 1 s, so neither the switch nor the loop seam breaks
                // the square pattern.
                data[i] = tone;
            }

            AudioClip clip = AudioClip.Create("Procedural_GeneratorAlarm", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 7. Success Logic Confirm - Rising Double Chime D5-A5
        private AudioClip SynthesizeSuccessSound()
        {
            int sampleRate = 44100;
            float duration = 0.35f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                // First note (D5 = 587.33Hz), second note (A5 = 880Hz)
                float freq = t < 0.16f ? 587.33f : 880f;
                
                // t % 0.16 restarts the decay at 0.16 s with the second note and again at 0.32 s.
                // For example, at t = 0.15 s the envelope is exp(-1.2) ≈ 0.30.
                float envelope = Mathf.Exp(-((t % 0.16f) * 8f));
                data[i] = Mathf.Sin(2.0f * Mathf.PI * freq * t) * envelope * 0.4f;
            }

            AudioClip clip = AudioClip.Create("Procedural_TaskSuccess", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 8. Task Logic Failure Buzzer - Low-Level Sawtooth Error Glitch
        private AudioClip SynthesizeFailSound()
        {
            int sampleRate = 44100;
            float duration = 0.4f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                float decay = Mathf.Exp(-t * 4.5f);
                
                // Sawtooth wave error buzzer (130Hz)
                float saw = ((t * 130f) % 1.0f) * 2f - 1f;
                // The fractional part of t × 130 ramps from 0 to 1 once every 1/130 s (about 7.7
                // ms), and × 2 − 1 maps it to −1..1. At 0.4 s the decay leaves about 0.17 of it.
                data[i] = saw * decay * 0.45f;
            }

            AudioClip clip = AudioClip.Create("Procedural_TaskFail", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 9. Token Earned Coin / Ding (sweep 987Hz to 1318Hz)
        private AudioClip SynthesizeTokenSound()
        {
            int sampleRate = 44100;
            float duration = 0.22f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];
            float phase = 0f;

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                // The sweep spans the full clip: 987 Hz at t = 0 rising to 1318 Hz at 0.22 s; the
                // phase is accumulated sample by sample, so the heard pitch follows it.
                float freq = Mathf.Lerp(987f, 1318f, t / duration);
                // Wrapping at 2π keeps the phase value small, so the float keeps its precision
                // across the clip.
                phase = (phase + 2.0f * Mathf.PI * freq / sampleRate) % (2.0f * Mathf.PI);
                // At the end of the clip, 0.22 s, the decay is exp(-1.98) ≈ 0.14.
                float decay = Mathf.Exp(-t * 9f);
                data[i] = Mathf.Sin(phase) * decay * 0.4f;
            }

            AudioClip clip = AudioClip.Create("Procedural_TokenEarned", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 10. Error Buzzer (Square 185Hz + 215Hz)
        private AudioClip SynthesizeBuzzerSound()
        {
            int sampleRate = 44100;
            float duration = 0.38f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                float lowSquare = Mathf.Sin(2.0f * Mathf.PI * 185f * t) >= 0f ? 0.3f : -0.3f;
                // The two squares, 30 Hz apart, beat against each other and give a rough, pulsing
                // buzz.
                float highSquare = Mathf.Sin(2.0f * Mathf.PI * 215f * t) >= 0f ? 0.3f : -0.3f;
                float env = Mathf.Clamp01(1f - (t / duration));
                // The squares sum to −0.6, 0 or 0.6, so after the 0.7 scale the peak is 0.42, and
                // env brings it linearly to 0 at 0.38 s.
                data[i] = (lowSquare + highSquare) * env * 0.7f;
            }

            AudioClip clip = AudioClip.Create("Procedural_ErrorBuzzer", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 11. Creature Growl (Deep grumbling static vocalized pulse)
        private AudioClip SynthesizeCreatureGrowl()
        {
            int sampleRate = 44100;
            float duration = 1.1f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                // A half sine over the clip: silent at both ends and loudest at 0.55 s.
                float env = Mathf.Sin((t / duration) * Mathf.PI);
                
                // Vocal cluster pulse FM
                float mod = Mathf.Sin(2.0f * Mathf.PI * 8.5f * t) * 35f;
                // The 8.5 Hz modulator shifts the 60 Hz base by up to ±35 before it is multiplied
                // by t, which gives the growl its wavering.
                float tone = Mathf.Sin(2.0f * Mathf.PI * (60f + mod) * t);
                float noise = (UnityEngine.Random.value * 2f - 1f) * 0.25f;
                
                data[i] = (tone * 0.6f + noise) * env * 0.65f;
            }

            AudioClip clip = AudioClip.Create("Procedural_CreatureGrowl", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 12. Creature Death Collapse Shock
        private AudioClip SynthesizeCreatureDeath()
        {
            int sampleRate = 44100;
            float duration = 0.75f;
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                float decay = Mathf.Exp(-t * 5f);
                // Lerp takes raw t, so within 0.75 s the frequency term falls from 140 only to
                // about 61.
                float tone = Mathf.Sin(2.0f * Mathf.PI * Mathf.Lerp(140f, 35f, t) * t);
                float bite = (UnityEngine.Random.value * 2f - 1f) * Mathf.Exp(-t * 9f);
                data[i] = (tone * 0.5f + bite * 0.7f) * decay;
            }

            AudioClip clip = AudioClip.Create("Procedural_CreatureDeath", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        // 13. Ambient Facility Low Frequency Drone (60Hz + 120Hz harmonic)
        private AudioClip SynthesizeAmbientHum()
        {
            int sampleRate = 44100;
            float duration = 3.0f; // 3s looping drone layer
            int samples = (int)(sampleRate * duration);
            float[] data = new float[samples];

            for (int i = 0; i < samples; i++)
            {
                float t = (float)i / sampleRate;
                // In 3 s, 60 Hz and 120 Hz complete 180 and 360 whole cycles, so the end of the
                // buffer meets its start when looping.
                float tone1 = Mathf.Sin(2.0f * Mathf.PI * 60f * t) * 0.22f; // Bass Hum
                float tone2 = Mathf.Sin(2.0f * Mathf.PI * 120f * t) * 0.12f;
                // Low noise of ±0.04 adds texture; the three layers together peak at 0.38.
                float ambient = (UnityEngine.Random.value * 2f - 1f) * 0.04f;
                data[i] = tone1 + tone2 + ambient;
            }

            AudioClip clip = AudioClip.Create("Procedural_AmbientHum", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}

/*
 * Turns a left click into a shotgun shot and the R key into a reload, but only while the
 * inventory's selected item is the shotgun and no dialogue, terminal, ID inspection, pause menu,
 * shift report or UI pointer overlay is blocking input. Awake finds the camera and then builds a
 * camera-parented point light and an AudioSource with two synthesized clips. A shot checks
 * ItemUsageManager for ammo, consumes a round, plays sound, camera shake and a brief flash, then
 * raycasts from the screen centre. A hit on an NPC waiting at the booth becomes a Shoot decision
 * sent to CheckpointManager; otherwise a live creature that is hit is neutralized.
 */
using UnityEngine;
using Project.Inventory;
using Project.Data;
using Project.NPC;
using Project.Creature;
using Project.Checkpoint;

namespace Project.Player
{
    /// <summary>
    /// Handles Raycast hit detection on mouse click.
    /// Detects NPCController checkpoint overrides and CreatureController neutralization.
    /// </summary>
    [DisallowMultipleComponent]
    public class PlayerWeaponHandler : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private Camera playerCamera;

        [Header("Weapon Settings")]
        [SerializeField] private float weaponRange = 10f;
        /// <summary>
        /// ~0 sets every bit of the mask, so the raycast tests all layers until it is narrowed in
        /// the Inspector.
        /// </summary>
        [SerializeField] private LayerMask shootableLayer = ~0; // Any layer by default

        [Header("Retro Muzzle Flash")]
        [SerializeField] private Color muzzleFlashColor = new Color(1f, 0.65f, 0.2f);
        [SerializeField] private float muzzleFlashIntensity = 3.2f;
        [SerializeField] private float muzzleFlashRange = 6.5f;

        // Dynamic child objects and audio
        private Light muzzleFlashLight;
        private AudioSource weaponAudioSource;
        private AudioClip emptyClickClip;
        private AudioClip reloadClip;

        private void Awake()
        {
            if (playerCamera == null)
            {
                // Falls back to the first Camera on this object or its children; if none is found,
                // no flash light is built and FireShotgun returns before using ammo.
                playerCamera = GetComponentInChildren<Camera>();
            }

            SetupMuzzleFlashLight();
            SetupWeaponAudio();
        }

        /// <summary>
        /// Dynamically create a sub-light attached to camera for shotgun muzzle flash.
        /// </summary>
        private void SetupMuzzleFlashLight()
        {
            if (playerCamera != null)
            {
                GameObject lightObj = new GameObject("Shotgun_MuzzleFlashLight");
                // Passing false keeps the local offset below relative to the camera, so the light
                // moves with the view.
                lightObj.transform.SetParent(playerCamera.transform, false);
                lightObj.transform.localPosition = new Vector3(0.2f, -0.15f, 0.4f); // Offset under barrel
                muzzleFlashLight = lightObj.AddComponent<Light>();
                muzzleFlashLight.type = LightType.Point;
                muzzleFlashLight.color = muzzleFlashColor;
                // The light starts disabled at zero intensity; only MuzzleFlashRoutine switches it
                // on.
                muzzleFlashLight.intensity = 0f;
                muzzleFlashLight.range = muzzleFlashRange;
                muzzleFlashLight.enabled = false;
            }
        }

        /// <summary>
        /// Generate and assign short procedural sine/noise audio clips for empty clicks and reload shell clicks.
        /// </summary>
        private void SetupWeaponAudio()
        {
            // playOnAwake is turned off so this source stays silent until PlayOneShot is called
            // for the click and reload clips.
            weaponAudioSource = gameObject.AddComponent<AudioSource>();
            weaponAudioSource.playOnAwake = false;

            emptyClickClip = GenerateEmptyClickClip();
            reloadClip = GenerateReloadClip();
        }

        /// <summary>
        /// Each JustClosedThisFrame flag is tested next to its open flag, so a frame on which a
        /// modal is flagged as just closed blocks shooting and reloading as well.
        /// </summary>
        private void Update()
        {
            // ── PAUSE & MODAL INTERACTION BLOCKERS ──
            // No shooting or reloading while a dialogue, terminal, ID card inspection, pause menu or shift report is active
            if (Scientist.ScientistDialogueUI.IsOpen || Scientist.ScientistDialogueUI.JustClosedThisFrame)
                return;

            if (Interaction.SecurityTerminal.IsAnyAccessing || Interaction.SecurityTerminal.JustClosedThisFrame)
                return;

            if (Interaction.IDCardPhysical.IsAnyInspecting || Interaction.IDCardPhysical.JustClosedThisFrame)
                return;

            if (Project.UI.PauseMenuUI.IsPaused)
                return;

            if (Project.UI.ShiftReportUI.Instance != null && Project.UI.ShiftReportUI.Instance.IsReportVisible)
                return;

            // Block shooting if the player clicks on a UI button overlay
            if (UnityEngine.EventSystems.EventSystem.current != null && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                return;

            // Check shooting inputs first
            HandleShooting();

            // Then check reload input
            HandleReloading();
        }

        private void HandleShooting()
        {
            // GetMouseButtonDown is true only on the frame the button goes down, so holding the
            // button fires once.
            if (!Input.GetMouseButtonDown(0)) return;
            if (InventoryManager.Instance == null) return;

            ItemDataSO selected = InventoryManager.Instance.SelectedItem;
            if (selected == null || selected.ItemType != ItemType.Shotgun) return;

            // Check ammo load state
            if (ItemUsageManager.Instance != null && !ItemUsageManager.Instance.CanFireShotgun)
            {
                // Only reached when ItemUsageManager exists and reports that it cannot fire; the
                // empty click plays at 0.75 volume and the shot is dropped.
                if (weaponAudioSource != null && emptyClickClip != null)
                {
                    weaponAudioSource.PlayOneShot(emptyClickClip, 0.75f);
                }
                Debug.LogWarning("<color=#ff4444>[SHOTGUN EMPTY]</color> Şarjör boş! Doldurmak için [R] tuşuna bas (Envanterde Ammo gereklidir).");
                return;
            }

            // Also reached when ItemUsageManager.Instance is null: the ammo check is skipped, and
            // the ?. call in FireShotgun then consumes nothing.
            FireShotgun();
        }

        private void HandleReloading()
        {
            if (!Input.GetKeyDown(KeyCode.R)) return;
            if (InventoryManager.Instance == null) return;

            ItemDataSO selected = InventoryManager.Instance.SelectedItem;
            if (selected == null || selected.ItemType != ItemType.Shotgun) return;

            // The fullness check and the reload both read this manager, so without it R does
            // nothing.
            if (ItemUsageManager.Instance == null) return;

            // Magazine full?
            if (ItemUsageManager.Instance.CurrentShotgunAmmo >= ItemUsageManager.Instance.MaxShotgunAmmo)
            {
                // A full magazine (current at or above max) returns with only a log and no sound.
                Debug.Log("[SHOTGUN] Şarjör zaten dolu!");
                return;
            }

            // Check inventory Ammo & Reload
            if (ItemUsageManager.Instance.TryReloadShotgun())
            {
                // TryReloadShotgun returning true plays the reload clip at 0.85 volume; a false
                // result takes the else branch and plays the empty click at 0.8.
                if (weaponAudioSource != null && reloadClip != null)
                {
                    weaponAudioSource.PlayOneShot(reloadClip, 0.85f);
                }
                Debug.Log($"<color=#55ff55>[SHOTGUN RELOADED]</color> Fişekler dolduruldu: {ItemUsageManager.Instance.CurrentShotgunAmmo}/{ItemUsageManager.Instance.MaxShotgunAmmo}");
            }
            else
            {
                if (weaponAudioSource != null && emptyClickClip != null)
                {
                    weaponAudioSource.PlayOneShot(emptyClickClip, 0.8f);
                }
                Debug.LogWarning("<color=#ff4444>[RELOAD FAILED]</color> Envanterde mermi (ItemType.Ammo) bulunmuyor! Doldurulamadı.");
            }
        }

        private void FireShotgun()
        {
            // Returning here comes before ConsumeShotgunAmmo, so a missing camera costs no ammo.
            if (playerCamera == null)
            {
                return;
            }

            // Consume Shotgun ammo magazine bullet!
            ItemUsageManager.Instance?.ConsumeShotgunAmmo();

            // Play shotgun sound & shake camera!
            if (Core.AudioManager.Instance != null)
            {
                Core.AudioManager.Instance.PlayShotgunFire();
            }
            CameraShake.Instance?.AddTrauma(0.42f);

            // Trigger fast retro brass muzzle flash!
            if (muzzleFlashLight != null)
            {
                // Cancelling a flash that is still waiting means rapid shots restart the 0.05 s
                // flash, instead of an older routine switching off the newer light early.
                StopAllCoroutines();
                StartCoroutine(MuzzleFlashRoutine());
            }

            Debug.Log($"<color=#ffaa44>[SHOTGUN]</color> Ateşlendi! Kalan Mermi: {ItemUsageManager.Instance?.CurrentShotgunAmmo ?? 0}");

            // Viewport point (0.5, 0.5) is the screen centre; the ray reaches weaponRange, 10
            // units by default.
            Ray ray = playerCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));

            if (Physics.Raycast(ray, out RaycastHit hit, weaponRange, shootableLayer))
            {
                // 1. Check if we hit an NPC (checkpoint override)
                NPCController npc = hit.collider.GetComponentInParent<NPCController>();
                // GetComponentInParent also matches colliders on child objects. An NPC counts only
                // while waiting at the booth, and the shot is handed to CheckpointManager as a
                // decision instead of calling Neutralize directly. A walking NPC falls through to
                // the creature check.
                if (npc != null && npc.IsWaitingAtBooth)
                {
                    CameraShake.Instance?.DoHitStop(0.04f, 0.05f);
                    Debug.Log("[SHOTGUN] Checkpoint şüphelisi vuruldu: " + npc.CardData.EmployeeName);
                    CheckpointManager.Instance?.MakeDecision(CheckpointDecisionType.Shoot);
                    return;
                }

                // 2. Check if we hit a creature/anomaly
                CreatureController creature = hit.collider.GetComponentInParent<CreatureController>();
                // The IsNeutralized test keeps an already downed creature from being hit again; a
                // creature hit adds a longer hit stop and 0.25 trauma on top of the 0.42 from
                // firing.
                if (creature != null && !creature.IsNeutralized)
                {
                    CameraShake.Instance?.DoHitStop(0.06f, 0.05f);
                    CameraShake.Instance?.AddTrauma(0.25f);
                    creature.Neutralize();
                }
            }
        }

        /// <summary>
        /// WaitForSeconds runs on scaled time, so the 0.05 s flash stretches when Time.timeScale is
        /// lowered.
        /// </summary>
        private System.Collections.IEnumerator MuzzleFlashRoutine()
        {
            muzzleFlashLight.enabled = true;
            muzzleFlashLight.intensity = muzzleFlashIntensity;
            yield return new WaitForSeconds(0.05f);
            muzzleFlashLight.intensity = 0f;
            muzzleFlashLight.enabled = false;
        }

        /// <summary>
        /// Synthesize a procedural empty magazine click sound.
        /// </summary>
        private AudioClip GenerateEmptyClickClip()
        {
            int sampleRate = 44100;
            float duration = 0.12f;
            // At 44100 Hz and 0.12 s this gives roughly 5292 samples, truncated by the int cast.
            int length = (int)(sampleRate * duration);
            float[] data = new float[length];

            for (int i = 0; i < length; i++)
            {
                float t = (float)i / sampleRate;
                // High-pitched mechanical pin click + white noise fade
                float click = Mathf.Sin(2f * Mathf.PI * 1200f * t) * Mathf.Exp(-t * 60f);
                // Random.value in 0..1 is mapped to -1..1, scaled by 0.4, and decays faster than
                // the tone (rate 80 against 60), leaving only a short hiss at the attack.
                float noise = (UnityEngine.Random.value * 2f - 1f) * Mathf.Exp(-t * 80f) * 0.4f;
                data[i] = click + noise;
            }

            // One channel, 44100 Hz, not streamed; SetData at offset 0 fills the clip from its
            // first sample.
            AudioClip clip = AudioClip.Create("Shotgun_EmptyClick", length, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        /// <summary>
        /// Synthesize a procedural polished shell chamber click-clack reload sound.
        /// </summary>
        private AudioClip GenerateReloadClip()
        {
            int sampleRate = 44100;
            float duration = 0.45f;
            // 44100 × 0.45 gives roughly 19845 samples.
            int length = (int)(sampleRate * duration);
            float[] data = new float[length];

            for (int i = 0; i < length; i++)
            {
                // Each layer sounds only inside its own time window and restarts its sine at phase
                // zero and its decay at 1 when the window opens: 900 Hz from 0.05 to 0.12 s, 340
                // Hz from 0.22 to 0.35 s, and 1400 Hz from 0.35 s to the end.
                float t = (float)i / sampleRate;
                // Layer 1: Shell block slide/click (0.05s)
                float layer1 = (t >= 0.05f && t < 0.12f) ? Mathf.Sin(2f * Mathf.PI * 900f * (t - 0.05f)) * Mathf.Exp(-(t - 0.05f) * 45f) : 0f;
                // Layer 2: Small clatter/clink (0.22s)
                float layer2 = (t >= 0.22f && t < 0.35f) ? Mathf.Sin(2f * Mathf.PI * 340f * (t - 0.22f)) * Mathf.Exp(-(t - 0.22f) * 25f) : 0f;
                // Layer 3: Clack click (0.35s)
                float layer3 = (t >= 0.35f) ? Mathf.Sin(2f * Mathf.PI * 1400f * (t - 0.35f)) * Mathf.Exp(-(t - 0.35f) * 55f) : 0f;

                // The windows never overlap, so each sample carries at most one layer, and its
                // peak stays at or below that layer's weight, at most 0.7.
                data[i] = (layer1 * 0.5f) + (layer2 * 0.7f) + (layer3 * 0.6f);
            }

            AudioClip clip = AudioClip.Create("Shotgun_Reload", length, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}

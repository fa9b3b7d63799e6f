/*
 * Spawns a creature when the security door stays open too long. Start subscribes to the door's
 * state-change event, falling back to the first Door found in the scene if none is assigned. Each
 * open event restarts a countdown coroutine, and each close event cancels it. When the countdown
 * ends with the door still open, TriggerInfiltration instantiates the prefab, reports an error to
 * ErrorManager, forces the creature into chase and raises OnCreatureInfiltrated.
 */
using System.Collections;
using UnityEngine;
using Project.Core;
using Project.Interaction;

namespace Project.Creature
{
    /// <summary>
    /// Bodrum seviyesindeki yaratigin guvenlik kapisi uzerinden sizma
    /// mantigini yoneten yonetici.
    /// Guvenlik kapisi belirli bir sure acik kalirsa yaratigi kapi onunde dogurur;
    /// test icin pusu tetikleyicisini de dogrudan atesleyebilir.
    /// </summary>
    [DisallowMultipleComponent]
    public class CreatureEncounterManager : MonoBehaviour
    {
        public static CreatureEncounterManager Instance { get; private set; }

        [Header("Infiltration Settings")]
        [SerializeField, Tooltip("Guvenlik kapisi referansi.")]
        private Door securityDoor;
        
        [SerializeField, Tooltip("Kapi acik kaldiktan kac saniye sonra sizma gerceklesir?")]
        private float doorOpenInfiltrationDelay = 8.0f;
        
        [SerializeField, Tooltip("Sizma gerceklestiginde yaratin belirecegi kapi onu noktasi.")]
        private Transform infiltrationSpawnPoint;
        
        [SerializeField, Tooltip("Spawn edilecek yaratin prefab'i.")]
        private GameObject creaturePrefab;

        [Header("Ambush Trackers")]
        [SerializeField]
        private DoorAmbushTrigger[] activeAmbushTriggers;

        private Coroutine infiltrationCoroutine;
        private bool isInfiltrating;

        public event System.Action<CreatureController> OnCreatureInfiltrated;

        private void Awake()
        {
            // A second manager destroys its whole GameObject, not just this component, so the
            // first one registered stays as Instance.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        private void Start()
        {
            BindDoorEvents();
        }

        private void OnDestroy()
        {
            UnbindDoorEvents();
        }

        private void BindDoorEvents()
        {
            if (securityDoor == null)
            {
                // If several doors exist, this code does not control which one is picked.
                securityDoor = FindFirstObjectByType<Door>();
            }

            if (securityDoor != null)
            {
                securityDoor.OnDoorStateChanged += HandleDoorStateChanged;
            }
        }

        private void UnbindDoorEvents()
        {
            if (securityDoor != null)
            {
                securityDoor.OnDoorStateChanged -= HandleDoorStateChanged;
            }
        }

        private void HandleDoorStateChanged(bool isOpen)
        {
            if (isOpen)
            {
                // Stopping any running countdown first makes repeated open events restart the full
                // delay instead of stacking spawns. For example, with the default 8 s, opening at
                // t=0 and again at t=5 moves the spawn to t=13.
                if (infiltrationCoroutine != null)
                {
                    StopCoroutine(infiltrationCoroutine);
                }
                infiltrationCoroutine = StartCoroutine(InfiltrationCountdownRoutine());
            }
            else
            {
                if (infiltrationCoroutine != null)
                {
                    StopCoroutine(infiltrationCoroutine);
                    // A null handle marks that no countdown is pending.
                    infiltrationCoroutine = null;
                }
            }
        }

        private IEnumerator InfiltrationCountdownRoutine()
        {
            yield return new WaitForSeconds(doorOpenInfiltrationDelay);

            // The door is checked again after the wait as a guard, since a close event would
            // normally have stopped this routine already.
            if (securityDoor != null && securityDoor.IsOpen)
            {
                TriggerInfiltration();
            }

            infiltrationCoroutine = null;
        }

        /// <summary>
        /// Yaratigi sızdirir ve sahneye fiziksel olarak spawn eder.
        /// </summary>
        public void TriggerInfiltration()
        {
            // Without a prefab or spawn point, nothing is spawned and no error is reported to
            // ErrorManager.
            if (creaturePrefab == null || infiltrationSpawnPoint == null)
            {
                Debug.LogWarning("[ENCOUNTER MANAGER] Eksik prefab veya Infiltration Spawn Point!");
                return;
            }

            GameObject creatureObj = Instantiate(creaturePrefab, infiltrationSpawnPoint.position, infiltrationSpawnPoint.rotation);
            CreatureController controller = creatureObj.GetComponent<CreatureController>();

            Debug.LogError("<color=red><b>[SECURITY BREACH] Kapi acik unutuldu! Yaratin tesise sizdi!</b></color>");

            // Merkezi hata entegrasyonu
            if (ErrorManager.Instance != null)
            {
                ErrorManager.Instance.AddError(1, "Acik kapi nedeniyle tesise yaratin sizdi!");
            }

            if (controller != null)
            {
                // ForceChase puts the creature into chase without waiting for the player to enter
                // its detection radius. It still drops back to idle if the player is farther than
                // 1.5 times that radius.
                controller.ForceChase();
                OnCreatureInfiltrated?.Invoke(controller);
            }
        }

        /// <summary>
        /// Test amacli ilk pusu tetikleyicisini dogrudan atesler.
        /// </summary>
        public void DebugTriggerDirectAmbush()
        {
            // Only the first entry is fired. TriggerAmbush skips that trigger's arming and
            // trigger-once checks.
            if (activeAmbushTriggers != null && activeAmbushTriggers.Length > 0 && activeAmbushTriggers[0] != null)
            {
                activeAmbushTriggers[0].TriggerAmbush();
            }
        }
    }
}

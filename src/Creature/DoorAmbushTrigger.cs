using UnityEngine;
using Project.Core;
using Project.Player;

namespace Project.Creature
{
    /// <summary>
    /// Bodrum kapisi esiginde oyuncuyu bekleyen yaratik pususu trigger'i.
    /// Oyuncu trigger alanina girdiginde yaratigi dogurur ve oyuncunun uzerine saldirtir.
    /// Istenirse yalnizca belirli bir gercek sure ve oyun-ici sure gectikten sonra aktif olur.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class DoorAmbushTrigger : MonoBehaviour
    {
        [Header("Ambush Spawning")]
        [SerializeField, Tooltip("Pusuda bekleyen yaratigin spawn noktasi (genellikle kapi esiginin hemen kosesi).")]
        private Transform ambushSpawnPoint;
        
        [SerializeField, Tooltip("Spawn edilecek yaratin prefab'i.")]
        private GameObject creaturePrefab;
        
        [Header("Trigger Settings")]
        [SerializeField, Tooltip("Tetikleyicinin yalnizca bir kez mi calisacagini belirler.")]
        private bool triggerOnce = true;

        [Header("Ambush Delay & Arming")]
        [SerializeField, Tooltip("Pusunun hemen oyun basinda devreye girmesini engeller.")]
        private bool armOnlyAfterDelay = true;

        [SerializeField, Tooltip("Pusunun kurulmasi icin gecmesi gereken minimum oyun-ici dakika (orn: 90 dk = 23:30).")]
        private float minInGameMinutesBeforeArmed = 90.0f;

        [SerializeField, Tooltip("Pusunun kurulmasi icin sahne basladiktan sonra gecmesi gereken minimum gercek saniye.")]
        private float minRealSecondsBeforeArmed = 60.0f;

        private bool hasTriggered = false;
        private bool isForceArmed = false;
        private Collider triggerCollider;

        public event System.Action<CreatureController> OnAmbushTriggered;

        /// <summary>
        /// Pusunun su anda zarar vermeye hazir olup olmadigini kontrol eden ozellik.
        /// </summary>
        public bool IsArmed
        {
            get
            {
                if (isForceArmed)
                {
                    return true;
                }

                if (!armOnlyAfterDelay)
                {
                    return true;
                }

                // 1: Gercek zaman kontrolu (Sahne basladiktan sonra X saniye gecti mi?)
                if (Time.timeSinceLevelLoad < minRealSecondsBeforeArmed)
                {
                    return false;
                }

                // 2: Oyun ici saat kontrolu (Gereken oyun-ici dakika doldu mu?)
                if (TimeManager.Instance != null && TimeManager.Instance.ElapsedMinutes < minInGameMinutesBeforeArmed)
                {
                    return false;
                }

                return true;
            }
        }

        private void Awake()
        {
            triggerCollider = GetComponent<Collider>();
            // Set in code so the trigger works even if the collider was left as solid in the
            // editor.
            triggerCollider.isTrigger = true;
        }

        private void OnTriggerEnter(Collider other)
        {
            // With triggerOnce turned off, the ambush spawns a new creature on every player entry.
            if (hasTriggered && triggerOnce)
            {
                return;
            }

            if (!IsArmed)
            {
                return;
            }

            // Colliders on child objects count too, so a player whose collider is not tagged still
            // sets off the ambush.
            if (other.CompareTag("Player") || other.GetComponentInParent<PlayerHealth>() != null)
            {
                TriggerAmbush();
            }
        }

        /// <summary>
        /// Pusuyu atesler ve yaratigi spawn eder.
        /// </summary>
        public void TriggerAmbush()
        {
            // The trigger is marked as spent before the references are checked, so a badly
            // configured ambush is used up without spawning anything.
            hasTriggered = true;

            if (creaturePrefab == null || ambushSpawnPoint == null)
            {
                Debug.LogWarning("[DOOR AMBUSH] Eksik prefab veya spawn noktasi!");
                return;
            }

            GameObject creatureObj = Instantiate(creaturePrefab, ambushSpawnPoint.position, ambushSpawnPoint.rotation);
            CreatureController controller = creatureObj.GetComponent<CreatureController>();

            if (controller != null)
            {
                Debug.LogWarning("<color=#ff2222><b>[DOOR AMBUSH] Kapi esigi pususu tetiklendi! Yaratin saldiriyor!</b></color>");
                controller.ForceChase();
                OnAmbushTriggered?.Invoke(controller);
            }
        }

        /// <summary>
        /// Pusuyu manuel olarak zorla devreye sokar.
        /// </summary>
        public void ArmAmbush()
        {
            // Once forced, arming cannot be turned off here; ResetTrigger clears only
            // hasTriggered.
            isForceArmed = true;
            Debug.Log("[DOOR AMBUSH] Kapi esigi pususu kuruldu (Armed).");
        }

        /// <summary>
        /// Tetikleyiciyi manuel olarak resetler.
        /// </summary>
        public void ResetTrigger()
        {
            hasTriggered = false;
        }
    }
}

using UnityEngine;
using Project.Player;

namespace Project.Creature
{
    /// <summary>
    /// Bodrum seviyesinde oyuncuyu avlayan, insan silueti formundaki gece yaratigi.
    /// Oyuncu yaklasana kadar bekler (Idle), algilama alanina girince takip eder (Chase) ve
    /// yaklastiginda darbelerle saldirir (Attack).
    /// Pompali tufekle vurulunca yere yikilir, etkisiz hale gelir (Neutralized)
    /// ve 4 saniye sonra yok edilir.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class CreatureController : MonoBehaviour
    {
        [Header("State")]
        [SerializeField] private CreatureState currentState = CreatureState.Idle;

        [Header("Movement & Detection")]
        [SerializeField] private float moveSpeed = 4.2f;
        [SerializeField] private float rotationSpeed = 8f;
        [SerializeField] private float detectionRadius = 10f;
        
        [Header("Combat Settings")]
        [SerializeField, Tooltip("Saldiri yapabilecegi yakinlik mesafesi.")]
        private float attackDistance = 1.6f;
        
        [SerializeField, Tooltip("Tek vurusluk darbe hasari (Varsayilan 40: 3 vurusta oldurur).")]
        private float damagePerHit = 40f;
        
        [SerializeField, Tooltip("Vuruslar arasi bekleme suresi.")]
        private float attackCooldown = 1.2f;

        // Events
        public event System.Action<CreatureController> OnPlayerDetected;
        public event System.Action<CreatureController> OnAttackLanded;
        public event System.Action<CreatureController> OnNeutralized;
        
        // Herhangi bir yaratik etkisiz hale getirildiginde tetiklenen evrensel olay
        public static event System.Action<CreatureController> OnAnyCreatureNeutralized;

        // Runtime References
        private Transform playerTransform;
        private PlayerHealth playerHealth;
        private float nextAttackTime;
        private Collider creatureCollider;
        
        // Procedural Audio
        private AudioSource audioSource;
        private AudioClip detectGrowlClip;
        private AudioClip attackBiteClip;

        public CreatureState CurrentState => currentState;
        public bool IsNeutralized => currentState == CreatureState.Neutralized;

        /// <summary>
        /// Cache the collider before any Neutralize call can arrive, and build both clips once so
        /// every attack and detection reuses them instead of synthesizing audio per event.
        /// </summary>
        private void Awake()
        {
            creatureCollider = GetComponent<Collider>();
            SetupAudio();
        }

        private void SetupAudio()
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

            // playOnAwake is turned off because all playback goes through PlayOneShot; a reused
            // AudioSource might otherwise start a clip it already had assigned.
            audioSource.playOnAwake = false;
            audioSource.spatialBlend = 0.95f; // %95 uzaysal (hoparlor sesi degil direkt 3D uzaysal alan)
            audioSource.minDistance = 2f;
            audioSource.maxDistance = 16f;

            // Prosedurel olarak vurus tonunu ve korkunc inlemeyi Runtime'da tam kod uzerinden uretiyoruz
            detectGrowlClip = GenerateGrowlClip(isDetect: true);
            attackBiteClip = GenerateGrowlClip(isDetect: false);
        }

        private void Start()
        {
            // Oyuncuyu sahnenin baslangicinda tag ile bulalim
            FindPlayer();
        }

        private void OnDestroy()
        {
            // The clips built in Awake are not freed with the creature, so they are destroyed here.
            if (detectGrowlClip != null) Destroy(detectGrowlClip);
            if (attackBiteClip != null) Destroy(attackBiteClip);
        }

        private void FindPlayer()
        {
            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                playerTransform = playerObj.transform;
                playerHealth = playerObj.GetComponent<PlayerHealth>();
            }
        }

        private void Update()
        {
            // A neutralized creature stays in the scene for 4 seconds before it is destroyed, and
            // this early return keeps it from moving or attacking in that time.
            if (currentState == CreatureState.Neutralized)
            {
                return;
            }

            // If no "Player" tag was found in Start, the search is retried every frame until one
            // appears; no behaviour runs before then.
            if (playerTransform == null)
            {
                FindPlayer();
                return;
            }

            HandleCreatureBehavior();
        }

        private void HandleCreatureBehavior()
        {
            float distToPlayer = Vector3.Distance(transform.position, playerTransform.position);

            switch (currentState)
            {
                case CreatureState.Idle:
                    // Detection is a plain distance check with no line-of-sight test, so walls do
                    // not hide the player.
                    if (distToPlayer <= detectionRadius)
                    {
                        currentState = CreatureState.Chasing;
                        PlayAudio(detectGrowlClip);
                        OnPlayerDetected?.Invoke(this);
                        Debug.Log("<color=#ff8800>[CREATURE] Oyuncuyu fark etti! Saldiriya geciyor.</color>");
                    }
                    break;

                case CreatureState.Chasing:
                    MoveTowardsPlayer();
                    
                    if (distToPlayer <= attackDistance)
                    {
                        currentState = CreatureState.Attacking;
                    }
                    else if (distToPlayer > detectionRadius * 1.5f)
                    {
                        currentState = CreatureState.Idle;
                    }
                    break;

                case CreatureState.Attacking:
                    // The 0.5 margin (attack at 1.6 or less, chase again only past 2.1) stops the
                    // state from toggling when the player stands right at attack range.
                    if (distToPlayer > attackDistance + 0.5f)
                    {
                        currentState = CreatureState.Chasing;
                    }
                    else
                    {
                        RotateTowardsPlayer();
                        
                        // nextAttackTime begins at 0, so the first hit lands the same frame the
                        // creature reaches attack range.
                        if (Time.time >= nextAttackTime)
                        {
                            PerformAttack();
                        }
                    }
                    break;
            }
        }

        private void MoveTowardsPlayer()
        {
            RotateTowardsPlayer();

            // The target keeps the creature's own height, so it walks flat and never climbs or
            // sinks toward the player's y.
            Vector3 moveTarget = new Vector3(playerTransform.position.x, transform.position.y, playerTransform.position.z);
            Vector3 direction = (moveTarget - transform.position).normalized;
            float stepDistance = moveSpeed * Time.deltaTime;

            // Raycast engel kontrolu: Yaratigin cisimlere gomulmesini engeller
            if (Physics.Raycast(transform.position + Vector3.up * 0.5f, direction, out RaycastHit hit, stepDistance + 0.45f))
            {
                if (!hit.collider.isTrigger && !hit.collider.CompareTag("Player") && hit.collider.transform.root != playerTransform)
                {
                    return;
                }
            }

            transform.position = Vector3.MoveTowards(transform.position, moveTarget, stepDistance);
        }

        private void RotateTowardsPlayer()
        {
            Vector3 lookDir = (playerTransform.position - transform.position).normalized;
            lookDir.y = 0f;

            // When the player is straight above or below, lookDir flattens to zero, and
            // LookRotation would log a warning, so rotation is skipped.
            if (lookDir != Vector3.zero)
            {
                Quaternion targetRot = Quaternion.LookRotation(lookDir);
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, rotationSpeed * Time.deltaTime);
            }
        }

        private void PerformAttack()
        {
            // The cooldown is set before the damage check, so a swing at a dead player still uses
            // up the cooldown and plays the sound.
            nextAttackTime = Time.time + attackCooldown;
            PlayAudio(attackBiteClip);
            
            if (playerHealth != null && !playerHealth.IsDead)
            {
                playerHealth.TakeDamage(damagePerHit);
                OnAttackLanded?.Invoke(this);
            }
        }

        /// <summary>
        /// Yaratik pompali tufekle vuruldugunda calisir: yere yikilir ve 4 saniye sonra yok edilir.
        /// </summary>
        public void Neutralize()
        {
            // Calling this twice is allowed: the guard makes sure the tip-over, the events and the
            // Destroy happen only once.
            if (currentState == CreatureState.Neutralized)
            {
                return;
            }

            currentState = CreatureState.Neutralized;

            // Carpismalari kapat
            if (creatureCollider != null)
            {
                // The collider is turned off so more shots or triggers cannot reach the falling
                // body.
                creatureCollider.enabled = false;
            }

            // The static event goes out before the instance event, so global listeners hear about
            // it first.
            OnAnyCreatureNeutralized?.Invoke(this);

            // Yana yikilma (Fall) hareketi:
            transform.Rotate(new Vector3(-90f, 0f, 0f));
            transform.position += Vector3.down * 0.4f;

            Debug.Log("<color=#55ff55>[CREATURE NEUTRALIZED] Yaratik pompali tufekle etkisiz hale getirildi.</color>");
            OnNeutralized?.Invoke(this);

            // 4 saniye sonra yok et
            Destroy(gameObject, 4f);
        }

        /// <summary>
        /// Kodla uzaktan tetiklemelerde (orn: pusu veya sizma spawn aninda) yaratigi aniden
        /// takibe alir ve kizdirir.
        /// </summary>
        public void ForceChase()
        {
            if (currentState != CreatureState.Neutralized)
            {
                currentState = CreatureState.Chasing;
                PlayAudio(detectGrowlClip);
            }
        }

        /// <summary>
        /// Volume is fixed at 0.9 for both clips; loudness with distance comes from the 3D settings
        /// in SetupAudio.
        /// </summary>
        private void PlayAudio(AudioClip clip)
        {
            if (audioSource != null && clip != null)
            {
                audioSource.PlayOneShot(clip, 0.9f);
            }
        }

        /// <summary>
        /// Kod uzerinden dinamik sentezleyen yaratik ukleme / hirildama ses profilleri.
        /// Vurus (Attack) darbesinde kisa ve sert, tetikleme (Detect) aninda ise titrek/hirildama karisimi uretir.
        /// </summary>
        private AudioClip GenerateGrowlClip(bool isDetect)
        {
            int sampleRate = 44100;
            float duration = isDetect ? 0.65f : 0.40f;
            int samples = Mathf.FloorToInt(sampleRate * duration);
            float[] data = new float[samples];
            float phase = 0f;

            for (int i = 0; i < samples; i++)
            {
                // The detect pitch falls from 90 to about 70.5 Hz over the 0.65 s clip.
                float elapsedSeconds = (float)i / sampleRate;

                // 1. Kaba sinusoidal saf dusuk frekans agir titresim
                float freq = isDetect ? 90.0f - (elapsedSeconds * 30.0f) : 160.0f + (Mathf.Sin(elapsedSeconds * 80.0f) * 40.0f);
                // The phase is accumulated sample by sample, so the heard pitch follows freq.
                phase = (phase + 2.0f * Mathf.PI * freq / sampleRate) % (2.0f * Mathf.PI);
                float sine = Mathf.Sin(phase) * (UnityEngine.Random.value * 0.4f + 0.6f);

                // 2. Gurultu karisimi (Hirilti)
                float noise = (UnityEngine.Random.value * 2.0f - 1.0f) * 0.35f;

                // 3. Ses dalga formu zarfi (Sinus bell-curve envelope)
                float envelope = Mathf.Sin(Mathf.PI * (elapsedSeconds / duration));

                // The peak sample magnitude is 0.65 + 0.35*0.35, about 0.77, so the mix stays
                // within the -1..1 range.
                data[i] = (sine * 0.65f + noise * 0.35f) * envelope;
            }

            AudioClip clip = AudioClip.Create(isDetect ? "CreatureGrowl" : "CreatureBite", samples, 1, sampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }
    }
}

/*
 * Runs a scripted five-step sequence as one coroutine. It starts the generator task, waits for the
 * door to open, spawns a chasing creature, and waits until the generator task is no longer active.
 * It then spawns an NPC at the booth and waits for a checkpoint decision before logging the tokens
 * and errors gained since the start. The coroutine and three event handlers share currentStep:
 * each handler moves it on only from its matching step, and the last wait ends when the decision
 * handler sets Completed or Failed. A debug panel shows the step and objective and has a button
 * that starts a run.
 */
using System.Collections;
using UnityEngine;
using Project.Core;
using Project.Tasks;
using Project.Checkpoint;
using Project.NPC;
using Project.Creature;
using Project.Interaction;
using Project.Scientist;
using Project.Data;

namespace Project.Sandbox
{
    /// <summary>
    /// Executes and tracks the full chained end-to-end integration narrative scenario:
    /// [Generator Alert] -> [Door Open] -> [Creature in Corridor] -> [Generator Repaired] -> [Booth Decision]
    /// </summary>
    [DisallowMultipleComponent]
    public class IntegrationScenarioRunner : MonoBehaviour
    {
        /// <summary>
        /// Ordered stages of a run; only the coroutine and the three handlers write it, and
        /// ScenarioCompleted and ScenarioFailed are set only by the checkpoint handler.
        /// </summary>
        public enum IntegrationStep
        {
            Idle,
            Step1_GeneratorAlarm,
            Step2_DoorOpenedLeaving,
            Step3_CreatureAmbush,
            Step4_GeneratorRepaired,
            Step5_BoothInspection,
            ScenarioCompleted,
            ScenarioFailed
        }

        [Header("NPC & Creature Prefabs")]
        [SerializeField] private GameObject skinwalkerNPCPrefab;
        [SerializeField] private ScientistDataSO drArisData;
        [SerializeField] private Transform npcSpawnPoint;

        [Header("Encounter References")]
        [SerializeField] private Door securityDoor;
        [SerializeField] private Transform creatureCorridorSpawnPoint;
        [SerializeField] private GameObject creaturePrefab;

        /// <summary>
        /// Shown in the Inspector; a new run sets the step to Step1 before its first yield, so
        /// nothing else has to reset it.
        /// </summary>
        [Header("Runtime Scenario State")]
        [SerializeField] private IntegrationStep currentStep = IntegrationStep.Idle;
        [SerializeField] private string currentObjective = "Senaryoyu başlatmak için 'Run Integration Scenario' butonuna basın.";
        
        /// <summary>
        /// Handle to the running scenario, so a restart can stop it; set back to null when a run
        /// reaches its report.
        /// </summary>
        private Coroutine activeScenarioCoroutine;
        /// <summary>
        /// Token and error counts read when a run starts and subtracted at its end; a missing
        /// manager counts as zero.
        /// </summary>
        private int startTokens;
        private int startErrors;

        public static IntegrationScenarioRunner Instance { get; private set; }
        public IntegrationStep CurrentStep => currentStep;
        public string CurrentObjective => currentObjective;

        private void Awake()
        {
            // Only the first runner becomes Instance; a later one destroys its whole GameObject,
            // along with any other components on it.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        private void Start()
        {
            // Looks up the door before binding, so that this door's event is the one subscribed.
            if (securityDoor == null)
            {
                securityDoor = FindFirstObjectByType<Door>();
            }
            // A door or manager that is null at this point is never subscribed, so its events
            // never move the step forward.
            BindIntegrationEvents();
        }

        private void OnDestroy()
        {
            // Removes the three handlers, so the door and the managers keep no reference to a
            // destroyed runner.
            UnbindIntegrationEvents();
        }

        private void BindIntegrationEvents()
        {
            if (securityDoor != null)
            {
                securityDoor.OnDoorStateChanged += HandleDoorStateChanged;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskResolved += HandleTaskResolved;
            }

            if (CheckpointManager.Instance != null)
            {
                CheckpointManager.Instance.OnDecisionEvaluated += HandleCheckpointDecision;
            }
        }

        private void UnbindIntegrationEvents()
        {
            if (securityDoor != null)
            {
                securityDoor.OnDoorStateChanged -= HandleDoorStateChanged;
            }

            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.OnTaskResolved -= HandleTaskResolved;
            }

            if (CheckpointManager.Instance != null)
            {
                CheckpointManager.Instance.OnDecisionEvaluated -= HandleCheckpointDecision;
            }
        }

        /// <summary>
        /// Starts the core scenario executor coroutine.
        /// </summary>
        public void StartIntegrationScenario()
        {
            // Starting again stops the previous run first, so two coroutines never write
            // currentStep at once; creatures and NPCs spawned by the old run stay in the scene.
            if (activeScenarioCoroutine != null)
            {
                StopCoroutine(activeScenarioCoroutine);
            }
            // Baselines are read before the coroutine starts, so the final report counts only this
            // run.
            startTokens = EconomyManager.Instance != null ? EconomyManager.Instance.CurrentTokens : 0;
            startErrors = ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0;
            // StartCoroutine runs the body up to its first yield at once, so currentStep is
            // already Step1 when this call returns.
            activeScenarioCoroutine = StartCoroutine(RunFullScenarioRoutine());
        }

        private IEnumerator RunFullScenarioRoutine()
        {
            Debug.Log("<color=#ffff55><b>==================== ENTEGRASYON SENARYOSU BAŞLADI ====================</b></color>");
            
            // ==========================================================
            // ADIM 1: Generator alarmı ve kapıdan çıkma zorunluluğu
            // ==========================================================
            currentStep = IntegrationStep.Step1_GeneratorAlarm;
            currentObjective = "1. Aşama: Jeneratör arızalandı! Ekipman çantasını alıp kulübeden çıkın.";
            Debug.Log($"[ENTEGRASYON] {currentObjective}");

            // Without a TaskManager no generator task is triggered, and the later wait on that
            // task ends at once.
            if (TaskManager.Instance != null)
            {
                TaskManager.Instance.TriggerGeneratorTask();
            }

            // Wait until player opens the door
            while (securityDoor != null && !securityDoor.IsOpen)
            {
                // Polls once per frame, and the loop is skipped when there is no door.
                // HandleDoorStateChanged may already have set step two, and the line after the
                // loop sets it again in any case.
                yield return null;
            }

            // ==========================================================
            // ADIM 2: Kapı açılıp merdivenlere / koridora çıkılması
            // ==========================================================
            currentStep = IntegrationStep.Step2_DoorOpenedLeaving;
            currentObjective = "2. Aşama: Kapı açıldı. Koridorda dikkatli ilerleyin (Kapı açık uyarısı!).";
            Debug.Log($"[ENTEGRASYON] {currentObjective}");
            // WaitForSeconds counts scaled time, so a timeScale of 0 holds this gap open.
            yield return new WaitForSeconds(3.0f);

            // ==========================================================
            // ADIM 3: Koridorda saldıran yaratık ve güvenlikli savunma
            // ==========================================================
            currentStep = IntegrationStep.Step3_CreatureAmbush;
            currentObjective = "3. Aşama: Tehlike! Açık kapıdan sızan yaratık saldırıyor, pompalıyla etkisiz hale getirin!";
            Debug.LogWarning($"<color=red>[ENTEGRASYON] {currentObjective}</color>");

            // The run does not wait on the creature; only the generator task gates the next stage,
            // so the creature need not be defeated.
            SpawnCorridorCreature();

            // Wait until the generator task is no longer active
            currentObjective = "4. Aşama: Yaratığı savuşturun, jeneratör paneline ulaşıp tamir edin.";
            // The objective text moves to its fourth stage while currentStep stays at Step3.
            // Completing the task also lets HandleTaskResolved set Step4, and any other end of the
            // task ends this wait as well, which leaves the step for the line after the loop to
            // set.
            while (TaskManager.Instance != null && TaskManager.Instance.GeneratorTask != null && TaskManager.Instance.GeneratorTask.IsActive)
            {
                yield return null;
            }

            // ==========================================================
            // ADIM 4: Jeneratör onarımı ve iç tetikleme
            // ==========================================================
            currentStep = IntegrationStep.Step4_GeneratorRepaired;
            currentObjective = "5. Aşama: Jeneratör onarıldı. Güvenlik kulübesine dönün ve kapıyı kapatın!";
            Debug.Log($"<color=#55ff55>[ENTEGRASYON] {currentObjective}</color>");
            // Two seconds of scaled time before the booth stage begins.
            yield return new WaitForSeconds(2.0f);

            // ==========================================================
            // ADIM 5: Kabin içeri girilmesi ve şüpheli yaratık kararı
            // ==========================================================
            currentStep = IntegrationStep.Step5_BoothInspection;
            currentObjective = "6. Aşama: Kabinde şüpheli var! UV Dedektörü ve Diyalog hafızasıyla kontrol edip müdahale edin.";
            Debug.LogWarning($"<color=#ffff55>[ENTEGRASYON] {currentObjective}</color>");

            // The scenario only continues past this step through HandleCheckpointDecision changing
            // the step; with nothing spawned or no checkpoint manager no decision can arrive, so
            // the wait is skipped then.
            SpawnSkinwalkerDrAris();

            // Wait until player makes a checkpoint decision
            while (currentStep == IntegrationStep.Step5_BoothInspection && skinwalkerNPCPrefab != null && npcSpawnPoint != null && CheckpointManager.Instance != null)
            {
                // Ends when HandleCheckpointDecision sets Completed or Failed, or when a restart
                // stops the whole coroutine.
                yield return null;
            }

            // ==========================================================
            // RUNTIME RAPORU
            // ==========================================================
            int earnedTokens = (EconomyManager.Instance != null ? EconomyManager.Instance.CurrentTokens : 0) - startTokens;
            // Each value is a difference from its start baseline; for example, 2 errors at the
            // start and 5 now reports +3. A manager gone at the end counts as 0, which can make
            // the result negative.
            int earnedErrors = (ErrorManager.Instance != null ? ErrorManager.Instance.CurrentErrors : 0) - startErrors;

            Debug.Log("<color=#55ff55><b>==================== ENTEGRASYON SENARYOSU BİTTİ ====================</b></color>");
            Debug.Log($"[ENTEGRASYON RAPORU] Kazanılan Token: +{earnedTokens} | Eklenen Hata: +{earnedErrors}");

            // Cleared, so a later start does not try to stop a coroutine that has already
            // finished.
            activeScenarioCoroutine = null;
        }

        // ==========================================================
        // Spawning Utilities
        // ==========================================================
        private void SpawnCorridorCreature()
        {
            // Without a creature prefab no creature is spawned, and the run still moves on to
            // waiting for the repair.
            if (creaturePrefab == null) return;
            // Without a spawn point, the creature appears 4 m along world forward from this
            // runner, with no rotation.
            Vector3 spawnPos = creatureCorridorSpawnPoint != null ? creatureCorridorSpawnPoint.position : transform.position + (Vector3.forward * 4.0f);
            Quaternion spawnRot = creatureCorridorSpawnPoint != null ? creatureCorridorSpawnPoint.rotation : Quaternion.identity;

            GameObject spawnedObj = Instantiate(creaturePrefab, spawnPos, spawnRot);
            CreatureController creature = spawnedObj.GetComponent<CreatureController>();
            if (creature != null)
            {
                // Only a spawned object that carries a CreatureController is told to ForceChase;
                // any other object is left as instantiated.
                creature.ForceChase();
            }
        }

        private void SpawnSkinwalkerDrAris()
        {
            // Both are needed; if either is missing nothing spawns, and the booth loop's own null
            // checks then skip the decision wait.
            if (skinwalkerNPCPrefab == null || npcSpawnPoint == null)
            {
                Debug.LogError("[ENTEGRASYON] Eksik Skinwalker Prefab veya Spawn Point!");
                return;
            }

            GameObject spawned = Instantiate(skinwalkerNPCPrefab, npcSpawnPoint.position, npcSpawnPoint.rotation);
            NPCController npc = spawned.GetComponent<NPCController>();
            ScientistComponent scientist = spawned.GetComponent<ScientistComponent>();

            // Scientist data is applied only when both the component and drArisData exist; the NPC
            // is passed to the checkpoint manager either way.
            if (scientist != null && drArisData != null)
            {
                scientist.Initialize(drArisData);
            }

            // Without a CheckpointManager the NPC spawns but is never assigned; npc is null if the
            // prefab has no NPCController.
            CheckpointManager.Instance?.AssignNPC(npc);
        }

        private void HandleDoorStateChanged(bool isOpen)
        {
            // Acts only during step one; openings at other steps and all closings are ignored.
            if (currentStep == IntegrationStep.Step1_GeneratorAlarm && isOpen)
            {
                currentStep = IntegrationStep.Step2_DoorOpenedLeaving;
            }
        }

        private void HandleTaskResolved(TaskBase task)
        {
            // A failed or cancelled generator task leaves the step alone; only completion during
            // the creature step moves it on.
            if (currentStep == IntegrationStep.Step3_CreatureAmbush && task is GeneratorTask && task.CurrentState == TaskState.Completed)
            {
                currentStep = IntegrationStep.Step4_GeneratorRepaired;
            }
        }

        private void HandleCheckpointDecision(NPCController npc, CheckpointDecisionType decision, bool isCorrect)
        {
            // Decisions outside the booth step are ignored, so only the first decision during that
            // step settles the run.
            if (currentStep == IntegrationStep.Step5_BoothInspection)
            {
                // A generator repair that failed earlier in the run fails the scenario too.
                bool repairFailed = TaskManager.Instance != null && TaskManager.Instance.GeneratorTask != null && TaskManager.Instance.GeneratorTask.CurrentState == TaskState.Failed;
                // Completion needs a correct decision and a generator task that did not fail; a
                // correct decision after a failed repair still gives ScenarioFailed.
                if (isCorrect && !repairFailed)
                {
                    currentStep = IntegrationStep.ScenarioCompleted;
                    currentObjective = "<color=#55ff55>BAŞARILI: Zincirleme senaryo sıfır hata ve ödül ile tamamlandı!</color>";
                }
                else
                {
                    currentStep = IntegrationStep.ScenarioFailed;
                    currentObjective = "<color=#ff5555>BAŞARISIZ: Yanlış karar verildi veya güvenlik ihlali oluştu!</color>";
                }
            }
        }

        private void OnGUI()
        {
            // Drawn only while a DebugController exists and has its debug panels turned on.
            if (DebugController.Instance == null || !DebugController.Instance.ShowDebugPanels) return;

            // Box anchored 322 px from the right edge and 290 px down, 300 by 200 px.
            GUILayout.BeginArea(new Rect(Screen.width - 322f, 290f, 300f, 200f), GUI.skin.box);
            GUILayout.Label("<b>INTEGRATION SCENARIO</b>");
            // Pressing the button during a run restarts it from Step1.
            if (GUILayout.Button("Run Integration Scenario")) StartIntegrationScenario();
            GUILayout.Label($"<b>Step:</b> {currentStep}");
            GUILayout.Label($"<b>Objective:</b> {currentObjective}");
            GUILayout.EndArea();
        }
    }
}

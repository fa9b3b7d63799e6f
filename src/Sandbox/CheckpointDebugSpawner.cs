/*
 * Debug panel for the checkpoint that spawns test visitors at a set point, hands each one to the
 * CheckpointManager, and shows the last verdict that manager reports. All three spawn paths follow
 * one order: check the serialized references, refuse while the booth is busy, instantiate, set
 * identity data, then call AssignNPC. Start finds the manager and subscribes
 * HandleDecisionEvaluated, and OnDestroy unsubscribes from that same reference. The panel's
 * buttons call the public spawn methods.
 */
using UnityEngine;
using Project.Core;
using Project.NPC;
using Project.Checkpoint;
using Project.Data;
using Project.Scientist;

namespace Project.Sandbox
{
    [DisallowMultipleComponent]
    public class CheckpointDebugSpawner : MonoBehaviour
    {
        [Header("Spawn Settings")]
        [Tooltip("Prefab of the base NPC to instantiate.")]
        [SerializeField] private GameObject npcPrefab;
        [Tooltip("Spawn location (usually Waypoint_Exit).")]
        [SerializeField] private Transform spawnPoint;
        [Header("References")]
        [SerializeField] private CheckpointManager checkpointManager;
        
        [Header("Scientist & Skinwalker Prefabs")]
        [SerializeField] private GameObject scientistPrefab;
        [SerializeField] private ScientistDataSO testScientistData;
        [Tooltip("Prefab representing a Skinwalker disguised as a scientist.")]
        [SerializeField] private GameObject skinwalkerPrefab;

        /// <summary>
        /// Starts with a placeholder so the panel has text before any verdict arrives.
        /// HandleDecisionEvaluated overwrites it on every evaluation.
        /// </summary>
        private string lastEvaluationLog = "No decision evaluated yet.";

        private void Start()
        {
            // An Inspector reference wins and the singleton is only a fallback. If both are
            // missing, no handler is subscribed and every spawn method stops at its reference
            // check.
            if (checkpointManager == null)
            {
                checkpointManager = CheckpointManager.Instance;
            }

            if (checkpointManager != null)
            {
                checkpointManager.OnDecisionEvaluated += HandleDecisionEvaluated;
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes from the same manager Start subscribed to, so a destroyed spawner is
            // not left behind as a listener.
            if (checkpointManager != null)
            {
                checkpointManager.OnDecisionEvaluated -= HandleDecisionEvaluated;
            }
        }

        private void HandleDecisionEvaluated(NPCController npc, CheckpointDecisionType decision, bool isCorrect)
        {
            // The color tags are rich text, read both by the console line below and by the
            // GUILayout label in OnGUI.
            string resultText = isCorrect ? "<color=#55ff55>CORRECT DECISION</color>" : "<color=#ff5555>INCORRECT DECISION (SECURITY BREACH)</color>";
            // A null CardData leaves the name blank instead of throwing. The string is kept for
            // the panel until the next evaluation.
            lastEvaluationLog = $"NPC: {npc.CardData?.EmployeeName} | Decision: {decision} | Result: {resultText}";
            Debug.Log("[CHECKPOINT EVALUATION] " + lastEvaluationLog);
        }

        // Called by UI Button to spawn a physical Scientist
        public void SpawnTestScientist()
        {
            // testScientistData is required here because Initialize is fed from it. Any missing
            // piece logs an error and nothing is spawned.
            if (scientistPrefab == null || spawnPoint == null || checkpointManager == null || testScientistData == null)
            {
                Debug.LogError("[CheckpointDebugSpawner] Missing scientist references!");
                return;
            }

            // Only one visitor may be at the booth or walking to it at a time, and none while a
            // decision is still being resolved.
            if (checkpointManager.HasNPCAtBooth || checkpointManager.IsProcessingDecision || checkpointManager.CurrentNPC != null)
            {
                Debug.LogWarning("[CheckpointDebugSpawner] Checkpoint booth is currently occupied!");
                return;
            }

            GameObject scientistObj = Instantiate(scientistPrefab, spawnPoint.position, spawnPoint.rotation);
            ScientistComponent scientist = scientistObj.GetComponent<ScientistComponent>();
            // A prefab without ScientistComponent still spawns and is still assigned, but it never
            // receives the scientist data.
            if (scientist != null)
            {
                scientist.Initialize(testScientistData);
            }

            NPCController npc = scientistObj.GetComponent<NPCController>();
            // Without an NPCController, the new object stays in the scene but is never handed to
            // the manager.
            if (npc != null)
            {
                checkpointManager.AssignNPC(npc);
            }
        }

        // Called by UI Button to spawn a physical Skinwalker
        public void SpawnTestSkinwalker()
        {
            // The disguised variant is checked against the same testScientistData as the real
            // scientist, because both are initialized from it.
            if (skinwalkerPrefab == null || spawnPoint == null || checkpointManager == null || testScientistData == null)
            {
                Debug.LogError("[CheckpointDebugSpawner] Missing Skinwalker references! Assign skinwalkerPrefab in Inspector.");
                return;
            }

            if (checkpointManager.HasNPCAtBooth || checkpointManager.IsProcessingDecision || checkpointManager.CurrentNPC != null)
            {
                Debug.LogWarning("[CheckpointDebugSpawner] Checkpoint booth is currently occupied!");
                return;
            }

            GameObject skinObj = Instantiate(skinwalkerPrefab, spawnPoint.position, spawnPoint.rotation);
            ScientistComponent scientist = skinObj.GetComponent<ScientistComponent>();
            if (scientist != null)
            {
                scientist.Initialize(testScientistData);
            }

            NPCController npc = skinObj.GetComponent<NPCController>();
            if (npc != null)
            {
                checkpointManager.AssignNPC(npc);
            }
        }

        public void SpawnTestNPC(int testCaseIndex)
        {
            if (npcPrefab == null || spawnPoint == null || checkpointManager == null)
            {
                Debug.LogError("[CheckpointDebugSpawner] Missing NPC prefab, spawn point, or CheckpointManager!");
                return;
            }

            if (checkpointManager.HasNPCAtBooth || checkpointManager.IsProcessingDecision || checkpointManager.CurrentNPC != null)
            {
                Debug.LogWarning("[CheckpointDebugSpawner] Checkpoint booth is currently occupied!");
                return;
            }

            GameObject npcObj = Instantiate(npcPrefab, spawnPoint.position, spawnPoint.rotation);
            NPCController npc = npcObj.GetComponent<NPCController>();
            // If the prefab has no NPCController, the clone is left in the scene unassigned and no
            // identity is built.
            if (npc == null) return;

            // Identity is built and applied before AssignNPC, so the manager receives a visitor
            // whose card data is already set.
            IDCardData testData = GenerateTestCaseIdentity(testCaseIndex);
            npc.Initialize(testData);

            checkpointManager.AssignNPC(npc);
        }

        /// <summary>
        /// Maps a test index to fixed card data. Index 0 is the baseline card, 1 keeps its name
        /// with a different ID number, 2 keeps its ID number with a different name, and 3 uses
        /// another department and color. Any other index, such as -1 or 4, gets the placeholder
        /// card.
        /// </summary>
        private IDCardData GenerateTestCaseIdentity(int testCaseIndex)
        {
            switch (testCaseIndex)
            {
                case 0: return new IDCardData("Marcus Vance", "MNT-401", "Maintenance", "Day 1", Color.blue);
                case 1: return new IDCardData("Marcus Vance", "MNT-999", "Maintenance", "Day 1", Color.blue);
                case 2: return new IDCardData("Travis Scott", "MNT-401", "Maintenance", "Day 1", Color.blue);
                case 3: return new IDCardData("Elena Rostova", "LOG-108", "Logistics", "Day 1", Color.red);
                default: return new IDCardData("Unknown Subject", "XXX-000", "Unknown", "Day 1", Color.black);
            }
        }

        private void OnGUI()
        {
            // Draws nothing unless DebugController exists and has debug panels on, so the buttons
            // are hidden otherwise.
            if (DebugController.Instance == null || !DebugController.Instance.ShowDebugPanels) return;

            // Uses a fixed screen rect at x 22, y 190, 300 wide and 260 tall. It ends at y 450,
            // just above the creature panel that starts at y 460.
            GUILayout.BeginArea(new Rect(22f, 190f, 300f, 260f), GUI.skin.box);
            GUILayout.Label("<b>CHECKPOINT TEST SPAWNS</b>");
            // The buttons pass indices 0 to 3, so the default identity is reached only through
            // other callers of SpawnTestNPC.
            if (GUILayout.Button("Spawn Valid NPC (Marcus Vance)")) SpawnTestNPC(0);
            if (GUILayout.Button("Spawn Forged ID No (MNT-999)")) SpawnTestNPC(1);
            if (GUILayout.Button("Spawn Forged Name (Travis Scott)")) SpawnTestNPC(2);
            if (GUILayout.Button("Spawn Logistics NPC (Elena Rostova)")) SpawnTestNPC(3);
            if (GUILayout.Button("Spawn Test Scientist")) SpawnTestScientist();
            if (GUILayout.Button("Spawn Test Skinwalker")) SpawnTestSkinwalker();
            GUILayout.Label($"<b>Last Evaluation:</b> {lastEvaluationLog}");
            GUILayout.EndArea();
        }
    }
}

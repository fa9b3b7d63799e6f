/*
 * Debug panel for creature tests that can spawn a creature set to chase, fire the door ambush, or
 * start a door infiltration, while showing the player's health. Start fills any missing references
 * from the encounter singleton, the first DoorAmbushTrigger in the scene, and the object tagged
 * Player. The buttons then act only through those cached references.
 */
using UnityEngine;
using Project.Core;
using Project.Creature;
using Project.Player;

namespace Project.Sandbox
{
    [DisallowMultipleComponent]
    public class CreatureDebugSpawner : MonoBehaviour
    {
        [Header("Prefabs & Spawn Points")]
        [Tooltip("Doğrudan karşılaşmada spawn edilecek yaratık prefab'ı.")]
        [SerializeField] private GameObject creaturePrefab;
        [Tooltip("Oyuncunun görüş alanında belirecek test doğma noktası.")]
        [SerializeField] private Transform directSpawnPoint;

        [Header("References")]
        [SerializeField] private CreatureEncounterManager encounterManager;
        [SerializeField] private DoorAmbushTrigger ambushTrigger;

        /// <summary>
        /// Looked up once in Start, so a player that appears later is never picked up and the panel
        /// shows N/A.
        /// </summary>
        private PlayerHealth cachedPlayerHealth;

        private void Start()
        {
            if (encounterManager == null)
            {
                encounterManager = CreatureEncounterManager.Instance;
            }
            if (ambushTrigger == null)
            {
                // The search runs only when the Inspector field is empty. With none in the scene,
                // TriggerAmbushTest only logs a warning.
                ambushTrigger = FindFirstObjectByType<DoorAmbushTrigger>();
            }

            GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
            if (playerObj != null)
            {
                cachedPlayerHealth = playerObj.GetComponent<PlayerHealth>();
            }
        }

        public void SpawnDirectEncounter()
        {
            if (creaturePrefab == null)
            {
                Debug.LogError("[CREATURE DEBUG] Creature Prefab referansı eksik!");
                return;
            }

            // Without a spawn point, the creature appears at world position (0, 0, 4) with no
            // rotation.
            Vector3 spawnPos = directSpawnPoint != null ? directSpawnPoint.position : Vector3.forward * 4f;
            Quaternion spawnRot = directSpawnPoint != null ? directSpawnPoint.rotation : Quaternion.identity;

            GameObject creatureObj = Instantiate(creaturePrefab, spawnPos, spawnRot);
            CreatureController controller = creatureObj.GetComponent<CreatureController>();
            if (controller != null)
            {
                // ForceChase runs only if the prefab has a CreatureController, but the log line
                // below is written either way.
                controller.ForceChase();
            }
            Debug.Log("<color=#ff8800>[CREATURE DEBUG] Doğrudan yaratık karşılaşması başlatıldı!</color>");
        }

        public void TriggerAmbushTest()
        {
            if (ambushTrigger != null)
            {
                ambushTrigger.TriggerAmbush();
            }
            else
            {
                Debug.LogWarning("[CREATURE DEBUG] Sahne üzerinde DoorAmbushTrigger bulunamadı!");
            }
        }

        public void TriggerInfiltrationTest()
        {
            if (encounterManager != null)
            {
                encounterManager.TriggerInfiltration();
            }
            else
            {
                Debug.LogWarning("[CREATURE DEBUG] CreatureEncounterManager bulunamadı!");
            }
        }

        private void OnGUI()
        {
            // Hidden unless DebugController exists and has debug panels turned on.
            if (DebugController.Instance == null || !DebugController.Instance.ShowDebugPanels) return;

            // Placed at y 460, below the checkpoint panel, whose area ends at y 450.
            GUILayout.BeginArea(new Rect(22f, 460f, 300f, 150f), GUI.skin.box);
            GUILayout.Label("<b>CREATURE TESTS</b>");
            if (GUILayout.Button("Spawn Direct Encounter")) SpawnDirectEncounter();
            if (GUILayout.Button("Trigger Door Ambush")) TriggerAmbushTest();
            if (GUILayout.Button("Trigger Door Infiltration")) TriggerInfiltrationTest();
            // F0 rounds health to a whole number, so 73.6 shows as 74.
            GUILayout.Label($"<b>Player Health:</b> {(cachedPlayerHealth != null ? cachedPlayerHealth.CurrentHealth.ToString("F0") : "N/A")}");
            GUILayout.EndArea();
        }
    }
}

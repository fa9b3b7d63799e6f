/*
 * Shows the game state, the current day and the clock in a small debug box at the top left while
 * debug panels are enabled. It reads each value from manager references, which fall back to a
 * scene search in Awake.
 */
using UnityEngine;
using Project.Core;

namespace Project.Sandbox
{
    [DisallowMultipleComponent]
    public class SandboxDebugHUD : MonoBehaviour
    {
        [Header("Manager References")]
        [SerializeField] private GameManager gameManager;
        [SerializeField] private DayManager dayManager;
        [SerializeField] private TimeManager timeManager;

        private void Awake()
        {
            // Each missing reference is looked up only once here; a manager that appears later is
            // not picked up, and its line shows N/A.
            if (gameManager == null) gameManager = FindFirstObjectByType<GameManager>();
            if (dayManager == null) dayManager = FindFirstObjectByType<DayManager>();
            if (timeManager == null) timeManager = FindFirstObjectByType<TimeManager>();
        }

        private void OnGUI()
        {
            if (DebugController.Instance == null || !DebugController.Instance.ShowDebugPanels) return;

            GUILayout.BeginArea(new Rect(22f, 70f, 300f, 110f), GUI.skin.box);
            GUILayout.Label("<b>SANDBOX DEBUG HUD</b>");
            GUILayout.Label($"<b>State:</b> {(gameManager != null ? gameManager.CurrentState.ToString() : "N/A")}");
            GUILayout.Label($"<b>Day:</b> {(dayManager != null ? dayManager.CurrentDay.ToString() : "N/A")}");
            GUILayout.Label($"<b>Clock:</b> {(timeManager != null ? timeManager.FormattedTime : "N/A")}");
            GUILayout.EndArea();
        }
    }
}

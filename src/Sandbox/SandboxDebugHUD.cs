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
            // Each reference falls back to the first instance in the scene when not set in the
            // Inspector, and stays null if none exists.
            if (gameManager == null) gameManager = FindFirstObjectByType<GameManager>();
            if (dayManager == null) dayManager = FindFirstObjectByType<DayManager>();
            if (timeManager == null) timeManager = FindFirstObjectByType<TimeManager>();
        }

        private void OnGUI()
        {
        }
    }
}

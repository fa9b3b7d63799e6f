/*
 * Holds the current game state and raises OnGameStateChanged, with the previous and the new state,
 * on each real change. Awake adds a SaveManager and a CampaignManager to this object when the
 * scene lacks them. Start then calls Initialize when autoStartOnPlay is on. Initialize finds a
 * missing TimeManager or DayManager among the children, initializes both with the shift config,
 * subscribes to shift start and end, and starts the first day and shift. Shift events move the
 * state to ShiftActive and ShiftEnded, while pause, resume and game over also stop or restart the
 * TimeManager.
 */
using System;
using UnityEngine;
using Project.Data;
using Project.Save;
using Project.Campaign;

namespace Project.Core
{
    /// <summary>
    /// Central orchestrator and application lifecycle root.
    /// Coordinates TimeManager, DayManager, and global game states.
    /// Acts purely as a state machine and command router; delegates execution to subsystems.
    /// </summary>
    [DisallowMultipleComponent]
    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance { get; private set; }

        [Header("Configuration")]
        [SerializeField] private ShiftConfigSO shiftConfig;

        [Header("Subsystem References")]
        [SerializeField] private DayManager dayManager;
        [SerializeField] private TimeManager timeManager;

        [Header("Runtime Options")]
        [Tooltip("Sandbox testlerinde sahne başlar başlamaz vardiyayı otomatik başlatır.")]
        [SerializeField] private bool autoStartOnPlay = true;

        private GameState currentState;
        /// <summary>
        /// Written only by PauseGame; ResumeGame returns to this state.
        /// </summary>
        private GameState stateBeforePause;

        public event Action<GameState, GameState> OnGameStateChanged;

        public GameState CurrentState => currentState;
        public DayManager DayManager => dayManager;
        public TimeManager TimeManager => timeManager;
        public ShiftConfigSO ShiftConfig => shiftConfig;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            // --- Bootstrap Core Services ---
            if (FindFirstObjectByType<SaveManager>() == null)
            {
                gameObject.AddComponent<SaveManager>();
            }

            if (FindFirstObjectByType<CampaignManager>() == null)
            {
                gameObject.AddComponent<CampaignManager>();
            }
        }

        private void Start()
        {
            if (autoStartOnPlay)
            {
                Initialize();
            }
        }

        private void OnDestroy()
        {
            UnbindEvents();
        }

        public void Initialize()
        {
            // The state is raised before the references are checked, so a failed boot leaves the
            // game in Initializing.
            ChangeState(GameState.Initializing);

            if (timeManager == null)
            {
                timeManager = GetComponentInChildren<TimeManager>();
            }
            if (dayManager == null)
            {
                dayManager = GetComponentInChildren<DayManager>();
            }

            if (timeManager == null || dayManager == null)
            {
                Debug.LogError("[GameManager] TimeManager veya DayManager referansı eksik! Boot durduruldu.");
                return;
            }

            // TimeManager is initialized first because DayManager receives it during its own
            // Initialize.
            timeManager.Initialize(shiftConfig);
            dayManager.Initialize(shiftConfig, timeManager);

            BindEvents();

            // Boot up the first day and shift sequence
            int startDay = (shiftConfig != null) ? shiftConfig.DefaultStartingDay : 1;
            // The start day is 1 when no config is assigned. BindEvents has already run, so a
            // shift-start event raised during StartShift reaches HandleShiftStarted.
            dayManager.StartDay(startDay);
            dayManager.StartShift();
        }

        private void BindEvents()
        {
            // Unsubscribing first means a repeated Initialize does not register the handlers
            // twice.
            UnbindEvents();
            if (dayManager != null)
            {
                dayManager.OnShiftStarted += HandleShiftStarted;
                dayManager.OnShiftEnded += HandleShiftEnded;
            }
        }

        private void UnbindEvents()
        {
            if (dayManager != null)
            {
                dayManager.OnShiftStarted -= HandleShiftStarted;
                dayManager.OnShiftEnded -= HandleShiftEnded;
            }
        }

        public void ChangeState(GameState newState)
        {
            // A request for the current state is ignored, and no event is raised.
            if (currentState == newState) return;

            GameState previous = currentState;
            currentState = newState;

            OnGameStateChanged?.Invoke(previous, newState);
        }

        private void HandleShiftStarted(int day)
        {
            ChangeState(GameState.ShiftActive);
        }

        private void HandleShiftEnded(int day)
        {
            ChangeState(GameState.ShiftEnded);
        }

        // --- PAUSE CONTROL ---

        public void TogglePause()
        {
            // The toggle only acts from Paused or ShiftActive; any other state is left alone.
            if (currentState == GameState.Paused)
            {
                ResumeGame();
            }
            else if (currentState == GameState.ShiftActive)
            {
                PauseGame();
            }
        }

        public void PauseGame()
        {
            if (currentState == GameState.Paused) return;

            // PauseGame can also be called from states other than ShiftActive. ResumeGame then
            // restores that state but restarts time only when the restored state is ShiftActive.
            stateBeforePause = currentState;
            timeManager.PauseTime();
            ChangeState(GameState.Paused);
        }

        public void ResumeGame()
        {
            if (currentState != GameState.Paused) return;

            ChangeState(stateBeforePause);
            if (currentState == GameState.ShiftActive)
            {
                timeManager.ResumeTime();
            }
        }

        public void EndShift()
        {
            if (dayManager != null)
            {
                dayManager.EndCurrentShift();
            }
        }

        public void TriggerGameOver(string reason)
        {
            Debug.LogWarning($"[GameManager] GAME OVER tetiklendi. Sebep: {reason}");
            // Stops time and switches to GameOver without ending the shift through DayManager.
            timeManager.PauseTime();
            ChangeState(GameState.GameOver);
        }
    }
}

/*
 * Runs the guard checkpoint. An NPC handed to AssignNPC walks to the booth, the guard's
 * MakeDecision call is graded against the personnel database and SkinwalkerManager, and the chosen
 * action lets the NPC in, sends it away or neutralizes it. NPCs let inside are hidden and queued
 * with a random in-game exit time, and each frame, once the booth is free, the queue sends at most
 * one of them back to the booth to be judged on the way out. currentNPC and isProcessingDecision
 * are the shared state that keeps to one NPC at the booth and one decision in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Project.NPC;
using Project.Interaction;
using Project.Data;
using Project.Scientist;
using Project.Skinwalker;
using Project.Core;

namespace Project.Checkpoint
{
    /// <summary>
    /// Queue entry for an NPC hidden inside the facility; the exit time is kept on a 24-hour clock
    /// and compared through ToShiftMinutes so times after midnight order correctly.
    /// </summary>
    [Serializable]
    public class InsideNPCRecord
    {
        public NPCController npc;
        public int scheduledExitHour;
        public int scheduledExitMinute;

        public InsideNPCRecord(NPCController npc, int exitHour, int exitMinute)
        {
            this.npc = npc;
            scheduledExitHour = exitHour;
            scheduledExitMinute = exitMinute;
        }
    }

    /// <summary>
    /// Scene singleton: Awake keeps the first instance in Instance and destroys the whole
    /// GameObject of any later copy, including other components on it.
    /// </summary>
    [DisallowMultipleComponent]
    public class CheckpointManager : MonoBehaviour
    {
        public static CheckpointManager Instance { get; private set; }

        [Header("Scene References")]
        [Tooltip("The secure checkpoint access door leading inside the facility.")]
        [SerializeField] private Door securityDoor;
        [Tooltip("Physical ID badge model on the guard desk.")]
        [SerializeField] private IDCardPhysical physicalCard;
        [Tooltip("Authorized personnel database for legitimate identity verification.")]
        [SerializeField] private PersonnelDatabaseSO personnelDatabase;

        [Header("Waypoints")]
        [SerializeField] private Transform boothWaypoint;
        [SerializeField] private Transform insideWaypoint;
        [SerializeField] private Transform exitWaypoint;

        /// <summary>
        /// Seconds the door stays open after Allow, which is also how long isProcessingDecision
        /// stays set and further decisions are refused.
        /// </summary>
        [Header("Timings")]
        [SerializeField] private float doorOpenDuration = 3.5f;

        /// <summary>
        /// The NPC at or walking to the booth; set by AssignNPC or TriggerNPCExitReturn and cleared
        /// only in CleanupCurrentNPC, and while it is set the exit queue releases no one.
        /// </summary>
        private NPCController currentNPC;
        /// <summary>
        /// True from the start of MakeDecision until the chosen action finishes.
        /// </summary>
        private bool isProcessingDecision;

        /// <summary>
        /// Kept in entry order; the queue scan releases the first entry that is due, not the one
        /// with the earliest time.
        /// </summary>
        private List<InsideNPCRecord> insideFacilityNPCs = new List<InsideNPCRecord>();

        // Events
        public event Action<NPCController> OnNPCArrivedAtBooth;
        public event Action<NPCController, CheckpointDecisionType, bool> OnDecisionEvaluated;

        // Properties
        public NPCController CurrentNPC => currentNPC;
        public bool HasNPCAtBooth => currentNPC != null && currentNPC.IsWaitingAtBooth;
        public bool IsProcessingDecision => isProcessingDecision;
        public PersonnelDatabaseSO Database => personnelDatabase;
        public IReadOnlyList<InsideNPCRecord> InsideFacilityNPCs => insideFacilityNPCs;

        public void SetDatabase(PersonnelDatabaseSO database)
        {
            personnelDatabase = database;
        }

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        private void Update()
        {
            CheckInsideNPCExitQueue();
        }

        public void AssignNPC(NPCController npc)
        {
            if (npc == null) return;

            // The arrival handler is subscribed before the walk starts so the arrival event is not
            // missed; CleanupCurrentNPC removes it again.
            currentNPC = npc;

            // Subscribe to booth arrival
            currentNPC.OnArrivedAtBooth += HandleNPCArrivedAtBooth;

            // Start walking toward the checkpoint booth
            currentNPC.MoveToCheckpoint(boothWaypoint);
        }

        /// <summary>
        /// Runs on each arrival, inbound or returning from inside: it shows the NPC's card on the
        /// desk model, reports the visit to ScientistSystem by employee id and name when the NPC
        /// carries scientist data, then raises OnNPCArrivedAtBooth.
        /// </summary>
        private void HandleNPCArrivedAtBooth(NPCController npc)
        {
            // Bind physical ID card to desk model
            if (physicalCard != null && npc.CardData != null)
            {
                physicalCard.SetCardData(npc.CardData);
            }

            // Notify the scientist system of the arrival
            var scientist = npc.GetComponent<ScientistComponent>();
            if (scientist != null && scientist.ScientistData != null && ScientistSystem.Instance != null)
            {
                ScientistSystem.Instance.NotifyScientistArrived(scientist.ScientistData.IdentityData.EmployeeId, scientist.ScientistData.IdentityData.EmployeeName);
            }

            OnNPCArrivedAtBooth?.Invoke(npc);
        }

        public void MakeDecision(CheckpointDecisionType decision)
        {
            // Ignored unless an NPC is waiting at the booth and no earlier decision is still
            // running; a missing database logs an error and leaves the NPC waiting.
            if (currentNPC == null || !currentNPC.IsWaitingAtBooth || isProcessingDecision) return;
            if (personnelDatabase == null)
            {
                Debug.LogError("[CheckpointManager] PersonnelDatabaseSO reference is MISSING!");
                return;
            }

            // Set before grading, so a MakeDecision call from an OnDecisionEvaluated listener is
            // rejected; each action path clears it.
            isProcessingDecision = true;

            // Verify identity via database
            bool isLegitIdentity = false;
            // An NPC with no card data stays not legitimate and is graded as an impostor.
            if (currentNPC.CardData != null)
            {
                isLegitIdentity = personnelDatabase.VerifyCard(currentNPC.CardData, out _);
            }

            bool isSkinwalker = Skinwalker.SkinwalkerManager.Instance != null && Skinwalker.SkinwalkerManager.Instance.IsSkinwalker(currentNPC);

            // Evaluate decision accuracy:
            // - Skinwalker + Shoot or Dismiss = Correct
            // - Legitimate + Allow = Correct
            // - Impostor + Shoot or Dismiss = Correct
            // - Everything else = Incorrect
            bool decisionWasCorrect = EvaluateDecisionAccuracy(decision, isLegitIdentity, isSkinwalker);

            // Raised before the action runs, so listeners still see the NPC as CurrentNPC; for a
            // skinwalker, grading has already notified SkinwalkerManager.
            OnDecisionEvaluated?.Invoke(currentNPC, decision, decisionWasCorrect);

            switch (decision)
            {
                case CheckpointDecisionType.Allow:
                    StartCoroutine(ExecuteAllowRoutine());
                    break;

                case CheckpointDecisionType.Dismiss:
                    ExecuteDismiss();
                    break;

                case CheckpointDecisionType.Shoot:
                    ExecuteShoot();
                    break;
            }
        }

        /// <summary>
        /// Skinwalker status is checked before identity, so a skinwalker carrying a valid card is
        /// still graded as a threat. For a skinwalker this method also reports Allow, Shoot or
        /// Dismiss to SkinwalkerManager, so it must run exactly once per decision. Example: a
        /// verified card, no skinwalker, and Shoot gives false; an unverified card and Dismiss
        /// gives true.
        /// </summary>
        private bool EvaluateDecisionAccuracy(CheckpointDecisionType decision, bool isLegitIdentity, bool isSkinwalker)
        {
            if (isSkinwalker)
            {
                if (decision == CheckpointDecisionType.Allow)
                {
                    Skinwalker.SkinwalkerManager.Instance?.HandleSkinwalkerAllowed(currentNPC);
                    return false;
                }
                if (decision == CheckpointDecisionType.Shoot)
                {
                    Skinwalker.SkinwalkerManager.Instance?.HandleSkinwalkerNeutralized(currentNPC);
                    return true;
                }
                if (decision == CheckpointDecisionType.Dismiss)
                {
                    Skinwalker.SkinwalkerManager.Instance?.HandleSkinwalkerDismissed(currentNPC);
                    return true;
                }
                return false;
            }

            if (isLegitIdentity)
            {
                // Legit personnel: only Allow is correct
                return decision == CheckpointDecisionType.Allow;
            }
            else
            {
                // Impostor: Dismiss or Shoot are correct
                return decision == CheckpointDecisionType.Dismiss || decision == CheckpointDecisionType.Shoot;
            }
        }

        // ── Routines ───────────────────────────────────────────

        private IEnumerator ExecuteAllowRoutine()
        {
            ClearDeskBadge();

            // Captured in locals because CleanupCurrentNPC nulls currentNPC after the wait, while
            // the passage callback may fire at any point.
            NPCController allowedNPC = currentNPC;
            bool wasExitingFacility = allowedNPC != null && allowedNPC.IsExitingFacility;

            // Open security door
            if (securityDoor != null)
            {
                securityDoor.SetDoorState(true);
            }

            if (allowedNPC != null)
            {
                // NPCs on their way out go to the exit waypoint and are not queued again; NPCs
                // going in are hidden and queued only once they reach the inside waypoint.
                if (wasExitingFacility)
                {
                    // Route NPC through outside gate waypoint
                    allowedNPC.AllowExitToOutside(exitWaypoint);
                }
                else
                {
                    // Allow passage into the facility
                    allowedNPC.AllowPassage(insideWaypoint, () => {
                        if (allowedNPC != null)
                        {
                            allowedNPC.gameObject.SetActive(false);
                            RegisterInsideNPCForExit(allowedNPC);
                        }
                    });
                }
            }

            // Wait for doors to open and character to pass through
            yield return new WaitForSeconds(doorOpenDuration);

            // Close security door (auto-close)
            if (securityDoor != null)
            {
                // The door closes after the fixed delay whether or not the NPC has finished
                // walking through; only then is the booth freed.
                securityDoor.SetDoorState(false);
            }

            CleanupCurrentNPC();
            isProcessingDecision = false;
        }

        private void RegisterInsideNPCForExit(NPCController npc)
        {
            if (npc == null) return;

            // Falls back to a scene search when the singleton is unset, and to 22:00 when no
            // TimeManager exists.
            TimeManager tm = TimeManager.Instance != null ? TimeManager.Instance : UnityEngine.Object.FindFirstObjectByType<TimeManager>();
            int curHour = tm != null ? tm.CurrentHour : 22;
            int curMin = tm != null ? tm.CurrentMinute : 0;

            // Add 35-49 minutes in-game passage time
            int randomMinutesToAdd = UnityEngine.Random.Range(35, 50);
            // Random.Range on integers excludes the upper bound, so 35 to 49 minutes are added.
            // Example: entry at 23:40 plus 45 gives minute 85, so the hour becomes (23 + 1) % 24 =
            // 0 and the minute 25, an exit at 00:25.
            int exitMinute = curMin + randomMinutesToAdd;
            int exitHour = curHour;
            if (exitMinute >= 60)
            {
                exitHour = (exitHour + exitMinute / 60) % 24;
                exitMinute = exitMinute % 60;
            }

            insideFacilityNPCs.Add(new InsideNPCRecord(npc, exitHour, exitMinute));
            Debug.Log($"<color=#55ffff>[CHECKPOINT EXIT QUEUE]</color> {npc.CardData?.EmployeeName} tesise giriş yaptı. Çıkış dönüşü planlandı: {exitHour:D2}:{exitMinute:D2}");
        }

        // Minutes since 22:00, so times after midnight sort after the evening ones
        private static int ToShiftMinutes(int hour, int minute)
        {
            // Example: 22:00 maps to 0, 23:30 to 90, 00:25 to 145 and 06:00 to 480, so 00:25
            // counts as later than 23:30 although its hour is smaller.
            return ((hour + 2) % 24) * 60 + minute;
        }

        private void CheckInsideNPCExitQueue()
        {
            if (currentNPC != null || isProcessingDecision || insideFacilityNPCs.Count == 0) return;

            TimeManager tm = TimeManager.Instance != null ? TimeManager.Instance : UnityEngine.Object.FindFirstObjectByType<TimeManager>();
            if (tm == null) return;

            int curH = tm.CurrentHour;
            int curM = tm.CurrentMinute;

            for (int i = 0; i < insideFacilityNPCs.Count; i++)
            {
                var rec = insideFacilityNPCs[i];
                // Removes entries whose NPC object has been destroyed, stepping i back so the
                // entry that shifts into this slot is not skipped.
                if (rec.npc == null)
                {
                    insideFacilityNPCs.RemoveAt(i);
                    i--;
                    continue;
                }

                // Is scheduled time reached?
                bool scheduleReached = false;
                // From 04:00 to 05:59 every remaining NPC counts as due whatever its schedule, so
                // a late exit time still leads to a return before 06:00, one NPC per free booth.
                if (ToShiftMinutes(curH, curM) >= ToShiftMinutes(rec.scheduledExitHour, rec.scheduledExitMinute))
                {
                    scheduleReached = true;
                }
                else if (curH >= 4 && curH < 6)
                {
                    // Facility shift ends at 06:00 - catch-up for all remaining NPCs
                    scheduleReached = true;
                }

                if (scheduleReached)
                {
                    // The entry is removed before the NPC is sent back, and the loop stops so that
                    // the others wait until the booth is free again.
                    insideFacilityNPCs.RemoveAt(i);
                    TriggerNPCExitReturn(rec.npc);
                    break; // Only 1 NPC arrives at checkpoint booth at a time
                }
            }
        }

        /// <summary>
        /// Reuses the booth flow for a departing NPC: it is moved to the inside waypoint while
        /// still inactive, so it does not appear at its old spot, then shown again, subscribed to
        /// the arrival handler and walked back to the booth.
        /// </summary>
        private void TriggerNPCExitReturn(NPCController npc)
        {
            currentNPC = npc;

            // Position NPC at inside waypoint first so they approach from inside
            if (insideWaypoint != null)
            {
                currentNPC.transform.position = insideWaypoint.position;
            }

            currentNPC.gameObject.SetActive(true);
            currentNPC.OnArrivedAtBooth += HandleNPCArrivedAtBooth;
            currentNPC.ReturnToBoothFromInside(boothWaypoint, null);

            Debug.Log($"<color=#ffff55>[CHECKPOINT EXIT]</color> {npc.CardData?.EmployeeName} vardiya çıkışı için kulübe camına geri dönüyor!");
        }

        private void ExecuteDismiss()
        {
            // Unlike Allow, Dismiss frees the booth and clears isProcessingDecision at once, so
            // the next NPC can be assigned while this one is still walking away.
            ClearDeskBadge();

            // Walk back to exit waypoint
            if (currentNPC != null)
            {
                currentNPC.Dismiss(exitWaypoint);
            }

            CleanupCurrentNPC();
            isProcessingDecision = false;
        }

        private void ExecuteShoot()
        {
            // Shoot likewise frees the booth at once after Neutralize is called.
            ClearDeskBadge();

            // Neutralize NPC
            if (currentNPC != null)
            {
                currentNPC.Neutralize();
            }

            CleanupCurrentNPC();
            isProcessingDecision = false;
        }

        private void ClearDeskBadge()
        {
            if (physicalCard != null)
            {
                // Passing null removes the previous NPC's card from the desk model.
                physicalCard.SetCardData(null);
            }
        }

        private void CleanupCurrentNPC()
        {
            if (currentNPC != null)
            {
                // Without this, an NPC later sent back by TriggerNPCExitReturn would be subscribed
                // twice and run HandleNPCArrivedAtBooth twice on arrival.
                currentNPC.OnArrivedAtBooth -= HandleNPCArrivedAtBooth;
                currentNPC = null;
            }
        }
    }
}

using System;
using UnityEngine;
using Project.Data;

namespace Project.NPC
{
    /// <summary>
    /// Manual waypoint-based NPC controller. Iterates from Booth -> Inside -> Exit.
    /// Supports idle wait state at glass booth, pass-through, and shooting override.
    /// </summary>
    [DisallowMultipleComponent]
    public class NPCController : MonoBehaviour
    {
        [Header("Identity Data")]
        [Tooltip("ID card credentials carried and presented by this NPC.")]
        [SerializeField] private IDCardData cardData = new IDCardData();

        [Header("Movement Settings")]
        [SerializeField] private float moveSpeed = 2.5f;
        [SerializeField] private float rotationSpeed = 6f;
        [SerializeField] private float arrivalThreshold = 0.15f;

        [Header("Visual Feedback")]
        [SerializeField] private Renderer badgeRenderer;

        private NPCState currentState;
        private Transform targetWaypoint;
        /// <summary>
        /// One pending arrival callback; a new SetWaypoint replaces it, so an earlier callback is
        /// dropped.
        /// </summary>
        private Action onWaypointReached;

        /// <summary>
        /// Invoked when the NPC reaches the glass booth.
        /// </summary>
        public event Action<NPCController> OnArrivedAtBooth;

        /// <summary>
        /// Invoked when the NPC has fully crossed to the inside exit.
        /// </summary>
        public event Action<NPCController> OnPassedThrough;

        /// <summary>
        /// Invoked when a returning insider has exited to the outside world.
        /// </summary>
        public event Action<NPCController> OnLeftFacility;

        /// <summary>
        /// Invoked when the NPC is shot and neutralized.
        /// </summary>
        public event Action<NPCController> OnNeutralized;

        public NPCState CurrentState => currentState;
        public IDCardData CardData => cardData;
        public bool IsWaitingAtBooth => currentState == NPCState.WaitingAtBooth;

        /// <summary>
        /// True while the NPC is walking toward the outside exit (used to suppress re-arriving at booth).
        /// </summary>
        public bool IsExitingFacility { get; set; } = false;

        private void Awake()
        {
            ApplyBadgeVisual();
        }

        private void Update()
        {
            HandleMovement();
        }

        /// <summary>
        /// Called by generator.
        /// </summary>
        public void Initialize(IDCardData identity)
        {
            cardData = identity;
            ApplyBadgeVisual();
        }

        private void ApplyBadgeVisual()
        {
            if (badgeRenderer != null && cardData != null)
            {
                // .material instantiates a per-renderer material, so each NPC's badge color is
                // independent.
                badgeRenderer.material.color = cardData.PhotoColorPlaceholder;
            }
        }

        private void OnDestroy()
        {
            // The badge's own material copy goes with the NPC.
            if (badgeRenderer != null) Destroy(badgeRenderer.material);
        }

        /// <summary>
        /// Move from Outside -> Glass Booth.
        /// </summary>
        public void MoveToCheckpoint(Transform boothWaypoint)
        {
            currentState = NPCState.MovingToCheckpoint;
            // The arrival callback sets WaitingAtBooth, which stops HandleMovement until a new
            // waypoint is given.
            SetWaypoint(boothWaypoint, () =>
            {
                currentState = NPCState.WaitingAtBooth;
                OnArrivedAtBooth?.Invoke(this);
            });
        }

        /// <summary>
        /// Move from Glass Booth -> Inside Exit.
        /// </summary>
        public void AllowPassage(Transform insideWaypoint, Action onInsideReached = null)
        {
            if (currentState == NPCState.Neutralized)
                return;

            currentState = NPCState.PassingThrough;
            SetWaypoint(insideWaypoint, () =>
            {
                OnPassedThrough?.Invoke(this);
                // With a callback the NPC stays alive for the caller to handle; without one it is
                // destroyed 2 s after arrival.
                if (onInsideReached != null)
                {
                    onInsideReached();
                }
                else
                {
                    Destroy(gameObject, 2f);
                }
            });
        }

        /// <summary>
        /// Reactivates a dormant NPC and moves it from the inside holding pool back to the booth.
        /// </summary>
        public void ReturnToBoothFromInside(Transform boothWaypoint, Action onArrived = null)
        {
            if (currentState == NPCState.Neutralized)
                return;

            // Marked before activation so listeners to OnArrivedAtBooth can tell a returning
            // insider from a new arrival.
            IsExitingFacility = true;
            // Reactivates the object; a deactivated NPC runs no Update and would not move.
            gameObject.SetActive(true);
            currentState = NPCState.MovingToCheckpoint;
            SetWaypoint(boothWaypoint, () =>
            {
                currentState = NPCState.WaitingAtBooth;
                // The caller's callback runs before OnArrivedAtBooth subscribers.
                onArrived?.Invoke();
                OnArrivedAtBooth?.Invoke(this);
            });
        }

        /// <summary>
        /// Move from Glass Booth -> Outside Exit (for returning insiders).
        /// </summary>
        public void AllowExitToOutside(Transform exitWaypoint)
        {
            if (currentState == NPCState.Neutralized)
                return;

            currentState = NPCState.LeavingFacility;
            SetWaypoint(exitWaypoint, () =>
            {
                OnLeftFacility?.Invoke(this);
                Destroy(gameObject, 2f);
            });
        }

        /// <summary>
        /// Move from Glass Booth -> Outside Exit directly (for rejected applicants).
        /// </summary>
        public void Dismiss(Transform exitWaypoint)
        {
            if (currentState == NPCState.Neutralized)
                return;

            currentState = NPCState.LeavingFacility;
            SetWaypoint(exitWaypoint, () =>
            {
                OnLeftFacility?.Invoke(this);
                // Rejected applicants vanish after 1 s, sooner than the 2 s for others.
                Destroy(gameObject, 1f);
            });
        }

        /// <summary>
        /// Called when the player shoots this NPC at the booth.
        /// </summary>
        public void Neutralize()
        {
            // Neutralize has no state guard, so calling it twice rotates, lowers and fires the
            // event again.
            currentState = NPCState.Neutralized;
            // Clearing the waypoint drops movement, but the pending onWaypointReached is left and
            // never invoked.
            targetWaypoint = null;
            
            // Falls over visual
            transform.Rotate(new Vector3(-90f, 0f, 0f));
            transform.position += Vector3.down * 0.5f;
            
            OnNeutralized?.Invoke(this);
            Destroy(gameObject, 5f);
        }

        private void SetWaypoint(Transform waypoint, Action onReached)
        {
            targetWaypoint = waypoint;
            onWaypointReached = onReached;
        }

        private void HandleMovement()
        {
            if (targetWaypoint == null || currentState == NPCState.Neutralized || currentState == NPCState.WaitingAtBooth)
                return;

            // Target height is flattened to the NPC's own y, so movement and rotation stay
            // horizontal.
            Vector3 currentTarget = new Vector3(targetWaypoint.position.x, transform.position.y, targetWaypoint.position.z);
            Vector3 direction = (currentTarget - transform.position).normalized;

            // Arrival within arrivalThreshold (0.15) avoids stalling at exact float positions.
            if (Vector3.Distance(transform.position, currentTarget) > arrivalThreshold)
            {
                // Align face toward waypoint
                if (direction != Vector3.zero)
                {
                    Quaternion targetRot = Quaternion.LookRotation(direction);
                    // Slerp by rotationSpeed * deltaTime is a frame-rate-dependent ease, not a
                    // fixed turn rate.
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, rotationSpeed * Time.deltaTime);
                }

                // Translational walk
                transform.position = Vector3.MoveTowards(transform.position, currentTarget, moveSpeed * Time.deltaTime);
            }
            else
            {
                targetWaypoint = null;
                // The callback is cleared before invoking, so a callback that sets a new waypoint
                // is not wiped out.
                Action completed = onWaypointReached;
                onWaypointReached = null;
                completed?.Invoke();
            }
        }
    }
}

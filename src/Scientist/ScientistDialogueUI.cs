/*
 * Draws an IMGUI intercom panel on every GUI pass while currentScientist is set, so opening and
 * closing come down to setting and clearing that field. OpenDialogue and CloseDialogue lock and
 * release the FirstPersonController found on open. Update closes on Escape or E, but skips once
 * after opening, and LateUpdate clears the close flag. A question button runs AskQuestion, which
 * gets the scientist's answer, hands it to ScientistSystem when one exists, and stores the
 * exchange that OnGUI shows under the buttons.
 */
using UnityEngine;
using Project.Data;
using Project.Player;

namespace Project.Scientist
{
    /// <summary>
    /// Booth intercom overlay for interrogating a scientist waiting at the window.
    /// Each question of the scientist's answer table can be asked; answers are recorded per visit
    /// in the ScientistSystem, and a question already asked on an earlier visit is checked for a
    /// contradiction first. Locks player movement and frees the cursor while open.
    /// </summary>
    [DisallowMultipleComponent]
    public class ScientistDialogueUI : MonoBehaviour
    {
        public static ScientistDialogueUI Instance { get; private set; }
        public static bool IsOpen => Instance != null && Instance.currentScientist != null;
        /// <summary>
        /// Set true only between CloseDialogue and the next LateUpdate.
        /// </summary>
        public static bool JustClosedThisFrame { get; private set; }

        /// <summary>
        /// Non-null exactly while the intercom is open; Update and OnGUI do nothing when it is
        /// null.
        /// </summary>
        private ScientistComponent currentScientist;
        /// <summary>
        /// Kept so CloseDialogue releases the same controller that OpenDialogue locked; if none was
        /// found, both skip the locking.
        /// </summary>
        private FirstPersonController cachedPlayerController;
        private bool openedThisFrame;
        /// <summary>
        /// The exchange shown under the buttons; OnGUI shows it only when the answer is non-empty,
        /// so an empty answer hides the pair.
        /// </summary>
        private string lastQuestion = string.Empty;
        private string lastAnswer = string.Empty;

        private void Awake()
        {
            // A second copy destroys its whole GameObject, not only this component, and the first
            // Instance stays.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        public void OpenDialogue(ScientistComponent scientist)
        {
            // A null scientist, or one without data, leaves any open dialogue as it is. Calling
            // this while already open swaps in the new scientist and clears the shown exchange.
            if (scientist == null || scientist.ScientistData == null) return;

            currentScientist = scientist;
            // Stops the E press that opened the intercom from also closing it in Update.
            openedThisFrame = true;
            lastQuestion = string.Empty;
            lastAnswer = string.Empty;

            // Looked up on each open; with no controller in the scene the panel still opens, but
            // movement and cursor are left untouched.
            cachedPlayerController = FindFirstObjectByType<FirstPersonController>();
            if (cachedPlayerController != null)
            {
                cachedPlayerController.IsMovementLocked = true;
                cachedPlayerController.UnlockCursor();
            }
        }

        public void CloseDialogue()
        {
            // Returns early when not open, so JustClosedThisFrame is raised only by a real close.
            if (currentScientist == null) return;

            currentScientist = null;
            if (cachedPlayerController != null)
            {
                cachedPlayerController.IsMovementLocked = false;
                cachedPlayerController.LockCursor();
            }
            JustClosedThisFrame = true;
        }

        private void Update()
        {
            if (currentScientist == null) return;

            // The skip uses up the first Update after opening, whichever frame that falls in, so
            // the opening key press cannot close the panel.
            if (openedThisFrame)
            {
                openedThisFrame = false;
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.E))
            {
                CloseDialogue();
            }
        }

        private void LateUpdate()
        {
            if (JustClosedThisFrame)
            {
                JustClosedThisFrame = false;
            }
        }

        /// <summary>
        /// Only reached from OnGUI after its null check, so currentScientist is set here. Without a
        /// ScientistSystem the answer is still shown but is neither checked nor recorded.
        /// </summary>
        private void AskQuestion(DialogueQuestionSO question)
        {
            IDCardData identity = currentScientist.ScientistData.IdentityData;
            string answer = currentScientist.AnswerQuestion(question);
            ScientistSystem system = ScientistSystem.Instance;

            if (system != null)
            {
                // Checked before recording, because recording overwrites the earlier visit's
                // answer.
                if (system.IsQuestionFromPreviousEncounter(identity.EmployeeId, question.QuestionId))
                {
                    system.CheckConsistency(identity.EmployeeId, question.QuestionId, answer);
                }
                system.RecordAnswer(identity.EmployeeId, identity.EmployeeName, question, answer);
            }

            lastQuestion = question.QuestionText;
            lastAnswer = answer;
        }

        private void OnGUI()
        {
            if (currentScientist == null) return;

            ScientistDataSO data = currentScientist.ScientistData;
            IDCardData identity = data.IdentityData;
            ScientistSystem system = ScientistSystem.Instance;

            // A fixed 560 by 440 panel centred on the screen: on 1920 by 1080 it starts at x 680,
            // y 320.
            float panelWidth = 560f;
            float panelHeight = 440f;
            Rect panelRect = new Rect((Screen.width - panelWidth) * 0.5f, (Screen.height - panelHeight) * 0.5f, panelWidth, panelHeight);

            // The dark tint applies only to the box; resetting to white keeps the labels and
            // buttons untinted.
            GUI.color = new Color(0.06f, 0.09f, 0.07f, 0.95f);
            GUI.Box(panelRect, string.Empty);
            GUI.color = Color.white;

            // Content is inset 20 px at the sides and 15 px at the top and bottom of the box.
            GUILayout.BeginArea(new Rect(panelRect.x + 20f, panelRect.y + 15f, panelWidth - 40f, panelHeight - 30f));
            GUILayout.Label("<b>OUTPOST 44 // BOOTH INTERCOM</b>");
            GUILayout.Label($"<b>Subject:</b> {identity.EmployeeName}  |  <b>ID:</b> {identity.EmployeeId}");
            GUILayout.Label($"<b>Department:</b> {identity.Department}  |  <b>Specialization:</b> {data.Specialization}");
            GUILayout.Space(8f);

            // Buttons follow the answer table's order. Entries with no question are skipped, and a
            // question may be asked again, since the prefix only marks it.
            foreach (QuestionAnswerPair pair in data.AnswerTable)
            {
                if (pair.Question == null) continue;

                bool askedThisVisit = system != null && system.IsQuestionAskedInCurrentEncounter(identity.EmployeeId, pair.Question.QuestionId);
                if (GUILayout.Button((askedThisVisit ? "[ASKED] " : string.Empty) + pair.Question.QuestionText, GUILayout.Height(30f)))
                {
                    AskQuestion(pair.Question);
                }
            }

            GUILayout.Space(8f);
            if (!string.IsNullOrEmpty(lastAnswer))
            {
                GUILayout.Label($"<b>Q:</b> {lastQuestion}");
                GUILayout.Label($"<b>A:</b> <color=#ffff55>\"{lastAnswer}\"</color>");
            }

            GUILayout.FlexibleSpace();
            if (GUILayout.Button("<b>[E / ESC] End Intercom</b>", GUILayout.Height(32f)))
            {
                // Closing here still lets the method reach EndArea, which keeps the layout calls
                // balanced; the panel is gone from the next pass on.
                CloseDialogue();
            }
            GUILayout.EndArea();
        }
    }
}

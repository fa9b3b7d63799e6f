/*
 * Each test starts a fresh game with Play, which the using statement disposes at the end, and
 * drives it with text commands passed to Do. The checks read the game's singletons and static
 * flags, objects found with Play.Find, the text gathered in play.Screen, and the log text that Do
 * returns. Together the tests follow a guard at the booth: moving and looking, interaction
 * prompts, the door, a visitor's badge on the desk, and a question asked of the same person on two
 * visits.
 */
using Project.Campaign;
using Project.Checkpoint;
using Project.Core;
using Project.Interaction;
using Project.Player;
using Project.Scientist;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BoothTests
    {
        [Fact]
        public void WalkLookAndEscapeFreesTheCursor()
        {
            using var play = new Play();
            Transform player = GameObject.FindGameObjectWithTag("Player").transform;
            Vector3 start = player.position;
            // Holding S for half a second must carry the player more than one unit toward negative
            // z, so this check relies on the facing the scene starts with.
            play.Do("hold S 0.5");
            Assert.True(player.position.z < start.z - 1f);
            float yaw = player.eulerAngles.y;
            play.Do("mouse 20 0");
            // Moving the mouse 20 units must turn the view by 40 degrees. DeltaAngle keeps the
            // wrap at 360 from breaking the check: a yaw going from 350 to 30 still counts as 40.
            // The last argument compares to one decimal place.
            Assert.Equal(40f, Mathf.DeltaAngle(yaw, player.eulerAngles.y), 1);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            play.Do("press Escape");
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
        }

        [Fact]
        public void AimingAtAnInteractableShowsItsPrompt()
        {
            using var play = new Play();
            play.Do("look DebugInteractableCube");
            Assert.True(Play.Find<PlayerInteraction>().HasInteractableTarget);
            Assert.Contains("E - Test Küpü ile Etkileşime Geç", play.Screen);
        }

        [Fact]
        public void TheDoorOpensWithItsSoundAndListenersReact()
        {
            using var play = new Play();
            string output = play.Do("look Security_Door", "press E");
            Assert.True(Play.Find<Door>().IsOpen);
            Assert.Contains("[sound] DoorOpen", output);
            Assert.Contains("[sound] Procedural_DoorMove", output);

            Door door = Play.Find<Door>();
            // With the door's animation time set to zero, the second press is not refused while
            // the door is still moving. The wait and the second press must then close the door and
            // leave it ready for another use.
            Host.SceneBuilder.Set(door, "animationDuration", 0f);
            play.Do("wait 1", "look Security_Door", "press E");
            Assert.False(door.IsOpen);
            Assert.True(door.CanInteract);
        }

        [Fact]
        public void AScheduledVisitorWalksToTheBoothAndLaysHisBadgeOnTheDesk()
        {
            using var play = new Play();
            Assert.Contains("Marcus Vance kontrol noktasına yönlendirildi", play.BootOutput);
            // Four seconds is enough for the first scheduled visitor to get from the gate to the
            // booth and put the badge down.
            play.Do("wait 4");
            Assert.True(CheckpointManager.Instance.HasNPCAtBooth);
            Assert.Equal("Marcus Vance", Play.Find<IDCardPhysical>().CardData.EmployeeName);
        }

        [Fact]
        public void TheBadgeOverlayShowsTheCardAndIsPutDownAgain()
        {
            using var play = new Play();
            play.Do("wait 4", "look Desk_IDCard", "press E");
            Assert.True(IDCardPhysical.IsAnyInspecting);
            foreach (string field in new[] { "Marcus Vance", "MNT-401", "Maintenance", "Day 1" }) Assert.Contains(field, play.Screen);
            play.Do("press E");
            Assert.False(IDCardPhysical.IsAnyInspecting);
            // The absence of this label shows that the badge overlay is no longer drawn, not just
            // that the inspecting flag was cleared.
            Assert.DoesNotContain("STAFF ID NO", play.Screen);
        }

        [Fact]
        public void PuttingTheBadgeDownWithEscapeKeepsTheViewTurning()
        {
            using var play = new Play();
            play.Do("wait 4", "look Desk_IDCard", "press E", "press Escape");
            Transform player = GameObject.FindGameObjectWithTag("Player").transform;
            float yaw = player.eulerAngles.y;
            // The output must not contain that message on the next mouse move, which shows that
            // closing the overlay with Escape gives mouse look back to the player.
            Assert.DoesNotContain("the view does not turn", play.Do("mouse 20 0"));
            Assert.Equal(40f, Mathf.DeltaAngle(yaw, player.eulerAngles.y), 1);
        }

        [Fact]
        public void AnImpostorsAnswerOnALaterVisitIsCountedAsAContradiction()
        {
            using var play = new Play();
            // The first visitor is sent away and the clock skips the rest of the day's arrivals.
            play.Do("wait 4", "look Button_Dismiss", "press E");
            TimeManager.Instance.DebugSetTime(1, 0);
            // The click command picks a button by its caption text. Here it uses the F1 menu to
            // bring in a scientist, then waits for him to arrive and talks to him.
            play.Do("press F1", "click Spawn Test Scientist", "wait 4", "look NPC_Scientist(Clone)", "press E");
            Assert.True(ScientistDialogueUI.IsOpen);
            play.Do("click What are your plans", "wait 0.1");
            Assert.Contains("Fishing at the reservoir with my brother.", play.Screen);
            Assert.Contains("[ASKED] What are your plans", play.Screen);
            // The scientist is sent away and given four seconds to leave, so the dialogue must be
            // closed before the impostor is called.
            play.Do("press Escape", "look Button_Dismiss", "press E", "wait 4");
            Assert.False(ScientistDialogueUI.IsOpen);

            string output = play.Do("click Spawn Test Skinwalker", "wait 4", "look NPC_Skinwalker(Clone)", "press E", "click What are your plans");
            // The impostor is asked the same question the scientist answered on the earlier visit.
            // Exactly one contradiction must be counted for that answer.
            Assert.Equal(1, CampaignManager.Instance.MemoryContradictionsIdentified);
            Assert.Contains("hafiza celiskisi tespit edildi! (SCI-201)", output);
        }
    }
}

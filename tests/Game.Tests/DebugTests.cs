/*
 * Debug tests cover the F1 sandbox panels and their spawn button, the interaction test cube, the
 * layout the facility builder produces around its origin, and the keys of the ending screen. They
 * read state from singletons such as CheckpointManager and GameManager, find built objects by
 * transform name, and check the log and screen after commands. The spawn test depends on the
 * visitor schedule: the booth is cleared before a spawn, and the next scheduled visitor is walking
 * in when a second spawn is refused.
 */
using Project.Campaign;
using Project.Checkpoint;
using Project.Core;
using Project.Level;
using Project.Save;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DebugTests
    {
        [Fact]
        public void F1TogglesTheDebugPanelsAndASpawnButtonBringsAVisitorToTheBooth()
        {
            using var play = new Play();
            // The first scheduled visitor is at the booth after 4 s and is dismissed so the booth
            // is free for the test spawn.
            play.Do("wait 4", "look Button_Dismiss", "press E");
            Assert.DoesNotContain("SANDBOX DEBUG HUD", play.Screen);
            play.Do("press F1");
            foreach (string panel in new[] { "SANDBOX DEBUG HUD", "State: ShiftActive", "CHECKPOINT TEST SPAWNS", "CREATURE TESTS", "Player Health: 100", "FACILITY TASKS", "INTEGRATION SCENARIO" })
            {
                Assert.Contains(panel, play.Screen);
            }
            // The forged-name visitor needs about 4 s to reach the booth.
            play.Do("click Spawn Forged Name", "wait 4");
            Assert.True(CheckpointManager.Instance.HasNPCAtBooth);
            Assert.Equal("Travis Scott", CheckpointManager.Instance.CurrentNPC.CardData.EmployeeName);
            play.Do("look Button_Dismiss", "press E");
            // Dismissing the forged visitor is scored as a correct decision.
            Assert.Contains("Last Evaluation: NPC: Travis Scott | Decision: Dismiss | Result: CORRECT DECISION", play.Screen);

            // The next scheduled visitor is still walking in: a test spawn must wait for him.
            play.Do("wait 1");
            var walkingIn = CheckpointManager.Instance.CurrentNPC;
            Assert.True(walkingIn != null && !CheckpointManager.Instance.HasNPCAtBooth);
            // The spawn is refused while the walking visitor holds CurrentNPC, and Assert.Same
            // confirms the refusal left that same visitor in place.
            Assert.Contains("Checkpoint booth is currently occupied!", play.Do("click Spawn Forged Name"));
            Assert.Same(walkingIn, CheckpointManager.Instance.CurrentNPC);
            // A second F1 hides the panels again.
            play.Do("press F1");
            Assert.DoesNotContain("CHECKPOINT TEST SPAWNS", play.Screen);
        }

        [Fact]
        public void TheTestCubeAnswersTheInteractKeyAndAMouseClick()
        {
            using var play = new Play();
            play.Do("look DebugInteractableCube");
            // A key interaction names the Player as actor, while a mouse click names the cube
            // itself; the message text is matched verbatim.
            Assert.Contains("ile başarıyla etkileşime geçildi! Aktör: Player", play.Do("press E"));
            Assert.Contains("ile başarıyla etkileşime geçildi! Aktör: DebugInteractableCube", play.Do("press Mouse0"));
        }

        [Fact]
        public void TheFacilityIsBuiltAtItsBuildOriginWithFiveBarsACell()
        {
            using var play = new Play();
            // With the builder at (100, 0, 0), the control room floor at (83, 0, -8) lies 17 units
            // toward -X and 8 toward -Z of it.
            Assert.Equal(new Vector3(100f, 0f, 0f), Play.Find<FacilityMapBuilder>().transform.position);
            Transform controlRoomFloor = null, airlockLeft = null, airlockRight = null, airlockSign = null;
            int barsOfCell1 = 0;
            // Each scene transform is checked once; door panels are also matched by parent name,
            // so only the children of Door_Airlock_East count.
            foreach (Transform t in Object.FindObjectsByType<Transform>(FindObjectsSortMode.None))
            {
                if (t.name == "Room_ControlAndSurveillance_Floor") controlRoomFloor = t;
                // Any transform whose name starts with Cell_Bar_1_ is counted, so the cell must
                // hold exactly five of them.
                if (t.name.StartsWith("Cell_Bar_1_")) barsOfCell1++;
                if (t.parent != null && t.parent.name == "Door_Airlock_East" && t.name == "Door_Panel_Left") airlockLeft = t;
                if (t.parent != null && t.parent.name == "Door_Airlock_East" && t.name == "Door_Panel_Right") airlockRight = t;
                if (t.name == "Sign_[1] AIRLOCK DOOR") airlockSign = t;
            }
            Assert.Equal(new Vector3(83f, 0f, -8f), controlRoomFloor.position);
            Assert.Equal(5, barsOfCell1);
            // The east-wall door's panels close the opening along Z.
            Assert.True(airlockLeft.position == new Vector3(98f, 1.3f, 0.55f) && airlockRight.position == new Vector3(98f, 1.3f, -0.55f));

            // Its sign's text has a font and stands in front of the plate.
            Assert.NotNull(airlockSign.GetComponent<TextMesh>().font);
            // The sign's first child must lie more than 0.04 units along the sign's forward axis
            // from the sign.
            Assert.True(Vector3.Dot(airlockSign.GetChild(0).position - airlockSign.position, airlockSign.forward) > 0.04f);
        }

        [Fact]
        public void TheEndingScreenAnswersItsKeys()
        {
            using var play = new Play();
            // A save is made first so the reload key has something to load.
            SaveManager.Instance.SaveGame();
            CampaignManager.Instance.TriggerEnding(CampaignEndingType.KilledInAction);
            Assert.Contains("RELOAD LAST CHECKPOINT", play.Do("wait 0.1", "screen"));
            Assert.Contains("Campaign loaded successfully", play.Do("press Alpha2"));
            Assert.False(CampaignEndingUI.Instance.IsEndingVisible);

            GameManager before = GameManager.Instance;
            CampaignManager.Instance.TriggerEnding(CampaignEndingType.KilledInAction);
            play.Do("press Alpha1", "wait 0.1");
            // Alpha1 restarts: GameManager.Instance is a new object afterwards, with an active
            // shift and the ending hidden.
            Assert.NotSame(before, GameManager.Instance);
            Assert.False(CampaignEndingUI.Instance.IsEndingVisible);
            Assert.Equal(GameState.ShiftActive, GameManager.Instance.CurrentState);
        }
    }
}

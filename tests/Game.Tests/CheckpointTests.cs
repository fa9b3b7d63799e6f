/*
 * These tests check the decisions made at the booth window. Each test starts a fresh Play and
 * waits for a visitor to reach the window. It then presses Allow or Dismiss by looking at the
 * button and pressing E, or uses a tool on the visitor. It checks the NPC's state, the decision
 * and skinwalker counters in CampaignManager, and the tokens in EconomyManager.
 * TimeManager.DebugSetTime moves the clock forward so a later scheduled visitor comes next,
 * without waiting through the arrivals in between.
 */
using Project.Campaign;
using Project.Checkpoint;
using Project.Core;
using Project.Interaction;
using Project.NPC;
using Project.UV;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CheckpointTests
    {
        // The first visitor needs ~3.5 s from the gate to the booth window.
        private const string VisitorArrives = "wait 3.6";

        // Turns the 22:00 visitor away, then skips the other arrivals to the disguised Dr. Halden.
        private static void SkinwalkerAtTheBooth(Play play, string pickup)
        {
            // The tool is picked up first so that it is in hand when the disguised visitor
            // arrives. The first visitor must still be dismissed before the clock can move on.
            play.Do("look " + pickup, "press E", VisitorArrives, "look Button_Dismiss", "press E");
            TimeManager.Instance.DebugSetTime(23, 20);
            play.Do(VisitorArrives);
        }

        [Fact]
        public void TheFirstVisitorArrivesAt2200AndAllowLetsHimInForTokens()
        {
            using var play = new Play();
            Assert.Contains("Saat 22:00 olayı başladı: NPCArrival", play.BootOutput);
            string log = play.Do(VisitorArrives, "look Button_Allow", "press E");
            Assert.Contains("[sound] DoorOpen", log);
            Assert.True(Play.Find<Door>().IsOpen);
            Assert.Equal(NPCState.PassingThrough, Play.Find<NPCController>().CurrentState);
            // A correct admission adds 50 to the starting 150 tokens, which gives the 200 checked
            // here and shown on screen.
            Assert.Equal(200, EconomyManager.Instance.CurrentTokens);
            Assert.Equal(1, CampaignManager.Instance.TotalCorrectDecisions);
            Assert.Contains("+50 CREDITS (TOKENS) RECEIVED", play.Screen);
            Assert.Contains("200 CREDITS", play.Screen);
        }

        /// <summary>
        /// At 22:20 the badge number is not in the day's database, so Dismiss is the correct
        /// choice. At 22:30 the name on the badge does not match the database, so Allow is the
        /// wrong choice.
        /// </summary>
        [Theory]
        [InlineData(22, 20, "Button_Dismiss", true, "Database does not contain personnel with ID: 'MNT-999'")]
        [InlineData(22, 30, "Button_Allow", false, "Name mismatch: Expected 'Elena Rostova', presented 'Travis Scott'")]
        public void ForgedBadgesAreCheckedAgainstTheDayFile(int hour, int minute, string button, bool correct, string verifyLog)
        {
            using var play = new Play();
            play.Do(VisitorArrives, "look Button_Dismiss", "press E");
            Assert.Equal(1, CampaignManager.Instance.TotalWrongDecisions); // a listed visitor turned away
            // A wrong decision pays nothing, so the balance stays at the starting 150.
            Assert.Equal(150, EconomyManager.Instance.CurrentTokens);

            TimeManager.Instance.DebugSetTime(hour, minute);
            play.Do(VisitorArrives);
            NPCController visitor = CheckpointManager.Instance.CurrentNPC;
            string log = play.Do("look " + button, "press E");
            Assert.Contains(verifyLog, log);
            // A correct dismissal turns the visitor back toward the exit, while a wrong admission
            // lets them pass through.
            Assert.Equal(correct ? NPCState.LeavingFacility : NPCState.PassingThrough, visitor.CurrentState);
            Assert.Equal(correct ? 1 : 0, CampaignManager.Instance.TotalCorrectDecisions);
            Assert.Equal(correct ? 200 : 150, EconomyManager.Instance.CurrentTokens);
        }

        /// <summary>
        /// Token totals from the starting 150: letting the skinwalker in pays nothing (150).
        /// Dismissing it pays 50 (200). Shooting it pays the same 50 plus a 100 bonus (300).
        /// </summary>
        [Theory]
        [InlineData("look Button_Allow", "press E", false, 150)]
        [InlineData("look Button_Dismiss", "press E", true, 200)]
        [InlineData("look NPC_Skinwalker(Clone)", "press Mouse0", true, 300)]
        public void ASkinwalkerMustNotBeLetIn(string look, string act, bool correct, int tokens)
        {
            using var play = new Play();
            SkinwalkerAtTheBooth(play, "Pickup_Shotgun");
            // This confirms that the 23:20 arrival is the skinwalker clone before any decision is
            // taken.
            Assert.Equal("NPC_Skinwalker(Clone)", CheckpointManager.Instance.CurrentNPC.name);

            string log = play.Do(look, act);
            Assert.Equal(correct ? 1 : 0, CampaignManager.Instance.TotalCorrectDecisions);
            Assert.Equal(correct ? 1 : 0, CampaignManager.Instance.TotalSkinwalkersStopped);
            Assert.Equal(correct ? 0 : 1, CampaignManager.Instance.TotalSkinwalkersAdmitted);
            Assert.Equal(!correct, log.Contains("[SECURITY BREACH] Skinwalker 'Dr. Elias Halden' has successfully infiltrated"));
            Assert.Equal(tokens, EconomyManager.Instance.CurrentTokens); // a shot mimic also pays the neutralization bonus
        }

        [Fact]
        public void TheUVBeamMakesASkinwalkersTraceReactAndStainsItsBadge()
        {
            using var play = new Play();
            SkinwalkerAtTheBooth(play, "Pickup_UVDetector");
            play.Do("look NPC_Skinwalker(Clone)");

            // The right mouse button is held directly rather than through Do, so the UV beam stays
            // on across the following commands until KeyUp releases it.
            StandIn.KeyDown(KeyCode.Mouse1);
            string log = play.Do("wait 0.2");
            Assert.Contains("[sound] UV_ReactionChirp", log);
            Assert.Contains("UV REACTION: BIOLOGICAL ANOMALY DETECTED", play.Screen);
            // The trace's renderer is switched on only while the beam makes it glow.
            Assert.True(CheckpointManager.Instance.CurrentNPC.GetComponentInChildren<UVTraceComponent>().GetComponent<Renderer>().enabled); // glowing
            play.Do("look Desk_IDCard", "press E");
            Assert.Contains("[UV FLUORESCENCE: BIOLOGICAL RESIDUE VISIBLE ON SURFACE]", play.Screen);
            StandIn.KeyUp(KeyCode.Mouse1);
        }

        [Fact]
        public void AnAdmittedVisitorComesBackToTheBoothAndIsLetOut()
        {
            using var play = new Play();
            play.Do(VisitorArrives, "look Button_Allow", "press E");
            TimeManager.Instance.DebugSetTime(22, 40); // skips the other arrivals
            string log = play.Do("wait 3");
            // If the visitor enters around 22:40, an exit 35 to 49 minutes later falls between
            // 23:15 and 23:29. The pattern accepts 23:10 to 23:39, which leaves some margin.
            Assert.Matches(@"Marcus Vance tesise giriş yaptı\. Çıkış dönüşü planlandı: 23:[1-3]\d", log);

            TimeManager.Instance.DebugSetTime(23, 50); // past any exit time 35-49 minutes later
            log = play.Do("wait 3");
            Assert.Contains("Marcus Vance vardiya çıkışı için kulübe camına geri dönüyor", log);
            NPCController marcus = CheckpointManager.Instance.CurrentNPC;
            Assert.True(marcus.IsExitingFacility && marcus.IsWaitingAtBooth);

            play.Do("look Button_Allow", "press E");
            Assert.Equal(NPCState.LeavingFacility, marcus.CurrentState);
            // Two correct decisions are counted: letting him in and letting him out.
            Assert.Equal(2, CampaignManager.Instance.TotalCorrectDecisions);
            play.Do("wait 6");
            // A Unity object compares equal to null once it has been destroyed, so this checks
            // that the visitor was removed after passing the outside gate.
            Assert.True(marcus == null); // gone through the outside gate
        }
    }
}

/*
 * Progress tests cover pausing, the settings slider and toggle, the shift report, saving and
 * loading through the pause menu and the ending screens, and how the final evaluation picks an
 * ending and grade. They mix command lines with direct calls into TimeManager, DayManager,
 * SaveManager and CampaignManager to reach states quickly. They then check singleton values, scene
 * transforms, printed logs and screen text. Each Play points the persistent data path at a folder
 * of its own, so save files from different tests do not share a folder.
 */
using System.IO;
using Host;
using Project.Campaign;
using Project.Core;
using Project.Data;
using Project.Inventory;
using Project.NPC;
using Project.Player;
using Project.Save;
using Project.Scientist;
using Project.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void EscapePausesTheWorldSettingsToggleAndResumeRestoresTime()
        {
            using var play = new Play();
            play.Do("wait 1", "press Escape");
            Assert.Equal(GameState.Paused, GameManager.Instance.CurrentState);
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("[SYSTEM STANDBY // SHIFT PAUSED]", play.Screen);

            // Positions and the clock are recorded while paused; holding W and waiting 2 s must
            // change none of them.
            Transform visitor = Play.Find<NPCController>().transform;
            Transform player = GameObject.FindGameObjectWithTag("Player").transform;
            Vector3 visitorAt = visitor.position, playerAt = player.position;
            string clock = TimeManager.Instance.FormattedTime;
            play.Do("hold W 1", "wait 2");
            Assert.Equal(visitorAt, visitor.position);
            Assert.Equal(playerAt, player.position);
            Assert.Equal(clock, TimeManager.Instance.FormattedTime);

            // One click turns scanlines off: the box shows empty and the HUD flag reads false, so
            // the option started on.
            play.Do("click AUDIO & CONTROL SETTINGS", "click CRT Monitor Scanlines");
            Assert.Contains("[ ] CRT Monitor Scanlines (Retro Ekran Efekti)", play.Screen);
            Assert.False(PlayerHUD.Instance.EnableRetroScanlines);

            play.Do("click BACK TO PAUSE MENU", "click RESUME SHIFT");
            Assert.Equal(GameState.ShiftActive, GameManager.Instance.CurrentState);
            Assert.Equal(1f, Time.timeScale);
            play.Do("wait 1");
            // One second after resuming, the visitor has moved and the clock has advanced.
            Assert.NotEqual(visitorAt, visitor.position);
            Assert.NotEqual(clock, TimeManager.Instance.FormattedTime);

            // Restarting drops the arrival queued behind the visitor at the booth; the day's plan queues it afresh.
            play.Do("wait 5");
            Assert.Equal(1, ScheduleManager.Instance.QueuedNPCCount);
            play.Do("press Escape", "click RESTART SHIFT");
            Assert.Equal("22:00", TimeManager.Instance.FormattedTime);
            Assert.Equal(1, ScheduleManager.Instance.QueuedNPCCount);
        }

        [Fact]
        public void TheSettingsSlidersSetTheVolumeAndTheLookSensitivity()
        {
            using var play = new Play();
            Transform player = GameObject.FindGameObjectWithTag("Player").transform;
            float yaw = player.eulerAngles.y;
            play.Do("mouse 10 0");
            // The first turn is measured at the default sensitivity; DeltaAngle keeps a wrap past
            // 360 degrees from distorting it.
            float turnBefore = Mathf.DeltaAngle(yaw, player.eulerAngles.y);
            // Slider 2 goes to 5 and slider 1 to 0.5, which the screen shows as sensitivity 5.0
            // and master volume 50%.
            play.Do("press Escape", "click AUDIO & CONTROL SETTINGS", "slide 2 5", "slide 1 0.5");
            Assert.Contains("Master Volume: %50", play.Screen);
            Assert.Contains("Mouse Look Sensitivity: 5.0", play.Screen);
            play.Do("click BACK TO PAUSE MENU", "click RESUME SHIFT");
            yaw = player.eulerAngles.y;
            play.Do("mouse 10 0");
            // The same 10-unit mouse move must now turn further than before.
            Assert.True(Mathf.DeltaAngle(yaw, player.eulerAngles.y) > turnBefore);
        }

        [Fact]
        public void TheShiftReportTalliesTheShiftAndStartsTheNextOne()
        {
            using var play = new Play();
            // Allowing the first visitor is a correct decision, taking the 150 starting tokens to
            // the 200 the report lists.
            play.Do("wait 5", "look Button_Allow", "press E");
            TimeManager.Instance.DebugSetTime(6, 0);
            play.Do("wait 0.1");
            Assert.Equal(GameState.ShiftEnded, GameManager.Instance.CurrentState);
            foreach (string line in new[] { "FACILITY SURVEILLANCE REPORT - DAY 1", "Toplam Kontrol Edilen Personel: 1", "Dogru Kararlar: 1", "Toplam Bakiye: 200 TOKENS", "VARDIYA DERECESI: S (EXEMPLARY)" })
            {
                Assert.Contains(line, play.Screen);
            }

            // Starting the next shift moves to day 2 and removes the report.
            play.Do("click START NEXT SHIFT");
            Assert.Equal(2, GameManager.Instance.DayManager.CurrentDay);
            Assert.Equal(GameState.ShiftActive, GameManager.Instance.CurrentState);
            Assert.Contains("DAY 2  //  22:00", play.Screen);
            Assert.DoesNotContain("FACILITY SURVEILLANCE REPORT", play.Screen);
        }

        [Fact]
        public void ThePauseMenuSavesToDiskAndLoadsItBack()
        {
            using var play = new Play();
            // Saving writes a JSON file under the persistent data path, which Play sets to its
            // temporary folder, and a PlayerPrefs entry.
            play.Do("press Escape", "click SAVE SHIFT");
            Assert.Contains("PROGRESS SAVED TO DISK", play.Screen);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "project_nightwatch_save.json")));
            Assert.True(PlayerPrefs.HasKey("NIGHTWATCH_SAVE_DATA_JSON"));

            // After the save, the allow decision earns 50 tokens and the UV detector is picked up,
            // and loading must undo both.
            play.Do("click RESUME SHIFT", "wait 5", "look Button_Allow", "press E", "look Pickup_UVDetector", "press E");
            Assert.Equal(200, EconomyManager.Instance.CurrentTokens);
            Assert.True(InventoryManager.Instance.HasItem(ItemType.UVDetector));

            play.Do("press Escape", "click LOAD SAVE");
            Assert.Equal(150, EconomyManager.Instance.CurrentTokens);
            Assert.False(InventoryManager.Instance.HasItem(ItemType.UVDetector));
            Assert.Equal("22:00", TimeManager.Instance.FormattedTime);
            Assert.Equal(GameState.ShiftActive, GameManager.Instance.CurrentState);
            Assert.Contains("CAMPAIGN LOADED // DAY 1 RESTORED", play.Screen);
        }

        [Fact]
        public void ReloadingAfterATerminationGivesTheLastGoodSaveAndTakesTheEndingDown()
        {
            using var play = new Play();
            // After a save at one second, 152 s without acting reach the maximum errors and bring
            // up the ending screen.
            play.Do("wait 1", "press Escape", "click SAVE SHIFT", "click RESUME SHIFT", "wait 152");
            Assert.True(ErrorManager.Instance.HasReachedMaxErrors);
            Assert.True(CampaignEndingUI.Instance.IsEndingVisible);
            // The ending's reload button brings back the save, with no errors and an active shift;
            // within the next minute a strike count of 1/3 is printed.
            play.Do("click SON KAYDI YUKLE");
            Assert.False(CampaignEndingUI.Instance.IsEndingVisible);
            Assert.Equal(0, ErrorManager.Instance.CurrentErrors);
            Assert.Equal(GameState.ShiftActive, GameManager.Instance.CurrentState);
            Assert.Contains("Total: 1/3", play.Do("wait 60"));
        }

        [Fact]
        public void ReloadingAfterDeathBringsTheGuardBackAndClearsTheCreature()
        {
            using var play = new Play();
            // Opening the door and waiting 13 s lets the creature kill the player.
            play.Do("wait 1", "press Escape", "click SAVE SHIFT", "click RESUME SHIFT", "look Security_Door", "press E", "wait 13");
            PlayerHealth health = Play.Find<PlayerHealth>();
            Assert.True(health.IsDead);
            // Alpha2 reloads the save; the same PlayerHealth object is alive again at 100%, and no
            // creature remains.
            play.Do("press Alpha2", "wait 0.1");
            Assert.False(health.IsDead);
            Assert.Contains("VITALS // NORMAL (100%)", play.Screen);
            Assert.Null(Play.Find<Project.Creature.CreatureController>());
            // After the reload, opening the door again still leads to a player hit.
            Assert.Contains("[PLAYER HIT]", play.Do("look Security_Door", "press E", "wait 3", "look Security_Door", "press E", "wait 13"));
        }

        [Fact]
        public void ASaveLoadedIntoAFreshSceneRestoresTheCampaign()
        {
            using var play = new Play();
            // Before one save, the campaign is moved to day 2 and given tokens, two upgrades, two
            // errors, two items and a scientist's recorded answer.
            GameManager.Instance.DayManager.AdvanceToNextDay();
            EconomyManager.Instance.AddTokens(200, "test");
            UpgradeManager.Instance.TryPurchase(UpgradeManager.UPGRADE_UV, out _);
            UpgradeManager.Instance.TryPurchase(UpgradeManager.UPGRADE_RIG, out _);
            ErrorManager.Instance.AddError(2);
            play.Do("look Pickup_Shotgun", "press E", "look Pickup_ShotgunAmmo", "press E");
            ScientistSystem.Instance.GetOrCreateState("SCI-201", "Dr. Elias Halden").RecordAnswer("q_family", "My daughter just started university.", 22, 10);
            SaveManager.Instance.SaveGame();

            // Restarting first resets the day and the upgrade tier, so the checks after the load
            // show values that came from the save.
            CampaignManager.Instance.RestartCampaign();
            play.Do("wait 0.1");
            Assert.Equal(1, GameManager.Instance.DayManager.CurrentDay);
            Assert.Equal(0, UpgradeManager.Instance.GetUpgrade(UpgradeManager.UPGRADE_UV).currentTier);

            Assert.True(SaveManager.Instance.LoadGame());
            Assert.Equal(2, GameManager.Instance.DayManager.CurrentDay);
            Assert.Equal(200, EconomyManager.Instance.CurrentTokens);
            Assert.Equal(2, ErrorManager.Instance.CurrentErrors);
            Assert.Equal(1, UpgradeManager.Instance.GetUpgrade(UpgradeManager.UPGRADE_UV).currentTier);
            // UV tier 1 gives the scanner a range of 7.8, compared to three decimal places.
            Assert.Equal(7.8f, Play.Find<PlayerUVScanner>().ScanRange, 3);
            // The second upgrade shows as a fifth slot; the slot-filling test shows four slots at
            // start.
            Assert.Equal(5, InventoryManager.Instance.MaxSlots);
            Assert.True(InventoryManager.Instance.HasItem(ItemType.Shotgun));
            Assert.True(InventoryManager.Instance.HasItem(ItemType.Ammo));
            // Assert.Single fails unless exactly one scientist state was restored, and returns it
            // for the answer check.
            var restored = Assert.Single(ScientistSystem.Instance.ExportRuntimeStates());
            Assert.Equal("My daughter just started university.", restored.GetRecordedEntry("q_family").recordedAnswer);
        }

        [Fact]
        public void TheLastShiftEndsTheCampaignWithItsEndingAndRestartReturnsToDayOne()
        {
            using var play = new Play();
            DayManager days = GameManager.Instance.DayManager;
            // Starting day 3 directly makes this shift the campaign's last.
            days.StartDay(3);
            days.StartShift();
            // The terminal's third key shows the day 3 memos, and E leaves the terminal.
            play.Do("look Security_Terminal", "press E", "press Alpha3");
            Assert.Contains("INCOMING MEMOS [DAY 3]:", play.Screen);
            Assert.Contains("DEFCON-1 MAXIMUM ALERT: FINAL EVALUATION & PURGE CONTINGENCY", play.Screen);
            play.Do("press E");

            // Ending the last shift at 06:00 opens the campaign ending instead of the shift
            // report.
            TimeManager.Instance.DebugSetTime(6, 0);
            play.Do("wait 0.1");
            Assert.True(CampaignEndingUI.Instance.IsEndingVisible);
            Assert.Contains("OUTPOST 44 // CLEARANCE STATUS: CONDITIONAL PROBATION", play.Screen);
            Assert.Contains("Shifts Survived: 3 / 3 Days", play.Screen);
            Assert.Contains("[KAMPANYAYI TAMAMLA // FINAL RAPORU]", play.Screen);

            // Alpha1 on this ending restarts at day 1, and the item and atmosphere managers exist
            // again.
            play.Do("press Alpha1", "wait 0.1");
            Assert.Equal(1, GameManager.Instance.DayManager.CurrentDay);
            Assert.False(CampaignEndingUI.Instance.IsEndingVisible);
            Assert.Contains("DAY 1  //  22:00", play.Screen);
            Assert.True(ItemUsageManager.Instance != null && FacilityAtmosphereManager.Instance != null);
        }

        /// <summary>
        /// Only the row with an admitted skinwalker gives the overrun and F. One error, one wrong
        /// decision and one stopped gives the promotion and A. The other rows stay on probation
        /// with S, B or C.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 0, 0, "CONDITIONAL PROBATION", "S (EXEMPLARY)")]
        [InlineData(1, 1, 1, 0, "EXEMPLARY PROMOTION", "A (COMMENDED)")]
        [InlineData(2, 0, 1, 0, "CONDITIONAL PROBATION", "B (ADEQUATE)")]
        [InlineData(1, 2, 1, 0, "CONDITIONAL PROBATION", "C (PROBATIONARY)")]
        [InlineData(0, 0, 1, 1, "FACILITY OVERRUN", "F (TERMINATED)")]
        public void TheFinalEvaluationPicksTheEndingAndGrade(int errors, int wrongDecisions, int mimicsStopped, int mimicsAdmitted, string ending, string grade)
        {
            using var play = new Play();
            CampaignManager campaign = CampaignManager.Instance;
            // SceneBuilder.Set writes the named campaign fields directly, and AddError adds the
            // errors, so each row reaches its totals without playing through a campaign.
            SceneBuilder.Set(campaign, "totalWrongDecisions", wrongDecisions);
            SceneBuilder.Set(campaign, "totalSkinwalkersStopped", mimicsStopped);
            SceneBuilder.Set(campaign, "totalSkinwalkersAdmitted", mimicsAdmitted);
            ErrorManager.Instance.AddError(errors);

            // The ending is shown by the evaluation call itself, and the screen is read after a
            // 0.1 s wait.
            campaign.EvaluateFinalCampaignEnding();
            play.Do("wait 0.1");
            Assert.Contains(ending, play.Screen);
            Assert.Contains("FINAL SECURITY CLEARANCE RATING: " + grade, play.Screen);
        }
    }
}

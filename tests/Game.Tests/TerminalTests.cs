/*
 * Drives a scene through a Play session by feeding it look, press, click and wait commands, then
 * checks the security terminal through the sound and text lines each command returns and through
 * play.Screen. The tests cover page navigation, the open and close key, the requisition shop with
 * its token charges, upgrade effects and autosave, and that re-applying bought upgrades on a new
 * day or a save load changes nothing. Each test builds its own Play and disposes it through using.
 */
using System.IO;
using System.Linq;
using Project.Core;
using Project.Data;
using Project.Interaction;
using Project.Inventory;
using Project.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TerminalTests
    {
        [Fact]
        public void ETheTerminalBrowsesFilesScheduleAndMemosAndEClosesIt()
        {
            using var play = new Play();
            string opened = play.Do("wait 1", "look Security_Terminal", "press E");
            Assert.True(SecurityTerminal.IsAnyAccessing);
            Assert.Contains("[sound] CRT_KeyBlip", opened);
            Assert.Contains("[ RECORD 1 OF 3 ]", play.Screen);

            // D steps from record 1 of 3 to 2 of 3. Alpha2 and Alpha3 switch pages, and S then
            // moves within the memo page to its second entry.
            play.Do("press D");
            Assert.Contains("[ RECORD 2 OF 3 ]", play.Screen);
            Assert.Contains("ID: LOG-108", play.Screen);

            play.Do("press Alpha2");
            Assert.Contains("22:00 - NPCArrival (NormalPerson) [EXECUTED]", play.Screen);
            Assert.Contains("22:10 - NPCArrival (Scientist) [PENDING]", play.Screen);

            play.Do("press Alpha3", "press S");
            Assert.Contains(">> [2] UV DETECTOR PROTOCOL & FORENSIC EVIDENCE <<", play.Screen);

            play.Do("press Tab");
            Assert.Contains("CURRENT BALANCE: 150 CREDITS (TOKENS)", play.Screen);

            // The same E that opened the terminal also closes it, and the interaction prompt comes
            // back.
            play.Do("press E");
            Assert.False(SecurityTerminal.IsAnyAccessing);
            Assert.DoesNotContain("[ RECORD", play.Screen);
            Assert.Contains("E - Access Security Terminal", play.Screen);
        }

        [Fact]
        public void TheEPressThatOpensTheTerminalDoesNotAlsoCloseIt()
        {
            using var play = new Play();
            play.Do("look Security_Terminal");
            var terminal = Play.Find<SecurityTerminal>();

            // The player's interaction may run before the terminal's Update in the same frame.
            StandIn.KeyDown(KeyCode.E);
            terminal.Interact(GameObject.FindGameObjectWithTag("Player"));
            // One frame runs while E is still held and one after it is released, so the opening
            // press must not be read as a close by the terminal's Update.
            StandIn.Frame();
            StandIn.KeyUp(KeyCode.E);
            StandIn.Frame();

            Assert.True(terminal.IsAccessing);
            // Only a fresh press after the release closes it.
            play.Do("press E");
            Assert.False(terminal.IsAccessing);
        }

        [Fact]
        public void RequisitionsSpendTokensApplyTheUpgradeAndAutosave()
        {
            using var play = new Play();
            play.Do("look Security_Terminal", "press E", "press Alpha4");
            // From the 150-token balance, these two purchases leave 50. The 90 T rig upgrade
            // pressed next is refused and stays at tier 0.
            string bought = play.Do("click REQUISITION [40 T]", "press Keypad3");

            Assert.Equal(50, EconomyManager.Instance.CurrentTokens);
            Assert.True(InventoryManager.Instance.HasItem(ItemType.Ammo));
            var scanner = Play.Find<PlayerUVScanner>();
            // Range and radius are the scanner's values after the tier 1 lens.
            Assert.Equal(7.8f, scanner.ScanRange, 3);
            Assert.Equal(1.1f, scanner.ScanRadius, 3);
            Assert.Contains("[sound] UpgradePurchasedChime", bought);
            Assert.Contains("UV Detector Collimator Lens [TIER 1/3]", play.Screen);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "project_nightwatch_save.json")));

            play.Do("press Keypad2");
            Assert.Contains("PURCHASE REJECTED: Insufficient Tokens (Need 90 T).", play.Screen);
            Assert.Equal(0, UpgradeManager.Instance.GetUpgrade(UpgradeManager.UPGRADE_RIG).currentTier);
            play.Do("press E");

            // The three pickups fill the free slots, so the ammo delivery has nowhere to go. The
            // balance staying at 50 shows that a refused purchase charges nothing.
            play.Do("look Pickup_UVDetector", "press E", "look Pickup_Shotgun", "press E", "look Pickup_FoodRations", "press E");
            play.Do("look Security_Terminal", "press E", "press Alpha4", "press Keypad4");
            Assert.Contains("PURCHASE REJECTED: No free inventory slot for delivery.", play.Screen);
            Assert.Equal(50, EconomyManager.Instance.CurrentTokens);
        }

        [Fact]
        public void ReapplyingOnShiftStartAndLoadNeitherGrowsTheRigNorRedeliversAmmo()
        {
            using var play = new Play();
            // Keypad2 buys the rig and Keypad4 delivers ammo, which sets the baseline of 5 slots
            // and one ammo slot.
            play.Do("look Security_Terminal", "press E", "press Alpha4", "press Keypad2", "press Keypad4", "press E");
            Assert.Equal(5, InventoryManager.Instance.MaxSlots);
            Assert.Equal(1, AmmoHeld());

            // A new day and then a load both re-apply owned upgrades. The counts must stay at 5
            // and 1, so re-applying must neither add slots again nor hand out another delivery.
            GameManager.Instance.DayManager.AdvanceToNextDay();
            play.Do("wait 0.1");
            Assert.Equal(2, GameManager.Instance.DayManager.CurrentDay);
            Assert.Equal(5, InventoryManager.Instance.MaxSlots);
            Assert.Equal(1, AmmoHeld());

            Assert.Contains("Campaign loaded successfully", play.Do("press Escape", "click LOAD SAVE"));
            Assert.Equal(5, InventoryManager.Instance.MaxSlots);
            Assert.Equal(1, AmmoHeld());
        }

        /// <summary>
        /// Counts slots that hold ammo, not stack sizes, so a second delivery placed in its own
        /// slot would read 2.
        /// </summary>
        private static int AmmoHeld() =>
            InventoryManager.Instance.Slots.Count(s => !s.IsEmpty && s.ItemData.ItemType == ItemType.Ammo);
    }
}

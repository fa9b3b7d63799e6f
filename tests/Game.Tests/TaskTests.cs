/*
 * Task tests cover the timed feeding and generator tasks, with their payouts, lights, sounds and
 * strikes, and how inventory slots fill and empty. TimeManager.DebugSetTime jumps the clock to a
 * task's start or past its deadline, and command lines then carry out or skip the task. Named
 * looks up a component by object name and returns null if none matches. SourceOf finds the audio
 * source holding a named clip and throws if none does.
 */
using System.Linq;
using Project.Core;
using Project.Data;
using Project.Inventory;
using Project.Tasks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TaskTests
    {
        private static T Named<T>(string name) where T : Component =>
            Object.FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault(c => c.name == name);

        private static AudioSource SourceOf(string clip) =>
            Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).First(s => s.clip != null && s.clip.name == clip);

        [Fact]
        public void FoodAtTheCellSlotCompletesTheFeedingTaskAndPays()
        {
            using var play = new Play();
            play.Do("look Pickup_FoodRations", "press E");
            // Setting 23:00 activates the feeding task with a 00:00 deadline.
            TimeManager.Instance.DebugSetTime(23, 0);
            FeedingTask feeding = TaskManager.Instance.FeedingTask;
            Assert.True(feeding.IsActive);
            Assert.Equal("00:00", feeding.FormattedDeadline);

            // Depositing food completes the task and pays 35, taking 150 to 185;
            // FoodRationsInCrate then reads 2.
            string log = play.Do("look Cell_FeedingSlot", "press E");
            Assert.Contains("[sound] HatchDeposit", log);
            Assert.Equal(TaskState.Completed, feeding.CurrentState);
            Assert.Equal(185, EconomyManager.Instance.CurrentTokens);
            Assert.Equal(2, ItemUsageManager.Instance.FoodRationsInCrate);
            Assert.Contains("+35 CREDITS (TOKENS) RECEIVED", play.Screen);
        }

        [Fact]
        public void AGeneratorFailureDimsTheLightsUntilTheRepairKitFixesIt()
        {
            using var play = new Play();
            play.Do("look Pickup_RepairKit", "press E");
            // At 23:45 the generator fails: the ceiling light goes off, and the emergency and
            // strobe lights come on.
            TimeManager.Instance.DebugSetTime(23, 45);
            string log = play.Do("wait 1");
            Assert.Contains("[sound] Procedural_GeneratorAlarm", log);
            Assert.False(Named<Light>("Booth_CeilingLight_A").enabled);
            Assert.True(Named<Light>("Booth_EmergencyLight").enabled);
            Assert.True(Named<Light>("Facility_EmergencyStrobeLight").enabled);

            // The repair kit at the panel finishes within 1.2 s, pays 35 and restores the ceiling
            // light to full white with the emergency lights off.
            log = play.Do("look Generator_Panel", "press E", "wait 1.2");
            Assert.Contains("[sound] GeneratorRepair", log);
            Assert.Equal(TaskState.Completed, TaskManager.Instance.GeneratorTask.CurrentState);
            Assert.Equal(185, EconomyManager.Instance.CurrentTokens);
            Light ceiling = Named<Light>("Booth_CeilingLight_A");
            Assert.True(ceiling.enabled && ceiling.intensity == 1f && ceiling.color == Color.white);
            Assert.False(Named<Light>("Booth_EmergencyLight").enabled);
            Assert.False(Named<Light>("Facility_EmergencyStrobeLight").enabled);
        }

        [Fact]
        public void MissedDeadlinesAndAnInfiltrationFillTheStrikesAndEndTheShift()
        {
            using var play = new Play();
            // Each start time is set in turn so both tasks become active before the clock jumps
            // past both deadlines.
            TimeManager.Instance.DebugSetTime(23, 0);
            TimeManager.Instance.DebugSetTime(23, 45);
            TimeManager.Instance.DebugSetTime(0, 30); // both deadlines passed
            string log = play.Do("wait 0.1");
            Assert.Equal(TaskState.Failed, TaskManager.Instance.FeedingTask.CurrentState);
            Assert.Equal(TaskState.Failed, TaskManager.Instance.GeneratorTask.CurrentState);
            Assert.Equal(2, ErrorManager.Instance.CurrentErrors);
            Assert.Contains("[sound] WarningBuzzer", log);
            // Two failures give strike 2 of 3 with the buzzer and violation light, but the shift
            // goes on.
            Assert.Contains("SECURITY PROTOCOL VIOLATION // STRIKE 2 OF 3", play.Screen);
            Assert.True(Named<Light>("Booth_SecurityViolationLight").enabled);
            Assert.Equal(GameState.ShiftActive, GameManager.Instance.CurrentState);

            // Leaving the door open 8.4 s adds the third strike, which ends the shift with the
            // siren and the overrun ending.
            log = play.Do("look Security_Door", "press E", "wait 8.4");
            Assert.Equal(3, ErrorManager.Instance.CurrentErrors);
            Assert.Contains("[sound] AlarmSiren", log);
            Assert.Equal(GameState.ShiftEnded, GameManager.Instance.CurrentState);
            Assert.Contains("CRITICAL BREACH // MAXIMUM STRIKE CAPACITY EXCEEDED // LOCKDOWN", play.Screen);
            Assert.Contains("OUTPOST 44 // CRITICAL FAILURE: FACILITY OVERRUN", play.Screen);
        }

        [Fact]
        public void ItemsFillTheFirstFreeSlotAndCanBeSelectedAndDropped()
        {
            using var play = new Play();
            // Four pickups fill the four starting slots in pickup order.
            play.Do("look Pickup_UVDetector", "press E", "look Pickup_Shotgun", "press E",
                "look Pickup_ShotgunAmmo", "press E", "look Pickup_FoodRations", "press E");
            Assert.Equal(new[] { ItemType.UVDetector, ItemType.Shotgun, ItemType.Ammo, ItemType.Food },
                InventoryManager.Instance.Slots.Select(s => s.ItemData.ItemType));
            play.Do("look Pickup_RepairKit", "press E");
            // The fifth pickup is refused while every slot is full.
            Assert.False(InventoryManager.Instance.HasItem(ItemType.GeneratorTool)); // no free slot

            // Alpha3 selects the third slot (Ammo), and scrolling 0.1 moves one up to the second
            // (Shotgun).
            play.Do("press Alpha3", "scroll 0.1"); // slot 3, then one up
            Assert.Contains("EQUIPPED: SHOTGUN", play.Screen);
            Assert.NotNull(Named<Transform>("HeldVisual_Shotgun"));
            // G drops the held shotgun: index 1 empties and a Dropped_Shotgun object appears.
            play.Do("press G", "wait 1");
            Assert.True(InventoryManager.Instance.Slots[1].IsEmpty);
            Assert.NotNull(Named<Transform>("Dropped_Shotgun"));

            play.Do("look Pickup_RepairKit", "press E");
            // The repair kit goes into index 1, the first free slot, not after the last item.
            Assert.Equal(ItemType.GeneratorTool, InventoryManager.Instance.Slots[1].ItemData.ItemType);
        }

        [Fact]
        public void TheDroneLoopsFromBootAndTheGeneratorAlarmSoundsUntilTheTaskResolves()
        {
            using var play = new Play();
            // BootOutput holds everything printed while Play started, so the hum must begin at
            // boot.
            Assert.Contains("[sound] Procedural_AmbientHum", play.BootOutput);
            TimeManager.Instance.DebugSetTime(23, 45);
            Assert.Contains("[sound] Procedural_GeneratorAlarm", play.Do("wait 4"));
            Assert.True(SourceOf("Procedural_AmbientHum").isPlaying);
            Assert.True(SourceOf("Procedural_GeneratorAlarm").isPlaying);

            TimeManager.Instance.DebugSetTime(0, 30); // the repair deadline passes
            // Passing the repair deadline fails the task with its sound and stops the alarm.
            Assert.Contains("[sound] Procedural_TaskFail", play.Do("wait 0.1"));
            Assert.False(SourceOf("Procedural_GeneratorAlarm").isPlaying);
        }
    }
}

/*
 * Combat tests start a fresh Play for each fact and drive it through command lines. They check the
 * shotgun, the open-door breach, a creature's bites and the player's recovery through singleton
 * values, scene objects and the printed log. Play.Do returns only what its own lines printed, so a
 * log assertion sees one step's output unless the test joins several. Several facts reuse the
 * shared door sequence to bring a creature in before acting on it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Project.Campaign;
using Project.Core;
using Project.Creature;
using Project.Inventory;
using Project.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CombatTests
    {
        // The door is left open 8 s before a creature slips in.
        private static readonly string[] OpenDoorTooLong = { "look Security_Door", "press E", "wait 8.4" };

        [Fact]
        public void AShotgunHitNeutralizesACreatureWithShakeAndHitStop()
        {
            using var play = new Play();
            play.Do("look Pickup_Shotgun", "press E");
            play.Do(OpenDoorTooLong);
            // The shared door sequence is what brings Creature_Stalker(Clone) into the scene, so
            // this Find comes after it.
            CreatureController creature = Play.Find<CreatureController>();

            string log = play.Do("look Creature_Stalker(Clone)", "press Mouse0");
            Assert.Contains("[sound] Procedural_ShotgunFire", log);
            Assert.True(creature.IsNeutralized);
            // The gun is picked up holding two shells, since the reload test empties it in two
            // shots, so one shot leaves 1.
            Assert.Equal(1, ItemUsageManager.Instance.CurrentShotgunAmmo);
            // A fresh play starts at 150 tokens, as the save-and-load test shows, so the play ends
            // 100 above that here.
            Assert.Equal(250, EconomyManager.Instance.CurrentTokens);
            Assert.True(CameraShake.Instance.CurrentTrauma > 0.4f);
            // The time scale is compared exactly: the hit-stop holds it at 0.05 right after the
            // shot, and a 0.1 s wait brings it back to exactly 1.
            Assert.Equal(0.05f, Time.timeScale); // hit-stop
            play.Do("wait 0.1");
            Assert.Equal(1f, Time.timeScale);

            // A shot just before the terminal takes the view: the shake dies out back at the rest pose.
            Transform view = Camera.main.transform;
            play.Do("wait 1", "look Security_Terminal");
            // The reference pose is taken after a second has passed and while facing the terminal,
            // so the later check needs only the shake to have decayed; Unity's quaternion ==
            // compares with a small tolerance.
            Quaternion rest = view.localRotation;
            play.Do("press Mouse0", "press E", "wait 1");
            Assert.True(Play.Find<Project.Interaction.SecurityTerminal>().IsAccessing);
            Assert.True(rest == view.localRotation);
        }

        [Fact]
        public void ReloadTakesAnAmmoItemAndAnEmptyGunClicks()
        {
            using var play = new Play();
            play.Do("look Pickup_Shotgun", "press E", "look Pickup_ShotgunAmmo", "press E");
            // Two shots empty the gun, so the third Mouse0 press only plays the empty click and
            // fires nothing.
            play.Do("press Mouse0", "press Mouse0");
            string log = play.Do("press Mouse0");
            Assert.Contains("[sound] Shotgun_EmptyClick", log);
            Assert.DoesNotContain("Procedural_ShotgunFire", log);

            // Reloading consumes the Ammo item from the inventory and refills the gun to 2.
            log = play.Do("press R");
            Assert.Contains("[sound] Shotgun_Reload", log);
            Assert.Equal(2, ItemUsageManager.Instance.CurrentShotgunAmmo);
            Assert.False(InventoryManager.Instance.HasItem(Project.Data.ItemType.Ammo));

            play.Do("press Mouse0");
            // With the Ammo item gone, a second reload fails and the count stays at the 1 left
            // after the previous shot.
            Assert.Contains("[RELOAD FAILED]", play.Do("press R"));
            Assert.Equal(1, ItemUsageManager.Instance.CurrentShotgunAmmo);
        }

        [Fact]
        public void ACreatureGetsInThroughAnOpenDoorAndBitesThePlayerToDeath()
        {
            using var play = new Play();
            // Only the door sequence runs here, with no shotgun picked up, so nothing stops the
            // creature.
            string log = play.Do(OpenDoorTooLong);
            Assert.Contains("[SECURITY BREACH] Kapi acik unutuldu!", log);
            Assert.Equal(1, ErrorManager.Instance.CurrentErrors);
            Assert.Equal(CreatureState.Chasing, Play.Find<CreatureController>().CurrentState);

            // Five seconds of chase are enough for a bite and death; the game then goes to
            // GameOver and shows the killed-in-action screen.
            log = play.Do("wait 5");
            Assert.Contains("[sound] CreatureBite", log);
            PlayerHealth health = Play.Find<PlayerHealth>();
            Assert.True(health.IsDead);
            Assert.Contains("[sound] Procedural_PlayerDeath", log);
            Assert.Equal(GameState.GameOver, GameManager.Instance.CurrentState);
            Assert.Contains("OUTPOST 44 // CASUALTY LOG: KILLED IN ACTION", play.Screen);
        }

        [Fact]
        public void TheDoorwayAmbushBitesAndThePlayerHealsWithOneHitSoundPerBite()
        {
            using var play = new Play();
            play.Do("look Pickup_Shotgun", "press E");
            Play.Find<DoorAmbushTrigger>().ArmAmbush(); // instead of the hour and a half it waits to arm
            // Walking forward for 1.2 s carries the player into the armed trigger, which prints
            // the ambush message.
            string log = play.Do("look Doorway_AmbushTrigger", "hold W 1.2");
            Assert.Contains("[DOOR AMBUSH] Kapi esigi pususu tetiklendi!", log);

            PlayerHealth health = Play.Find<PlayerHealth>();
            // From here on the log is joined with += so the final regex counts hit sounds over the
            // whole encounter.
            log += play.Do("wait 1.4");
            // After 1.4 s the bites have left 20 of 100 health, which must raise the heartbeat
            // loop above 0.3 volume and show the critical vitals line.
            Assert.Equal(20f, health.CurrentHealth);
            // First throws if no source holds the heartbeat clip, which fails the test instead of
            // giving null.
            AudioSource heartbeat = Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).First(s => s.clip != null && s.clip.name == "Procedural_Heartbeat");
            Assert.True(heartbeat.volume > 0.3f);
            Assert.Contains("VITALS // CRITICAL (20%)", play.Screen);

            // Shooting the creature ends the bites; within 7 s health climbs back to exactly 100
            // and the heartbeat goes silent.
            log += play.Do("look Creature_Stalker(Clone)", "press Mouse0", "wait 7");
            Assert.Equal(100f, health.CurrentHealth);
            Assert.Equal(0f, heartbeat.volume);
            // Exactly two hit sounds in the whole log means each bite plays one, and none land
            // after the shot.
            Assert.Equal(2, Regex.Matches(log, @"\[sound\] Procedural_PlayerHit").Count);
        }
    }
}

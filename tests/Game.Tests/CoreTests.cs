/*
 * Core tests check that a fresh play reaches an active first shift with the clock running, and
 * that the clock alone ends the shift at 06:00 and opens the day's report.
 */
using Project.Core;
using Xunit;

namespace Game.Tests
{
    public class CoreTests
    {
        [Fact]
        public void BootReachesTheFirstShiftWithTheClockRunning()
        {
            using var play = new Play();
            Assert.Equal(GameState.ShiftActive, GameManager.Instance.CurrentState);
            Assert.True(TimeManager.Instance.IsRunning);
            play.Do("wait 0.1");
            Assert.Contains("DAY 1  //  22:00", play.Screen);
        }

        [Fact]
        public void TheClockEndsTheShiftAndOpensTheReport()
        {
            using var play = new Play();
            play.Do("wait 5");
            // Five real seconds moved the clock from 22:00 to 22:10, so game time runs at two
            // minutes per real second.
            Assert.Equal("22:10", TimeManager.Instance.FormattedTime);
            TimeManager.Instance.DebugSetTime(5, 50);
            // From 05:50, ten game minutes (five real seconds) remain: after 4.5 s the shift is
            // still active, and the further 0.6 s crosses 06:00.
            play.Do("wait 4.5");
            Assert.Equal(GameState.ShiftActive, GameManager.Instance.CurrentState);
            play.Do("wait 0.6");
            Assert.Equal("06:00", TimeManager.Instance.FormattedTime);
            Assert.Equal(GameState.ShiftEnded, GameManager.Instance.CurrentState);
            Assert.Contains("FACILITY SURVEILLANCE REPORT - DAY 1", play.Screen);
        }
    }
}

/*
 * Simon's jobs run through the game frame by frame (start, a won round by arrow keys and mouse, a
 * wrong lens, pause and resume, quit), then its turn rules on Simon with made-up time.
 */
using System.Linq;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.MultiTouch.Simon;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SimonTests
{
    /// <summary>
    /// Tests that drive the whole game frame by frame. Each Shown entry is a click that Simon
    /// cancelled, meaning one of its own demonstration steps, so Shown.Count adds up the steps of
    /// every round shown so far.
    /// </summary>
    public class SimonJobTests
    {
        [Fact]
        public void SpaceStartsAndRepeatingByKeysAndMouseWinsRounds()
        {
            using (SimonRun run = new SimonRun())
            {
                run.Press(Keys.Space);
                Assert.True(run.Simon.GameInProgress);
                // Waits up to three seconds for the first step of round one.
                Assert.True(run.RunUntil(() => run.Shown.Count == 1, 3));

                run.Press(run.Shown[0].KeyBinding);
                // Repeating round one makes Simon show round two's two steps, so the count goes
                // from 1 to 3. Round two starts with round one's step.
                Assert.True(run.RunUntil(() => run.Shown.Count == 3, 4));
                Assert.Same(run.Shown[0], run.Shown[1]);

                run.Click(run.Shown[1]);
                run.Click(run.Shown[2]);
                // Round three adds three more steps, so the count reaches 1 + 2 + 3 = 6. Its first
                // two steps, Shown[3] and Shown[4], must repeat round two's steps, Shown[1] and
                // Shown[2].
                Assert.True(run.RunUntil(() => run.Shown.Count == 6, 5));
                Assert.Equal(run.Shown.Skip(1).Take(2), run.Shown.Skip(3).Take(2));
                Assert.True(run.Simon.GameInProgress);
            }
        }

        [Fact]
        public void AWrongLensLoses()
        {
            using (SimonRun run = new SimonRun())
            {
                run.Press(Keys.Space);
                Assert.True(run.RunUntil(() => run.Shown.Count == 1, 3));

                run.Press(run.Lenses.First(lense => lense != run.Shown[0]).KeyBinding);
                // Any lens other than the one shown ends the game at once.
                Assert.False(run.Simon.GameInProgress);
            }
        }

        [Fact]
        public void PauseStopsTheTurnAndResumeGoesOn()
        {
            using (SimonRun run = new SimonRun())
            {
                run.Press(Keys.Space);
                Assert.True(run.RunUntil(() => run.Shown.Count == 1, 3));

                run.Press(Keys.Escape);
                Assert.IsAssignableFrom<MenuScreen>(run.Screens.Last());
                // Runs 3.5 seconds of frames while paused. That is more than the three seconds a
                // press is given, so the game only survives if the pause stops the turn clock.
                run.RunUntil(() => false, 3.5);
                // A wrong lens clicked while paused is ignored.
                run.Click(run.Lenses.First(lense => lense != run.Shown[0]));
                Assert.True(run.Simon.GameInProgress);

                run.Press(Keys.Enter);
                Assert.True(run.RunUntil(() => !run.Screens.OfType<MenuScreen>().Any(), 3));
                run.Press(run.Shown[0].KeyBinding);
                // After resuming, repeating round one still works, and round two's two steps are
                // shown.
                Assert.True(run.RunUntil(() => run.Shown.Count == 3, 4));
            }
        }

        [Fact]
        public void QuitAsksThenExits()
        {
            using (SimonRun run = new SimonRun())
            {
                bool exited = false;
                run.Game.Exiting += (sender, e) => exited = true;

                run.Press(Keys.Escape);
                run.Press(Keys.Down);
                // From the pause menu, Down then Enter picks the second entry, which opens a
                // confirmation box instead of exiting.
                run.Press(Keys.Enter);
                Assert.IsType<MessageBoxScreen>(run.Screens.Last());
                Assert.False(exited);

                run.Press(Keys.Enter);
                Assert.True(exited);
            }
        }
        [Fact]
        public void VideoModesTakeTheGameAwayAndTheOtherModesKeepIt()
        {
            using (SimonRun run = new SimonRun())
            {
                FtirSurfaceComponent surface = (FtirSurfaceComponent)run.Game.Services.GetService(typeof(FtirSurfaceComponent));
                // The surface starts in point tracking. The sixth V press wraps back to it, so
                // every mode is visited once.
                Assert.Equal(FtirSurfaceComponent.DisplayModes.ShowPointTracking, surface.DisplayMode);
                string shown = "";
                for (int press = 0; press < 6; press++)
                {
                    run.Press(Keys.V);
                    shown += run.Screens.OfType<GameplayScreen>().Any() ? "G" : "-";
                }
                // Normal, then the three video modes, then hit-test and point tracking.
                Assert.Equal("G---GG", shown);

                Simon simon = run.Game.Components.OfType<Simon>().Single();
                run.Press(Keys.Space);
                // After a full cycle of modes, Space must still start a game.
                Assert.True(simon.GameInProgress);
            }
        }
    }

    /// <summary>
    /// Tests that update Simon alone on made-up time, 0.1 second per Advance step, without drawing.
    /// </summary>
    public class SimonTurnTests
    {
        [Fact]
        public void PressesDuringSimonsTurnDoNotCount()
        {
            using (SimonRun run = new SimonRun())
            {
                run.Simon.StartGame();
                // At 0.5 seconds Simon has not yet shown its first step, so this click falls in
                // Simon's turn. WatchRound clears Shown before watching, so the cancelled press is
                // not taken as a step.
                run.Advance(0.5);
                Lense first = run.Lenses[0];
                first.PerformClick();
                Lense[] shown = run.WatchRound(1).ToArray();

                Assert.True(run.Simon.GameInProgress);
                shown[0].PerformClick();
                // Round two begins with the same lens as round one, so the early click neither
                // counted nor lost.
                Assert.Same(shown[0], run.WatchRound(2)[0]);
            }
        }

        [Fact]
        public void EachPressHasThreeSeconds()
        {
            using (SimonRun run = new SimonRun())
            {
                run.Simon.StartGame();
                run.WatchRound(1)[0].PerformClick();
                Lense[] shown = run.WatchRound(2).ToArray();

                // The three seconds restart with each press: the second press is due 2.5 + 2.5 = 5
                // seconds after round two, yet the game is still going.
                run.Advance(2.5);
                shown[0].PerformClick();
                run.Advance(2.5);
                Assert.True(run.Simon.GameInProgress);
                // 3.1 seconds after the last press the turn has run out.
                run.Advance(0.6);
                Assert.False(run.Simon.GameInProgress);
            }
        }

        [Fact]
        public void SixStepsEarnARewardPauseAndThirtySixWin()
        {
            using (SimonRun run = new SimonRun())
            {
                run.Simon.StartGame();
                for (int length = 1; length <= 36; length++)
                {
                    double roundStart = run.Clock;
                    Lense[] shown = run.WatchRound(length).ToArray();
                    Assert.Equal(length, shown.Length);
                    // After the rounds of 6, 12, ... steps the reward adds half a second.
                    double startDelay = (length > 1 && (length - 1) % 6 == 0) ? 1.5 : 1.0;
                    // The 0.4 second margin allows for ShownAt being read on 0.1-second ticks.
                    Assert.InRange(run.ShownAt[0] - roundStart, startDelay, startDelay + 0.4);

                    Assert.True(run.Simon.GameInProgress);
                    foreach (Lense lense in shown)
                    {
                        lense.PerformClick();
                    }
                }
                // Repeating the 36-step round ends the game as a win.
                Assert.False(run.Simon.GameInProgress);
            }
        }
    }
}

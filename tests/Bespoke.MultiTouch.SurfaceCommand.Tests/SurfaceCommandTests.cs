/*
 * SurfaceCommand's jobs run through the game frame by frame (select by click, move in formation,
 * waypoints, a patrol, deselect, by the mouse, keys and touches of the camera stand-in), then the
 * rules they rest on: picking, a unit's movement, the camera keys, pause, and the display modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.MultiTouch.SurfaceCommand;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SurfaceCommandTests
{
    /// <summary>
    /// Each test drives a SurfaceCommandRun with clicks, key presses or timed touch phases, then
    /// checks the selection and the units' movement once the frames have run.
    /// </summary>
    public class SurfaceCommandJobTests
    {
        /// <summary>
        /// The two ground targets used by the job tests lie on one row at the same depth, 600 apart
        /// on X.
        /// </summary>
        private static readonly Vector3 P1 = new Vector3(-300, 0, -1900);
        private static readonly Vector3 P2 = new Vector3(300, 0, -1900);

        /// <summary>
        /// Projects a ground point to the window position that a click or touch has to hit to land
        /// on it.
        /// </summary>
        private static Vector2 At(Vector3 world)
        {
            return SurfaceCommandRun.ScreenOf(world);
        }

        /// <summary>
        /// Within a pixel of the window, or within a camera pixel (3.2 window pixels) for touches.
        /// </summary>
        private static bool Near(DynamicActor unit, Vector3 point)
        {
            // The distance is measured in world units, not pixels: a unit under 60 from the point
            // counts as being there.
            return Vector3.Distance(unit.Position, point) < 60;
        }

        /// <summary>
        /// Both checks have to pass: the selection holds no queued waypoints, and no dynamic actor
        /// in the scene is still en route.
        /// </summary>
        private static bool Stopped(SurfaceCommandRun run)
        {
            return run.Selection.WaypointCount == 0 && SceneManager.DynamicActors.Cast<DynamicActor>().All(unit => !unit.IsEnRoute);
        }

        [Fact]
        public void ClickingAUnitSelectsItAndClickingGroundSendsItThere()
        {
            using (SurfaceCommandRun run = new SurfaceCommandRun())
            {
                Assert.True(SoundManager.IsInitialized);
                run.Click(SurfaceCommandRun.ScreenOf("Charlie"));
                // The selection's text lists each selected name followed by a space, so a single
                // unit reads "Charlie ".
                Assert.Equal("Charlie ", run.Selection.ToString());

                // A click on a button (Formation: now Line) is the button's alone.
                run.Click(SurfaceCommandRun.ButtonCentre(4));
                // Charlie staying put shows that the click on button 4 was not also taken as a
                // ground order.
                Assert.False(run.Unit("Charlie").IsEnRoute);

                run.Click(At(P2));
                Assert.True(run.Unit("Charlie").IsEnRoute);
                // RunUntil steps frames until the predicate holds or the time limit runs out, and
                // reports which happened; here it waits for the move to end.
                Assert.True(run.RunUntil(() => Stopped(run), 10));
                // A lone unit ends within 20 of the clicked point itself, with no formation
                // offset.
                Assert.InRange(Vector3.Distance(run.Unit("Charlie").Position, P2), 0, 20);
            }
        }

        [Fact]
        public void HoldingSelectAddsTouchedUnitsThatMoveInCircleOrLineFormation()
        {
            // A single phase of 20 holds three touches at once: the Select button plus both units,
            // so both units are added while the button is down.
            Phase select = new Phase(20, SurfaceCommandRun.ButtonCentre(0), SurfaceCommandRun.ScreenOf("Alpha"), SurfaceCommandRun.ScreenOf("Bravo"));
            using (SurfaceCommandRun run = new SurfaceCommandRun(select))
            {
                Assert.True(run.RunUntil(() => run.Selection.ActorCount == 2, 10));
                Assert.True(run.RunUntil(() => run.Touches == 0, 5));
                // The next frame sees no touch on the Select button and leaves Select mode.
                run.RunUntil(() => false, 0.2);
                DynamicActor alpha = run.Unit("Alpha");
                DynamicActor bravo = run.Unit("Bravo");

                // The pair is sent to P1 in the formation in force at this point, which the
                // assertions below treat as the circle.
                run.Click(At(P1));
                Assert.True(run.RunUntil(() => Stopped(run), 10));
                // The two units end 300 apart (299 to 301), with their midpoint within 25 of P1,
                // so the formation is centred on the click.
                Assert.InRange(Vector3.Distance(alpha.Position, bravo.Position), 299, 301);
                Assert.InRange(Vector3.Distance((alpha.Position + bravo.Position) / 2, P1), 0, 25);

                // B is expected to switch the selection to Line formation.
                run.Press(Keys.B);
                Assert.Equal(DynamicActorGroup.Formations.Line, run.Selection.Formation);
                Vector3 from = (alpha.Position + bravo.Position) / 2;
                Vector3 to = new Vector3(-300, 0, -1000);
                run.Click(At(to));
                Assert.True(run.RunUntil(() => Stopped(run), 10));
                Vector3 line = bravo.Position - alpha.Position;
                Assert.InRange(line.Length(), 299, 301);
                // A dot product near zero between the pair's line and the direction of travel
                // means the line stands across the path. The 0.05 bound allows about 3 degrees
                // either side of a right angle.
                Assert.InRange(Vector3.Dot(Vector3.Normalize(line), Vector3.Normalize(to - from)), -0.05f, 0.05f);
            }
        }

        [Fact]
        public void HoldingWaypointQueuesPointsTheSelectionVisitsInTurn()
        {
            Vector2 waypoint = SurfaceCommandRun.ButtonCentre(2);
            // The phases are: touch Charlie to select him, then a gap with no touches, then the
            // Waypoint button held with P1, then held with P2, each for 15.
            using (SurfaceCommandRun run = new SurfaceCommandRun(new Phase(15, SurfaceCommandRun.ScreenOf("Charlie")), new Phase(5),
                new Phase(15, waypoint, At(P1)), new Phase(15, waypoint, At(P2))))
            {
                DynamicActor charlie = run.Unit("Charlie");
                bool visitedFirst = false;
                int mostQueued = 0;
                // The predicate doubles as a probe that runs each frame. The first clause records
                // the largest queue seen and is always true. visitedFirst latches once Charlie has
                // been near P1, so the run ends only after he has passed P1, stands at P2 and
                // everything has stopped.
                Assert.True(run.RunUntil(() => (mostQueued = Math.Max(mostQueued, run.Selection.WaypointCount)) >= 0 &&
                    (visitedFirst |= Near(charlie, P1)) && Near(charlie, P2) && Stopped(run), 20));
                Assert.Equal("Charlie ", run.Selection.ToString());
                // Waypoints given without Patrol leave the group not patrolling, so it halts at
                // P2.
                Assert.False(run.Selection.IsPatrolling);
                // Each touch queues its point once, however long it is held.
                Assert.InRange(mostQueued, 1, 2);
            }
        }

        [Fact]
        public void HoldingPatrolMakesTheSelectionLoopBetweenItsPoints()
        {
            // The phases are the same as in the waypoint test, but with the Patrol button held
            // instead.
            Vector2 patrol = SurfaceCommandRun.ButtonCentre(3);
            using (SurfaceCommandRun run = new SurfaceCommandRun(new Phase(15, SurfaceCommandRun.ScreenOf("Charlie")), new Phase(5),
                new Phase(15, patrol, At(P1)), new Phase(15, patrol, At(P2))))
            {
                DynamicActor charlie = run.Unit("Charlie");
                // Counts arrivals in the order P1, P2, P1; an even count means the next expected
                // stop is P1.
                int legs = 0;
                Assert.True(run.RunUntil(() =>
                {
                    Vector3 next = (legs % 2 == 0) ? P1 : P2;
                    if (Near(charlie, next))
                    {
                        legs++;
                    }
                    // Three legs means P1, then P2, then back at P1, which only a looping route
                    // produces.
                    return legs == 3;
                }, 25));
                Assert.True(run.Selection.IsPatrolling);
                // After returning to P1, the patrol is expected to head for P2 again.
                Assert.True(run.RunUntil(() => Near(charlie, P2), 5));
            }
        }

        [Fact]
        public void ZPicksSelectModeUntilItIsPressedAgain()
        {
            using (SurfaceCommandRun run = new SurfaceCommandRun())
            {
                // The first Z turns Select mode on, so both clicks add units instead of giving
                // orders.
                run.Press(Keys.Z);
                run.Click(SurfaceCommandRun.ScreenOf("Alpha"));
                run.Click(SurfaceCommandRun.ScreenOf("Bravo"));
                Assert.Equal(2, run.Selection.ActorCount);

                // The second Z turns Select mode off, so the next ground click becomes an order to
                // the selected pair.
                run.Press(Keys.Z);
                run.Click(At(P1));
                Assert.True(run.Unit("Alpha").IsEnRoute);
            }
        }

        [Fact]
        public void HoldingDeselectRemovesTouchedUnits()
        {
            // Selects both units with the Select button, pauses, then holds the Deselect button on
            // Alpha alone.
            using (SurfaceCommandRun run = new SurfaceCommandRun(
                new Phase(15, SurfaceCommandRun.ButtonCentre(0), SurfaceCommandRun.ScreenOf("Alpha"), SurfaceCommandRun.ScreenOf("Bravo")), new Phase(5),
                new Phase(15, SurfaceCommandRun.ButtonCentre(1), SurfaceCommandRun.ScreenOf("Alpha"))))
            {
                Assert.True(run.RunUntil(() => run.Selection.ActorCount == 2, 10));
                Assert.True(run.RunUntil(() => run.Selection.ToString() == "Bravo ", 5));
            }
        }
    }

    /// <summary>
    /// Each test checks one rule in its own fresh run: picking, a unit's stepping, camera keys,
    /// two-finger gestures, pause and display modes.
    /// </summary>
    public class SurfaceCommandRuleTests
    {
        [Fact]
        public void PickingFindsUnitsAndTheBuildingButOnlyUnitsAreSelected()
        {
            using (SurfaceCommandRun run = new SurfaceCommandRun())
            {
                Vector2 echo = SurfaceCommandRun.ScreenOf("Echo");
                // A world point on the building; clicking it must neither change the selection nor
                // send Echo there.
                Vector2 building = SurfaceCommandRun.ScreenOf(new Vector3(2000, 150, -3000));
                run.Click(echo);
                run.Click(building);
                Assert.Equal("Echo ", run.Selection.ToString());
                Assert.False(run.Unit("Echo").IsEnRoute);
            }
        }

        [Fact]
        public void AUnitMovesAtItsSpeedFacingItsWaypointAndGoesOnToTheNextInTheSameStep()
        {
            using (SurfaceCommandRun run = new SurfaceCommandRun())
            {
                DynamicActor unit = run.Unit("Delta");
                // Speed is 300 per second, which drives the arithmetic below.
                Assert.Equal(300, unit.Speed);
                unit.Position = Vector3.Zero;
                unit.AddWaypoint(new Vector3(300, 0, 0));
                unit.AddWaypoint(new Vector3(300, 0, 300));

                // 0.5 s at 300 covers 150, which is half of the first leg, 300 long along +X.
                unit.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5)));
                Assert.Equal(new Vector3(150, 0, 0), unit.Position);
                Assert.Equal(Vector3.Right, unit.Direction);
                // The model's forward axis, turned by World, has to point the same way as
                // Direction.
                Vector3 modelForward = Vector3.Normalize(Vector3.TransformNormal(Vector3.Forward, unit.World));
                Assert.InRange(Vector3.Distance(modelForward, Vector3.Right), 0, 0.001f);

                // 0.75 s covers 225. The first 150 finish the first leg and the remaining 75 carry
                // on toward the next waypoint in the same update, along +Z (XNA's Backward),
                // ending at (300,0,75) with one waypoint left.
                unit.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.75)));
                Assert.Equal(new Vector3(300, 0, 75), unit.Position);
                Assert.Equal(Vector3.Backward, unit.Direction);
                Assert.Equal(1, unit.WaypointCount);

                // 2 s would cover 600 but only 225 remain, so the unit stops on the last waypoint
                // rather than passing it, and is no longer en route.
                unit.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(2)));
                Assert.Equal(new Vector3(300, 0, 300), unit.Position);
                Assert.False(unit.IsEnRoute);
            }
        }

        [Fact]
        public void ArrowKeysPanAndPageKeysRaiseTheCameraByFixedStepsAFrame()
        {
            using (SurfaceCommandRun run = new SurfaceCommandRun())
            {
                Vector3 start = run.Camera.Position;
                run.Press(Keys.Up);
                run.Press(Keys.Left);
                Vector3 panned = run.Camera.Position;
                // Up and Left each lower Z and X by a positive multiple of 40, so the check holds
                // however many frames a press lasts; the height must not change.
                Assert.True(start.Z - panned.Z > 0 && (start.Z - panned.Z) % 40 == 0);
                Assert.True(start.X - panned.X > 0 && (start.X - panned.X) % 40 == 0);
                Assert.Equal(start.Y, panned.Y);

                run.Press(Keys.PageUp);
                // PageUp raises the camera by a positive multiple of 200.
                Assert.True(run.Camera.Position.Y - start.Y > 0 && (run.Camera.Position.Y - start.Y) % 200 == 0);
            }
        }

        [Fact]
        public void TwoFingersDraggedTogetherPanTheCameraAgainstTheDragAndMovedApartLowerIt()
        {
            List<Phase> phases = new List<Phase>();
            // First, 20 phases drag two touches right by 8 per step while keeping them 200 apart.
            // An empty phase of 30 then ends that gesture. Next, 20 phases spread the touches from
            // 200 apart by 16 more per step.
            for (int step = 0; step < 20; step++)
            {
                phases.Add(new Phase(1, new Vector2(300 + 8 * step, 300), new Vector2(500 + 8 * step, 300)));
            }
            phases.Add(new Phase(30));
            for (int step = 0; step < 20; step++)
            {
                phases.Add(new Phase(1, new Vector2(400 - 8 * step, 300), new Vector2(600 + 8 * step, 300)));
            }
            using (SurfaceCommandRun run = new SurfaceCommandRun(phases.ToArray()))
            {
                Vector3 start = run.Camera.Position;
                // Dragging both touches right pans the camera toward −X and leaves its height
                // alone.
                Assert.True(run.RunUntil(() => run.Camera.Position.X < start.X, 10));
                Assert.Equal(start.Y, run.Camera.Position.Y);
                Assert.True(run.RunUntil(() => run.Touches == 0, 5));

                Vector3 panned = run.Camera.Position;
                // Spreading the touches lowers the camera and leaves X where the pan put it.
                Assert.True(run.RunUntil(() => run.Camera.Position.Y < panned.Y, 10));
                Assert.Equal(panned.X, run.Camera.Position.X);
            }
        }

        [Fact]
        public void EscapePausesTheSceneAndResumeGoesOn()
        {
            using (SurfaceCommandRun run = new SurfaceCommandRun())
            {
                DynamicActor charlie = run.Unit("Charlie");
                run.Click(SurfaceCommandRun.ScreenOf("Charlie"));
                // Charlie is ordered to (0,0,-600) so that he is moving when the pause starts.
                run.Click(SurfaceCommandRun.ScreenOf(new Vector3(0, 0, -600)));
                run.Press(Keys.Escape);
                // Escape puts a menu screen at the top of the screen list.
                Assert.IsAssignableFrom<MenuScreen>(run.Screens.Last());
                Vector3 paused = charlie.Position;
                // The predicate never holds, so this runs a full 1 of frames; Charlie must not
                // move while the menu is up.
                run.RunUntil(() => false, 1);
                Assert.Equal(paused, charlie.Position);

                // Enter on the menu resumes play: the menu screen goes away and Charlie carries on
                // more than 100 further along +Z.
                run.Press(Keys.Enter);
                Assert.True(run.RunUntil(() => !run.Screens.OfType<MenuScreen>().Any(), 3));
                Assert.True(run.RunUntil(() => charlie.Position.Z > paused.Z + 100, 3));
            }
        }

        [Fact]
        public void VCyclesTheDisplayModesAndTheVideoModesHideTheGame()
        {
            using (SurfaceCommandRun run = new SurfaceCommandRun())
            {
                // Single also checks that the game holds exactly one surface component, the one
                // whose mode V steps through.
                FtirSurfaceComponent surface = run.Game.Components.OfType<FtirSurfaceComponent>().Single();
                for (int press = 0; press < 6; press++)
                {
                    run.Press(Keys.V);
                    FtirSurfaceComponent.DisplayModes mode = surface.DisplayMode;
                    // Modes other than Normal, point tracking and hit-test tracking count as video
                    // modes. In those the gameplay screen must be gone; in the other three it must
                    // be present.
                    bool video = mode != FtirSurfaceComponent.DisplayModes.ShowPointTracking && mode != FtirSurfaceComponent.DisplayModes.Normal
                        && mode != FtirSurfaceComponent.DisplayModes.ShowHitTestTracking;
                    Assert.Equal(!video, run.Screens.OfType<GameplayScreen>().Any());
                }
                // After six presses the scene still holds six dynamic actors.
                Assert.Equal(6, SceneManager.DynamicActors.Count);
            }
        }
    }
}

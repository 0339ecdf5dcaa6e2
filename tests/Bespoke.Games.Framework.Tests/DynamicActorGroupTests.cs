/*
 * DynamicActorGroup: formations spread a waypoint over the members, members travel to their
 * points, patrols loop, and close waypoints are dropped.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Bespoke.Games.Framework.Tests
{
    /// <summary>
    /// Each test gets a new instance of this class (xUnit's default), but every class in the "Game"
    /// collection shares the single GameFixture, so the game, its services and static state such as
    /// SceneManager carry over from one test to the next.
    /// </summary>
    [Collection("Game")]
    public class DynamicActorGroupTests
    {
        private readonly GameFixture mFixture;

        public DynamicActorGroupTests(GameFixture fixture)
        {
            mFixture = fixture;
            // Resets SceneManager's setup against the shared graphics device before each test,
            // since the groups and actors built here belong to a scene.
            SceneManager.BeginInitialization(fixture.Game.Graphics);
        }

        /// <summary>
        /// Builds a group in the given formation and fills it with count cube actors named Unit0,
        /// Unit1 and so on; the formation is set before any actor joins. Tests that need to step or
        /// inspect members pass 0 and add their own actors, because this helper returns no
        /// references to the ones it creates.
        /// </summary>
        private DynamicActorGroup Group(int count, DynamicActorGroup.Formations formation)
        {
            DynamicActorGroup group = new DynamicActorGroup(mFixture.Game);
            group.Formation = formation;
            Model cube = TestModels.Cube(mFixture.Game.GraphicsDevice);
            for (int i = 0; i < count; i++)
            {
                group.AddActor(new DynamicActor(null, "Unit" + i, cube, null));
            }
            return group;
        }

        /// <summary>
        /// Steps the group first and then each member, for the given number of 100 ms frames; 60
        /// frames is six seconds of game time. The order lets the group hand out points before the
        /// actors move in the same frame.
        /// </summary>
        private static void Run(DynamicActorGroup group, DynamicActor[] actors, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // Only the actors passed in are updated here, so members added through
                // Group(count, ...) never move.
                group.Update(GameFixture.Frame(100));
                foreach (DynamicActor actor in actors)
                {
                    actor.Update(GameFixture.Frame(100));
                }
            }
        }

        [Fact]
        public void Circle_MembersArriveOnARingAroundTheWaypoint()
        {
            DynamicActorGroup group = Group(0, DynamicActorGroup.Formations.Circle);
            Model cube = TestModels.Cube(mFixture.Game.GraphicsDevice);
            DynamicActor[] actors = new DynamicActor[4];
            for (int i = 0; i < actors.Length; i++)
            {
                actors[i] = new DynamicActor(null, "Unit" + i, cube, null);
                group.AddActor(actors[i]);
            }
            // The waypoint is well away from the origin, so the members have to travel before they
            // can arrive.
            Vector3 waypoint = new Vector3(1000, 0, 500);

            group.AddWaypoint(waypoint);
            Run(group, actors, 60);

            foreach (DynamicActor actor in actors)
            {
                Assert.False(actor.IsEnRoute);
                // With four members evenly spaced on the ring, neighbours are 90 degrees apart, so
                // a gap of 300 between them means a radius of 300 / √2 ≈ 212.13; both checks hold
                // to one decimal place.
                Assert.Equal(212.13f, Vector3.Distance(waypoint, actor.Position), 1);
            }
            // Shows that actors[0] and actors[1] are neighbours on the ring, 300 apart, and not
            // opposite each other.
            Assert.Equal(300f, Vector3.Distance(actors[0].Position, actors[1].Position), 1);
            // Once all members have arrived, the group has used up its only waypoint.
            Assert.Equal(0, group.WaypointCount);
        }

        [Fact]
        public void Line_MembersStandAcrossThePathOneWidthApart()
        {
            DynamicActorGroup group = Group(0, DynamicActorGroup.Formations.Line);
            Model cube = TestModels.Cube(mFixture.Game.GraphicsDevice);
            DynamicActor[] actors = new DynamicActor[3];
            for (int i = 0; i < actors.Length; i++)
            {
                actors[i] = new DynamicActor(null, "Unit" + i, cube, null);
                group.AddActor(actors[i]);
            }

            // A waypoint straight down -Z makes the direction of travel -Z, so the line is laid
            // across it along X.
            group.AddWaypoint(new Vector3(0, 0, -900));
            Run(group, actors, 60);

            // Travelling along -Z, the line runs along X, centred on the waypoint: -300, 0, +300.
            Assert.Equal(new Vector3(-300, 0, -900), actors[0].Position);
            // These are exact equality checks, so each member has to stop exactly on its slot, not
            // merely near it.
            Assert.Equal(new Vector3(0, 0, -900), actors[1].Position);
            Assert.Equal(new Vector3(300, 0, -900), actors[2].Position);
        }

        [Fact]
        public void Patrol_RequeuesEachWaypointUntilCleared()
        {
            DynamicActorGroup group = Group(1, DynamicActorGroup.Formations.Circle);
            // The second waypoint is added later than the first, and the patrol sends the group
            // through them in that order.
            group.AddWaypoint(new Vector3(500, 0, 0));
            group.AddWaypoint(new Vector3(0, 0, 500));
            group.IsPatrolling = true;

            // With patrolling on, a waypoint the group takes is queued again, so after one update
            // the count is still 2.
            group.Update(GameFixture.Frame());
            Assert.Equal(2, group.WaypointCount);

            // Clearing the waypoints also turns patrolling off, so the waypoint added next is not
            // queued again and the count falls to 0 after one update.
            group.ClearWaypoints();
            Assert.False(group.IsPatrolling);
            group.AddWaypoint(new Vector3(500, 0, 0));
            group.Update(GameFixture.Frame());
            Assert.Equal(0, group.WaypointCount);
        }

        [Fact]
        public void AddWaypoint_DropsAPointCloseToTheLastOne()
        {
            DynamicActorGroup group = Group(1, DynamicActorGroup.Formations.Circle);
            group.AddWaypoint(new Vector3(0, 0, 0));
            group.AddWaypoint(new Vector3(500, 0, 0));

            // A point 50 units from the last waypoint (500) is dropped, and the count stays at 2.
            group.AddWaypoint(new Vector3(550, 0, 0));
            Assert.Equal(2, group.WaypointCount);
            // A point 400 units from the last kept waypoint (500) is far enough away and is added.
            // The dropping threshold therefore lies somewhere between 50 and 400.
            group.AddWaypoint(new Vector3(900, 0, 0));
            Assert.Equal(3, group.WaypointCount);
        }
    }
}

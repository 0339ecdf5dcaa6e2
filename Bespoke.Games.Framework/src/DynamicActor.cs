/*
 * An actor that travels: it holds a queue of waypoints and, each update, moves towards the first
 * one at its speed, turning to face where it goes (its height on the way follows the waypoint's).
 * A waypoint is reached when the remaining distance is within this frame's step; it is then
 * dropped and the next one taken. The actor is en route while any waypoint is queued.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// An actor that moves through waypoints.
    /// </summary>
    public class DynamicActor : Actor
    {
        /// <summary>
        /// Default speed in world units per second.
        /// </summary>
        public static readonly float DefaultSpeed = 300.0f;

        #region Fields

        /// <summary>The waypoints still to visit, in order.</summary>
        private List<Vector3> mWaypoints;
        /// <summary>Speed in world units per second.</summary>
        private float mSpeed;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the speed in world units per second.
        /// </summary>
        public float Speed
        {
            get { return mSpeed; }
            set { mSpeed = value; }
        }

        /// <summary>
        /// Gets whether the actor has waypoints still to reach.
        /// </summary>
        public bool IsEnRoute
        {
            get { return mWaypoints.Count > 0; }
        }

        /// <summary>
        /// Gets the number of waypoints still to reach.
        /// </summary>
        public int WaypointCount
        {
            get { return mWaypoints.Count; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicActor"/> class.
        /// </summary>
        public DynamicActor(ContentItem contentItem, string name, Model model, ICamera camera)
            : base(contentItem, name, model, camera)
        {
            mSceneObjectType = SceneObjectType.DynamicActor;
            mWaypoints = new List<Vector3>();
            mSpeed = DefaultSpeed;
        }

        #region Public Methods

        /// <summary>
        /// Queues a waypoint after the others.
        /// </summary>
        public void AddWaypoint(Vector3 waypoint)
        {
            mWaypoints.Add(waypoint);
        }

        /// <summary>
        /// Removes the first queued waypoint equal to the given one.
        /// </summary>
        public void RemoveWaypoint(Vector3 waypoint)
        {
            mWaypoints.Remove(waypoint);
        }

        /// <summary>
        /// Removes every queued waypoint, which stops the actor.
        /// </summary>
        public void ClearWaypoints()
        {
            mWaypoints.Clear();
        }

        /// <summary>
        /// Moves towards the first waypoint by speed times elapsed time.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float step = mSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            while (mWaypoints.Count > 0 && step > 0.0f)
            {
                Vector3 toWaypoint = mWaypoints[0] - mPosition;
                float distance = toWaypoint.Length();

                // Face the way travelled, keeping the actor upright.
                Vector3 heading = new Vector3(toWaypoint.X, 0.0f, toWaypoint.Z);
                if (heading.LengthSquared() > 0.0f)
                {
                    mDirection = Vector3.Normalize(heading);
                }

                if (distance <= step)
                {
                    mPosition = mWaypoints[0];
                    mWaypoints.RemoveAt(0);
                    step -= distance;
                }
                else
                {
                    mPosition += toWaypoint / distance * step;
                    step = 0.0f;
                }
            }

            base.Update(gameTime);
        }

        #endregion
    }
}

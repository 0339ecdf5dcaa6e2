/*
 * Moves a set of dynamic actors through a queue of waypoints as one group. Update waits until no
 * member is en route, then takes the front waypoint, spreads it into one destination per member
 * according to the formation (a line across the path or a ring around the point), and hands those
 * destinations to the members. In patrol mode the used waypoint goes back to the end of the queue,
 * so the route repeats. Waypoints and actors are shared state that the add, remove and clear
 * methods edit between updates.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
	public class DynamicActorGroup : GameComponent
	{
		/// <summary>
		/// Distance in world units under which a new waypoint counts as a repeat of the last one
		/// (or of the first, when patrolling).
		/// </summary>
		private static readonly float WaypointProximityThreshold = 100.0f;

		public enum Formations
		{
			Line,
			Circle
		}

		private List<DynamicActor> mGroup;
		private List<Vector3> mDestinationQueue;

		private Formations mFormation;
		private bool mIsPatrolling; // start loop, end loop

		public int ActorCount
		{
			get
			{
				return mGroup.Count;
			}
		}

		public int WaypointCount
		{
			get
			{
				return mDestinationQueue.Count;
			}
		}

		public Formations Formation
		{
			get { return mFormation; }
			set { mFormation = value; }
		}

		public bool IsPatrolling
		{
			get { return mIsPatrolling; }
			set { mIsPatrolling = value; }
		}

#pragma warning disable 1591
		public DynamicActorGroup(Game game) : base(game)
		{
			mGroup = new List<DynamicActor>();
			mDestinationQueue = new List<Vector3>();

			mFormation = Formations.Circle;
			mIsPatrolling = false;
		}

		/// <summary>
		/// An empty sound name skips playback; the actor is added either way.
		/// </summary>
		public void AddActor(DynamicActor dynamicActor, string soundToPlay)
		{
			if (soundToPlay != string.Empty)
			{
				SoundManager.Play(soundToPlay, true);
			}

			AddActor(dynamicActor);
		}

		public void AddActor(DynamicActor dynamicActor)
		{
			mGroup.Add(dynamicActor);
		}

		public void RemoveActor(DynamicActor dynamicActor)
		{
			mGroup.Remove(dynamicActor);
		}

		public void ClearActors()
		{
			mGroup.Clear();
			mDestinationQueue.Clear();
		}

		public bool ContainsActor(DynamicActor dynamicActor)
		{
			return mGroup.Contains(dynamicActor);
		}

		public void AddWaypoint(Vector3 waypoint, string soundToPlay)
		{
			if (soundToPlay != string.Empty)
			{
				SoundManager.Play(soundToPlay, true);
			}

			AddWaypoint(waypoint);
		}

		public void AddWaypoint(Vector3 waypoint)
		{
			// The first two waypoints are always queued; proximity filtering only applies once the
			// queue holds more than one entry.
			if (mDestinationQueue.Count > 1)
			{
				// don't add a duplicate destination in close proximity
				Vector3 lastWaypoint = mDestinationQueue[mDestinationQueue.Count - 1];
				if (Vector3.Distance(waypoint, lastWaypoint) > WaypointProximityThreshold)
				{
					// only add if it is a duplicate not relative to the first waypoint
					if (!mIsPatrolling || Vector3.Distance(waypoint, mDestinationQueue[0]) > WaypointProximityThreshold)
						mDestinationQueue.Add(waypoint);
				}
			}
			else
			{
				mDestinationQueue.Add(waypoint);
			}
		}

		/// <summary>
		/// Also drops the point from each member's own list, though members only hold the offset
		/// points computed in Update, so they match only where the offset was zero.
		/// </summary>
		public void RemoveWaypoint(Vector3 waypoint)
		{
			mDestinationQueue.Remove(waypoint);
			foreach (DynamicActor dynamicActor in mGroup)
			{
				dynamicActor.RemoveWaypoint(waypoint);
			}
		}

		/// <summary>
		/// Clearing waypoints also ends patrolling, so later waypoints form a one-way route until
		/// IsPatrolling is set again.
		/// </summary>
		public void ClearWaypoints()
		{
			mDestinationQueue.Clear();
			foreach (DynamicActor dynamicActor in mGroup)
			{
				dynamicActor.ClearWaypoints();
			}
			mIsPatrolling = false;
		}

		public override void Update(GameTime gameTime)
		{
			if (mDestinationQueue.Count > 0)
			{
				// A new waypoint is handed out only when every member has stopped, so the group
				// regroups at each stop; with no actors the check passes at once and each update
				// consumes a waypoint with no effect.
				bool isEveryoneHere = true;
				foreach (DynamicActor dynamicActor in mGroup)
				{
					if (dynamicActor.IsEnRoute)
					{
						isEveryoneHere = false;
						break;
					}
				}

				Vector3 point = mDestinationQueue[0];

				if (isEveryoneHere)
				{
					// calculate centroid
					Vector3 centroid = new Vector3();
					foreach (DynamicActor dynamicActor in mGroup)
					{
						centroid += dynamicActor.Position;
					}
					// The centroid gives the direction of travel for the line formation; the
					// circle formation centres on the waypoint itself.
					centroid = centroid / mGroup.Count;

					float width = 300.0f;

					switch (mFormation)
					{
						case Formations.Line:
							// here we use the vector normal to the path 
							// between the centroid and the waypoint
							Vector3 normal = Vector3.Cross(point - centroid, Vector3.Up);
							// Crossing the path with world up gives a horizontal vector across the
							// path, so the line stands perpendicular to the direction of travel.
							normal.Normalize();

							// center offset of formation
							point -= normal * width * (mGroup.Count - 1) * 0.5f;

							// Members are spaced one width apart; with three actors and width 300
							// they get offsets of -300, 0 and +300 along the normal.
							foreach (DynamicActor dynamicActor in mGroup)
							{
								dynamicActor.AddWaypoint(point);
								point += normal * width;
							}
							break;

						case Formations.Circle:
							// fun math here
							double angle = 0.0d;
							float radius;
							// The radius makes neighbours on the ring one width apart (chord =
							// width): for 4 actors cos(pi/2) = 0 so radius = sqrt(90000/2) ≈ 212;
							// for 2 actors cos(pi) = -1 so radius = 150. A single actor goes
							// straight to the point.
							if (mGroup.Count == 1)
							{
								radius = 0;
							}
							else
							{
								// The wedge angle is determined by dividing the angle of a full 
								// circle by the number of actors.  Round that up to an integer 
								// because you usually end up with more of a regular polygon than 
								// an actual circle.  So, a square or a hexagon would be drawn by 
								// the algorithm.  Once you have the wedge angle, you can calculate 
								// the rotation needed for the unit.  The angle to the point is 
								// simply the inverse angle to the unit's rotation.

								// find circle radius based on the width of a unit and the boid group size
								radius = (float)Math.Sqrt((width * width) / (2.0 - 2.0 * Math.Cos(2.0 * Math.PI / mGroup.Count)));
							}
							// set destination
							foreach (DynamicActor dynamicActor in mGroup)
							{
								// Offsets lie in the XZ plane, so all ring members keep the
								// waypoint's height.
								Vector3 offset = new Vector3((float)(radius * Math.Cos(angle)), 0.0f, (float)(radius * Math.Sin(angle)));
								dynamicActor.AddWaypoint(point + offset);
								// Each member is placed a further 1/n of a full turn around the
								// waypoint.
								angle += 2 * Math.PI / mGroup.Count;
							}
							break;

						default:
							foreach (DynamicActor dynamicActor in mGroup)
							{
								dynamicActor.AddWaypoint(mDestinationQueue[0]);
							}
							break;
					}

					// Re-queuing before removal makes the front waypoint cycle to the back, so a
					// patrol loops over the same points indefinitely.
					if (mIsPatrolling)
					{
						// add first point back to the end for patrolling
						mDestinationQueue.Add(mDestinationQueue[0]);
					}
					mDestinationQueue.RemoveAt(0);
				}
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// Lists member names separated by spaces (with a trailing space), or "None" for an empty
		/// group.
		/// </summary>
		public override string ToString()
		{
			string actors = string.Empty;
			if (mGroup.Count > 0)
			{
				foreach (DynamicActor actor in mGroup)
				{
					actors += actor.Name + " ";
				}
			}
			else
			{
				actors = "None";
			}
			return actors;
		}
#pragma warning restore 1591
	}
}

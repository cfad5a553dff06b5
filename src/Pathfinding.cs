/*
 * Finds routes through a graph of Waypoint children, linked by each waypoint's connectedWaypoints
 * list. A depth-first search lists every loop-free path between two waypoints, Path.Length sums
 * each path's straight segment distances, and the shortest path is returned. Gnome code calls
 * FindClosestWaypoint to map positions onto the graph and GetWaypointsOfWrongHeight to build
 * exclusion lists. It calls PathFromTo or PathToWaypointOfType for routes, which it turns into
 * positions with ToVectors.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Path
{
		public List<Waypoint> waypoints;

		public Path()
		{
				waypoints = new List<Waypoint>{};
		}

		public void RemoveWayPoint(Waypoint w)
		{
				waypoints.Remove(w);
		}

		public void RemoveFirstWaypoint()
		{
				waypoints.Remove(waypoints[0]);
		}

		public void AddWayPoint(Waypoint w)
		{
				waypoints.Add(w);
		}

		public float Length()
		{
				float res = 0f;
				// Sums distances between neighbours, so a path of zero or one waypoint has length
				// 0; with waypoints at x = 0, 3 and 7 the result is 3 + 4 = 7.
				for(int i = 0; i < waypoints.Count - 1; i++)	//CAREFULL!
				{
						res += (waypoints[i].transform.position - waypoints[i+1].transform.position).magnitude;
				}

				return res;
		}

		public List<Vector3> ToVectors()
		{
				List<Vector3> r = new List<Vector3>{};
				foreach(Waypoint w in waypoints)
				{
						r.Add(w.transform.position);
				}
				return r;
		}
}

public class Pathfinding : MonoBehaviour
{
		public Waypoint[] allWaypoints;
		public bool debugDrawWaypoints;
		public bool debugDontSeePlayer;


		void Start()
		{	
				// Waypoints are collected from this object's children, and unless drawing is on
				// their renderers are destroyed so they stay invisible in play.
				allWaypoints = this.transform.GetComponentsInChildren<Waypoint>();
				if(!debugDrawWaypoints)
						foreach(Waypoint w in allWaypoints)
								Destroy(w.GetComponent<Renderer>());				
		}
		
		public Path PathFromTo(Waypoint start, Waypoint target)
		{
				// If start equals target the search finds nothing, because start is already marked
				// visited, so the result is null.
				List<Path> allPossibleWays = FindAllPathsFromTo(start, target);
				return ShortestPathOfList(allPossibleWays);
		}
		
		public Path PathToWaypointOfType(Waypoint start, WaypointType targetType, bool fastestWay = false)
		{
				List<Path> allPossibleWays = new List<Path>{};
				
				List<Waypoint> possibleWaypoints = GetAllWaypointsOfType(targetType);
				if(possibleWaypoints.Contains(start))
						possibleWaypoints.Remove(start);
				foreach(Waypoint target in possibleWaypoints)
				{
						List<Path> possiblePaths = FindAllPathsFromTo(start, target);
						foreach(Path p in possiblePaths)
						{
								allPossibleWays.Add(p);
						}
				}
				
				if(!fastestWay && allPossibleWays.Count > 0)
				{
						// Without fastestWay one WaitHere target is picked at random and only
						// paths ending there are kept; if none reaches it, all are kept.
						Waypoint randomTarget = possibleWaypoints[Random.Range(0, possibleWaypoints.Count)];
						List<Path> toRemove = new List<Path>{};
						foreach(Path p in allPossibleWays)
						{
								if(p.waypoints[p.waypoints.Count - 1] != randomTarget)
										toRemove.Add(p);
						}
						if(toRemove.Count < allPossibleWays.Count)
								foreach(Path p in toRemove)
								{
										allPossibleWays.Remove(p);
								}
				}
				
				// With no way to a waypoint of the type the path is empty.
				Path resultPath = ShortestPathOfList(allPossibleWays);
				if(resultPath == null)
						return new Path();
				// Every found path begins at start, so dropping it leaves the route beginning at
				// the first waypoint to move to.
				resultPath.RemoveFirstWaypoint();
				
				return resultPath;
		}

		public Waypoint FindClosestWaypoint(Vector3 currentPosition, List<Waypoint> exceptions = null)
		{
				// The list is filled on demand, so calls made before Start still see the
				// waypoints.
				if(allWaypoints.Length == 0)
						allWaypoints = this.transform.GetComponentsInChildren<Waypoint>();

				List<Waypoint> allowedWaypoints = new List<Waypoint> {};
				foreach (Waypoint w in allWaypoints)
				{
						if(exceptions != null)
						{
								if(!exceptions.Contains(w))
										allowedWaypoints.Add(w);
						}
						else
								allowedWaypoints.Add(w);
				}

				// A linear scan where the first waypoint at the smallest distance wins ties; null
				// comes back when every waypoint is excluded or none exist.
				Waypoint resultWaypoint = null;
				float distanceMin = float.PositiveInfinity;
				foreach (Waypoint w in allowedWaypoints)
				{
						float currentDistance = (currentPosition - w.transform.position).magnitude;
						if(currentDistance < distanceMin)
						{
								distanceMin = currentDistance;
								resultWaypoint = w;
						}
				}
				return resultWaypoint;
		}
		
		public Waypoint Vector3ToWaypoint(Vector3 v)
		{
				Waypoint r = null;
				foreach(Waypoint w in allWaypoints)
				{
						// Unity's Vector3 == tolerates tiny differences; if several waypoints
						// match, the last one in allWaypoints is returned, and null if none match.
						if(w.ToVector() == v)
								r = w;
				}
				
				return r;
		}

		// fetch all waypoints outside the given height (+/- tolerance) - to filter out the waypoints the gnome should not be able to find
		public List<Waypoint> GetWaypointsOfWrongHeight(float height, float tolerance)
		{
				List<Waypoint> r = new List<Waypoint>{};
				float min = height - tolerance;
				float max = height + tolerance;
				if(allWaypoints.Length == 0)
						allWaypoints = this.transform.GetComponentsInChildren<Waypoint>();
				foreach(Waypoint w in allWaypoints)
				{
						float waypointHeight = w.transform.position.y;
						// Bounds are strict: for height 1 and tolerance 0.1 only y strictly
						// between 0.9 and 1.1 is left out of the list, so y = 1.1 counts as wrong
						// height.
						if(!(waypointHeight > min && waypointHeight < max))
								r.Add(w);
				}
				
				return r;
		}

		//get all waypoints of a type
		private List<Waypoint> GetAllWaypointsOfType(WaypointType type)
		{
				List<Waypoint> res = new List<Waypoint> {};
				foreach(Waypoint w in allWaypoints)
				{
						if(w.type == type)
								res.Add(w);
				}

				return res;
		}

		//find all possible ways in between waypoints
		private List<Path> FindAllPathsFromTo(Waypoint start, Waypoint target)
		{
				List<Path> result = new List<Path>{};

				Path firstPath = new Path();
				firstPath.AddWayPoint(start);
				//from here call recursive search
				SearchPossibleWays(start, target, firstPath, new List<Waypoint>{}, ref result);

				return result;
		}

		private Path ShortestPathOfList(List<Path> allPossibleWays)
		{
				Path resultPath = null;
				
				// Returns null for an empty list; on equal lengths the earliest path is kept.
				float shortestDistance = float.PositiveInfinity;
				foreach(Path p in allPossibleWays)
				{
						float length = p.Length();
						
						if(length < shortestDistance)
						{
								resultPath = p;
								shortestDistance = length;
						}
				}
				
				return resultPath;
		}
		
		void Update()
		{				
		}

		//find possible ways (DFS)
		private void SearchPossibleWays(Waypoint current, Waypoint target, Path currentPath, List<Waypoint> alreadyVisited, ref List<Path> resultPaths)
		{
				// Visited marks only the current branch, and the node is removed again on return
				// so other branches may pass through it; the work grows with the number of
				// distinct routes.
				alreadyVisited.Add(current);
				
				foreach(Waypoint w in current.connectedWaypoints)
				{
						if(!alreadyVisited.Contains(w))
						{		
								currentPath.AddWayPoint(w);
								if(w == target)
								{
										// currentPath keeps changing as the search backtracks, so
										// a copy is stored; the search stops at the target instead
										// of continuing past it.
										Path resultPath = new Path();
										foreach(Waypoint w2 in currentPath.waypoints)
										{
												resultPath.AddWayPoint(w2);
										}
										resultPaths.Add(resultPath);
								}
								else
								{
										SearchPossibleWays(w, target, currentPath, alreadyVisited, ref resultPaths);
								}
								currentPath.RemoveWayPoint(w);
						}
				}
				
				alreadyVisited.Remove(current);
		}
}

using UnityEngine;
using System.Collections.Generic;

public enum WaypointType {Normal, WaitHere};

public class Waypoint : MonoBehaviour
{		
		public List<Waypoint> connectedWaypoints;
		public WaypointType type;


		void Start()
		{
		}
		
		void Update()
		{
		}

		//debugging
		void OnDrawGizmos()
		{
				float height = 0.3f;
				float lineWidth = 0.2f;
				foreach(Waypoint wp in connectedWaypoints)
				{
						//DRAW WAYPOINT CONNECTION
						if(wp != null)
						{		
								//calculate a horizontal line
								Vector3 difference = wp.transform.position - this.transform.position;
								// Swapping x and z and negating one gives a perpendicular horizontal
								// offset, so that a two-way link draws two parallel lines instead of
								// one overlapping line.
								Vector3 line = new Vector3(difference.z, 0f, -difference.x);
								line.Normalize();
								line *= lineWidth;

								Gizmos.DrawLine(this.transform.position + Vector3.up * height + line, wp.transform.position + Vector3.up * height + line);
						}
				}
		}

		//gets the final position of waypoint
		public Vector3 ToVector()
		{
				return this.transform.position;
		}
}

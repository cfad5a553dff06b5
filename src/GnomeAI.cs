using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum GnomeAIState {SearchingWaypoint, FollowingWaypoints, Fighting, RunningToPlayer, Idle, None};

public enum GnomeFightStyle {Smart, Aggressive, Shooter, GangNamStyle};

/// <summary>
/// Controls gnome entities - should be attached to their root object
/// </summary>
public class GnomeAI : MonoBehaviour
{
		private GnomeBehaviour gnomeBehaviour;		//controls physics of gnome (required)
		private Pathfinding pathfinding;			//level pathfinding (required)	
		private Transform player;					//player (required)

		//Parameters
		public float walkSpeedMin = 0.3f;
		public float walkSpeedMax = 0.5f;
		public float runSpeedMin = 0.8f;
		public float runSpeedMax = 1f;
		public float turnSpeed = 2f;
		public float idleWaitTime = 3f;
		public float fightDistanceMin = 0.3f;
		public float fightDistanceMax = 2f;
		public float waypointTolerance;		//reached waypoint if closer
		public float blockDistance = 3f;
		public float attackInterval = 0.7f;
		public GnomeFightStyle fightStyle;
		private float amIStuckCheckInterval = 0.4f;
		private float minMovementPerCheck = 0.2f;	//below considered stuck
		private int maxStuckCount = 3;				//if exceeded, the gnome really is stuck now

		//AI data (derived from parameters)
		private float walkSpeed;
		private float runSpeed;
		private GnomeAIState state = GnomeAIState.Idle;
		private bool running = false;				//used for smarter control
		private Animator anim;						//required
		private float attackCD;
		
		//gnome stuck detection
		private int stuckCount = 0;
		private int stuckEventCount = 0;

		//pathfinding data
		private List<Vector3> waypoints;	//path
		private Quaternion targetRotation;							
		private Vector3 lastWaypoint;
		private GnomeAttackHandler attackHandler;		//required
		private List<Waypoint> blockedWaypoints; //waypoint that should be ignored in pathfinding



		//init
		void Awake()
		{
				gnomeBehaviour = this.GetComponent<GnomeBehaviour>();
				pathfinding = GameObject.Find("Pathfinding").GetComponent<Pathfinding>();
				player = Convenience.GetPlayer();
				anim = Convenience.GetUltimateParent(this.transform).GetComponentInChildren<Animator>();
				attackHandler = this.GetComponentInChildren<GnomeAttackHandler>();

				walkSpeed = Random.Range(walkSpeedMin, walkSpeedMax);
				runSpeed = Random.Range(runSpeedMin, runSpeedMax);
				targetRotation = this.transform.rotation;
				lastWaypoint = this.transform.position;
				waypoints = new List<Vector3>(); 
				blockedWaypoints = new List<Waypoint>();

				StartCoroutine(StartThisGnomeIn(1f));
				StartCoroutine(CheckForGettingStuck(amIStuckCheckInterval));
		}

		//gnome spawn protection
		private	IEnumerator StartThisGnomeIn(float delay)
		{
				yield return new WaitForSeconds(delay);
				if(state != GnomeAIState.Fighting)
						StartSearchingWaypoint();
		}

		//searches a waypoint in the waypoint network on the same height - used for exiting the patrol and try to go to the player
		private void StartSearchingWaypoint()
		{
				state = GnomeAIState.SearchingWaypoint;
				waypoints.Clear();

				float heightTolerance = 0.1f;
				Waypoint target = null;
				List<Waypoint> stuckOn = blockedWaypoints;
				// Each pass widens the height band by 0.2 (0.1, 0.3, 0.5, ...) until at least one
				// waypoint survives the filter; with no waypoints in the network this never ends.
				while(target == null)
				{
						//search for waypoints of wrong height and set heightTolerance so that as less as possible waypoints are taken out
						blockedWaypoints = pathfinding.GetWaypointsOfWrongHeight(this.transform.position.y, heightTolerance);
						// The waypoints it got stuck on stay blocked, once each, unless no other is left.
						stuckOn.RemoveAll(blockedWaypoints.Contains);
						if(blockedWaypoints.Count == 0 && pathfinding.FindClosestWaypoint(this.transform.position, stuckOn) == null)
								stuckOn.Clear();
						blockedWaypoints.AddRange(stuckOn);
						target = pathfinding.FindClosestWaypoint(this.transform.position, blockedWaypoints);
						heightTolerance += 0.2f;
				}
				// Only one target is queued; once it is reached Update sees an empty list in
				// SearchingWaypoint and hands over to OnEnterWaypointNetwork.
				waypoints.Add(target.ToVector());

				Walk();
		}

		//wonders around and tries to meet at the encampment of the other gnomes
		private void StartWalkingToCampPoint()
		{
				state = GnomeAIState.FollowingWaypoints;
				Waypoint closest = pathfinding.FindClosestWaypoint(this.transform.position, blockedWaypoints);
				// The closest waypoint may itself be a WaitHere point; PathToWaypointOfType
				// excludes it as a target and drops it from the returned path.
				Path path = pathfinding.PathToWaypointOfType(closest, WaypointType.WaitHere);			
				SetPath(path.ToVectors());
				Walk();
		}

		//run to player to start fighting him
		private void StartFighting()
		{
				state = GnomeAIState.Fighting;
				Run();
		}

		//try to get to player's position
		private void StartPathingToPlayer()
		{
				state = GnomeAIState.RunningToPlayer;
				Vector3 closestKnown;
				// The next pending waypoint is preferred over the last reached one as the start
				// for the new path.
				if(waypoints.Count > 0)
						closestKnown = waypoints[0];
				//if no known waypoint, take last one
				else
						closestKnown = lastWaypoint;

				Waypoint closest = pathfinding.FindClosestWaypoint(closestKnown);
				Waypoint playerClosest = pathfinding.FindClosestWaypoint(player.position);

				//done, fight player
				if(closest == playerClosest || closest.connectedWaypoints.Contains(playerClosest))
				{
						StartFighting();
				}
				else
						SetPath( pathfinding.PathFromTo(closest, playerClosest).ToVectors() );

				// Run is set in both branches; the state still differs, Fighting versus
				// RunningToPlayer.
				Run();
		}

		//wait for some time and try to start wandering again
		private void StartIdling()
		{
				state = GnomeAIState.Idle;
				// The coroutine only resumes walking if the state is still Idle after the wait, so
				// any state change in between cancels it.
				StartCoroutine(WalkAgainIn(idleWaitTime));
				Stop();

				//fix rotation
				Waypoint closest = pathfinding.FindClosestWaypoint(this.transform.position);
				// The gnome turns to face the same way as its nearest waypoint while idling.
				targetRotation = closest.transform.rotation;
		}





		//controls computer gnome - should be called to make gnomes do things, hacky Time.timeScale lock
		void Update()
		{
				if(!Convenience.GameIsPaused() && !gnomeBehaviour.isDead)
				{
						//block animation and manage player gnome if no player raycast received
						if (Vector3.Distance(this.transform.position, player.transform.position) <= blockDistance && PlayerCombat.IsInAttackAnimation())
								anim.SetBool("defending", true);
						else
								anim.SetBool("defending", false);

						//if done with defending go back to threatening
						if (anim.GetBool("threaten") && !anim.GetCurrentAnimatorStateInfo(0).IsTag("defend") && !anim.GetCurrentAnimatorStateInfo(0).IsTag("threaten"))
								anim.SetBool("threaten", false);

						//revert to patrol if can't see player
						if (!gnomeBehaviour.isPlayerSeen())
						{
								anim.SetBool("defending", false);
								if (state == GnomeAIState.Fighting)
										StartWalkingToCampPoint();
						}




						if(state == GnomeAIState.Fighting)
						{
								//revert to patroll if player is dead
								if(Convenience.PlayerIsDead())
										StartWalkingToCampPoint();
								else
										UpdateFighting();
						}
						else if(waypoints.Count > 0)
						{
								FollowWaypoints();
						}
						//jump out of patrol after end is reached
						else
						{
								//reaching encampment again
								if(state == GnomeAIState.SearchingWaypoint)
										OnEnterWaypointNetwork();
								//wondering around again
								if(state == GnomeAIState.FollowingWaypoints)
										StartIdling();
								//got to player's original position, start combat
								if(state == GnomeAIState.RunningToPlayer)
										StartPathingToPlayer();
						}
					
						//turn to target
						this.transform.rotation = Quaternion.Lerp(this.transform.rotation, targetRotation, turnSpeed * Time.deltaTime);
						// While running the Lerp is applied twice per frame, so the gnome turns
						// noticeably faster than when walking.
						if(running)
						{
								this.transform.rotation = Quaternion.Lerp(this.transform.rotation, targetRotation, turnSpeed * Time.deltaTime);
						}

						//determine if will hit something
						float rayLength = 1f;
						Vector3 rayDirection = this.transform.forward * rayLength;
						Vector3 rayPosition = this.transform.position + this.transform.up;
						Ray attackRay = new Ray(rayPosition, rayDirection);
						RaycastHit hit;
						// The ray passes through the Ignore Raycast layer. Hits are handled only for
						// gnome roots that are not following waypoints; anything else is ignored in
						// OnGnomeBlocked.
						if (Physics.Raycast (attackRay, out hit, rayLength, ~(1 << LayerMask.NameToLayer("Ignore Raycast"))))
						{	
								OnGnomeBlocked(hit.collider.gameObject);
						}


						//attack countdown
						if(attackCD >= 0f)
								attackCD -= Time.deltaTime;
				}
		}

		//called; all the time to move the gnome in fighting mode
		private void UpdateFighting()
		{
				//determine distance
				float distance = (this.transform.position - player.position).magnitude;
				//go to position for that;
				//use AggressionStyle Shooter if you want him to remember the player's pos for as it's impossible to move at the moment

				switch (fightStyle)
				{
						//becareful not to go behind player, cause there was a range where neither run nor runbackwards is ordered
						case GnomeFightStyle.Smart:
								// Between fightDistanceMin and fightDistanceMax no speed is set,
								// so the previous command keeps running.
								if (distance < fightDistanceMin)
								{
										// The attack only fires while still charging in; once
										// RunningBackwards has cleared running, it waits until a
										// new Run.
										if (running)
												TryToAttack();
										RunBackwards();
								}
								else if (distance > fightDistanceMax)
										Run();
								break;
						// Inside the distance band the previous command persists here as well.
						case GnomeFightStyle.Aggressive:
								if (distance > fightDistanceMax)
										Run();
								else if (distance < fightDistanceMin)
								{
										Stop();
										TryToAttack();
								}
								break;
						case GnomeFightStyle.Shooter:
								if (distance > fightDistanceMax)
										Run();
								else if (distance < fightDistanceMax - 1f)
										RunBackwards();
								else
										Stop();
								// Shooter attacks every frame the cooldown allows, regardless of
								// distance.
								TryToAttack();
								break;
				}

				targetRotation = Quaternion.LookRotation(VectorToMyHeight(player.position) - this.transform.position);

				//start searching for player if not in the room anymore
				Vector3 playerDirection = player.position - this.transform.position;
				// Any collider between the gnome and the player breaks line of sight and switches
				// to pathing toward the player.
				if(Physics.Raycast(this.transform.position + this.transform.up, playerDirection, playerDirection.magnitude))
				{
						StartPathingToPlayer();
				}
		}

		//if gnome left waypoint network go back to it
		private void OnEnterWaypointNetwork()
		{
				blockedWaypoints.Clear();
				StartWalkingToCampPoint();
		}

		//set pathfinding path
		private void SetPath(List<Vector3> newPath)
		{
				waypoints = newPath;
		}

		//follow a path of waypoints
		private void FollowWaypoints()
		{
				//always fix rotation axises
				Vector3 nextWaypoint = VectorToMyHeight(waypoints[0]);
				targetRotation = Quaternion.LookRotation(nextWaypoint - this.transform.position);
				// Distance is measured in the horizontal plane only, so waypoint height
				// differences never block arrival.
				float distanceToWaypoint = (this.transform.position - VectorToMyHeight(nextWaypoint)).magnitude;

				//distance to waypoint
				if(distanceToWaypoint <= waypointTolerance)
				{
						//reached next waypoint
						lastWaypoint = waypoints[0];
						// Removing the reached waypoint exposes the next one; an empty list hands
						// control back to Update's end-of-path branch.
						waypoints.Remove(waypoints[0]);		//most repeating statement ever
				}
		}





		//called when seeing the player
		public void OnPlayerFound()
		{
				if (!pathfinding.debugDontSeePlayer && !Convenience.PlayerIsDead())
						StartFighting();
		}

		//called when player left room
		public void OnPlayerLost()
		{
				// RunningToPlayer is excluded so a gnome already heading for the player does not
				// restart its search.
				if(!pathfinding.debugDontSeePlayer && !Convenience.PlayerIsDead() && state != GnomeAIState.RunningToPlayer)
				{
						if(state == GnomeAIState.Fighting)
						{
								StartPathingToPlayer();
						}
						else
						{
								StartSearchingWaypoint();								
						}
				}
		}

		//Steering the gnome from here on
		private void Jump()
		{
				// Jump only sets the vertical speed; GnomeBehaviour applies it.
				gnomeBehaviour.verticalSpeed = 6f;
		}
		
		private void Walk()
		{
				gnomeBehaviour.running = walkSpeed;
				running = false;
		}
		
		private void Run()
		{
				gnomeBehaviour.running = runSpeed;
				running = true;
		}
		
		private void RunBackwards()
		{
				gnomeBehaviour.running = -runSpeed;
				running = false;
		}
		
		private void Stop()
		{
				gnomeBehaviour.running = 0f;
				running = false;
		}
		
		private void Attack()
		{
				if(Convenience.PlayerIsDead() && !PlayerCombat.IsInAttackAnimation())
				{						
						anim.SetBool("defending", false);
						StartWalkingToCampPoint();
				}
				else
						attackHandler.Attack();
		}
		
		private void TryToAttack()
		{		
				// Returning to camp does not stop the method; the cooldown check below still runs
				// and may attack.
				if(Convenience.PlayerIsDead())
				{						
						anim.SetBool("defending", false);
						StartWalkingToCampPoint();
				}

				if(attackCD <= 0f)
				{
						Attack();
						attackCD = attackInterval;
				}
		}





		///Called if gnome was not able to move for too long
		private void OnGnomeStuck()
		{
				//never TryNewWaypoint during fight with shooter style, the gnome has a special AI that lets him stay in place nicely
				if((state != GnomeAIState.Fighting) || (state == GnomeAIState.Fighting && fightStyle != GnomeFightStyle.Shooter))
				{
						stuckEventCount++;
						//try our luck a few times for a wall-walk
						if(stuckEventCount > 6)
						{
								TryNewWaypoint();
								stuckEventCount = 0;
						}
						else if(state == GnomeAIState.SearchingWaypoint || state == GnomeAIState.FollowingWaypoints || state == GnomeAIState.RunningToPlayer)
						{
								TryNewWaypoint();
						}
				}
		}
		
		///blocked next waypoint --> choose new waypoint
		private void TryNewWaypoint()
		{
				//re-path with blocked waypoints
				if(waypoints.Count > 0)
						blockedWaypoints.Add(pathfinding.FindClosestWaypoint(waypoints[0]));
				StartSearchingWaypoint();
		}

		///Called when something blocks the gnome - should supply the jump
		private void OnGnomeBlocked(GameObject blocker)
		{
				if(state == GnomeAIState.FollowingWaypoints || state == GnomeAIState.RunningToPlayer)
				{
						//block must be a gnome
						GameObject blockerRoot = blocker.transform.root.gameObject;
						GnomeAI blockerAI = blockerRoot.GetComponent<GnomeAI>();
						// Only another gnome that is not itself following waypoints makes this one
						// jump; a gnome never jumps because of itself.
						if(blockerAI != null && (blockerAI.GetState() != GnomeAIState.FollowingWaypoints && blockerAI != this))
						{
								Jump();
						}
				}
		}




		


		public GnomeAIState GetState()
		{
				return state;
		}
		
		//converts a vector from the waypoint network to the gnome's height
		private Vector3 VectorToMyHeight(Vector3 v)
		{
				return new Vector3(v.x, this.transform.position.y, v.z);
		}





		//check if gnome is not able to move either because of fighting his enemy or being stuck somewhere
		IEnumerator CheckForGettingStuck(float waitInterval)
		{
				Vector3 lastPosition = this.transform.position;
				yield return new WaitForSeconds(waitInterval);
				float movedDistance = (lastPosition - this.transform.position).magnitude;
				// Idle gnomes are stationary on purpose and never count as stuck.
				if(movedDistance < minMovementPerCheck && state != GnomeAIState.Idle)
				{
						stuckCount++;
						// With the defaults this is three checks of 0.4 s each, about 1.2 s with
						// less than 0.2 units of movement per check.
						if(stuckCount == maxStuckCount)
						{
								OnGnomeStuck();
								stuckCount = 0;
						}
				}
				else
						stuckCount = 0;

				// The check starts itself again, so it runs for the gnome's whole lifetime, even
				// after death.
				StartCoroutine(CheckForGettingStuck(waitInterval));
		}







		///waits some time, then tries to walk again
		IEnumerator WalkAgainIn(float delay)
		{
				yield return new WaitForSeconds(delay);
				if(state == GnomeAIState.Idle)
						StartWalkingToCampPoint();
		}
}

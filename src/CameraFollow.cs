/*
 * Moves the camera anchor after the player with smoothed motion and turns it toward the player's
 * yaw. During the end cutscene it stops following and only looks at the player. While the player
 * is dead it follows the object tagged "Player Root". While the player is jumping but not falling,
 * it keeps its own height and follows only x and z. positionFix is the offset from the player, set
 * by Convenience.FixCameraPosition.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Vector3 positionFix;
    private Transform player;
    /// <summary>
    /// SmoothDamp velocity carried between frames and shared by every follow mode, so a mode change
    /// continues the motion rather than restarting it.
    /// </summary>
    private Vector3 movementVector = Vector3.zero;

    // Fun with axial rotation!
    private float yTurnVelocity;
    /// <summary>
    /// Upper turn speed for SmoothDampAngle, copied once from the player's PlayerMovement at Start.
    /// </summary>
    private float maxTurnAngle;

    void Start()
    {
        player = Convenience.GetPlayer();
        maxTurnAngle = player.GetComponent<PlayerMovement>().maxTurnAngle;
    }

    void Update()
    {
        if (player == null)
            player = Convenience.GetPlayer();
        if (!Convenience.GameIsPaused())
        {
            // Sweet faux-3rd person
            if (Convenience.GetIsGameEnding())
            {
                transform.LookAt(player.transform.position + positionFix);
            }
            else if (!Convenience.PlayerIsDead())
            {
                if (!PlayerMovement.PlayerIsJumping())
                {
                    transform.position = Vector3.SmoothDamp(transform.position, player.position + positionFix, ref movementVector, 0.15f);
                }
                else if (PlayerMovement.PlayerIsFalling())
                {
                    transform.position = Vector3.SmoothDamp(transform.position, player.position + positionFix, ref movementVector, 0.15f);
                }
                else
                {
                    // The anchor's current height is kept, and a slower 0.25 s smoothing is used
                    // for x and z.
                    transform.position = Vector3.SmoothDamp(transform.position, new Vector3(player.position.x + positionFix.x, transform.position.y, player.position.z + positionFix.z), ref movementVector, 0.25f);
                }
            }
            else
            {
                // The tag is looked up on every frame spent in this branch.
                transform.position = Vector3.SmoothDamp(transform.position, GameObject.FindGameObjectWithTag("Player Root").transform.position, ref movementVector, 0.15f);
            }
            // Local y-axis rotation, but for the end cutscene's look
            if (!Convenience.GetIsGameEnding())
                transform.rotation = Quaternion.Euler(new Vector3(
                    transform.eulerAngles.x,
                    Mathf.SmoothDampAngle(transform.eulerAngles.y, player.eulerAngles.y, ref yTurnVelocity, 0.1f, maxTurnAngle),
                    transform.eulerAngles.z)
                    );

        }
    }

    public void SnapToPosition()
    {
        // Skips smoothing and sets the velocity-free target directly.
        transform.position = player.position + positionFix;
    }
}

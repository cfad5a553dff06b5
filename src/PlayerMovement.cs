/*
 * Drives the player's CharacterController each frame from keyboard and mouse input. Mouse X turns
 * the body, the movement axes and Dodge build a local target velocity that is smoothed into
 * moveDirection, and Jump starts a jump that rises higher while the button stays held. Update
 * works out the grounded state and air time, calls HandleMovement, which calls HandleAnimations to
 * feed animator parameters, then applies gravity and moves the controller. When the game is
 * ending, input is ignored and the player runs forward along the yaw of the object tagged
 * FinishLine. While paused the animator is frozen, and the static helpers let other code query the
 * player found by the Player tag.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    // Locomotion
    private const int _LOCOMOTION_IDLE = 0;
    private const int _LOCOMOTION_RUNNING = 1;
    private const int _LOCOMOTION_WALKING = 2;
    private const int _LOCOMOTION_STRAFING = 3;
    public float runSpeed;
    /// <summary>
    /// Forward input is clamped between backwardSpeed and runSpeed, so backwardSpeed must be
    /// negative for the player to move backwards; a positive value makes the player always creep
    /// forward.
    /// </summary>
    public float backwardSpeed;
    public float strafeSpeed;
    public float dodgeSpeed;
    /// <summary>
    /// Degrees of yaw per unit of processed mouse speed per second.
    /// </summary>
    private float turnSpeed = 2.5f;
    /// <summary>
    /// Set to landingAnimationDuration on touchdown after a long fall, then counted down to 0.
    /// </summary>
    private float landingTimer;

    public float maxTurnAngle = 90.0f;
    public float landingAnimationDuration = 0.4f;
    /// <summary>
    /// Ramps between -1 and 1 and replaces "hspeed" while turning in place with the mouse.
    /// </summary>
    private float currentTurnSpeed;
    private float currentMouseSpeed;
    private float currentJumpPower;
    /// <summary>
    /// The mouse speed per second is clamped into [minimum, maximum + minimum] and then the minimum
    /// is subtracted, giving a dead zone below 5 and a cap of 300.
    /// </summary>
    private float minimumMouseMovement = 5.0f;
    private float maximumMouseMovement = 300.0f;
    /// <summary>
    /// SmoothDamp time for air steering; it is reset to 1 on takeoff and shrinks toward 0.2 while
    /// steering keys are held, so air control gets more responsive.
    /// </summary>
    private float jumpManeuverabilityVariable = 1.0f;
    /// <summary>
    /// Seconds spent airborne since the last grounded frame.
    /// </summary>
    private float airTime;
    private float dodgeDuration = 0.5f;
    /// <summary>
    /// Remaining dodge time; a new dodge can start only when it reaches 0.
    /// </summary>
    private float dodgeTime;
    /// <summary>
    /// -1 or 1 for a sideways dodge, and 0 for a dodge along the forward axis.
    /// </summary>
    private float dodgeDirection = 1.0f;

    /// <summary>
    /// Updated on every frame the controller reports ground; PlayerStats respawns the player here
    /// and PlayerIsFalling compares against it.
    /// </summary>
    public Vector3 lastGroundedPos;
    /// <summary>
    /// World-space velocity in units per second, kept across frames so the vertical part carries
    /// jumps and falls.
    /// </summary>
    private Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// SmoothDamp state shared by every smoothing call in HandleMovement.
    /// </summary>
    private Vector3 movementVelocity = Vector3.zero;
    /// <summary>
    /// Target velocity from input; it is built in local space and converted to world space in
    /// HandleMovement.
    /// </summary>
    private Vector3 currentMovement;
    private Quaternion targetRotation;

    private PlayerCombat combatHandler;

    public float minimumJumpPower = 1;
    public float maximumJumpPower = 6;
    /// <summary>
    /// Extra upward speed added per second of holding Jump. For example, with a minimum of 1 and a
    /// maximum of 6, a multiplier of 2 gives up to 2.5 s of boost.
    /// </summary>
    public float jumpSensitivityMultiplier = 2;
    private bool isJumping = false;
    private bool isGrounded = false;
    /// <summary>
    /// True from takeoff until Jump is released; it keeps the boost going only while the button is
    /// held.
    /// </summary>
    private bool isJumpBoosting = false;

    // Reference to character controller component
    public CharacterController controller;

    // Reference to the player's animator component
    private Animator anim;
    public AudioClip dodgeSound;
    private PlayerVoice voice;

    // Use this for initialization
    void Start()
    {
        targetRotation = transform.rotation;
        // The animator may not exist yet here; Update fetches it again while it is still null.
        anim = Convenience.GetPlayerAnimator();
        combatHandler = GetComponentInChildren<PlayerCombat>();
        voice = GetComponentInChildren<PlayerVoice>();
    }

    // Update is called once per frame
    void Update()
    {
        // Movement stops once the player is dead; the else branch only clears the jump flags.
        if (!Convenience.PlayerIsDead())
        {
            if (anim == null) anim = Convenience.GetPlayerAnimator();

            if (!Convenience.GameIsPaused())
            {
                // Restores normal playback after the pause branch set the speed to 0; any speed
                // below 1 is also forced back to 1.
                if (anim.speed <= 1.0f) anim.speed = 1.0f;

                if (Convenience.GetIsGameEnding())
                {
                    // The FinishLine object is looked up every frame, and only its yaw is copied,
                    // so pitch and roll stay unchanged.
                    targetRotation = GameObject.FindGameObjectWithTag("FinishLine").transform.rotation;
                    transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x, targetRotation.eulerAngles.y, transform.eulerAngles.z));
                    // moveDirection is rebuilt every frame here, so the vertical speed never grows
                    // beyond one frame of gravity in this branch.
                    moveDirection = new Vector3(0, 0, runSpeed);
                    isGrounded = controller.isGrounded;

                    RaycastHit groundedHit;
                    // Unity normalises the ray direction, so this hits only ground within 0.1
                    // units below a point 0.1 above the feet, which catches ground the controller
                    // misses.
                    if (!isGrounded && Physics.Raycast(new Ray(transform.position + transform.up * 0.1f, -transform.up * 0.3f), out groundedHit, 0.1f))
                        isGrounded = true;

                    // HandleAnimations is not called in this branch, so "grounded" is set here
                    // directly.
                    anim.SetBool("grounded", isGrounded);

                    moveDirection = transform.TransformDirection(moveDirection);
                    moveDirection.y -= Convenience.gravity * Time.deltaTime;
                    controller.Move(moveDirection * Time.deltaTime);
                }
                else
                {
                    // Check if lauded
                    isGrounded = controller.isGrounded;
                    // The character controller built-in isGrounded check sometimes fails when going down stairs, so we need to raycast to properly check if we're actualy grounded
                    RaycastHit groundedHit;
                    if (!isGrounded && Physics.Raycast(new Ray(transform.position + transform.up * 0.1f, -transform.up * 0.3f), out groundedHit, 0.1f))
                        isGrounded = true;

                    // Increase airTime if we are not grounded
                    if (!isGrounded)
                        airTime += Time.deltaTime;
                    // Reset airTime if we are grounded
                    else
                    {
                        // Only falls longer than 0.5 s trigger the landing timer; a 0.3 s hop does
                        // not.
                        if (airTime > 0.5f)
                            landingTimer = landingAnimationDuration;
                        airTime = 0;
                    }

                    // Count down landing animaitons
                    if (landingTimer > 0)
                        landingTimer = Mathf.Max(landingTimer - Time.deltaTime, 0);

                    // Handle turning based on mouse X-axis movement
                    currentMouseSpeed = Mathf.Sign(Input.GetAxis("Mouse X")) * (Mathf.Clamp(Mathf.Abs(Input.GetAxis("Mouse X") / Time.deltaTime), minimumMouseMovement, maximumMouseMovement + minimumMouseMovement) - minimumMouseMovement);
                    // Scaling by 1920 / screen width keeps the turn rate independent of
                    // resolution; at 960 pixels wide, the same mouse motion turns twice as far.
                    currentMouseSpeed *= Convenience.GetMouseSensitivityMultiplier() * (1920f / Screen.width);
                    // Example: an axis value of 0.2 over a 0.01 s frame gives 20/s, minus the dead
                    // zone leaves 15; at 1920 wide with sensitivity 1, that is 15 × 2.5 × 0.01 =
                    // 0.375 degrees this frame.
                    targetRotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y + currentMouseSpeed * turnSpeed * Time.deltaTime, transform.eulerAngles.z);
                    transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x, targetRotation.eulerAngles.y, transform.eulerAngles.z));

                    // Prepare movement based on input
                    if (controller.isGrounded)
                    {
                        // This tests the controller's own flag, not the raycast-extended
                        // isGrounded, so ground movement, jump reset and lastGroundedPos update
                        // only when the controller reports contact.
                        Convenience.ToggleGravity(gameObject, false);
                        isJumping = false;
                        lastGroundedPos = transform.position;
                        HandleMovement();
                    }
                    // Handle variable jump boosting
                    else if (isJumpBoosting && isJumping && currentJumpPower < maximumJumpPower)
                    {
                        // Each held airborne frame adds deltaTime × multiplier to both the tracked
                        // jump power and the upward velocity until the tracked power reaches
                        // maximumJumpPower.
                        if (currentJumpPower + (Time.deltaTime * jumpSensitivityMultiplier) <= maximumJumpPower)
                        {
                            currentJumpPower += Time.deltaTime * jumpSensitivityMultiplier;
                            moveDirection.y += Time.deltaTime * jumpSensitivityMultiplier;
                        }
                        else
                        {
                            currentJumpPower = maximumJumpPower;
                            moveDirection.y += currentJumpPower + (Time.deltaTime * jumpSensitivityMultiplier) - maximumJumpPower;
                        }
                    }

                    // Allow maintaining of movement when falling (after leaving a platform, etc.)
                    if ((!isGrounded && moveDirection.y <= 0) || isJumping)
                        HandleMovement(true);

                    // Toggle gravity only when falling
                    if (!isGrounded && moveDirection.y <= 0)
                        Convenience.ToggleGravity(gameObject, false);

                    // Handle jumping
                    if (Input.GetButtonDown("Jump") && isGrounded)
                    {
                        // A jump is refused while layer 0 is in, or transitioning into, a state
                        // tagged "attack".
                        if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("attack"))
                        {
                            if (!anim.GetNextAnimatorStateInfo(0).IsTag("attack"))
                            {
                                currentJumpPower = minimumJumpPower;	// This only acts as the initial jump velocity by setting it to MinimumJumpPower
                                moveDirection.y = minimumJumpPower;
                                isJumping = true;
                                isJumpBoosting = true;
                                // Air steering starts with a slow 1 s smoothing time on every
                                // jump.
                                jumpManeuverabilityVariable = 1f;
                                voice.Jump();
                            }
                        }
                    }
                    // Disable jump boosting upon release
                    if (Input.GetButtonUp("Jump"))
                        isJumpBoosting = false;

                    // Gravity is subtracted even on the ground; the grounded HandleMovement call
                    // resets y to 0 first, so the small downward move keeps the controller
                    // touching the floor.
                    moveDirection.y -= Convenience.gravity * Time.deltaTime;
                    controller.Move(moveDirection * Time.deltaTime);

                    // Kill jump boosting momentum when head-bumping
                    if ((controller.collisionFlags & CollisionFlags.Above) != 0 && moveDirection.y > 0.0f)
                        moveDirection.y = 0;
                }
            }
            else if (anim.speed != 0.0f) anim.speed = 0.0f;
        }
        else
        {
            // Clearing the flags keeps PlayerIsJumping false while dead.
            isJumping = false;
            isJumpBoosting = false;
        }
    }

    /// <summary>
    /// Chooses a local target velocity from input, or from the animator's "dashing" float during
    /// attacks. It caps that velocity at runSpeed, applies any dodge and updates the animator, then
    /// converts to world space. It smooths horizontal motion over 0.1 s on the ground; in the air
    /// it keeps the vertical speed and uses slower smoothing.
    /// </summary>
    void HandleMovement(bool jumping = false)
    {
        if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("attack") && !anim.GetNextAnimatorStateInfo(0).IsTag("attack"))
        {
            // Example: with runSpeed 8 and backwardSpeed -4, a full back input gives -8, which is
            // clamped to -4.
            currentMovement = new Vector3(Input.GetAxis("Horizontal") * strafeSpeed, 0, Mathf.Clamp(Input.GetAxis("Vertical") * runSpeed, backwardSpeed, runSpeed));
        }
        else
        {
            // During an attack, movement is forward only, scaled by the animator's "dashing"
            // value.
            currentMovement = new Vector3(0, 0, runSpeed * anim.GetFloat("dashing"));
        }

        // Caps diagonal input; strafing 8 and forward 8 give a magnitude of about 11.3, which is
        // scaled back to 8.
        if (currentMovement.magnitude > runSpeed)
            currentMovement = currentMovement.normalized * runSpeed;

        // Handle dodging
        if (Input.GetButton("Dodge") && dodgeTime <= 0.0f && isGrounded)
        {
            // A dodge cannot restart while layer 0 is already in a state tagged "dodge".
            if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("dodge"))
            {
                // A dodge is allowed when no attack state is current or next, or when the animator
                // float "chainattackframe" or "dodgeframe" is positive.
                if (!(anim.GetCurrentAnimatorStateInfo(0).IsTag("attack") || anim.GetNextAnimatorStateInfo(0).IsTag("attack")) || anim.GetFloat("chainattackframe") > 0.0f || anim.GetFloat("dodgeframe") > 0.0f)
                {
                    if (Input.GetAxis("Horizontal") != 0.0f)
                    {
                        // The sign of the horizontal input picks the side; the x value set here is
                        // replaced by the animator-driven dodge speed below.
                        dodgeDirection = Mathf.Sign(Input.GetAxis("Horizontal"));
                        currentMovement = new Vector3(dodgeDirection, currentMovement.y, currentMovement.z);
                    }
                    else dodgeDirection = 0.0f;
                    // The dodge can only have started with isGrounded true, and no new one begins
                    // until this timer expires.
                    dodgeTime = dodgeDuration;
                    audio.PlayOneShot(dodgeSound, 0.5f);
                }
            }
        }

        // While dodging, speed on the dodge axis comes from the animator floats "dodgeh" or
        // "dodgev" times dodgeSpeed, so the animation curve shapes the dodge.
        if (dodgeTime > 0.0f)
        {
            if (dodgeDirection != 0.0f)
                currentMovement = new Vector3(anim.GetFloat("dodgeh") * dodgeSpeed, currentMovement.y, currentMovement.z);
            else
                currentMovement = new Vector3(currentMovement.x, currentMovement.y, anim.GetFloat("dodgev") * dodgeSpeed);
            // The timer counts down only on frames when HandleMovement runs.
            dodgeTime = Mathf.Max(dodgeTime - Time.deltaTime, 0.0f);
        }

        // We need to know the horizontal input value which will control the horizontal animations and rotations as well
        HandleAnimations();
        // Animations are updated before this conversion, while currentMovement is still in local
        // space.
        currentMovement = transform.TransformDirection(currentMovement);


        // On the ground, y is forced to 0 in both the current and target vectors.
        if (!jumping)
            moveDirection = Vector3.SmoothDamp(new Vector3(moveDirection.x, 0, moveDirection.z), new Vector3(currentMovement.x, 0, currentMovement.z), ref movementVelocity, 0.1f);
        else if (Input.GetButton("Horizontal") || Input.GetButton("Vertical"))
        {
            // Holding steering keys in the air lowers the smoothing time by 1 per second, down to
            // 0.2; without steering keys a fixed 0.25 s is used.
            if (jumpManeuverabilityVariable > 0.2f)
            {
                jumpManeuverabilityVariable -= Time.deltaTime;
                if (jumpManeuverabilityVariable < 0.2f)
                    jumpManeuverabilityVariable = 0.2f;
            }
            // The target keeps the current y, so the smoothing leaves vertical motion to the jump
            // and gravity code.
            moveDirection = Vector3.SmoothDamp(new Vector3(moveDirection.x, moveDirection.y, moveDirection.z), new Vector3(currentMovement.x, moveDirection.y, currentMovement.z), ref movementVelocity, jumpManeuverabilityVariable);
        }
        else
            moveDirection = Vector3.SmoothDamp(new Vector3(moveDirection.x, moveDirection.y, moveDirection.z), new Vector3(currentMovement.x, moveDirection.y, currentMovement.z), ref movementVelocity, 0.25f);
    }

    void HandleAnimationsLikeARetard()
    {
        if (!combatHandler.IsAttacking())
        {
            if (landingTimer > 0)
            {
                anim.SetBool("landing", true);
            }
            else
            {
                anim.SetBool("landing", false);
                // Handle running
                if (Input.GetAxis("Vertical") > 0.0f)
                {
                    anim.SetInteger("locomotion", _LOCOMOTION_RUNNING);
                }
                // Handle backpedal
                else if (Input.GetAxis("Vertical") < 0.0f)
                {
                    anim.SetInteger("locomotion", _LOCOMOTION_WALKING);
                }
                // Handle Strafing
                else if (Input.GetAxis("Horizontal") != 0 || currentMouseSpeed != 0)
                {
                    anim.SetInteger("locomotion", _LOCOMOTION_STRAFING);
                }
                // Handle idling
                else
                {
                    anim.SetInteger("locomotion", _LOCOMOTION_IDLE);
                }
            }
            // Check if grounded
            if (airTime >= 0.1f)
                anim.SetBool("grounded", false);
            else
                anim.SetBool("grounded", true);
        }
    }

    // This function will handle various running/strafing/idling animations
    void HandleAnimations()
    {
        // Raw axis values feed the blend parameters; when no movement key is held, "hspeed" is
        // overwritten below.
        anim.SetFloat("hspeed", Input.GetAxis("Horizontal"));
        anim.SetFloat("vspeed", Input.GetAxis("Vertical"));

        // Handle mouse-based turning
        if (Input.GetAxis("Horizontal") == 0 && Input.GetAxis("Vertical") == 0)
        {
            // When turning in place, the value moves 4 per second toward ±1 in the mouse
            // direction, reaching full from 0 in 0.25 s, and decays back to 0 at the same rate
            // once the mouse stops.
            if (currentMouseSpeed != 0)
                currentTurnSpeed = Mathf.Clamp(currentTurnSpeed + 4.0f * Time.deltaTime * Mathf.Sign(currentMouseSpeed), -1, 1);
            else
            {
                if (currentTurnSpeed < 0.0f)
                    currentTurnSpeed = Mathf.Min(currentTurnSpeed + 4.0f * Time.deltaTime, 0);
                else if (currentTurnSpeed > 0.0f)
                    currentTurnSpeed = Mathf.Max(currentTurnSpeed - 4.0f * Time.deltaTime, 0);
                else
                    currentTurnSpeed = 0.0f;
            }
            anim.SetFloat("hspeed", currentTurnSpeed);
        }

        // Check if grounded
        if (airTime >= 0.1f)
            anim.SetBool("grounded", false);
        else
        {
            // "grounded" turns false only after 0.1 s in the air, so brief drops such as stair
            // steps do not switch animations.
            anim.SetBool("grounded", true);

            // Handle dodging
            if (dodgeTime > 0.0f)
            {
                anim.SetBool("dodging", true);
                // During a dodge, "hspeed" becomes -1, 0 or 1 to choose the dodge animation.
                anim.SetFloat("hspeed", dodgeDirection);
            }
            else anim.SetBool("dodging", false);
        }
    }


    // This function returns a boolean indicating if the player is jumping/falling or not (useful for alerting combat enemies of the player's precarious state)
    public static bool PlayerIsJumping()
    {
        // Looks up the Player tag on every call; the result is true from takeoff until the next
        // frame the controller reports ground.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        return player.GetComponent<PlayerMovement>().isJumping;
    }

    // This function returns a boolean indicating if the player is falling or not (useful for alerting combat enemies of the player's precarious state)
    public static bool PlayerIsFalling()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // The player counts as falling only when strictly below the last grounded height; heights
        // approximately equal count as not falling.
        if (!Mathf.Approximately(player.transform.position.y, player.GetComponent<PlayerMovement>().lastGroundedPos.y))
            if (player.transform.position.y < player.GetComponent<PlayerMovement>().lastGroundedPos.y)
                return true;

        return false;
    }

    public bool GetIsGrounded()
    {
        return isGrounded;
    }

    public bool GetIsMoving()
    {
        // Both values come from the most recent frame, so this reflects last frame's input.
        if (currentMouseSpeed != 0 || currentMovement != Vector3.zero)
            return true;

        return false;
    }
}

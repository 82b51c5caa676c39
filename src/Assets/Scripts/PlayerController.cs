/*
 * Drives the locally owned player: it reads input, moves a CharacterController through a small
 * state machine, feeds the Animator, and pushes rigidbodies it runs into. Update first handles
 * restart, sprint, the combo timer and gravity. In Grounded it then reads movement plus the roll,
 * light attack and dash inputs, and the state chosen there runs in the same frame's
 * remaining-states block. Rolling, Dash and LAttack end only through StopRoll, StopDash,
 * FinishAttackLight or FinishAttackHeavy, which return to Grounded and clear Animator flags.
 */
using Photon.Pun;
using UnityEngine;

enum MovementState
{
    Grounded,
    Rolling,
    Dash,
    LAttack,
}
public class PlayerController : Interactables
{

    [SerializeField] float speedWalk = 5f;
    [SerializeField] float speedRun = 10f;
    [SerializeField] float accelerationTime = 0.1f;
    [SerializeField] float msAccelerationTime = 0.1f;
    [SerializeField] float animSmoothTime = 0.2f;
    [SerializeField] float rollSpeed = 20f;
    [SerializeField] float rollSlowDown = 2f;
    [SerializeField] Animator animator;
    float gravityAcceleration = 10f;

    new Camera camera;

    CharacterController characterController;
    public bool sprinting;

    float gravityCurrent;
    Vector2 currentMovement, currentMovementVelocity;

    Vector3 currentForwardVelocity;

    /// <summary>
    /// Light attack combo stage, from 1 to 3, sent to the Animator's AttackStage.
    /// </summary>
    int attackIndex = 1;
    /// <summary>
    /// Time after a light attack finishes during which the next click continues the combo.
    /// </summary>
    public float attackTimerFree = 0.2f;

    MovementState movementState;
    float moveSpeed, moveSpeedVelocity;

    float attackTimer;
    bool attacking;
    [Header("Attack Settings")]
    public float attackSpeed;
    public float attackDash;
    public float attackDashLength;
    public GameObject sword;

    public override void Destroy()
    {

    }
    public override void Interact(int type, int amount)
    {

    }
    // Start is called before the first frame update
    void Start()
    {
        camera = transform.parent.gameObject.GetComponentInChildren<Camera>();
        characterController = GetComponent<CharacterController>();

        moveSpeed = speedWalk;
    }

    /// <summary>
    /// Scales the push force applied to rigidbodies in OnControllerColliderHit.
    /// </summary>
    float pushPower = 0.7f;

    void Update()
    {
        // Input and movement run only on the owning client.
        if (!photonView.IsMine)
            return;

        if (Input.GetKeyDown(KeyCode.R))
            Restart();

        sprinting = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        // Each attack sets the timer to 10 so the combo stage survives the attack itself. After
        // FinishAttackLight the timer drops to attackTimerFree, and if no click comes before it
        // runs out the combo restarts at stage 1. With 0.2, a click 0.1 s after a finish plays the
        // next stage, while a click 0.3 s after plays stage 1.
        attackTimer -= Time.deltaTime;
        if (attackTimer < 0f)
        {
            attackIndex = 1;
        }

        // While grounded, a constant -5 keeps the controller pressed to the floor. In the air the
        // downward speed grows by gravityAcceleration per second, reaching -10 after one second of
        // falling.
        gravityCurrent = characterController.isGrounded ? -5 : gravityCurrent - gravityAcceleration * Time.deltaTime;

        if (movementState == MovementState.Grounded)
        {
            #region GROUND MOVEMENT

            // Speeds are kept negative, so movement runs opposite to the raw input axes; with the
            // defaults this eases between -5 when walking and -10 when running.
            moveSpeed = Mathf.SmoothDamp(moveSpeed, sprinting ? -speedRun : -speedWalk, ref moveSpeedVelocity, msAccelerationTime);

            // Input is normalized so diagonals aren't faster, then scaled by the eased speed and
            // eased again over accelerationTime.
            currentMovement = Vector2.SmoothDamp(currentMovement, new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")).normalized * moveSpeed, ref currentMovementVelocity, accelerationTime);

            Vector3 moveDirection = new Vector3(currentMovement.x, gravityCurrent, currentMovement.y);

            // Normalizes to run speed: walking at 5 gives 0.5 and a full run gives 1.
            animator.SetFloat("Speed", currentMovement.magnitude / speedRun);

            // Eases the facing toward the horizontal movement direction over animSmoothTime.
            transform.forward = Vector3.SmoothDamp(transform.forward, new Vector3(currentMovement.x + Random.Range(-0.01f, -0.01f), 0, currentMovement.y + Random.Range(-0.01f, 0.01f)), ref currentForwardVelocity, animSmoothTime);


            characterController.Move(moveDirection * Time.deltaTime);

            #endregion

            #region SPECIALS

            if (Input.GetKeyDown(KeyCode.Space))
            {
                movementState = MovementState.Rolling;
                animator.SetBool("Rolling", true);
                // The roll starts at -rollSpeed, and the Rolling block then eases it back toward
                // walk or run speed over rollSlowDown.
                moveSpeed = -rollSpeed;
            }
            else if (Input.GetMouseButtonDown(0))//LightAttack
            {
                // EnemyAI counts a hit only from a collider tagged Sword, so the tag is set for
                // the attack and set back to Player in FinishAttackLight.
                sword.tag = "Sword";
                animator.SetBool("Attacking", true);

                animator.SetInteger("AttackStage", attackIndex);

                attackTimer = 10f;

                // Facing comes from the vector between the mouse and the player's screen position,
                // with screen x and y mapped to world x and z.
                Vector3 floorPos = camera.WorldToScreenPoint(transform.position);
                Vector3 mousePos = Input.mousePosition;

                // A zero smooth time makes this an almost immediate turn.
                transform.forward = Vector3.SmoothDamp(transform.forward, new Vector3(-mousePos.x + floorPos.x, 0f, -mousePos.y + floorPos.y), ref currentForwardVelocity, 0f);

                movementState = MovementState.LAttack;

                // Movement starts along the new facing with a small push of a tenth of attackDash,
                // which the LAttack block then eases to zero.
                currentMovement = transform.forward;
                moveSpeed = -attackDash / 10;
            }
            else if (Input.GetMouseButtonDown(1))//HeavyAttack
            {

            }
            else if (Input.GetKeyDown(KeyCode.E))
            {
                // The dash starts at the full -attackDash and decays to zero over attackDashLength
                // in the Dash block.
                movementState = MovementState.Dash;
                animator.SetBool("Dash", true);
                moveSpeed = -attackDash;
            }
            #endregion
        }
        #region REMAINING STATES

        // Runs in the same frame the state was chosen above, so an attack, roll or dash moves the
        // player at once.
        if (movementState == MovementState.LAttack)
        {
            moveSpeed = Mathf.SmoothDamp(moveSpeed, 0, ref moveSpeedVelocity, rollSlowDown);

            // Targets -forward times the negative speed, which moves the player along its facing.
            currentMovement = Vector2.SmoothDamp(currentMovement, new Vector2(-transform.forward.x, -transform.forward.z) * moveSpeed, ref currentMovementVelocity, accelerationTime);

            Vector3 moveDirection = new Vector3(currentMovement.x, gravityCurrent, currentMovement.y);

            animator.SetFloat("Speed", currentMovement.magnitude / speedRun);


            characterController.Move(moveDirection * Time.deltaTime);
        }
        else if (movementState == MovementState.Rolling)
        {
            #region GROUND MOVEMENT

            moveSpeed = Mathf.SmoothDamp(moveSpeed, sprinting ? -speedRun : -speedWalk, ref moveSpeedVelocity, rollSlowDown);

            // Unlike grounded movement, the input here is not normalized, so the raw axis values
            // steer the roll.
            currentMovement = Vector2.SmoothDamp(currentMovement, new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * moveSpeed, ref currentMovementVelocity, accelerationTime);

            Vector3 moveDirection = new Vector3(currentMovement.x, gravityCurrent, currentMovement.y);

            animator.SetFloat("Speed", currentMovement.magnitude / speedRun);

            transform.forward = Vector3.SmoothDamp(transform.forward, new Vector3(currentMovement.x + Random.Range(0.01f, 0.05f), 0, currentMovement.y + Random.Range(0.01f, 0.05f)), ref currentForwardVelocity, animSmoothTime);


            characterController.Move(moveDirection * Time.deltaTime);

            #endregion
        }
        else if (movementState == MovementState.Dash)
        {
            moveSpeed = Mathf.SmoothDamp(moveSpeed, 0, ref moveSpeedVelocity, attackDashLength);

            currentMovement = Vector2.SmoothDamp(currentMovement, new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * moveSpeed, ref currentMovementVelocity, accelerationTime);

            Vector3 moveDirection = new Vector3(currentMovement.x, gravityCurrent, currentMovement.y);

            animator.SetFloat("Speed", currentMovement.magnitude / speedRun);

            transform.forward = Vector3.SmoothDamp(transform.forward, new Vector3(currentMovement.x + Random.Range(0.01f, 0.05f), 0, currentMovement.y + Random.Range(0.01f, 0.05f)), ref currentForwardVelocity, animSmoothTime);


            characterController.Move(moveDirection * Time.deltaTime);
        }

        #endregion
    }

    /// <summary>
    /// Update never leaves Rolling on its own; this call is what ends a roll.
    /// </summary>
    public void StopRoll()
    {
        movementState = MovementState.Grounded;

        animator.SetBool("Rolling", false);
    }

    public void StopDash()
    {
        movementState = MovementState.Grounded;

        animator.SetBool("Dash", false);
    }

    /// <summary>
    /// Advances the combo from 1 to 2 to 3 and back to 1, and opens the attackTimerFree window in
    /// which the next click uses that stage.
    /// </summary>
    public void FinishAttackLight()
    {
        if (attackIndex < 3)
        {
            attackIndex++;
        }else
        {
            attackIndex= 1;
        }

        attackTimer = attackTimerFree;
        
        movementState = MovementState.Grounded;
        animator.SetInteger("AttackStage", 0);

        animator.SetBool("Attacking", false);

        sword.tag = "Player";


    }
    /// <summary>
    /// Also ends LAttack, but leaves the combo stage and the sword tag unchanged.
    /// </summary>
    public void FinishAttackHeavy()
    {
        attackTimer = attackTimerFree;

        movementState = MovementState.Grounded;

        animator.SetBool("Attacking", false);
    }

    public void Restart()
    {
        // An enabled CharacterController can override direct position writes, so it is switched
        // off for the teleport.
        characterController.enabled = false;
        transform.position = Vector3.one * 10;
        characterController.enabled = true;
        characterController.transform.position = Vector3.one * 5;
        animator.Play("Main");
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Rigidbody body = hit.collider.attachedRigidbody;

        // Colliders without a rigidbody, and kinematic bodies, are left alone.
        if (body == null || body.isKinematic)
            return;

        // Skips hits where the controller is moving mostly downward, such as landing or standing
        // on the object.
        if (hit.moveDirection.y < -0.3)
            return;

        Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

        // Pushes only horizontally, with force growing with the controller's speed and shrinking
        // with the body's mass; at speed 10 on a mass-2 body the factor is 10 × 0.7 / 2 = 3.5.
        body.AddForceAtPosition(pushDir * characterController.velocity.magnitude * pushPower / body.mass, hit.moveDirection);
    }
}

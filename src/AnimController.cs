/*
 * Drives the player character by making one AnimationBase from the serialized list the active
 * movement style. It forwards movement input to that style and to the CharacterController, steers
 * the Animator's Turn parameter, and switches a ragdoll on and off. A style switch runs through
 * the ChangeAnim coroutine: it ends the old style, waits its endDuration, starts the new one and
 * waits for its isReady flag, and Move does nothing in the meantime. Level initialization resets
 * Animator layers and parameters, returns to the run style and leaves ragdoll mode.
 */
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;
using System.Collections;

public class AnimController : MonoBehaviour
{
    /// <summary>
    /// Searched by moveType when switching styles; the first entry is the style started in Awake.
    /// </summary>
    [SerializeField] private List<AnimationBase> anims = new List<AnimationBase>();
    private Animator anim;
    private RagdollUtility ragdollUtility;
    public Rigidbody pelvis;
    private Vector3 ragdollStartPosition;
    private Vector3 pelvisLocalPosition;
    [SerializeField] private bool isRagdollActive;
    public AnimationBase currentAnim;
    public Vector3 currentDirection = Vector3.forward;
    public MoveType currentMoveType;
    private CharacterController control;
    private Vector3 _lastMovementDirection;
    /// <summary>
    /// Set by Stop and cleared by the next Move that gets past the checks; while it is set, Update
    /// calls the active style's Stop every frame.
    /// </summary>
    private bool isStoping;

    public static AnimController Instance;

    private void Awake()
    {
        // Keeps a single instance: a second copy destroys its own GameObject before touching the
        // animation list.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        currentAnim = anims[0];
        currentAnim.StartAnim();
    }

    void Start()
    {
        ragdollUtility = GetComponent<RagdollUtility>();
        anim = GetComponent<Animator>();
        control = GetComponent<CharacterController>();
        pelvisLocalPosition = pelvis.transform.localPosition;
        GamePlayManager.Instance.onLevelInitialized += (i) => ResetAnim();
    }

    public void Move(MovementData movementData)
    {
        if (!currentAnim.isReady)
        {
            return;
        }

        if (isRagdollActive)
        {
            return;
        }

        // A changed move type only starts the switch and does not move this frame; the old style's
        // EndAnim clears isReady, so later calls return at the first check until the new style is
        // ready, which keeps a second switch from starting.
        if (movementData.MoveType != currentAnim.moveType)
        {
            var moveDirection = movementData.MoveDistance.normalized;
            SetMoveType(movementData.MoveType, moveDirection);
            return;
        }

        isStoping = false;
        currentAnim.Move();
        // forward is read after the style's Move has updated it; a style that leaves it at 0 does
        // not translate the controller.
        if (currentAnim.forward > 0)
        {
            control.Move(movementData.MoveDistance);
            // While climbing up, MoveDirection is not used for facing; the last direction from
            // other move types is kept.
            if (movementData.MoveType != MoveType.climbUp)
            {
                transform.forward = movementData.MoveDirection;
                _lastMovementDirection = movementData.MoveDirection;
            }
            else
            {
                transform.forward = _lastMovementDirection;
            }
        }
    }

    public void SetTurn(Vector3 lookPosition)
    {
        var lookDirection = lookPosition - transform.position;
        // Worked case: forward (0,0,1) and a target straight to the right (1,0,0) give dot 0 and
        // cross y 1, so the value becomes 1 - 0 = 1, then 4.75, clamped to 1; a target on the left
        // at dot 0.95 gives -(0.05 * 4.75) = -0.2375.
        var dot = DotVertical(transform.forward, lookDirection);
        var sign = Vector3.Cross(transform.forward, lookDirection).y > 0 ? 1 : -1;
        if (sign == -1)
        {
            dot = 1 - dot;
            dot *= -1;
        }
        else
        {
            dot = 1 - dot;

        }
        dot *= 4.75f;
        dot = Mathf.Clamp(dot, -1, 1);
        // Moves the Animator value only part of the way each frame, with factor deltaTime * 2, so
        // turning eases in rather than jumping.
        dot = Mathf.Lerp(anim.GetFloat("Turn"), dot, Time.deltaTime * 2f);
        anim.SetFloat("Turn", dot);
    }

    /// <summary>
    /// Compares directions on the horizontal XZ plane only, so height differences do not change the
    /// turn amount.
    /// </summary>
    private float DotVertical(Vector3 a, Vector3 b)
    {
        Vector2 a2 = new Vector2(a.x, a.z);
        Vector2 b2 = new Vector2(b.x, b.z);

        return Vector2.Dot(a2.normalized, b2.normalized);
    }

    public void AddRagdollForce(Vector3 force)
    {
        print($"Ragdoll force{force}");
        if (isRagdollActive)
        {
            return;
        }

        isRagdollActive = true;

        EnableRagdoll(force);
    }

    /// <summary>
    /// Remembers the root position so DisableRagdoll can put the character back there; the force is
    /// a velocity change on the pelvis, independent of its mass.
    /// </summary>
    private void EnableRagdoll(Vector3 force)
    {
        ragdollStartPosition = transform.position;
        ragdollUtility.EnableRagdoll();
        pelvis.AddForce(force, ForceMode.VelocityChange);
    }

    private void DisableRagdoll()
    {
        print("Ragdol Disabled");
        // Restores the pelvis's saved local offset before handing control back from physics, then
        // moves the root to where the last ragdoll began; ResetAnim calls this even when no
        // ragdoll has run, and the stored position is then still Vector3.zero.
        pelvis.transform.localPosition = pelvisLocalPosition;
        ragdollUtility.DisableRagdoll();
        transform.position = ragdollStartPosition;
        isRagdollActive = false;
    }

    void Update()
    {
        if (isStoping)
        {
            currentAnim.Stop();
        }

        // Keyboard shortcuts: R launches the ragdoll with a fixed up-and-left push of 6, and A
        // restores the character.
        if (Input.GetKeyDown(KeyCode.R))
        {
            AddRagdollForce((Vector3.up + Vector3.left) * 6);
        }

        if (Input.GetKeyDown(KeyCode.A))
            DisableRagdoll();

    }

    public void Stop()
    {
        isStoping = true;
    }

    private void ResetAnim()
    {
        // Zeroes the first four Animator layers and gives full weight back only to the base layer,
        // matching the four layers AnimationBase.ChangeAnim scans.
        for (int i = 0; i < 4; i++)
        {
            anim.SetLayerWeight(i, 0);
        }

        anim.SetLayerWeight(0, 1);
        anim.SetFloat("Forward", 0);
        anim.SetFloat("Turn", 0);
       
            anim.SetBool("IsUpClimb", false);
            anim.SetBool("IsForwardClimb", false);
        
            anim.SetTrigger("Finish");
            // Switching to run also goes through ChangeAnim, so the controller stays disabled
            // until the run style reports ready.
            SetMoveType(MoveType.run, Vector3.forward);
        DisableRagdoll();
    }

    public void SetMoveType(MoveType newMoveType, Vector3 moveDirection)
    {
        StartCoroutine(ChangeAnim(newMoveType));
        currentDirection = moveDirection;
    }

    /// <summary>
    /// Returns 0 while a style switch is in progress, because isReady is false then.
    /// </summary>
    public float GetAnimForward()
    {
        if (currentAnim.isReady)
        {
            return currentAnim.forward;
        }
        return 0;
    }

    IEnumerator ChangeAnim(MoveType newMoveType)
    {
        currentAnim.EndAnim();
        // Disabled during the transition so the CharacterController does not act on the body while
        // the styles swap; it is re-enabled only after the new style is ready.
        control.enabled = false;

        yield return new WaitForSeconds(currentAnim.endDuration);
        currentAnim = anims.Find(a => a.moveType == newMoveType);

        currentAnim.StartAnim();

        yield return new WaitUntil(() => currentAnim.isReady);
        // Updated only after the new style is ready, so currentMoveType can lag currentAnim during
        // a switch.
        currentMoveType = newMoveType;
        control.enabled = true;
    }
}

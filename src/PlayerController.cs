/*
 * Keeps a single player object that forwards movement data and touch-end events from
 * GamePlayManager to AnimController. Contact with Obstacle-tagged colliders during play becomes a
 * clamped ragdoll force passed to GameOver. Awake subscribes to GamePlayManager.Instance, so that
 * instance must already exist when it runs.
 */
using ToolScripts.ColliderBridge;
using ToolScripts.Extentions;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    #region Fields

    private Vector3 _destLookRotation;


    public GameObject actor;

    private Rigidbody _rigidbody;

    #endregion

    #region Singleton Pattern

    public static PlayerController Instance { get; private set; }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        if (Instance != null)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        Instance = this;
        // Collision detection is turned off on the CharacterController, and obstacle contact is
        // handled by the listener added below.
        GetComponent<CharacterController>().detectCollisions = false;
        gameObject.AddComponent<ColliderListener>().onCollisionEnter += (collision) =>
        {
            if (collision.transform.CompareTag("Obstacle") && GamePlayManager.Instance.isGameStarted)
            {
                // The vector from the contact point to the player, flattened to the horizontal
                // plane, serves as the wall normal.
                Vector3 wallNormal = transform.position - collision.GetContact(0).point;
                wallNormal.y = 0;
                wallNormal = wallNormal.normalized;
                Vector3 ragdollForce =
                    (ConversionExtentions.ProjectedVector(collision.relativeVelocity, wallNormal) +
                     Vector3.up * 0.1f) *
                    100;
                // For example, a sum of (0.3, 0.1, 0) before scaling becomes (30, 10, 0), about
                // 31.6 long, and is clamped to length 15.
                ragdollForce = Vector3.ClampMagnitude(ragdollForce, 15);
                GamePlayManager.Instance.GameOver(ragdollForce);
            }
        };
        GamePlayManager.Instance.onPositionChanged += Move;
        GamePlayManager.Instance.onTouchEnded += OnTouchEnded;
        _rigidbody = transform.GetComponentInChildren<Rigidbody>();
    }

    void OnTouchEnded()
    {
        AnimController.Instance.Stop();
    }

    void OnDestroy()
    {
        GamePlayManager.Instance.onPositionChanged -= Move;
        GamePlayManager.Instance.onTouchEnded -= OnTouchEnded;
    }

    private void Move(MovementData movementData)
    {
        AnimController.Instance.Move(movementData);
    }

    public void Jump(Vector3 jumpDirection)
    {
    }

    void FixedUpdate()
    {
        // Runs on every physics step so the child Rigidbody is woken each step.
        _rigidbody.WakeUp();
    }

    public void ResetPlayer()
    {
        // The root goes back to the origin with identity rotation, and the actor is set 0.1 above
        // the origin.
        transform.position = Vector3.zero;
        actor.transform.position = Vector3.up * .1f;
        actor.transform.rotation = Quaternion.identity;
        _destLookRotation = Vector3.forward;
        transform.rotation = Quaternion.identity;
    }

    #endregion

    public void AddRagdollForce(Vector3 force)
    {
        AnimController.Instance.AddRagdollForce(force);
    }
    public GameObject testObject;
}

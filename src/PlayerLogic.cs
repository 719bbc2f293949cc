/*
 * Drives a 2D platformer character from arrow-key input each frame and places it from serialized
 * level data. Update reads the keys, sets facing by negating localScale.x, and picks an animation
 * by hashed state id. It then builds a velocity with gravity and damping, hands one frame of
 * movement to the Prime31 CharacterController2D, and reads the controller's velocity back as the
 * next frame's starting point. Awake must run first, since it caches the controller and animator
 * that Update uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class PlayerLogic : MonoBehaviour, IDeserializable
{
    #region fields

    /// <summary>
    /// Horizontal input as -1 for left, 1 for right and 0 for neither; Update multiplies it by
    /// runSpeed to get the target x velocity.
    /// </summary>
    [HideInInspector]
    private float normalizedHorizontalSpeed = 0;

    private CharacterController2D _controller;
    private Animator _animator;
    private RaycastHit2D _lastControllerColliderHit;
    private Vector3 _velocity;
    /// <summary>
    /// Animator state ids are hashed once in Awake, so Play takes an int each frame instead of a
    /// state name.
    /// </summary>
    private int JUMP;
    private int RUN;
    private int FALL;
    private int IDLE;


    public float gravity = -25f;
    public float runSpeed = 8f;
    public float groundDamping = 20f; // how fast do we change direction? higher means faster
    public float inAirDamping = 5f;
    public float jumpHeight = 3f;

    #endregion


    void Awake()
    {
        _animator = GetComponent<Animator>();
        RUN = Animator.StringToHash("player_run");
        IDLE = Animator.StringToHash("player_idle");
        JUMP = Animator.StringToHash("player_jump");
        FALL = Animator.StringToHash("player_fall");

        // listen to some events for illustration purposes
        _controller = GetComponent<CharacterController2D>();
        _controller.onControllerCollidedEvent += onControllerCollider;
        _controller.onTriggerEnterEvent += onTriggerEnterEvent;
        _controller.onTriggerExitEvent += onTriggerExitEvent;
    }


    #region Event Listeners

    void onControllerCollider(RaycastHit2D hit)
    {
        // bail out on plain old ground hits cause they arent very interesting
        if (hit.normal.y == 1f)
            return;
    }


    void onTriggerEnterEvent(Collider2D col)
    {
        Debug.Log("onTriggerEnterEvent: " + col.gameObject.name);
    }


    void onTriggerExitEvent(Collider2D col)
    {
        Debug.Log("onTriggerExitEvent: " + col.gameObject.name);
    }

    #endregion

    void Update()
    {
        if (_controller.isGrounded)
        {
            _velocity.y = 0;
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            normalizedHorizontalSpeed = 1;
            if (transform.localScale.x < 0f)
                transform.localScale = new Vector3(
                    -transform.localScale.x,
                    transform.localScale.y,
                    transform.localScale.z
                );

            if (_controller.isGrounded)
                _animator.Play(RUN);
        }
        else if (Input.GetKey(KeyCode.LeftArrow))
        {
            normalizedHorizontalSpeed = -1;
            if (transform.localScale.x > 0f)
                transform.localScale = new Vector3(
                    -transform.localScale.x,
                    transform.localScale.y,
                    transform.localScale.z
                );

            if (_controller.isGrounded)
                _animator.Play(RUN);
        }
        else
        {
            normalizedHorizontalSpeed = 0;

            if (_controller.isGrounded)
                _animator.Play(IDLE);
        }

        // we can only jump whilst grounded
        if (_controller.isGrounded && Input.GetKeyDown(KeyCode.UpArrow))
        {
            // This launch speed makes the arc peak at jumpHeight under gravity: with the defaults,
            // sqrt(2 * 3 * 25) is about 12.25 units per second.
            _velocity.y = Mathf.Sqrt(2f * jumpHeight * -gravity);
            _animator.Play(JUMP);
        }


        // Mathf.Lerp clamps its step to 0..1. At 60 frames per second, grounded damping 20 gives a
        // step near 0.33, closing a third of the gap to the target speed each frame, while the
        // in-air 5 gives about 0.08.
        float smoothedMovementFactor = _controller.isGrounded ? groundDamping : inAirDamping;
        _velocity.x = Mathf.Lerp(
            _velocity.x,
            normalizedHorizontalSpeed * runSpeed,
            Time.deltaTime * smoothedMovementFactor
        );

        // apply gravity before moving
        _velocity.y += gravity * Time.deltaTime;

        // This is requested after RUN, IDLE or JUMP, so a downward airborne frame ends on the fall
        // animation.
        if (_velocity.y < 0 && !_controller.isGrounded)
        {
            _animator.Play(FALL);
        }

        // if holding down bump up our movement amount and turn off oneWayPlatform for the duration of the move
        if (_controller.isGrounded && Input.GetKey(KeyCode.DownArrow))
        {
            // Unless a jump started this frame, y velocity here is only one frame of gravity, so
            // tripling it pushes down harder while one-way platforms are ignored for this move.
            _velocity.y *= 3f;
            _controller.ignoreOneWayPlatformsThisFrame = true;
        }

        _controller.move(_velocity * Time.deltaTime);

        // grab our current _velocity to use as a base for all calculations
        _velocity = _controller.velocity;
    }

    public void Deserialize(List<object> serializedData)
    {
        Debug.Log("Will deserialize.");
        // Element 2 of the data holds the position list, with x and y at indices 1 and 2; each is
        // divided by 50, so (100, 250) places the player at (2, 5).
        List<object> position = serializedData[2] as List<object>;
        int x = Convert.ToInt32(position[1]);
        int y = Convert.ToInt32(position[2]);
        Debug.Log("(" + x + "," + y + ")");
        this.transform.position = new Vector3(x / 50.0f, y / 50.0f, 0);
    }


}

/*
 * Drives a 2D platformer character each frame. Update turns keyboard or on-screen input into a
 * velocity using gravity, jump and smoothing rules, and hands it to the required Controller2D's
 * Move. The controller reports hits back through CollisionPreStep and the
 * onControllerCollidedEvent handler. The velocity field, the ignoreInput family of flags and
 * currentAnim are shared by every path. Scripted sequences (death hop, flag-pole slide, cloud
 * climb, pipe coroutines) set ignoreInput so Update applies only their fixed motion, and storing
 * the SUPER hash in currentAnim switches update, collision and animation to the super form.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;

namespace SA1
{
    /// <summary>
    /// Unity adds a Controller2D when this component is added, so the GetComponent in Start finds
    /// one.
    /// </summary>
    [RequireComponent(typeof(Controller2D))]
    public class Player : MonoBehaviour, IDeserializable, ICollisionDirector, ICollisionType
    {
        public Vector2 wallJumpClimb;
        public Vector2 wallJumpOff;
        public Vector2 wallLeap;

        /// <summary>
        /// Set by launches (Die, EnemyFlagpole hits) so that the step zeroing vertical velocity on
        /// floor or ceiling contact is skipped once; the next update clears it.
        /// </summary>
        public bool notGroundedThisFrame;
        public float gravity = -10f;
        /// <summary>
        /// Latched true when, in the air, input points against the current horizontal velocity, and
        /// cleared on landing; while set, the horizontal target uses airSpeed instead of moveSpeed.
        /// </summary>
        bool airHandling = false;
        /// <summary>
        /// One-shot flag that the next NormalUpdate reads and clears; if up is held at that moment,
        /// vertical velocity becomes the full jump velocity.
        /// </summary>
        public bool bounceOfEnemy;

        /// <summary>
        /// Read with canGoUpPipe on each input frame to start a pipe coroutine; pipe must be set
        /// whenever canGoDownPipe is true, since its PipeController is read.
        /// </summary>
        public bool canGoDownPipe;
        public bool canGoUpPipe;
        public GameObject pipe;

        public bool hasBow;
        public bool canShootArrow;
        public GameObject arrowShooterScript;

        public CollisionType collisionType = SA1.CollisionType.Player;

        /// <summary>
        /// Coyote-time window: true for StillCanJumpDT seconds after walking off a ledge, so a jump
        /// can still start while airborne.
        /// </summary>
        public bool StillCanJump;
        /// <summary>
        /// Ground contact from the previous Move result, used to spot the frame the player leaves
        /// the ground.
        /// </summary>
        private bool previousCollisionBellow;

        public float StillCanJumpDT = 1.0f;

        public Sprite superSprite;
        private SpriteRenderer spriteRenderer;

        /// <summary>
        /// Start derives maxJumpVelocity as |gravity| * timeToJumpApex (defaults: 10 * 0.4 = 4) and
        /// minJumpVelocity as sqrt(2 * |gravity| * minJumpHeight) (sqrt(20), about 4.47); changes
        /// after Start do not reach those two.
        /// </summary>
        public float maxJumpHeight = 4f;
        public float minJumpHeight = 1f;
        public float timeToJumpApex = 0.4f;
        /// <summary>
        /// Ground and air-handling target speeds in units per second; the directional input of -1,
        /// 0 or 1 is multiplied by one of them.
        /// </summary>
        public float moveSpeed = 6f;
        public float airSpeed = 3f;

        private float maxJumpVelocity;
        private float minJumpVelocity;

        /// <summary>
        /// Velocity in units per second; each frame it is scaled by Time.deltaTime and passed to
        /// controller.Move.
        /// </summary>
        Vector3 velocity;
        /// <summary>
        /// SmoothDamp's running rate-of-change state for velocity.x, carried between frames by ref.
        /// </summary>
        float smoothDampVX;

        /// <summary>
        /// Scripted-motion mode: NormalUpdate skips input and applies only the motion of isDead,
        /// goingDownFlagPole or goingToClouds, checked in that order.
        /// </summary>
        public bool ignoreInput;
        public bool goingToClouds;
        /// <summary>
        /// Set by the pipe coroutines, which translate the transform themselves, so NormalUpdate
        /// does not also call Move; Die clears it.
        /// </summary>
        public bool dontCallMoveOnController;

        bool isDead;
        public float slideDownPoleVelocity = -1;
        public bool goingDownFlagPole;
        public bool hitFlagPoleBlock;

        Controller2D controller;
        Animator animator;
        /// <summary>
        /// Hash of the last state passed to AnimatorPlay; the SUPER hash doubles as the super-form
        /// switch read by Update, CollisionPreStep, Die and AnimatorPlay.
        /// </summary>
        int currentAnim;
        int JUMP;
        int RUN;
        int FALL;
        int IDLE;
        int DIE;
        int SUPER;
        bool isSuper;

        public delegate void PlayerJumpDelegate(Player player);
        /// <summary>
        /// Invoked with this player on each jump started from input, after the jump velocity is
        /// set.
        /// </summary>
        public PlayerJumpDelegate jumpDelegate;

        public AudioClip deathSoundClip;
        public AudioClip jumpSoundClip;
        public AudioClip bounceSoundClip;
        /// <summary>
        /// Only read on a checkpoint restart; Start replaces it with the matching checkpoint when
        /// one is found.
        /// </summary>
        public Transform checkpoint;
        FollowTarget followScript;

        /// <summary>
        /// Caches animator state hashes and components, subscribes OnControllerColission to the
        /// controller's hit event and derives the jump velocities once. The main camera must carry
        /// FollowTarget, since both update routines read its scrollVertically flag.
        /// </summary>
        void Start()
        {
            animator = GetComponent<Animator>();
            RUN = Animator.StringToHash("player_run");
            IDLE = Animator.StringToHash("player_idle");
            JUMP = Animator.StringToHash("player_jump");
            FALL = Animator.StringToHash("player_fall");
            DIE = Animator.StringToHash("player_die");
            SUPER = Animator.StringToHash("player_super");
            controller = GetComponent<Controller2D>();
            controller.onControllerCollidedEvent += OnControllerColission;
            spriteRenderer = GetComponent<SpriteRenderer>();
            maxJumpVelocity = Mathf.Abs(gravity) * timeToJumpApex;
            minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(gravity) * minJumpHeight);
            followScript = Camera.main.GetComponent<FollowTarget>();

            // The first CheckpointController whose ID equals the saved checkpointID supplies the
            // spawn point; if none matches, the checkpoint assigned beforehand is used. That
            // checkpoint's object is then destroyed.
            if (GameState.instance.restartFromCheckpoint)
            {
                CheckpointController[] checkpoints = FindObjectsOfType<CheckpointController>();
                foreach (var cp in checkpoints)
                {
                    if (cp.ID == GameState.instance.checkpointID)
                    {
                        checkpoint = cp.transform;
                        break;
                    }
                }

                this.transform.position = checkpoint.position;
                Destroy(checkpoint.gameObject);

            }
        }

        /// <summary>
        /// Reports one direction from the keyboard and, when the UI controller exists, its
        /// on-screen flags. UP and DOWN use GetKeyDown, so they are true only on the press frame;
        /// LEFT and RIGHT read the raw horizontal axis and stay true while held. Without a UI
        /// controller the first switch answers each listed direction without touching controls.
        /// </summary>
        bool InputState(InputDirection dir)
        {
            UIGameSceneController controls = UIGameSceneController.instance;
            Vector2 input = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
            if (controls == null)
            {
                switch (dir)
                {
                    case InputDirection.UP:
                        return (Input.GetKeyDown(KeyCode.UpArrow));
                    case InputDirection.DOWN:
                        return (Input.GetKeyDown(KeyCode.DownArrow));
                    case InputDirection.LEFT:
                        return ((input.x < 0));
                    case InputDirection.RIGHT:
                        return ((input.x > 0));
                }
            }
            switch (dir)
            {
                case InputDirection.UP:
                    return (Input.GetKeyDown(KeyCode.UpArrow) || controls.inputUp);
                case InputDirection.DOWN:
                    return (Input.GetKeyDown(KeyCode.DownArrow) || controls.inputDown);
                case InputDirection.LEFT:
                    return ((input.x < 0) || controls.inputLeft);
                case InputDirection.RIGHT:
                    return ((input.x > 0) || controls.inputRight);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Held-up check used for bounces. The on-screen button counts only when the UI controller
        /// exists, as in InputState.
        /// </summary>
        bool RawInputUp()
        {
            UIGameSceneController controls = UIGameSceneController.instance;
            return (controls != null && controls.rawInputUp) || Input.GetKey(KeyCode.UpArrow);
        }

        /// <summary>
        /// Once GoSuper has stored the SUPER hash in currentAnim, SuperUpdate runs in place of
        /// NormalUpdate.
        /// </summary>
        void Update()
        {
            if (currentAnim != SUPER)
            {
                NormalUpdate();
            }
            else
            {
                SuperUpdate();
            }
        }

        void NormalUpdate()
        {
            // Falling below y = -1 kills the player unless the camera scrolls vertically; Die
            // returns early once isDead is set, so this may fire every frame of the death fall.
            if (transform.position.y < -1.0f && !followScript.scrollVertically)
            {
                Die();
            }

            if (ignoreInput)
            {
                if (isDead)
                {
                    // Dead: fall under double gravity with no horizontal motion.
                    velocity.y += gravity * 2 * Time.deltaTime;
                    velocity.x = 0;
                }
                else if (goingDownFlagPole)
                {
                    // Flag pole: slide at the fixed speed, and once the base block is hit also
                    // move right at 2 units per second.
                    velocity.y = slideDownPoleVelocity;
                    velocity.x = 0;
                    if (hitFlagPoleBlock)
                    {
                        velocity.x = 2;
                    }
                }
                else if (goingToClouds)
                {
                    // Cloud climb: rise at 10 units per second until above y = 10, then restore
                    // input and call SwitchToCloudArea.
                    velocity.y = 10;
                    if (transform.position.y > 10)
                    {
                        ignoreInput = false;
                        goingToClouds = false;
                        FindObjectOfType<SwitchToCloudArea>().OnSwitchToArea();
                    }
                }
                else
                {
                    velocity.y += gravity * Time.deltaTime;
                }

                // Landing or hitting a ceiling stops vertical motion, except on the frame a launch
                // set notGroundedThisFrame, whose upward velocity would otherwise be cancelled by
                // contact flags from the previous Move.
                if (notGroundedThisFrame)
                {
                    notGroundedThisFrame = false;
                }
                else
                {
                    if (controller.collisions.above || controller.collisions.below)
                    {
                        velocity.y = 0;
                    }
                }
                // Pipe coroutines set dontCallMoveOnController and move the transform themselves.
                if (!dontCallMoveOnController)
                {
                    controller.Move(velocity * Time.deltaTime);
                }

                // After the flag-pole block is reached, walk right facing right, showing fall
                // while dropping in the air and run otherwise.
                if (hitFlagPoleBlock)
                {
                    velocity.x = 2;
                    spriteRenderer.flipX = false;
                    if (velocity.y < 0 && !controller.collisions.below)
                    {
                        AnimatorPlay(FALL);
                    }
                    else
                    {
                        AnimatorPlay(RUN);
                    }
                }

                return;
            }

            // Left wins when both directions are held.
            float directionalInput = 0;
            if (InputState(InputDirection.LEFT))
            {
                directionalInput = -1;
            }
            else if (InputState(InputDirection.RIGHT))
            {
                directionalInput = 1;
            }

            // Touching a wall drops horizontal speed to zero before smoothing, so SmoothDamp
            // starts again from rest.
            if (controller.collisions.left || controller.collisions.right)
            {
                velocity.x = 0;
            }

            float speed = moveSpeed;

            // jump control
            if (!controller.collisions.below && !airHandling)
            {
                if (((velocity.x < 0f) && (directionalInput > 0f)) || ((velocity.x > 0f) && (directionalInput < 0f)))
                {
                    airHandling = true;
                }
            }

            if (controller.collisions.below)
            {
                airHandling = false;
            }

            if (airHandling)
            {
                speed = airSpeed;
            }

            float targetVX = directionalInput * speed;
            // SmoothDamp's smooth time is the fixed 0.1 s. Its maxSpeed caps speeding up at 10,
            // braking in air or with no input at 20, and turning around on the ground at 40.
            float maxSpeed = 10;

            // Mathf.Sign returns 1 for zero, so from rest a leftward target counts as a direction
            // change here while a rightward one does not.
            if (Mathf.Approximately(targetVX, 0) || Mathf.Sign(velocity.x) != Mathf.Sign(targetVX))
            {
                //decelarating
                if (!controller.collisions.below || Mathf.Approximately(targetVX, 0))
                {
                    maxSpeed = 20;
                }
                else
                {
                    maxSpeed = 40;
                }
            }

            float newVX = Mathf.SmoothDamp(velocity.x, targetVX, ref smoothDampVX, 0.1f, maxSpeed);
            // SmoothDamp only approaches its target, so values within 0.1 snap to it; this lets
            // velocity.x reach exactly 0 and the IDLE check below succeed.
            if (Mathf.Abs(newVX - targetVX) < 0.1f)
            {
                newVX = targetVX;
            }
            velocity.x = newVX;

            // Ground animation follows horizontal speed; facing follows input, so the sprite keeps
            // its last facing when no key is held.
            if (controller.collisions.below)
            {
                if (Mathf.Abs(velocity.x) > 0)
                {
                    AnimatorPlay(RUN);
                }
                else
                {
                    AnimatorPlay(IDLE);
                }
            }
            if (directionalInput > 0)
            {
                spriteRenderer.flipX = false;
            }
            else if (directionalInput < 0)
            {
                spriteRenderer.flipX = true;
            }

            // Airborne animation follows the sign of vertical velocity and overrides the ground
            // choice only when not grounded.
            if (velocity.y < 0 && !controller.collisions.below)
            {
                AnimatorPlay(FALL);
            }
            if (velocity.y > 0 && !controller.collisions.below)
            {
                AnimatorPlay(JUMP);
            }

            // Coyote time starts on the first frame after leaving the ground while falling; a jump
            // launch has upward velocity and does not start it. ResetStillCanJump clears it after
            // StillCanJumpDT seconds.
            if (previousCollisionBellow && !controller.collisions.below && velocity.y < 0)
            {
                StillCanJump = true;
                StartCoroutine("ResetStillCanJump");
            }

            // A jump needs the press frame of UP plus ground contact or coyote time; it consumes
            // the coyote window, notifies jumpDelegate and plays the sound only when SFX is
            // enabled in the game data.
            if (InputState(InputDirection.UP))
            {
                if (controller.collisions.below || StillCanJump)
                {
                    StillCanJump = false;
                    velocity.y = maxJumpVelocity;
                    AnimatorPlay(JUMP);
                    if (jumpDelegate != null)
                    {
                        jumpDelegate(this);
                    }
                    if (GameState.instance.gameData.SFX)
                    {
                        SFXPlayer.Play(jumpSoundClip);
                    }
                }
            }

            if (bounceOfEnemy)
            {
                bounceOfEnemy = false;
                if (RawInputUp())
                {
                    velocity.y = maxJumpVelocity;
                }
            }

            var controls = UIGameSceneController.instance;
            // Releasing up while rising faster than minJumpVelocity cuts vertical speed to it,
            // shortening the jump.
            if (Input.GetKeyUp(KeyCode.UpArrow) || (controls != null && controls.inputUpReleased))
            {
                if (velocity.y > minJumpVelocity)
                {
                    velocity.y = minJumpVelocity;
                }
            }

            // By operator precedence this reads (DOWN and canGoDownPipe) or canGoUpPipe or
            // (canGoDownPipe and a horizontal pipe): vertical down-pipes need DOWN, while up-pipes
            // and horizontal pipes start on contact. StartCoroutine runs to the first yield at
            // once, so ignoreInput is already set and this branch is not reached next frame.
            if (InputState(InputDirection.DOWN) && canGoDownPipe || canGoUpPipe || (canGoDownPipe && !pipe.GetComponent<PipeController>().verticalPipe))
            {
                if (canGoDownPipe)
                {
                    if (pipe.GetComponent<PipeController>().verticalPipe)
                    {
                        StartCoroutine("GoDownPipe");
                    }
                    else
                    {
                        StartCoroutine("GoDownHorizontalPipe");
                    }
                }
                else
                {
                    StartCoroutine("GoUpPipe");
                }
            }

            // Captured before this frame's Move, so the coyote check next frame compares two
            // consecutive Move results.
            previousCollisionBellow = controller.collisions.below;

            // Gravity is added before Move, and the input direction is passed to the controller
            // with the displacement.
            velocity.y += gravity * Time.deltaTime;
            controller.Move(velocity * Time.deltaTime, new Vector2(directionalInput, 0));

            // Same one-frame skip as in the scripted branch, applied here after the Move.
            if (notGroundedThisFrame)
            {
                notGroundedThisFrame = false;
            }
            else
            {
                if (controller.collisions.above || controller.collisions.below)
                {
                    velocity.y = 0;
                }
            }
        }

        /// <summary>
        /// Overwrites vertical velocity; the next update adds gravity from this value. Bouncy
        /// ground uses it in NormalCollisionPreStep.
        /// </summary>
        public void SetVerticalVelocity(float VY)
        {
            velocity.y = VY;
        }

        public void SetHorizontalVelocity(float VX)
        {
            velocity.x = VX;
        }

        /// <summary>
        /// The super form ignores input: horizontal speed stays zero and it falls under half
        /// gravity. currentAnim is cleared before Die because Die returns early while currentAnim
        /// is SUPER.
        /// </summary>
        void SuperUpdate()
        {
            if (transform.position.y < -1.0f && !followScript.scrollVertically)
            {
                currentAnim = 0;
                Die();
            }

            velocity.x = 0;
            velocity.y += gravity * 0.5f * Time.deltaTime;
            controller.Move(velocity * Time.deltaTime, new Vector2(0, 0));
        }

        /// <summary>
        /// Clears the coyote window after StillCanJumpDT seconds; a jump clears it sooner.
        /// </summary>
        IEnumerator ResetStillCanJump()
        {
            yield return new WaitForSeconds(StillCanJumpDT);

            StillCanJump = false;

            yield return null;
        }

        /// <summary>
        /// Controller2D receives the answer through ICollisionDirector; here false is returned for
        /// hits that are passed through or consumed, true for ordinary solid hits.
        /// </summary>
        public bool CollisionPreStep(RaycastHit2D hit)
        {
            if (currentAnim != SUPER)
            {
                return NormalCollisionPreStep(hit);
            }
            return SuperCollisionPreStep(hit);
        }



        /// <summary>
        /// Returns false for every hit, after breaking any IBreakable found on the collider.
        /// </summary>
        bool SuperCollisionPreStep(RaycastHit2D hit)
        {
            IBreakable breakable = hit.collider.GetComponent<IBreakable>();
            if (breakable != null)
            {
                breakable.Break();
            }
            return false;
        }

        /// <summary>
        /// Dispatches on tag. A negative normal y means the surface was struck from below while
        /// moving up; a positive one means landing on it. Unlisted tags, and listed cases that do
        /// not return, end in true.
        /// </summary>
        bool NormalCollisionPreStep(RaycastHit2D hit)
        {
            if (hit.collider.CompareTag("Box"))
            {
                BoxController box = hit.collider.GetComponent<BoxController>();
                // CantTouch boxes react only to hits from below and are then passed through; other
                // sides stay solid.
                if (box.type == BoxType.CantTouch)
                {
                    // We only hit from bottom
                    if (hit.normal.y < 0)
                    {
                        box.HitFromBottom();
                        return false;
                    }
                }
                // Invisible boxes are passable except when struck from below with input enabled.
                if (box.type == BoxType.Invisibox)
                {
                    if (hit.normal.y >= 0 || ignoreInput)
                    {
                        return false;
                    }
                }
                // Empty boxes are passable during the cloud climb.
                if (box.type == BoxType.Empty)
                {
                    if (this.goingToClouds)
                    {
                        return false;
                    }
                }
            }
            else if (hit.collider.CompareTag("Bow"))
            {
                Destroy(hit.collider.gameObject);
                this.hasBow = true;
                return false;
            }
            else if (hit.collider.CompareTag("FireFlower"))
            {
                Destroy(hit.collider.gameObject);
                this.Die();
                return false;
            }
            else if (hit.collider.CompareTag("Platform") || hit.collider.CompareTag("OneWayGround"))
            {
                // One-way surfaces are passable from below and solid when landed on or met
                // sideways, where normal y is zero.
                if (hit.normal.y < 0)
                {
                    return false;
                }
            }
            else if (hit.collider.CompareTag("Bridge") && hit.collider.isTrigger)
            {
                return false;
            }
            else if (hit.collider.CompareTag("Brick") && hit.collider.GetComponent<BrickController>().breaksOnTouch)
            {
                hit.collider.GetComponent<BrickController>().Explode();
                return false;
            }
            else if (hit.collider.CompareTag("GreenQuestionmark"))
            {
                // For these tags the object's own controller decides whether the hit blocks.
                return hit.collider.GetComponent<GreenQuestionmarkController>().CollisionWithPlayerPrestep(this);
            }
            else if (hit.collider.CompareTag("Coin"))
            {
                return hit.collider.GetComponent<FloatingCointController>().CollisionWithPlayerPreStep(this);
            }
            else if (hit.collider.CompareTag("BreakingPlatform"))
            {
                return hit.collider.GetComponent<BreakingPlatformController>().CollisionWithPlayerPreStep(this, hit);
            }
            else if (hit.collider.CompareTag("Grabby"))
            {
                hit.collider.GetComponent<Grabby>().CollisionWithPlayer(this, hit);
                return false;
            }
            else if (hit.collider.CompareTag("RocketGoomba"))
            {
                hit.collider.GetComponent<Enemy>().CollisionWithPlayer(this, hit);
                return false;
            }
            else if (hit.collider.CompareTag("Rocket"))
            {
                // Rockets are passed through here; their deadly contact is handled in
                // OnTriggerEnter2D.
                return false;
            }
            else if (hit.collider.CompareTag("BouncyGround"))
            {
                // Bouncy ground sets vertical speed to 7 and never blocks.
                SFXPlayer.Play(bounceSoundClip, 0.5f);
                SetVerticalVelocity(7.0f);
                return false;
            }
            else if (hit.collider.CompareTag("Trampooline"))
            {
                // Trampolines bounce the player only when landed on; other sides block.
                if (hit.normal.y > 0.0f)
                {
                    hit.collider.GetComponent<Trampooline>().BouncePlayer(this);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (hit.collider.CompareTag("Balerina"))
            {
                // Landing on a ballerina knocks it down and bounces at 7; any other contact kills.
                // Neither case blocks.
                if (hit.normal.y > 0.0f)
                {
                    hit.collider.GetComponent<Ballerina>().Fall();
                    velocity.y = 7;
                }
                else
                {
                    this.Die();
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Subscribed in Start to the controller's hit event. It returns nothing, so it only
        /// notifies hit objects or changes player state for later frames.
        /// </summary>
        void OnControllerColission(RaycastHit2D hit)
        {
            if (hit.collider.CompareTag("Brick"))
            {
                hit.transform.GetComponent<BrickController>().HitByPlayer(hit);
            }
            else if (hit.collider.CompareTag("Enemy"))
            {
                hit.collider.GetComponent<Enemy>().CollisionWithPlayer(this, hit);
            }
            else if (hit.collider.CompareTag("Box"))
            {
                hit.collider.GetComponent<BoxController>().HitByPlayer(hit);
            }
            else if (hit.collider.CompareTag("FallingGround"))
            {
                // This local controller hides the Controller2D field inside the branch; the ground
                // falls only when landed on.
                GroundController controller = hit.collider.GetComponent<GroundController>();
                if (controller.fallsWhenTouched)
                {
                    if (hit.normal.y > 0)
                    {
                        controller.StartFalling();
                    }
                }
            }
            else if (hit.collider.CompareTag("FlagPole"))
            {
                // The first flag-pole hit starts the scripted slide; destroying the collider
                // component stops further pole hits.
                if (!goingDownFlagPole)
                {
                    ignoreInput = true;
                    goingDownFlagPole = true;
                    velocity.y = 0;
                    hitFlagPoleBlock = false;
                    Destroy(hit.collider);
                }
            }
            else if (hit.collider.CompareTag("Block"))
            {
                // During the slide, reaching a Block switches to the walk-off; otherwise the block
                // handles the hit.
                if (goingDownFlagPole)
                {
                    hitFlagPoleBlock = true;
                }
                else
                {
                    hit.collider.GetComponent<BlockController>().CollisionWithPlayer(this, hit);
                }
            }
            else if (hit.collider.CompareTag("DialogBlock"))
            {
                // The dialog opens only when the block is struck from below.
                if (hit.normal.y < 0)
                {
                    hit.collider.GetComponent<DialogBlockController>().ShowDialogBox(true);
                }
            }
            else if (hit.collider.CompareTag("EnemyFlagpole"))
            {
                // Launches as a full jump, and notGroundedThisFrame keeps the post-Move contact
                // check from zeroing it. The pole controller sits on the collider's parent and is
                // activated once, with direction 1.
                velocity.y = maxJumpVelocity;
                notGroundedThisFrame = true;
                EnemyFlagpoleController controller = hit.collider.transform.parent.GetComponent<EnemyFlagpoleController>();
                if (!controller.active)
                {
                    controller.active = true;
                    controller.direction = 1;
                }
            }
            else if (hit.collider.CompareTag("NoteBlock"))
            {
                hit.collider.GetComponent<NoteBlockController>().CollisionWithPlayer(this);
            }
            else if (hit.collider.CompareTag("GreenPlatform"))
            {
                hit.collider.GetComponent<GreenPlatformController>().OnCollisionWithPlayer(this);
            }
            else if (hit.collider.CompareTag("PSwitch"))
            {
                /* Check player force is falling from above */
                if (hit.normal.y > 0)
                {
                    hit.collider.GetComponent<PSwitchController>().CollisionWithPlayerFromAbove(this);
                }
            }
        }

        /// <summary>
        /// Trigger contacts with hazards call Die, which returns early when already dead or super.
        /// </summary>
        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Brick"))
            {
                other.GetComponent<BrickController>().CollidesWithPlayer(GetComponent<Collider2D>());
            }
            else if (other.CompareTag("Rocket"))
            {
                Die();
            }
            else if (other.CompareTag("BigGoomba"))
            {
                Die();
            }
            else if (other.CompareTag("Piano"))
            {
                Die();
            }
            else if (other.CompareTag("Laser"))
            {
                Die();
            }
            else if (other.CompareTag("Wreckingball"))
            {
                // A wrecking ball kills only while its horizontal speed exceeds 10 units per
                // second.
                Rigidbody2D rigidbody = other.GetComponent<Rigidbody2D>();
                if (Mathf.Abs(rigidbody.velocity.x) > 10.0f)
                {
                    Die();
                }
            }
            else if (other.CompareTag("Bomb"))
            {
                // The bomb explodes after the death is recorded.
                Die();
                other.GetComponent<BombController>().Explode();
            }
            else if (other.CompareTag("Spikes"))
            {
                Die();
            }

        }

        /// <summary>
        /// Turns the player into the super form once; later calls return at once. Storing the SUPER
        /// hash reroutes Update and CollisionPreStep and freezes AnimatorPlay, and disabling the
        /// animator keeps the assigned sprite in place.
        /// </summary>
        public void GoSuper()
        {
            if (isSuper)
            {
                return;
            }

            isSuper = true;
            currentAnim = SUPER;
            animator.enabled = false;

            SpriteRenderer sprt = GetComponent<SpriteRenderer>();

            sprt.sprite = superSprite;
            // Scale is reset and the box collider sized to the super sprite's bounds, so hits
            // match the new sprite.
            transform.localScale = Vector3.one;
            BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();

            boxCollider.size = new Vector2(superSprite.bounds.size.x, superSprite.bounds.size.y);

            // The larger box gets twice the rays per side; CalculateRaySpacing must run after both
            // the counts and the size change.
            controller.horizontalRayCount *= 2;
            controller.verticalRayCount *= 2;
            controller.CalculateRaySpacing();

            Vector2 point1 = new Vector2(boxCollider.bounds.min.x, boxCollider.bounds.min.y);
            Vector2 point2 = new Vector2(boxCollider.bounds.max.x, boxCollider.bounds.max.y);

            // Anything breakable already overlapping the new box is broken at once.
            Collider2D[] overlaps = Physics2D.OverlapAreaAll(point1, point2);

            foreach (Collider2D collider in overlaps)
            {
                IBreakable breakable = collider.GetComponent<IBreakable>();
                if (breakable != null)
                {
                    breakable.Break();
                }
            }
        }

        /// <summary>
        /// Records and plays an animator state; once in the super form it changes nothing.
        /// </summary>
        void AnimatorPlay(int anim)
        {
            if (currentAnim == SUPER)
            {
                return;
            }
            currentAnim = anim;
            animator.Play(anim);
        }

        /// <summary>
        /// Lets other code refresh ray spacing after the collider size changes.
        /// </summary>
        public void RecomputeRaySpacing()
        {
            controller.CalculateRaySpacing();
        }

        /// <summary>
        /// Runs in three phases: slide over 0.3 s to the pipe's x, sink at 0.8 units per second for
        /// 2 s (1.6 units), then leave by the next level, the pipe's area switcher, or riding the
        /// pipe off as a rocket. takeOffPipe holds the pipe captured at the start.
        /// </summary>
        IEnumerator GoDownPipe()
        {
            ignoreInput = true;
            dontCallMoveOnController = true;
            GetComponent<SpriteRenderer>().sortingLayerName = "PipeRocket";

            GameObject takeOffPipe = this.pipe;
            float dt = 0.3f;

            // Speed is set so the gap closes in 0.3 s: with the player at x = 5 and the pipe at x
            // = 4.4, it moves left at 0.6 / 0.3 = 2 units per second. This local velocity hides
            // the velocity field.
            float dist = Mathf.Abs(this.transform.position.x - pipe.transform.position.x);
            float direction = -Mathf.Sign(this.transform.position.x - pipe.transform.position.x);
            float velocity = dist / dt;

            while (dt > 0.0f)
            {
                float move = velocity * Time.deltaTime;
                dt -= Time.deltaTime;
                this.transform.Translate(new Vector3(direction * move, 0, 0));
                yield return 0;
            }

            velocity = 0.8f;
            dt = 2;
            while (dt > 0.0f)
            {
                dt -= Time.deltaTime;

                this.transform.Translate(new Vector3(0, -velocity * Time.deltaTime, 0));
                yield return 0;
            }

            PipeController pipeController = takeOffPipe.GetComponent<PipeController>();

            IAreaSwitcher areaSwitcher = null;
            if (pipeController.areaSwitcher != null)
            {
                areaSwitcher = pipeController.areaSwitcher.GetComponent<IAreaSwitcher>();
            }

            // The next level takes precedence over an area switcher; with neither, the player is
            // parented to the pipe's first child, the rocket trail starts and the camera stops
            // following.
            if (takeOffPipe.GetComponent<PipeController>().goesToNextLevel)
            {
                GameState.instance.RunNextLevel();
            }
            else if (areaSwitcher != null)
            {
                areaSwitcher.SwitchArea();
            }
            else
            {
                this.transform.parent = takeOffPipe.transform.GetChild(0).transform;
                takeOffPipe.GetComponent<PipeController>().rocketTrail.Play();
                ParticleSystemRenderer psr = takeOffPipe.GetComponent<PipeController>().rocketTrail.GetComponent<ParticleSystemRenderer>();
                psr.sortingLayerName = "Ground";
                takeOffPipe.GetComponent<PipeController>().TakeOff();
                Camera.main.GetComponent<FollowTarget>().target = null;
            }
        }

        /// <summary>
        /// Same phases as GoDownPipe, but aligned in y and exiting to the right at 0.8 units per
        /// second, with no area-switcher exit.
        /// </summary>
        IEnumerator GoDownHorizontalPipe()
        {
            ignoreInput = true;
            dontCallMoveOnController = true;
            GetComponent<SpriteRenderer>().sortingLayerName = "PipeRocket";

            GameObject takeOffPipe = this.pipe;
            float dt = 0.3f;

            float dist = Mathf.Abs(this.transform.position.y - pipe.transform.position.y);
            float direction = -Mathf.Sign(this.transform.position.y - pipe.transform.position.y);
            float velocity = dist / dt;

            while (dt > 0.0f)
            {
                float move = velocity * Time.deltaTime;
                dt -= Time.deltaTime;
                this.transform.Translate(new Vector3(0, direction * move, 0));
                yield return 0;
            }

            velocity = 0.8f;
            dt = 2;
            while (dt > 0.0f)
            {
                dt -= Time.deltaTime;

                this.transform.Translate(new Vector3(velocity * Time.deltaTime, 0, 0));
                yield return 0;
            }

            if (takeOffPipe.GetComponent<PipeController>().goesToNextLevel)
            {
                GameState.instance.RunNextLevel();
            }
            else
            {
                this.transform.parent = takeOffPipe.transform.GetChild(0).transform;
                takeOffPipe.GetComponent<PipeController>().rocketTrail.Play();
                ParticleSystemRenderer psr = takeOffPipe.GetComponent<PipeController>().rocketTrail.GetComponent<ParticleSystemRenderer>();
                psr.sortingLayerName = "Ground";
                takeOffPipe.GetComponent<PipeController>().TakeOff();
                Camera.main.GetComponent<FollowTarget>().target = null;
            }
        }

        /// <summary>
        /// Aligns in x, rises 1.6 units over 2 s, then always starts the next level.
        /// </summary>
        IEnumerator GoUpPipe()
        {
            ignoreInput = true;
            dontCallMoveOnController = true;
            GetComponent<SpriteRenderer>().sortingLayerName = "PipeRocket";

            float dt = 0.3f;

            float dist = Mathf.Abs(this.transform.position.x - pipe.transform.position.x);
            float direction = -Mathf.Sign(this.transform.position.x - pipe.transform.position.x);
            float velocity = dist / dt;

            while (dt > 0.0f)
            {
                float move = velocity * Time.deltaTime;
                dt -= Time.deltaTime;
                this.transform.Translate(new Vector3(direction * move, 0, 0));
                yield return 0;
            }

            velocity = 0.8f;
            dt = 2;
            while (dt > 0.0f)
            {
                dt -= Time.deltaTime;

                this.transform.Translate(new Vector3(0, velocity * Time.deltaTime, 0));
                yield return 0;
            }

            GameState.instance.RunNextLevel();
        }

        /// <summary>
        /// Does nothing when already dead or super. Otherwise the camera stops following, the
        /// controller's contact flags are reset, and scripted motion begins with an upward 15 and
        /// the one-frame contact skip on the Trigger layer.
        /// </summary>
        public void Die()
        {
            if (isDead || currentAnim == SUPER)
            {
                return;
            }

            Camera.main.GetComponent<FollowTarget>().target = null;
            controller.handleNoCollisions = true;
            controller.collisions.Reset();
            ignoreInput = true;
            dontCallMoveOnController = false;
            velocity.y = 15;
            notGroundedThisFrame = true;
            gameObject.layer = LayerMask.NameToLayer("Trigger");
            isDead = true;
            AnimatorPlay(DIE);

            SFXPlayer.Play(deathSoundClip);

            // A life is spent and saved here; the death count for the current level and the death
            // position are written after SaveData runs.
            GameState.instance.currentSlot.lives--;
            GameState.instance.SaveData();

            GameState.instance.deaths[GameState.instance.currentLevel] += 1;

            GameState.instance.lastDeathX = this.transform.position.x;
            GameState.instance.lastDeathY = this.transform.position.y;

            UIGameSceneController.instance.muteBGM();
            UIGameSceneController.instance.ShowDeathLayer(2);
        }

        /// <summary>
        /// Reads the third entry of serializedData as a list whose second and third items are x and
        /// y in units of 1/50: (250, 100) places the player at (5, 2, 0). The first item of that
        /// list is not read.
        /// </summary>
        public void Deserialize(List<object> serializedData)
        {
            Debug.Log("Will deserialize.");
            List<object> points = serializedData[2] as List<object>;
            int x = Convert.ToInt32(points[1]);
            int y = Convert.ToInt32(points[2]);
            Debug.Log("Player: (" + x + "," + y + ")");

            this.transform.position = new Vector3(x / 50.0f, y / 50.0f, 0);
        }

        /// <summary>
        /// Returns the field, which defaults to Player.
        /// </summary>
        public CollisionType CollisionType()
        {
            return this.collisionType;
        }

    }
}

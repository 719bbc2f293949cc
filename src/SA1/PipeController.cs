/*
 * A level pipe built from a top part and a stretched bottom part, laid out from serialized level
 * data. Its trigger tells the player whether it may enter up or down and which pipe it is in, and
 * shows a down arrow for vertical pipes when the game UI exists. TakeOff turns the pipe into a
 * rocket that rises every frame and kills the player four seconds later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA1
{
    public class PipeController : MonoBehaviour, IDeserializable
    {
        public GameObject top;
        public GameObject bottom;
        public float height;
        // pipe is painted upside down
        // OR Local Scale x = -1
        public bool verticalPipe = true;
        // Go down
        public bool canGoDown;
        public bool hollow;

        public bool flipY;

        public ParticleSystem rocketTrail;
        public float flySpeed = 20;
        public bool fly;
        public AudioClip flySound;

        public bool goesToNextLevel;
        public GameObject areaSwitcher;


        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if (fly) {
                transform.Translate(0, flySpeed * Time.deltaTime, 0);
            }
        }

        public void TakeOff()
        {
            SFXPlayer.Play(flySound, 1f);
            fly = true;

            // Invoked by name, so renaming TakeOffAnimationComplete stops the delayed call without
            // any error.
            Invoke("TakeOffAnimationComplete", 4f);
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("Player")) {
                Player player = other.GetComponent<Player>();

                // A flipped pipe is rotated upside down, so the player may go up it instead; the
                // arrow hint applies only to unflipped pipes.
                if (flipY) {
                    player.canGoUpPipe = true;
                } else {
                    player.canGoDownPipe = true;
                    if (verticalPipe == true && UIGameSceneController.instance != null) {
                        UIGameSceneController.instance.downArrow.SetActive(true);
                    }
                }

                player.pipe = gameObject;
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (other.CompareTag("Player")) {
                Player player = other.GetComponent<Player>();

                if (flipY) {
                    player.canGoUpPipe = false;
                } else {
                    player.canGoDownPipe = false;
                    if (verticalPipe == true && UIGameSceneController.instance != null) {
                        UIGameSceneController.instance.downArrow.SetActive(false);
                    }
                }

                player.pipe = null;
            }
        }

        public void TakeOffAnimationComplete()
        {
            // Takes the first Player found in the scene; if there is none, player is null and the
            // next line throws.
            Player player = FindObjectOfType<Player>();
            player.transform.parent = Camera.main.transform.parent;

            player.Die();
        }

        public void Deserialize(List<object> serializedData)
        {
            // Each entry is a list whose value sits at index 1. Entry 2 is the position and entry
            // 3 the height; the optional entries 4, 5 and 6 are hollow, flipY and canGoDown.
            // Shorter data keeps the defaults.
            List<object> position = serializedData[2] as List<object>;
            int x = System.Convert.ToInt32(position[1]);
            int y = System.Convert.ToInt32(position[2]);

            // vertical pipes are boo-growers and are positioned from the center, not the upper left corner
            // we'll adjust the X by half the width, so that the code always positions pipes based on their position in Prefab Maker
            float pipeWidth = top.GetComponent<BoxCollider2D>().size.x;
            // Values are in fiftieths of a unit and shifted by half the top's collider width, so x
            // = 100 with a width of 1 gives 2.5.
            transform.position = new Vector3(x / 50f, y / 50f) + new Vector3(pipeWidth / 2f, 0, 0);

            List<object> heightData = serializedData[3] as List<object>;
            height = System.Convert.ToInt32(heightData[1]) / 50f;

            float pipeBottomHeight = bottom.GetComponent<BoxCollider2D>().size.y;
            // Stretches the bottom to the full height: a height of 150 gives 3 units, and over a
            // 1-unit collider that means a scale of 3.
            float yScale = height / pipeBottomHeight;
            bottom.transform.localScale = new Vector3(bottom.transform.localScale.x, yScale, bottom.transform.localScale.z);

            float topSize = top.GetComponent<BoxCollider2D>().size.y;
            // A height of 3 with a 0.5 top collider puts the top at local y = 2.5.
            float newY = height - topSize;
            top.transform.localPosition = new Vector3(top.transform.localPosition.x, newY, top.transform.localPosition.z);


            BoxCollider2D collider = GetComponent<BoxCollider2D>();
            // Moves the root trigger up to the pipe's top end.
            collider.offset = new Vector2(0, height);


            // Prefab maker v2
            if (serializedData.Count > 4) {
                List<object> hollowData = serializedData[4] as List<object>;
                hollow = System.Convert.ToBoolean(hollowData[1]);

                if (hollow) {
                    // flip box2d enable/disable
                    foreach (BoxCollider2D col in GetComponentsInChildren<BoxCollider2D>()) {
                        // Swaps the enabled state of every BoxCollider2D on the pipe and its
                        // children, the root's own included.
                        col.enabled = !col.enabled;
                    }
                }
            }

            if (serializedData.Count > 5) {
                List<object> flip = serializedData[5] as List<object>;
                flipY = System.Convert.ToBoolean(flip[1]);

                if (flipY) {
                    // Translate runs in local space before the rotation, so raising by height and
                    // then turning 180 degrees makes the pipe hang down over the same span.
                    transform.Translate(0, height, 0);
                    transform.Rotate(0, 0, 180f);
                }
            }

            // must be after it's positioned!
            if (serializedData.Count > 6) {
                List<object> canGoDownData = serializedData[6] as List<object>;
                canGoDown = System.Convert.ToBoolean(canGoDownData[1]);

                // Overrides whatever the hollow toggle did to the root trigger.
                GetComponent<BoxCollider2D>().enabled = canGoDown;
            }
        }
    }
}

/*
 * Runs a single block that the player hits. Start picks the sprite for its BoxType. HitByPlayer
 * sends a hit from below to HitFromBottom and a landing on top to Explode. HitFromBottom changes
 * the type and calls ActivatePayload, which either switches on a preset GameObject or instantiates
 * a prefab from Resources by BoxPayload and hands the box to the spawned object's SpawnOutOfBox;
 * the many-coin, goomba and purple mushroom cases use timed coroutines. Deserialize fills
 * position, type, payload and trigger ids from level data, ArmTriggers registers the block with
 * matching TriggerControllers, and Break and Explode replace the block with four flying brick
 * pieces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SA1
{
    // This script enables generating multiple types of item boxes (from one to many items) according to user's input.
    public class BoxController : MonoBehaviour, IDeserializable, ICanArmTriggers, IBreakable {
        // Public variables (Inspector).
        public BoxType type; // Type of box, which defines it's behaviour.
        public BoxPayload payloadType; // Type of item that a normal box drops.
        public GameObject payload; // Override type: if this has an object, then box drops this object instead of a page's prefab item.
        /// <summary>
        /// Id of a TriggerController this box joins in ArmTriggers; an empty string skips the
        /// search.
        /// </summary>
        public string trigger1;
        public string trigger2;
        /// <summary>
        /// Only checked in HitByPlayer: when true, landing on the box after it has become Empty
        /// makes it explode.
        /// </summary>
        public bool breakable;

        // Sprites for multiple box graphics (Inspector).
        public Sprite normalSprite; // Active box sprite (before hitting).
        public Sprite emptySprite; // Empty box sprite (after hitting).
        public Sprite brickedSprite; // Bricked box sprite.

        // Private variables.
        bool exploded;
        /// <summary>
        /// Found once in Start and read only by the CantTouch case to place the box above the
        /// player's head.
        /// </summary>
        Player player;

        // = = = = | METHODS | = = = =

        // Use this for initialization.
        void Start() {
            SpriteRenderer rend = this.GetComponent<SpriteRenderer>();
            // An Invisibox starts with its renderer off; HitFromBottom turns it back on when the
            // box is found.
            if (this.type == BoxType.Invisibox) {
                rend.enabled = false;
            }
            if (this.type == BoxType.Empty) {
                rend.sprite = this.emptySprite;
            }
            else if (this.type == BoxType.Bricked) {
                rend.sprite = this.brickedSprite;
            }
            player = FindObjectOfType<Player>();
        }

        public void HitByPlayer(RaycastHit2D hit) {
            // A contact normal pointing down is treated as a hit from below, one pointing up as a
            // landing on top, and a zero y (side contact) does nothing.
            if (hit.normal.y < 0) {
                HitFromBottom();
            } else if (hit.normal.y > 0) {
                if (breakable && type == BoxType.Empty) {
                    Explode();
                }
            }
        }

        public void HitFromBottom() {
            switch (this.type) {
                case BoxType.Normal:
                // Normal and Bricked boxes both turn Empty before the payload spawns, so a second
                // hit matches no case and gives nothing; Empty boxes fall through the switch
                // untouched.
                case BoxType.Bricked:
                    this.type = BoxType.Empty;
                    SpriteRenderer renderer = this.GetComponent<SpriteRenderer>();
                    renderer.sprite = this.emptySprite;
                    this.ActivatePayload();
                    break;
                case BoxType.CantTouch:
                    // CantTouch jumps to just above the player's head: player y plus half the
                    // player's collider height plus 0.3. Example: a player at y 2 with a collider
                    // 1 high gives 2.8, so a box at y 2 moves to 2.8 while a box at y 3 stays put.
                    Vector3 playerPos = player.transform.position;
                    float calcY = playerPos.y + player.GetComponent<BoxCollider2D>().size.y / 2f + 0.3f;
                    playerPos.y = Mathf.Max(this.transform.position.y, calcY);
                    // The box never ends up lower than where it started.
                    this.transform.position = new Vector3 (
                        this.transform.position.x,
                        playerPos.y,
                        this.transform.position.z
                    );
                    break;
                case BoxType.Invisibox:
                    SpriteRenderer renderer2 = this.GetComponent<SpriteRenderer>();
                    renderer2.sprite = this.emptySprite;
                    renderer2.enabled = true;
                    Color color = renderer2.color;
                    // Full alpha undoes the 0.3 transparency that Deserialize gives an Invisibox.
                    color.a = 1f;
                    renderer2.color = color;
                    this.type = BoxType.Empty;
                    this.ActivatePayload();
                    break;
            }
        }

        public void ArmTriggers() {
            // Every TriggerController in the scene is scanned, and this GameObject is added to the
            // entities of each one whose idString equals trigger1, so several controllers with the
            // same id all get the box.
            if (trigger1.Length > 0) {
                TriggerController[] triggerControllers = FindObjectsOfType(typeof (TriggerController)) as TriggerController[];
                foreach (TriggerController controller in triggerControllers) {
                    if (controller.idString == trigger1) {
                        controller.entities.Add(this.gameObject);
                    }
                }
            }
        }

        // Method for item spawning.
        void ActivatePayload() {
            // A preset payload object takes priority over payloadType: it is only switched on
            // where it already sits, and no prefab is loaded.
            if (this.payload != null) {
                this.payload.SetActive(true);
                return;
            }
            switch (this.payloadType) {
                case BoxPayload.Coin:
                    // Spawned items appear offset by half the box collider's width and height from
                    // the box's transform position; the same offset is used in every case below.
                    Vector2 size0 = this.GetComponent<BoxCollider2D>().size;
                    GameObject.Instantiate(
                        Resources.Load("Prefabs/Coin", typeof(GameObject)),
                        this.transform.position + new Vector3 (size0.x / 2f, size0.y / 2f, 0f),
                        Quaternion.identity
                    );
                    break;
                case BoxPayload.CoinMany:
                    Vector2 size1 = this.GetComponent<BoxCollider2D>().size;
                    GameObject.Instantiate(
                        Resources.Load("Prefabs/Coin", typeof(GameObject)),
                        this.transform.position + new Vector3 (size1.x / 2f, size1.y / 2f, 0f),
                        Quaternion.identity
                    );
                    // CoinMany drops one coin here at once and ten more from SpawnCoins, eleven in
                    // all.
                    this.StartCoroutine("SpawnCoins");
                    break;
                case BoxPayload.RoundGoomba:
                    Vector2 size2 = this.GetComponent<BoxCollider2D>().size;
                    GameObject goomba = GameObject.Instantiate (
                        Resources.Load ("Prefabs/SA_1/RoundGoomba", typeof (GameObject)),
                        this.transform.position + new Vector3(size2.x / 2f, size2.y / 2f, 0f),
                        Quaternion.identity
                    ) as GameObject;
                    // Goomba-type payloads have their ActivateAfterDelay component removed; the
                    // mushroom, star and flower cases below do not remove it.
                    GameObject.Destroy(goomba.GetComponent<ActivateAfterDelay>());
                    goomba.GetComponent<RoundGoombaController>().SpawnOutOfBox(this);
                    break;
                case BoxPayload.ShellGoomba:
                    Vector2 size3 = this.GetComponent<BoxCollider2D>().size;
                    GameObject shellgoomba = GameObject.Instantiate (
                        Resources.Load ("Prefabs/ShellGoomba", typeof (GameObject)),
                        this.transform.position + new Vector3(size3.x / 2f, size3.y / 2f + 0.3f, 0f),
                        Quaternion.identity
                    ) as GameObject;
                    GameObject.Destroy(shellgoomba.GetComponent<ActivateAfterDelay>());
                    shellgoomba.GetComponent<ShellGoombaController>().SpawnOutOfBox(this);
                    break;
                case BoxPayload.SpikeGoomba:
                    Vector2 size4 = this.GetComponent<BoxCollider2D>().size;
                    GameObject spikegoomba = GameObject.Instantiate (
                        Resources.Load ("Prefabs/SpikeGoomba", typeof (GameObject)),
                        this.transform.position + new Vector3(size4.x / 2f, size4.y / 2f, 0f),
                        Quaternion.identity
                    ) as GameObject;
                    GameObject.Destroy(spikegoomba.GetComponent<ActivateAfterDelay>());
                    spikegoomba.GetComponent<SpikeGoombaController>().SpawnOutOfBox(this);
                    break;
                case BoxPayload.Goombas:
                    // Goombas and PurpleMushroom start coroutines that loop with no exit of their
                    // own, spawning every 0.6 seconds until the box's GameObject is destroyed or
                    // disabled. All three coroutines are started by string name, so renaming their
                    // methods breaks the lookup at run time rather than at compile time.
                    this.StartCoroutine("SpawnGoombas");
                    break;
                case BoxPayload.RedMushroom:
                    Vector2 size5 = this.GetComponent<BoxCollider2D>().size;
                    GameObject mushroom1 = GameObject.Instantiate (
                        Resources.Load ("Prefabs/SA_1/RedMushroom", typeof (GameObject)),
                        this.transform.position + new Vector3(size5.x / 2f, size5.y / 2f, 0f),
                        Quaternion.identity
                    ) as GameObject;
                    mushroom1.GetComponent<RedMushroomController>().SpawnOutOfBox(this);
                    break;

                case BoxPayload.Starman:
                    Vector2 size6 = this.GetComponent<BoxCollider2D>().size;
                    GameObject mushroom2 = GameObject.Instantiate (
                        Resources.Load ("Prefabs/SA_1/Starman", typeof (GameObject)),
                        this.transform.position + new Vector3(size6.x / 2f, size6.y / 2f, 0f),
                        Quaternion.identity
                    ) as GameObject;
                    mushroom2.GetComponent<StarController>().SpawnOutOfBox(this);
                    break;

                case BoxPayload.FireFlower:
                    Vector2 size7 = this.GetComponent<BoxCollider2D>().size;
                    GameObject mushroom3 = GameObject.Instantiate (
                        Resources.Load ("Prefabs/FireFlower", typeof (GameObject)),
                        this.transform.position + new Vector3(size7.x / 2f, size7.y / 2f, 0f),
                        Quaternion.identity
                    ) as GameObject;
                    mushroom3.GetComponent<FireFlowerController>().SpawnOutOfBox(this);
                    break;

                case BoxPayload.PurpleMushroom:
                    this.StartCoroutine("SpawnPurpleMushrooms");
                    break;
            }
        }

        IEnumerator SpawnCoins() {
            // Ten coins are dropped 0.1 seconds apart, the first one at once, so the last appears
            // 0.9 seconds after the hit.
            int coins = 10;
            Vector2 size = GetComponent<BoxCollider2D>().size;
            Debug.Log("exec");
            while (coins > 0) {
                --coins;
                GameObject coin = GameObject.Instantiate(Resources.Load("Prefabs/Coin", typeof(GameObject)), this.transform.position + new Vector3(size.x / 2, size.y / 2, 0), Quaternion.identity) as GameObject;
                // Deal with sorting of coins wrt block
                SpriteRenderer renderer = coin.transform.GetChild(0).GetComponent<SpriteRenderer>();
                // coins is already decremented here, so the orders run from 0 for the first coin
                // (10 - 9 - 1) up to 9 for the last (10 - 0 - 1), drawing each newer coin over the
                // older ones.
                renderer.sortingOrder = 10 - coins - 1;

                yield return new WaitForSeconds(0.1f);
            }
        }

        IEnumerator SpawnPurpleMushrooms() {
            Vector2 size = GetComponent<BoxCollider2D>().size;
            while (true) {
                GameObject mushroom = GameObject.Instantiate (
                        Resources.Load ("Prefabs/SA_1/PurpleMushroom", typeof (GameObject)),
                        this.transform.position + new Vector3(size.x / 2f, size.y / 2f, 0f),
                        Quaternion.identity
                    ) as GameObject;
                mushroom.GetComponent<PurpleMushroomController>().SpawnOutOfBox(this);
                GameObject.Destroy(mushroom.GetComponent<ActivateAfterDelay>());
                yield return new WaitForSeconds(0.6f);
            }
        }

        IEnumerator SpawnGoombas() {
            Vector2 size = GetComponent<BoxCollider2D>().size;
            while (true) {
                GameObject goomba = GameObject.Instantiate (
                        Resources.Load ("Prefabs/SA_1/RoundGoomba", typeof (GameObject)),
                        this.transform.position + new Vector3(size.x / 2f, size.y / 2f, 0f),
                        Quaternion.identity
                    ) as GameObject;
                goomba.GetComponent<RoundGoombaController>().SpawnOutOfBox(this);
                GameObject.Destroy(goomba.GetComponent<ActivateAfterDelay>());
                yield return new WaitForSeconds(0.6f);
            }
        }

        // Deserializer.
        public void Deserialize(List<object> serializedData) {
            // serializedData is read by position: entry 2 holds x and y at indices 1 and 2, entry
            // 3 holds the box type at index 1, and entries 4, 5 and 6 (payload, trigger1,
            // trigger2) are optional and read only when the list is long enough.
            List<object> position = serializedData[2] as List<object>;

            int x = System.Convert.ToInt32(position[1]);
            int y = System.Convert.ToInt32(position[2]);
            // Level coordinates are divided by 50 to give world units: x 150, y 100 places the box
            // at (3, 2).
            this.transform.position = new Vector3(x / 50f, y / 50f, 0f);

            List<object> props = serializedData[3] as List<object>;
            type = (BoxType) System.Convert.ToInt32(props[1]);
            if (serializedData.Count > 4) {
                List<object> item = serializedData[4] as List<object>;
                payloadType = (BoxPayload) System.Convert.ToInt32(item[1]);
            }
            if (serializedData.Count > 5) {
                List<object> trigger = serializedData[5] as List<object>;
                this.trigger1 = System.Convert.ToString(trigger[1]);
            }
            if (serializedData.Count > 6) {
                List<object> trigger = serializedData[6] as List<object>;
                this.trigger2 = System.Convert.ToString(trigger[1]);
            }

            // An Invisibox is drawn at 30% alpha; Start also turns its renderer off, and
            // HitFromBottom restores full alpha when the box is revealed.
            if (type == BoxType.Invisibox) {
                SpriteRenderer renderer = GetComponent<SpriteRenderer>();
                Color c = renderer.color;
                c.a = 0.3f;
                renderer.color = c;
            }
        }

        /// <summary>
        /// IBreakable entry point, called for example by a super RoundGoomba that runs into or
        /// overlaps the box.
        /// </summary>
        public void Break() {
            Explode();
        }

        public void Explode() {
            if (exploded) {
                return;
            }
            exploded = true;
            // Destroys hit pagebox.
            GameObject.Destroy(this.gameObject);
            // Object.Destroy only takes effect at the end of the frame, so the loop can still read
            // this transform to place all four brick pieces at the box's position.
            for (int i = 0; i < 4; i++) {
                GameObject brickPart = GameObject.Instantiate (Resources.Load ("Prefabs/BrickPart", typeof (GameObject)), this.transform.position, Quaternion.identity) as GameObject;
                float speedX = Random.Range(4.5f, 6.5f);
                float speedY = Random.Range(4.5f, 6.5f);
                // Mathf.Sign returns 1 for zero, so direction is always -1 or 1.
                float direction = Mathf.Sign(Random.Range(-1f, 1f));
                var controller = brickPart.GetComponent<BrickPartController>();
                // Each piece flies left or right at random at 4.5 to 6.5 units per second and goes
                // up at the same range.
                controller.velocity = new Vector2(direction * speedX, speedY);
                // Each piece takes its tileset from the scene's UIGameSceneController instance.
                controller.tileset = UIGameSceneController.instance.tileset;
            }
        }
    }
}

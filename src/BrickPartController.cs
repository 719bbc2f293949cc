/*
 * Moves a brick fragment along a falling arc. Each frame gravity is added to velocity, the
 * fragment is translated by that velocity, and it is destroyed once it drops below y = -1.
 */
using UnityEngine;

public class BrickPartController : MonoBehaviour {
	public float lifetime = 5f;
	public float fadeOutFactor = 0.5f;
	float gravity = -15f;
	public Sprite tileset1;
	public Sprite tileset2;

	private int _tileset;
	public int tileset {
		get { return _tileset; }
		set {
			_tileset = value;
			// A value of 1 selects tileset1, and any other value selects tileset2.
			GetComponent<SpriteRenderer>().sprite = _tileset == 1 ? tileset1 : tileset2;
		}
	}

	public Vector2 velocity = new Vector2();

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update() {
		velocity.y += Time.deltaTime * gravity;
		transform.Translate(velocity * Time.deltaTime);

		if (transform.position.y < -1f) {
			Destroy(gameObject);
		}
	}

	public void OnDestroy() {
		Debug.Log("BrickPart destroy");
	}
}

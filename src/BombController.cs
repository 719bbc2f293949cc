/*
 * Counts ttl down every frame. Once ttl drops below zero, or when Explode is called directly, the
 * bomb destroys itself and spawns an Explosion prefab where it stood.
 */
using UnityEngine;
using SA1;

public class BombController : MonoBehaviour {

	public float ttl = 3f;

	// Update is called once per frame
	void Update() {
		ttl -= Time.deltaTime;
		if (ttl < 0f) {
			Explode();
		}
	}

	public void Explode() {
		Destroy(gameObject);
		GameObject explosion = Instantiate(Resources.Load("Prefabs/Explosion", typeof(GameObject))) as GameObject;
		explosion.transform.position = transform.position;
	}
}

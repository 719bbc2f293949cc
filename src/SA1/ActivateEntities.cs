using UnityEngine;

namespace SA1 {
/// <summary>
/// Activates every listed entity that has an IActivateable component; others are skipped.
/// </summary>
public class ActivateEntities : TriggeredScript {
	
	// Use this for initialization
	void Start () {
		foreach (GameObject entity in entities) {
			IActivateable activateable = entity.GetComponent<IActivateable>();
			if (activateable != null) {
				activateable.Activate();
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

}

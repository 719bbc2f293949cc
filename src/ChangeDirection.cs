/*
 * Asks the triggering entity's ICanChangeDirection component, if it has one, to change direction,
 * then destroys this object; repeat triggers are allowed.
 */
using UnityEngine;

public class ChangeDirection : TriggeredScript {

	// Use this for initialization
	void Start () {
		ICanChangeDirection eobj = this.triggeringEntity.GetComponent<ICanChangeDirection>();
		if (eobj != null) {
			eobj.ChangeDirection();
		}
		GameObject.Destroy(this.gameObject);
	}

	public override bool CanRunMultipleTimes() {
		return true;
	}
}

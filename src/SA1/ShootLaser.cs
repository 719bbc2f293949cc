/*
 * Trigger that switches the laser on only when the linked box is Empty and the laser is not
 * already active in the hierarchy.
 */
using UnityEngine;

namespace SA1 {
	public class ShootLaser : UnityTriggerController {

	    public BoxController box;
	    public GameObject laser;
		public override void Run() {
			if(this.box.type == BoxType.Empty && this.laser.activeInHierarchy == false) {
				this.laser.SetActive(true);
			}
		}
	}
}

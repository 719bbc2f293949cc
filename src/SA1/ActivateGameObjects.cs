/*
 * Trigger that, when run, activates every GameObject in its array. An empty array does nothing.
 */
using UnityEngine;

namespace SA1 {
    public class ActivateGameObjects : UnityTriggerController {
        public GameObject[] gos;

        public override void Run() {
            foreach(GameObject go in this.gos)
            {
            	go.SetActive(true);
            }
        }
	}
}

/*
 * Spike obstacle that reads its position and angle from a serialized list at fixed indices. Start
 * and Update do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpikesController : MonoBehaviour, IDeserializable {

	public float angle;

	public SpikesController() {}

	private void Start() {}

    private void Update() {}

	public void Deserialize(List<object> serializedData) {
		// pos
		List<object> posData = serializedData[2] as List<object>;
		// Element 2 is a list holding integer x and y at indices 1 and 2; dividing by 50 gives
		// world units, so (100, 250) becomes (2, 5).
		int xPos = Convert.ToInt32(posData[1]);
		int yPos = Convert.ToInt32(posData[2]);
		this.transform.position = new Vector3(xPos / 50.0f, yPos / 50.0f, 0.0f);

		// angle
		List<object> angleData = serializedData[4] as List<object>;
		// Element 4 holds the angle at index 1.
		this.angle = (float) Convert.ToDouble(angleData[1]);
	}
}

/*
 * Restores a bridge from level data. Each entry is a list whose value starts at index 1: entry 2
 * holds the coordinates, and entries 3 and 4 hold the invisiblock and shakeAndFall flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BridgeController : MonoBehaviour, IDeserializable {
	public bool invisiblock;
	public bool shakeAndFall;

    public void Deserialize(List<object> serializedData) {
        List<object> singleData = serializedData[2] as List<object>;
        int x = Convert.ToInt32(singleData[1]);
        int y = Convert.ToInt32(singleData[2]);
        // Integer coordinates are divided by 50 to get world units, so x = 150 becomes 3.0.
        transform.position = new Vector3((float)x / 50, (float)y / 50, 0);

		singleData = serializedData[3] as List<object>;
		invisiblock = Convert.ToBoolean(singleData[1]);
		
		singleData = serializedData[4] as List<object>;
		shakeAndFall = Convert.ToBoolean(singleData[1]);
    }
}

using System.Collections.Generic;
using UnityEngine;

public interface IDeserializable {
	// "manually" implemented supposing the array positions always stay the same (for efficiency)
	void Deserialize(List<object> serializedData);
}

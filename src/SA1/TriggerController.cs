using System;
using UnityEngine;
using System.Collections.Generic;

namespace SA1 {

/// <summary>
/// Level-editor zone that, when entered by an object of the matching collision type, creates a
/// scripted action by class name and hands it this zone's entities and arguments.
/// </summary>
public class TriggerController : MonoBehaviour, IDeserializable {

	public string idString;
	public string script;
	public CollisionType collisionType;
	public List<string> argumentNames = new List<string>();
	public List<string> argumentValues = new List<string>();
	public List<GameObject> entities;
	
	// Customize which sides can trigger the script. By default, any entity making left,
	// right, top or bottom contact with the box will trigger it. We can customize this.
	public bool canCollideFromRight = true;
	public bool canCollideFromLeft = true;
	public bool canCollideFromTop = true;
	public bool canCollideFromBottom = true;

	private bool pulled;
	private List<TriggeredScript> triggeredScripts = new List<TriggeredScript>();

	// If pullCount >= 0, after this many triggers, the object will delete itself. This should be a failsafe for GCing the entities in the level.
	public int pullCount = -1; 

	void Update () {
	}

	void OnDrawGizmos() {
		Type objType;
		// Shown red when the script name cannot be resolved to a type and green when it can, so
		// broken triggers stand out in the editor.
		objType = Type.GetType(this.script);
		if (objType == null) {
			Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f); // red
		}
		else {
			Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f); // green
		}
		BoxCollider2D collider = GetComponent<BoxCollider2D>();
		float width = collider.size.x;
		float height = collider.size.y;
		Gizmos.DrawCube(transform.position, new Vector3(width, height, 1.0f));
	}
	
	private void OnTriggerEnter2D(Collider2D other) {
		Debug.Log("On trigger enter.");
		// Does the other object have a collision type?
		ICollisionType collisionTypeObj = other.GetComponent<ICollisionType>();

		// Does this trigger care if the triggering object has a type?
		if (collisionTypeObj == null) {
			return;
		}
		// True only while all four sides are allowed; then any entry counts.
		bool canCollideFromAllSides = (canCollideFromBottom && canCollideFromLeft && canCollideFromRight && canCollideFromTop);

		if (collisionTypeObj.CollisionType() == this.collisionType) {
			if (canCollideFromAllSides) { 
				Pull(other.gameObject);
			}
			// This restricts collisions with entities to the right of this object.
			else if (canCollideFromRight) {
				if (other.transform.position.x > this.transform.position.x) {
					Pull(other.gameObject);	
				}
			}
		}
	}

	private void OnTriggerExit2D(Collider2D other) {
		ICollisionType collisionTypeObj = other.GetComponent<ICollisionType>();

		// Does this trigger care if the triggering object has a type?
		if (collisionTypeObj == null) {
			return;
		}

		if (collisionTypeObj.CollisionType() == this.collisionType) {
			OnExitTriggerZone(other);
		}
	}

	private void OnExitTriggerZone(Collider2D other) {
		foreach (TriggeredScript ts in triggeredScripts) {
			// Every script started since the last exit is told, then forgotten, so each entry
			// starts a fresh list.
			ts.OnExitTriggerZone(null);
		}
		
		triggeredScripts.Clear();
	}

	private void Pull() {
		Pull(this.gameObject);
	}

	public void Pull(GameObject triggeringEntity) {
		// A positive count is decremented and the pull runs; at 0 the zone destroys itself without
		// running the script.
		if (pullCount > 0) {
			pullCount--;
		}
		else if (pullCount == 0) {
			GameObject.Destroy(this.gameObject);
			return;
		}
		
		bool canRunMultipleTimes = false;
		// Create game object.
		// Add the script as a component.
		// Activate the script.
		GameObject triggered = new GameObject();
		Type objType;
		objType = Type.GetType(this.script);
		// The script object is created first because CanRunMultipleTimes is asked of the
		// component, not of the type.
		triggered.AddComponent(objType);
		canRunMultipleTimes = triggered.GetComponent<TriggeredScript>().CanRunMultipleTimes();
		// After the first successful pull, one-shot scripts are thrown away at once and never
		// start.
		if (pulled && !canRunMultipleTimes) {
			triggered.SetActive(false);
			GameObject.Destroy(triggered);
			return;
		}
		
		TriggeredScript ts = triggered.GetComponent<TriggeredScript>();
		// The lists are shared with this trigger, not copied, so a script that changes them
		// changes them for later pulls too.
		ts.entities = this.entities;
		ts.argumentNames = this.argumentNames;
		ts.argumentValues = this.argumentValues;
		ts.triggeringEntity = triggeringEntity;
		triggeredScripts.Add(ts);

		pulled = true;
	}
	
	public void Deserialize(List<object> serializedData) {
		List<object> posData = serializedData[2] as List<object>;
		int x = Convert.ToInt32(posData[1]);
		int y = Convert.ToInt32(posData[2]);
		List<object> sizeData = serializedData[3] as List<object>;
		int width = Convert.ToInt32(sizeData[1]);
		int height = Convert.ToInt32(sizeData[2]);
		
		// Editor pixels to world units at 50 per unit. The editor gives the top-left corner, so
		// half the size is added to centre the zone: x 100, width 50 gives centre 2.5.
		GetComponent<BoxCollider2D>().size = new Vector2(width / 50.0f, height / 50.0f);
		transform.position = new Vector3((x + width / 2.0f) / 50.0f, (y + height / 2.0f) / 50.0f, 0.0f);
		
		List<object> idData = serializedData[4] as List<object>;
		idString =  Convert.ToString(idData[1]);
		
		// Argument list.
		Dictionary<string, object> args = serializedData[5] as Dictionary<string, object>;
		foreach (KeyValuePair<string, object> arg in args) {
			string argName = arg.Key;
			string argValue = Convert.ToString(arg.Value);
			// A workaround for an emtpy argument.
			if (argName.Length > 0) {
				argumentNames.Add(argName);
				argumentValues.Add(argValue);
			}
		}
		
		// Add the second argument list, if it exists.
		if (serializedData.Count > 8) {
			Dictionary<string, object> args2 = serializedData[8] as Dictionary<string, object>;
			foreach (KeyValuePair<string, object> arg in args2) {
				string argName = arg.Key;
				string argValue = Convert.ToString(arg.Value);
				// A workaround for an emtpy argument.
				if (argName.Length > 0) {
					argumentNames.Add(argName);
					argumentValues.Add(argValue);
				}
			}			
		}
		
		// add third argument list.
		if (serializedData.Count > 11) {
			Dictionary<string, object> args3 = serializedData[11] as Dictionary<string, object>;
			foreach (KeyValuePair<string, object> arg in args3) {
				string argName = arg.Key;
				string argValue = Convert.ToString(arg.Value);
				// A workaround for an emtpy argument.
				if (argName.Length > 0) {
					argumentNames.Add(argName);
					argumentValues.Add(argValue);
				}
			}			
		}
		
		// Add the fourth argument list.
		if (serializedData.Count > 12) {
			Dictionary<string, object> args4 = serializedData[12] as Dictionary<string, object>;
			foreach (KeyValuePair<string, object> arg in args4) {
				string argName = arg.Key;
				string argValue = Convert.ToString(arg.Value);
				// A workaround for an emtpy argument.
				if (argName.Length > 0) {
					argumentNames.Add(argName);
					argumentValues.Add(argValue);
				}
			}			
		}
		
		List<object> scriptData = serializedData[6] as List<object>;
		// Names are prefixed with the SA1 namespace so Type.GetType can find them; scripts
		// declared outside that namespace will not resolve.
		script = "SA1." + Convert.ToString(scriptData[1]);
		
		List<object> activationData = serializedData[7] as List<object>;
		// Index 7 holds the collision type as its integer value.
		this.collisionType = (CollisionType) Convert.ToInt32(activationData[1]);
	}

}

}

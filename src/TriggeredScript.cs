/*
 * Base script holding trigger data: the triggering entity, a list of entities, and lists of
 * argument names and values. By default it allows only one run and does nothing when an object
 * leaves the trigger zone.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggeredScript : MonoBehaviour
{
	public GameObject triggeringEntity;

	public List<GameObject> entities;	// can trigger for any number of entities.

	public List<string> argumentNames;

	public List<string> argumentValues;

	public virtual bool CanRunMultipleTimes()
	{
		return false;
	}

	public virtual void OnExitTriggerZone(Collider2D other)
	{

	}

}

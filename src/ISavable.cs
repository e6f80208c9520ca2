/*
 * Lets a component save its state to JSON and restore it.
 */
using UnityEngine;

public interface ISavable
{
	JSONObject Save (SavingSystem system);
	void Load (JSONObject data, SavingSystem system);
	string CreationKey { get; }
}

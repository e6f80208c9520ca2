/*
 * Holds static helpers. Measure invokes any delegate late-bound with the given arguments.
 * GetISavable, an extension on Component, returns the first component on the same GameObject that
 * implements ISavable, or null when none does.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Tools
{
	public static T Measure<T>(System.Delegate deleg, params object[] param)
	{
		// The cast throws if the result is not a T.
		return (T)Measure(deleg, param);
	}
	
	public static object Measure(System.Delegate deleg, params object[] param)
	{
		return deleg.DynamicInvoke(param);
	}
	
	public static ISavable GetISavable(this Component obj)
	{
		List<Component> components = new List<Component>();
		components.AddRange(obj.GetComponents<Component>());
		
		List<ISavable> savables = components.ConvertAll(delegate(Component c) {
			return c as ISavable;
		});
		
		ISavable savable = null;
		
		// The loop stops at the first non-null entry, so the order of GetComponents decides which
		// one wins.
		for (int i = 0; i < savables.Count && savable == null; i++)
		{
			if (savables[i] != null)
			{
				savable = savables[i];
			}
		}
		
		return savable;
	}
}

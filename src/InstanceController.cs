using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the one live object of a type: a registered instance first, else the first one in the
/// scene, which is then remembered. Destroyed objects are dropped and looked up again.
/// </summary>
public static class InstanceController
{
	private static readonly Dictionary<Type, UnityEngine.Object> instances = new Dictionary<Type, UnityEngine.Object>();

	public static void RegisterInstance(UnityEngine.Object obj)
	{
		instances[obj.GetType()] = obj;
	}

	public static UnityEngine.Object GetInstance(Type type)
	{
		UnityEngine.Object found;
		if (instances.TryGetValue(type, out found) && found != null)
			return found;
		found = UnityEngine.Object.FindObjectOfType(type);
		if (found != null)
			instances[type] = found;
		else
			instances.Remove(type);
		return found;
	}
}

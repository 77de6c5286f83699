using UnityEngine;

/// <summary>
/// The game's log calls, passed on to Unity's log.
/// </summary>
public static class GHDebug
{
	public static void Log(object message, Object context = null)
	{
		Debug.Log(message, context);
	}

	public static void LogError(object message, Object context = null)
	{
		Debug.LogError(message, context);
	}
}

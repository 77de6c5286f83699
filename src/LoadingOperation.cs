using System;
using UnityEngine;

/// <summary>
/// A bundle download in progress: how many requests joined it and the callbacks to run when it ends.
/// </summary>
public class LoadingOperation
{
	public Action<AssetBundle> callback;
	public int count;

	public LoadingOperation(Action<AssetBundle> callback)
	{
		this.callback = callback;
		count = 1;
	}
}

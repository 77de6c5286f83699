using System;
using UnityEngine;

/// <summary>
/// The dark screen behind reward animations; a click on it is reported through
/// darkScreenClickedDelegate.
/// </summary>
public class RewardScreenScript : MonoBehaviour
{
	public tk2dUIItem darkScreen;

	public event Action darkScreenClickedDelegate;

	void Awake()
	{
		darkScreen.OnClick += DarkScreenClicked;
	}

	private void DarkScreenClicked()
	{
		if (darkScreenClickedDelegate != null)
		{
			darkScreenClickedDelegate();
		}
	}
}

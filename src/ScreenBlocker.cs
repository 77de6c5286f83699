using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stops touches while a request is pending. Each Add puts a screen-sized collider in front of the
/// HUD and the open panels and returns an id for Remove. A timeout above zero lifts that blocker by
/// itself after so many seconds; zero keeps it until Remove.
/// </summary>
public static class ScreenBlocker
{
	private static Dictionary<int, GameObject> blockers = new Dictionary<int, GameObject>();
	private static int lastID = 0;

	/// <summary>
	/// showLoadingIcon asks for a loading icon over the blocker; no icon is drawn yet.
	/// </summary>
	public static int Add(float timeout = 0f, bool showLoadingIcon = false)
	{
		GameObject blocker = new GameObject("ScreenBlocker");
		Transform hud = Singleton<HUD>.instance.transform;
		blocker.transform.SetParent(hud);
		// 5 units in front of the newest panel, as the reward screen is placed.
		blocker.transform.position = new Vector3(hud.position.x, hud.position.y, PanelModel.GetCurrentPanelZ() - GHConst.PANEL_DELTA_Z);
		blocker.AddComponent<BoxCollider>().size = new Vector3(1000f, 1000f, 1f);
		// A tk2dUIItem with no handlers takes the touch, so the items behind it get none.
		blocker.AddComponent<tk2dUIItem>();
		if (timeout > 0f)
		{
			Object.Destroy(blocker, timeout);
		}

		lastID++;
		blockers[lastID] = blocker;
		return lastID;
	}

	/// <summary>
	/// An id already removed, or one whose timeout has passed, is ignored.
	/// </summary>
	public static void Remove(int id)
	{
		GameObject blocker;
		if (blockers.TryGetValue(id, out blocker))
		{
			blockers.Remove(id);
			if (blocker != null)
			{
				Object.Destroy(blocker);
			}
		}
	}
}

using UnityEngine;

public class LWFTrackObject : MonoBehaviour
{
	public LWFSprite sprite;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Follows the sprite only while it is active and tracking; otherwise the last pose is
		// kept.
		if (sprite != null && sprite.gameObject.activeSelf && sprite.trackObject)
		{
			Vector3 pos = sprite.GetTrackedItemPosition();
			Vector3 rot = sprite.GetTrackeItemRotation();
			transform.localPosition = pos;
			transform.localEulerAngles = rot;
		}
	}
}

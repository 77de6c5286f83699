/*
 * Each frame, while the sprite's trackObject flag is set, copies the position and rotation of item
 * trackIndex onto this object's local transform.
 */
using UnityEngine;

public class DungeonLWFTrackObject : MonoBehaviour 
{
	public DungeonMonsterLWFSprite sprite;
	public int trackIndex;

	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(sprite != null && sprite.trackObject) 
		{	
			Vector3 v3 = sprite.GetTrackedItemPosition(trackIndex);
			Vector3 rot = sprite.GetTrackeItemRotation(trackIndex);
			
			transform.localPosition = v3;
			transform.localEulerAngles = rot;
		}
	}
}

/*
 * Plain record pairing a bucket ID with a start and end stage.
 */
using UnityEngine;

public class TournamentBucketInfo {
	
	public int bucketID;
	public int startStage;
	public int endStage;
}

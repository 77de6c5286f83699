/*
 * Holds one prize tier: its tournament type and bracket, the inclusive rank range startRank to
 * endRank, an equipment count and three prize strings.
 */
using UnityEngine;

public class PrizeInfo {
	public TournamentType tournamentType;
	public int tournamentBracket = 0;
	
	public int startRank = 0;
	public int endRank = 0;
	
	public int equipmentCount = 0;
	public string[] prizes = new string[3];
	
	public override string ToString() {
		return string.Format("[PrizeInfo: {0} / {1} / {2} / {3} / {4} / {5} / {6} / {7}]", tournamentType, tournamentBracket, startRank, endRank, equipmentCount, prizes[0], prizes[1], prizes[2]);
	}
}

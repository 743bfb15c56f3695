/*
 * Holds one player's score data: a total score plus fixed twelve-slot arrays of per-slot results,
 * scores and ball counts.
 */
using UnityEngine;

public class PlayerGameData 
{

	public int      GameScore;
		
	/// <summary>
	/// Result strings start empty rather than null, so every slot can be read safely before it is
	/// filled.
	/// </summary>
	public string[] BallResult1		= new string[12]{string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty},
					BallResult2		= new string[12]{string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty};
	
	public int[]	RoundScore		= new int[12],
					BallCount		= new int[12],
					BallScore		= new int[12];
}

/*
 * Builds the end-of-game scorecards for one or two players from BOW_GameProcess.PlayerResultArray.
 * Start picks head pictures, the background and which round-10 layout to keep from Game1P, Game2P
 * and GameMode. It also removes the second card in single mode, then calls HideResult to move the
 * cards out of view. ShowResult moves the cards back on screen and fills frames 1 to 9 with
 * ShowScore. Frame 10 uses ShowScoreSpecial and the "Score11" object when GameMode is 1, and
 * ShowScore with "Score10" otherwise. Ball marks map to numTexture slots: digits use their own
 * index, "/" uses 10, "X" uses 11 and "-" uses 13.
 */
using UnityEngine;

public class BOW_ResultMenuProcess : MonoBehaviour
{
	public Texture2D normalBG;
	public Texture2D specialBG;
	public Texture2D boyHead;
	public Texture2D girlHead;
	public Texture2D[] numTexture;
	
	private Transform resultMenu1;
	private Transform resultMenu2;
	
	private void Start()
	{
		resultMenu1 = transform.Find("results1");
		resultMenu2 = transform.Find("results2");
		
		// A player value of 0 selects boyHead; any other value selects girlHead.
		if(BOW_GameProcess.Game1P == 0)
		{
			resultMenu1.Find("Head").renderer.material.mainTexture = boyHead;
		}
		else
		{
			resultMenu1.Find("Head").renderer.material.mainTexture = girlHead;
		}
		
		if(BOW_GameProcess.Game2P == 0)
		{
			resultMenu2.Find("Head").renderer.material.mainTexture = boyHead;
		}
		else
		{
			resultMenu2.Find("Head").renderer.material.mainTexture = girlHead;
		}
		
		// Only the frame-10 layout for the current mode is kept active: mode 1 keeps "Score11" and
		// the round-1 labels, and any other mode keeps "Score10" and the round-2 labels.
		if(BOW_GameProcess.GameMode == 1)
		{
			resultMenu1.renderer.material.mainTexture = normalBG;
			resultMenu2.renderer.material.mainTexture = normalBG;
			resultMenu1.Find("ScoreRound2A").renderer.enabled = false;
			resultMenu1.Find("ScoreRound2B").renderer.enabled = false;
			resultMenu2.Find("ScoreRound2A").renderer.enabled = false;
			resultMenu2.Find("ScoreRound2B").renderer.enabled = false;
			resultMenu1.Find("Score10").gameObject.SetActiveRecursively(false);
			resultMenu2.Find("Score10").gameObject.SetActiveRecursively(false);
		}
		else
		{
			resultMenu1.renderer.material.mainTexture = specialBG;
			resultMenu2.renderer.material.mainTexture = specialBG;
			resultMenu1.Find("ScoreRound1A").renderer.enabled = false;
			resultMenu1.Find("ScoreRound1B").renderer.enabled = false;
			resultMenu2.Find("ScoreRound1A").renderer.enabled = false;
			resultMenu2.Find("ScoreRound1B").renderer.enabled = false;
			resultMenu1.Find("Score11").gameObject.SetActiveRecursively(false);
			resultMenu2.Find("Score11").gameObject.SetActiveRecursively(false);
		}
		
		// In single mode the second card is deactivated and never filled, because every later fill
		// for player 1 is skipped when IsSingleMode is set.
		if(BOW_GameProcess.IsSingleMode)
		{
			resultMenu1.localPosition = new Vector3(resultMenu1.localPosition.x, 1, resultMenu1.localPosition.z);
			resultMenu2.gameObject.SetActiveRecursively(false);
		}
	
		// Start ends by hiding, so the cards stay out of view until ShowResult is called.
		HideResult();
	}
	
	/// <summary>
	/// Hides the cards by moving them to local y 100 and 200 and hiding the confirm renderer,
	/// rather than deactivating them.
	/// </summary>
	public void HideResult()
	{
		transform.Find("confirm").renderer.enabled = false;
		resultMenu1.localPosition = new Vector3(resultMenu1.localPosition.x, 100, resultMenu1.localPosition.z);
		resultMenu2.localPosition = new Vector3(resultMenu1.localPosition.x, 200, resultMenu1.localPosition.z);
	}
	
	/// <summary>
	/// Card y positions are 1 in single mode and 3 and -1 with two players. Frame numbers passed on
	/// are 1-based, and the fill methods subtract 1 to index the result arrays.
	/// </summary>
	public void ShowResult()
	{
		transform.Find("confirm").renderer.enabled = true;
		if(BOW_GameProcess.IsSingleMode)
		{
			resultMenu1.localPosition = new Vector3(resultMenu1.localPosition.x, 1, resultMenu1.localPosition.z);
		}
		else
		{
			resultMenu1.localPosition = new Vector3(resultMenu1.localPosition.x, 3, resultMenu1.localPosition.z);
			resultMenu2.localPosition = new Vector3(resultMenu1.localPosition.x, -1, resultMenu1.localPosition.z);
		}
		
		for(int i=0;i<9;i++)
		{
			ShowScore(resultMenu1, 0, i+1);
			if(!BOW_GameProcess.IsSingleMode)
			{
				ShowScore(resultMenu2, 1, i+1);
			}
		}		
		if(BOW_GameProcess.GameMode == 1)
		{
			ShowScoreSpecial(resultMenu1, 0, 10);
			if(!BOW_GameProcess.IsSingleMode)
			{
				ShowScoreSpecial(resultMenu2, 1, 10);
			}
		}
		else
		{
			ShowScore(resultMenu1, 0, 10);
			if(!BOW_GameProcess.IsSingleMode)
			{
				ShowScore(resultMenu2, 1, 10);
			}
		}
	}
	
	/// <summary>
	/// Fills frame "Score" + round for the given player index. All renderers in the frame are
	/// hidden first, so any part not re-enabled below stays hidden. The first ball goes to
	/// ScoreNumA and the second to ScoreNumB; an empty string hides that slot, and any other string
	/// not covered by a symbol branch must parse as an integer that indexes numTexture.
	/// </summary>
	private void ShowScore(Transform obj, int player, int round)
	{
		SetMenuVisible(obj.transform.Find("Score" + round), false);	
		string firstBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round-1];
		if(firstBall == string.Empty)
		{
			obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.enabled = true;
			if(firstBall == "X")
			{
				obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.material.mainTexture = numTexture[11];
			}
			else if(firstBall == "-")
			{
				obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.material.mainTexture = numTexture[13];
			}
			else
			{
				int pins = int.Parse(firstBall);
				obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.material.mainTexture = numTexture[pins];
			}
		}
		string secondBall = BOW_GameProcess.PlayerResultArray[player].BallResult2[round-1];
		if(secondBall == string.Empty)
		{
			obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.enabled = true;
			if(secondBall == "/")
			{
				obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.material.mainTexture = numTexture[10];
			}
			else if(secondBall == "-")
			{
				obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.material.mainTexture = numTexture[13];
			}
			else
			{
				int pins = int.Parse(secondBall);
				obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.material.mainTexture = numTexture[pins];
			}
		}
		int roundScore = BOW_GameProcess.PlayerResultArray[player].RoundScore[round-1];
		// A round score of 0 is treated as no running total. Outside mode 1, A and B are hidden
		// and ScoreNumF shows one mark instead: for a strike it shows texture 10 in mode 2 and
		// texture 11 in other modes, and for any other non-empty first ball it shows texture 13.
		// With an empty first ball the frame stays blank. In mode 1 the A and B marks set above
		// are left as they are.
		if(roundScore == 0)
		{
			if(BOW_GameProcess.GameMode != 1)
			{
				obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.enabled = false;
				obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.enabled = false;
				obj.transform.Find("Score" + round).Find("ScoreNumF").renderer.enabled = false;
				if(firstBall == "X")
				{
					obj.transform.Find("Score" + round).Find("ScoreNumF").renderer.enabled = true;
					if(BOW_GameProcess.GameMode == 2)
					{
						obj.transform.Find("Score" + round).Find("ScoreNumF").renderer.material.mainTexture = numTexture[10];
					}
					else
					{
						obj.transform.Find("Score" + round).Find("ScoreNumF").renderer.material.mainTexture = numTexture[11];
					}
				}
				else if(firstBall != string.Empty)
				{
					obj.transform.Find("Score" + round).Find("ScoreNumF").renderer.enabled = true;
					obj.transform.Find("Score" + round).Find("ScoreNumF").renderer.material.mainTexture = numTexture[13];
				}
			}
		}
		else
		{
			// The total is split into digits C, D and E as in the rank board; for example 9 shows
			// only E, and 123 shows all three.
			int hundred = roundScore/100;
			int ten = (roundScore%100)/10;
			int one = (roundScore%100)%10;
			obj.transform.Find("Score" + round).Find("ScoreNumC").renderer.material.mainTexture = numTexture[hundred];
			obj.transform.Find("Score" + round).Find("ScoreNumD").renderer.material.mainTexture = numTexture[ten];
			obj.transform.Find("Score" + round).Find("ScoreNumE").renderer.material.mainTexture = numTexture[one];
			if(roundScore >= 100)
			{
				obj.transform.Find("Score" + round).Find("ScoreNumC").renderer.enabled = true;
				obj.transform.Find("Score" + round).Find("ScoreNumD").renderer.enabled = true;
				obj.transform.Find("Score" + round).Find("ScoreNumE").renderer.enabled = true;
			}
			else if(roundScore >= 10)
			{
				obj.transform.Find("Score" + round).Find("ScoreNumC").renderer.enabled = false;
				obj.transform.Find("Score" + round).Find("ScoreNumD").renderer.enabled = true;
				obj.transform.Find("Score" + round).Find("ScoreNumE").renderer.enabled = true;
			}
			else
			{
				obj.transform.Find("Score" + round).Find("ScoreNumC").renderer.enabled = false;
				obj.transform.Find("Score" + round).Find("ScoreNumD").renderer.enabled = false;
				obj.transform.Find("Score" + round).Find("ScoreNumE").renderer.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Draws frame round (10 from ShowResult) into the "Score11" object with up to three marks: A,
	/// B and G. Bonus balls after a strike or spare are read from the arrays at index round and
	/// round + 1. So BallResult1 must hold at least round + 2 entries when the player throws two
	/// strikes, and round + 1 entries after one strike or a spare.
	/// </summary>
	private void ShowScoreSpecial(Transform obj, int player, int round)
	{
		SetMenuVisible(obj.transform.Find("Score11"), false);	
		string firstBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round-1];
		if(firstBall == string.Empty)
		{
			obj.transform.Find("Score11").Find("ScoreNumA").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score11").Find("ScoreNumA").renderer.enabled = true;
			if(firstBall == "X")
			{
				obj.transform.Find("Score11").Find("ScoreNumA").renderer.material.mainTexture = numTexture[11];
			}
			else if(firstBall == "-")
			{
				obj.transform.Find("Score11").Find("ScoreNumA").renderer.material.mainTexture = numTexture[13];
			}
			else
			{
				int pins = int.Parse(firstBall);
				obj.transform.Find("Score11").Find("ScoreNumA").renderer.material.mainTexture = numTexture[pins];
			}
		}
		string secondBall = string.Empty;
		// After a strike the second mark is the next stored first ball, for example X then 7 in
		// BallResult1[10]; otherwise it is this frame's own second ball.
		if(firstBall == "X")
		{
			secondBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round];
		}
		else
		{
			secondBall = BOW_GameProcess.PlayerResultArray[player].BallResult2[round-1];
		}
		if(secondBall == string.Empty)
		{
			obj.transform.Find("Score11").Find("ScoreNumB").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score11").Find("ScoreNumB").renderer.enabled = true;
			if(secondBall == "/")
			{
				obj.transform.Find("Score11").Find("ScoreNumB").renderer.material.mainTexture = numTexture[10];
			}
			else if(secondBall == "-")
			{
				obj.transform.Find("Score11").Find("ScoreNumB").renderer.material.mainTexture = numTexture[13];
			}
			else if(secondBall == "X")
			{
				obj.transform.Find("Score11").Find("ScoreNumB").renderer.material.mainTexture = numTexture[11];
			}
			else
			{
				int pins = int.Parse(secondBall);
				obj.transform.Find("Score11").Find("ScoreNumB").renderer.material.mainTexture = numTexture[pins];
			}
		}
		string thirdBall = string.Empty;
		// Third mark cases: strike then strike reads BallResult1[round + 1], for example X, X, 7
		// gives G texture 7; strike then non-strike reads BallResult2[round]; a spare reads
		// BallResult1[round]; an open frame leaves G empty and hidden.
		if(firstBall == "X")
		{
			if(BOW_GameProcess.PlayerResultArray[player].BallResult1[round] == "X")
			{
				thirdBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round+1];
			}
			else
			{
				thirdBall = BOW_GameProcess.PlayerResultArray[player].BallResult2[round];
			}
		}
		else
		{
			if(BOW_GameProcess.PlayerResultArray[player].BallResult2[round-1] == "/")
			{
				thirdBall = BOW_GameProcess.PlayerResultArray[player].BallResult1[round];
			}
		}
		if(thirdBall == string.Empty)
		{
			obj.transform.Find("Score11").Find("ScoreNumG").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score11").Find("ScoreNumG").renderer.enabled = true;
			if(thirdBall == "/")
			{
				obj.transform.Find("Score11").Find("ScoreNumG").renderer.material.mainTexture = numTexture[10];
			}
			else if(thirdBall == "X")
			{
				obj.transform.Find("Score11").Find("ScoreNumG").renderer.material.mainTexture = numTexture[11];
			}
			else if(thirdBall == "-")
			{
				obj.transform.Find("Score11").Find("ScoreNumG").renderer.material.mainTexture = numTexture[13];
			}
			else
			{
				int pins = int.Parse(thirdBall);
				obj.transform.Find("Score11").Find("ScoreNumG").renderer.material.mainTexture = numTexture[pins];
			}
		}
		int roundScore = BOW_GameProcess.PlayerResultArray[player].RoundScore[round-1];
		// A zero total leaves C, D and E hidden from the SetMenuVisible call at the top.
		if(roundScore == 0)
		{
		}
		else
		{
			int hundred = roundScore/100;
			int ten = (roundScore%100)/10;
			int one = (roundScore%100)%10;
			obj.transform.Find("Score11").Find("ScoreNumC").renderer.material.mainTexture = numTexture[hundred];
			obj.transform.Find("Score11").Find("ScoreNumD").renderer.material.mainTexture = numTexture[ten];
			obj.transform.Find("Score11").Find("ScoreNumE").renderer.material.mainTexture = numTexture[one];
			if(roundScore >= 100)
			{
				obj.transform.Find("Score11").Find("ScoreNumC").renderer.enabled = true;
				obj.transform.Find("Score11").Find("ScoreNumD").renderer.enabled = true;
				obj.transform.Find("Score11").Find("ScoreNumE").renderer.enabled = true;
			}
			else if(roundScore >= 10)
			{
				obj.transform.Find("Score11").Find("ScoreNumC").renderer.enabled = false;
				obj.transform.Find("Score11").Find("ScoreNumD").renderer.enabled = true;
				obj.transform.Find("Score11").Find("ScoreNumE").renderer.enabled = true;
			}
			else
			{
				obj.transform.Find("Score11").Find("ScoreNumC").renderer.enabled = false;
				obj.transform.Find("Score11").Find("ScoreNumD").renderer.enabled = false;
				obj.transform.Find("Score11").Find("ScoreNumE").renderer.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Same recursive renderer toggle as in the rank board; it affects renderers only, not active
	/// state.
	/// </summary>
	private void SetMenuVisible(Transform menu, bool visible)
	{
		Renderer[] curRenderers = menu.GetComponentsInChildren<Renderer>();
		foreach(Renderer curRenderer in curRenderers)
			curRenderer.enabled = visible;
	}
}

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
		
		if(BOW_GameProcess.IsSingleMode)
		{
			resultMenu1.localPosition = new Vector3(resultMenu1.localPosition.x, 1, resultMenu1.localPosition.z);
			resultMenu2.gameObject.SetActiveRecursively(false);
		}
	
		HideResult();
	}
	
	public void HideResult()
	{
		transform.Find("confirm").renderer.enabled = false;
		resultMenu1.localPosition = new Vector3(resultMenu1.localPosition.x, 100, resultMenu1.localPosition.z);
		resultMenu2.localPosition = new Vector3(resultMenu1.localPosition.x, 200, resultMenu1.localPosition.z);
	}
	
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
	
	private void ShowScore(Transform obj, int player, int round)
	{
		SetMenuVisible(obj.transform.Find("Score" + round), false);	
		string temp1 = BOW_GameProcess.PlayerResultArray[player].BallResult1[round-1];
		if(temp1 == string.Empty)
		{
			obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.enabled = true;
			if(temp1 == "X")
			{
				obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.material.mainTexture = numTexture[11];
			}
			else if(temp1 == "-")
			{
				obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.material.mainTexture = numTexture[13];
			}
			else
			{
				int temp2 = int.Parse(temp1);
				obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.material.mainTexture = numTexture[temp2];
			}
		}
		string temp3 = BOW_GameProcess.PlayerResultArray[player].BallResult2[round-1];
		if(temp3 == string.Empty)
		{
			obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.enabled = true;
			if(temp3 == "/")
			{
				obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.material.mainTexture = numTexture[10];
			}
			else if(temp3 == "-")
			{
				obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.material.mainTexture = numTexture[13];
			}
			else
			{
				int temp4 = int.Parse(temp3);
				obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.material.mainTexture = numTexture[temp4];
			}
		}
		int temp5 = BOW_GameProcess.PlayerResultArray[player].RoundScore[round-1];
		if(temp5 == 0)
		{
			if(BOW_GameProcess.GameMode != 1)
			{
				obj.transform.Find("Score" + round).Find("ScoreNumA").renderer.enabled = false;
				obj.transform.Find("Score" + round).Find("ScoreNumB").renderer.enabled = false;
				obj.transform.Find("Score" + round).Find("ScoreNumF").renderer.enabled = false;
				if(temp1 == "X")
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
				else if(temp1 != string.Empty)
				{
					obj.transform.Find("Score" + round).Find("ScoreNumF").renderer.enabled = true;
					obj.transform.Find("Score" + round).Find("ScoreNumF").renderer.material.mainTexture = numTexture[13];
				}
			}
		}
		else
		{
			int hundred = temp5/100;
			int ten = (temp5%100)/10;
			int one = (temp5%100)%10;
			obj.transform.Find("Score" + round).Find("ScoreNumC").renderer.material.mainTexture = numTexture[hundred];
			obj.transform.Find("Score" + round).Find("ScoreNumD").renderer.material.mainTexture = numTexture[ten];
			obj.transform.Find("Score" + round).Find("ScoreNumE").renderer.material.mainTexture = numTexture[one];
			if(temp5 >= 100)
			{
				obj.transform.Find("Score" + round).Find("ScoreNumC").renderer.enabled = true;
				obj.transform.Find("Score" + round).Find("ScoreNumD").renderer.enabled = true;
				obj.transform.Find("Score" + round).Find("ScoreNumE").renderer.enabled = true;
			}
			else if(temp5 >= 10)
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
	
	private void ShowScoreSpecial(Transform obj, int player, int round)
	{
		SetMenuVisible(obj.transform.Find("Score11"), false);	
		string temp1 = BOW_GameProcess.PlayerResultArray[player].BallResult1[round-1];
		if(temp1 == string.Empty)
		{
			obj.transform.Find("Score11").Find("ScoreNumA").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score11").Find("ScoreNumA").renderer.enabled = true;
			if(temp1 == "X")
			{
				obj.transform.Find("Score11").Find("ScoreNumA").renderer.material.mainTexture = numTexture[11];
			}
			else if(temp1 == "-")
			{
				obj.transform.Find("Score11").Find("ScoreNumA").renderer.material.mainTexture = numTexture[13];
			}
			else
			{
				int temp2 = int.Parse(temp1);
				obj.transform.Find("Score11").Find("ScoreNumA").renderer.material.mainTexture = numTexture[temp2];
			}
		}
		string temp3 = string.Empty;
		if(temp1 == "X")
		{
			temp3 = BOW_GameProcess.PlayerResultArray[player].BallResult1[round];
		}
		else
		{
			temp3 = BOW_GameProcess.PlayerResultArray[player].BallResult2[round-1];
		}
		if(temp3 == string.Empty)
		{
			obj.transform.Find("Score11").Find("ScoreNumB").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score11").Find("ScoreNumB").renderer.enabled = true;
			if(temp3 == "/")
			{
				obj.transform.Find("Score11").Find("ScoreNumB").renderer.material.mainTexture = numTexture[10];
			}
			else if(temp3 == "-")
			{
				obj.transform.Find("Score11").Find("ScoreNumB").renderer.material.mainTexture = numTexture[13];
			}
			else if(temp3 == "X")
			{
				obj.transform.Find("Score11").Find("ScoreNumB").renderer.material.mainTexture = numTexture[11];
			}
			else
			{
				int temp4 = int.Parse(temp3);
				obj.transform.Find("Score11").Find("ScoreNumB").renderer.material.mainTexture = numTexture[temp4];
			}
		}
		string temp5 = string.Empty;
		if(temp1 == "X")
		{
			if(BOW_GameProcess.PlayerResultArray[player].BallResult1[round] == "X")
			{
				temp5 = BOW_GameProcess.PlayerResultArray[player].BallResult1[round+1];
			}
			else
			{
				temp5 = BOW_GameProcess.PlayerResultArray[player].BallResult2[round];
			}
		}
		else
		{
			if(BOW_GameProcess.PlayerResultArray[player].BallResult2[round-1] == "/")
			{
				temp5 = BOW_GameProcess.PlayerResultArray[player].BallResult1[round];
			}
		}
		if(temp5 == string.Empty)
		{
			obj.transform.Find("Score11").Find("ScoreNumG").renderer.enabled = false;
		}
		else
		{
			obj.transform.Find("Score11").Find("ScoreNumG").renderer.enabled = true;
			if(temp5 == "/")
			{
				obj.transform.Find("Score11").Find("ScoreNumG").renderer.material.mainTexture = numTexture[10];
			}
			else if(temp5 == "X")
			{
				obj.transform.Find("Score11").Find("ScoreNumG").renderer.material.mainTexture = numTexture[11];
			}
			else if(temp5 == "-")
			{
				obj.transform.Find("Score11").Find("ScoreNumG").renderer.material.mainTexture = numTexture[13];
			}
			else
			{
				int temp6 = int.Parse(temp5);
				obj.transform.Find("Score11").Find("ScoreNumG").renderer.material.mainTexture = numTexture[temp6];
			}
		}
		int temp7 = BOW_GameProcess.PlayerResultArray[player].RoundScore[round-1];
		if(temp7 == 0)
		{
		}
		else
		{
			int hundred = temp7/100;
			int ten = (temp7%100)/10;
			int one = (temp7%100)%10;
			obj.transform.Find("Score11").Find("ScoreNumC").renderer.material.mainTexture = numTexture[hundred];
			obj.transform.Find("Score11").Find("ScoreNumD").renderer.material.mainTexture = numTexture[ten];
			obj.transform.Find("Score11").Find("ScoreNumE").renderer.material.mainTexture = numTexture[one];
			if(temp7 >= 100)
			{
				obj.transform.Find("Score11").Find("ScoreNumC").renderer.enabled = true;
				obj.transform.Find("Score11").Find("ScoreNumD").renderer.enabled = true;
				obj.transform.Find("Score11").Find("ScoreNumE").renderer.enabled = true;
			}
			else if(temp7 >= 10)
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
	
	private void SetMenuVisible(Transform menu, bool visible)
	{
		Renderer[] curRenderers = menu.GetComponentsInChildren<Renderer>();
		foreach(Renderer curRenderer in curRenderers)
			curRenderer.enabled = visible;
	}
}

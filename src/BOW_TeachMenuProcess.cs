/*
 * Runs a tutorial overlay made of texts from BOW_TeachTextData.g_TeachTxt, each paired with a
 * logic code in g_TeachLogic at the same storyIndex. Awake sets up the phone, hand model and pose
 * for the player's hand and records raised and lowered positions. StartTeach begins at index 0 and
 * turns on the tutorial camera. Callers outside this class advance the story through
 * ChangeTeachText, its +2 and +3 variants, ResetTeachText and OneOver, each of which loads a new
 * text and restarts the guide voice. OnGUI types the current text out one character at a time and
 * draws the buttons its logic code calls for.
 */
using UnityEngine;

public class BOW_TeachMenuProcess : MonoBehaviour 
{	
	public GUISkin m_CN_Skin;
	
	public GameObject teachCam;
	public GameObject teachModel;
	public GameObject handModel1;
	public GameObject handModel2;
	public GameObject leftPhone;
	public GameObject rightPhone;
	
	/// <summary>
	/// Index into both g_TeachTxt and g_TeachLogic; every text change moves it, and GetTeachLogic
	/// reads it.
	/// </summary>
	private int storyIndex=0;
	private string teachString=string.Empty;
	private bool curTextShowOver=false;
	/// <summary>
	/// Set once the voice has been stopped for a fully typed text, so StopSound runs once per text.
	/// </summary>
	private bool processSound=false;
	
	private float textLastTime=0f;
	/// <summary>
	/// Seconds per typed character, so a 40-character text takes at least 2 s.
	/// </summary>
	private float textDelayTime= 0.05f;
	
	public bool isTeachPlay=false;
	
	/// <summary>
	/// Counter changed only by AddSucceedNum and read through GetSucceedNum.
	/// </summary>
	private int succeedNum=0;
	
	/// <summary>
	/// Filled in Awake; ChangeTeachText swaps between them for logic codes 0 and 1.
	/// </summary>
	private Vector3 handUpPos=Vector3.zero;
	private Vector3 handDownPos=Vector3.zero;
	private Vector3 modelUpPos=Vector3.zero;
	private Vector3 modelDownPos=Vector3.zero;
	
	/// <summary>
	/// strIndex counts how many characters of teachString are shown; strLength is its full length.
	/// </summary>
	private int strIndex=0;
	private int strLength=0;
	
	private bool oneOver=false;
	
	private GameObject handModel;
	
	void Awake()
	{
		// The phone for the hand not in use is hidden; Game1PRightHand also picks handModel2 and
		// the right-hand hold pose.
		if(BOW_GameProcess.Game1PRightHand)
			leftPhone.active = false;
		else
			rightPhone.active = false;

		teachCam.active=false;
		if(BOW_GameProcess.Game1PRightHand)
		{
			handModel=handModel2;
			teachModel.animation.CrossFade("hold_right");
			handModel1.SetActiveRecursively(false);
		}
		else
		{
			handModel=handModel1;
			teachModel.animation.CrossFade("hold_left");
			handModel2.SetActiveRecursively(false);
		}
		// The hand is measured, raised 100 units and left there, while the model is measured both
		// ways and put back down, so the tutorial opens with the hand raised and the model in
		// place.
		handDownPos=handModel.transform.position;
		handModel.transform.Translate(Vector3.up*100f);
		handUpPos=handModel.transform.position;
		
		modelDownPos=teachModel.transform.position;
		teachModel.transform.Translate(Vector3.up*100f);
		modelUpPos=teachModel.transform.position;
		teachModel.transform.Translate(-Vector3.up*100f);
		
		handModel.animation.CrossFade("Take 001");
		
		// Language 1 loads the GUI_CN skin; any other value loads GUI_EN.
		if(BOW_GlobalProcess.g_Language==1)
			m_CN_Skin=Resources.Load("BOW/Font/GUI_CN")as GUISkin;
		else
			m_CN_Skin=Resources.Load("BOW/Font/GUI_EN")as GUISkin;
		
	}
	
	public void  AddSucceedNum()
	{
		succeedNum++;
	}
	
	
	public bool IsOneOver()
	{
		return oneOver;
	}
	
	public void OneOver()
	{
		// Sets the flag IsOneOver reports, then moves to the next text the same way
		// ChangeTeachText does, without changing the pose.
		oneOver=true;
		
		storyIndex++;
		teachString=BOW_TeachTextData.g_TeachTxt[storyIndex].ToString();
		BOW_SoundProcess.StopSound("voc_guide_content");
		strIndex=0;
		strLength=teachString.Length;
		curTextShowOver=false;
		BOW_SoundProcess.PlaySound("voc_guide_content");
		processSound=false;
	}
	
	public int GetSucceedNum()
	{
		return succeedNum;
	}
	
	public void StartTeach()
	{
		isTeachPlay=true;
		storyIndex=0;
		teachString=BOW_TeachTextData.g_TeachTxt[storyIndex].ToString();
		
		strIndex=0;
		strLength=teachString.Length;
		curTextShowOver=false;
		BOW_SoundProcess.PlaySound("voc_guide_content");
		processSound=false;
		
		teachCam.active=true;
		
	}
	
	public int GetTeachLogic()
	{
		// Logic code of the current text; the cast to int is needed because the entries are read
		// as objects.
		return (int)BOW_TeachTextData.g_TeachLogic[storyIndex];
	}
	
	public void ResetTeachText()
	{
		if(BOW_GameProcess.Game1PRightHand){
			teachModel.animation.CrossFade("hold_right");
		}
		else
		{
			teachModel.animation.CrossFade("hold_left");
		}
		teachModel.transform.localRotation=Quaternion.Euler(0f,185f,0f);
		
		BOW_SoundProcess.PlaySound("MenuSelect");
		// Jumps straight to text 7 after restoring the hold pose and the 185-degree facing.
		storyIndex=7;
		if(storyIndex>=BOW_TeachTextData.g_TeachTxt.Count)
		{
			EndStory();
		}
		else
		{
			teachString=BOW_TeachTextData.g_TeachTxt[storyIndex].ToString();
			BOW_SoundProcess.StopSound("voc_guide_content");
			strIndex=0;
			strLength=teachString.Length;
			curTextShowOver=false;
			BOW_SoundProcess.PlaySound("voc_guide_content");
			processSound=false;
		}
	}
	
	public void ChangeTeachText2()
	{
		// Skips one text, landing two ahead.
		storyIndex+=2;
		if(storyIndex>=BOW_TeachTextData.g_TeachTxt.Count)
		{
			EndStory();
		}
		else
		{
			teachString=BOW_TeachTextData.g_TeachTxt[storyIndex].ToString();
			BOW_SoundProcess.StopSound("voc_guide_content");
			strIndex=0;
			strLength=teachString.Length;
			curTextShowOver=false;
			BOW_SoundProcess.PlaySound("voc_guide_content");
			processSound=false;
		}
	}

	public void ChangeTeachText3()
	{
		// Plays the right-answer voice, then skips two texts.
		BOW_SoundProcess.PlaySound("voc_guide_right");
		storyIndex+=3;
		if(storyIndex>=BOW_TeachTextData.g_TeachTxt.Count)
		{
			EndStory();
		}
		else
		{
			teachString=BOW_TeachTextData.g_TeachTxt[storyIndex].ToString();
			BOW_SoundProcess.StopSound("voc_guide_content");
			strIndex=0;
			strLength=teachString.Length;
			curTextShowOver=false;
			BOW_SoundProcess.PlaySound("voc_guide_content");
			processSound=false;
		}
	}
	
	public void Failed()
	{
		if(BOW_GameProcess.Game1PRightHand){
			teachModel.animation.CrossFade("hold_right");
		}
		else
		{
			teachModel.animation.CrossFade("hold_left");
		}
		teachModel.transform.localRotation=Quaternion.Euler(0f,185f,0f);
	}
	
	public void ChangeTeachText(bool playsound)
	{
		if(playsound)
		{
			BOW_SoundProcess.PlaySound("MenuSelect");
		}
		storyIndex++;
		// Checked first because every branch below reads g_TeachLogic at storyIndex.
		if(storyIndex>=BOW_TeachTextData.g_TeachTxt.Count)
		{
			// past the last text: no logic to follow, EndStory below
		}
		else if(GetTeachLogic()==0)
		{
			// Code 0 looks one entry ahead: if the next text has code 1, the hand is lowered and
			// the model raised in advance.
			int nextLogic=(int)BOW_TeachTextData.g_TeachLogic[storyIndex+1];
			if(nextLogic==1)
			{
				handModel.transform.position=handDownPos;
				teachModel.transform.position=modelUpPos;
			}
		}
		else if(GetTeachLogic()==1)
		{
			// Code 1 raises the hand and lowers the model, the reverse of the code-0 lookahead.
			handModel.transform.position=handUpPos;
			teachModel.transform.position=modelDownPos;
		}
		else if(GetTeachLogic()==3)
		{
			// Codes 3, 5 and 9 turn the model sideways (90 degrees for the right hand, -90 for the
			// left) and play ready, throw or all; codes 4, 6 and 10 play good facing 185.
			if(BOW_GameProcess.Game1PRightHand){
				teachModel.transform.localRotation=Quaternion.Euler(0f,90f,0f);
				teachModel.animation.CrossFade("ready_right");
			}
			else
			{
				teachModel.transform.localRotation=Quaternion.Euler(0f,-90f,0f);
				teachModel.animation.CrossFade("ready_left");
			}
		}
		else if(GetTeachLogic()==4)
		{
			teachModel.animation.CrossFade("good");
			teachModel.transform.localRotation=Quaternion.Euler(0f,185f,0f);
		}
		else if(GetTeachLogic()==5)
		{
			if(BOW_GameProcess.Game1PRightHand){
				teachModel.transform.localRotation=Quaternion.Euler(0f,90f,0f);
				teachModel.animation.CrossFade("throw_right");
			}
			else
			{
				teachModel.transform.localRotation=Quaternion.Euler(0f,-90f,0f);
				teachModel.animation.CrossFade("throw_left");
			}
		}
		else if(GetTeachLogic()==6)
		{
			teachModel.animation.CrossFade("good");
			teachModel.transform.localRotation=Quaternion.Euler(0f,185f,0f);
		}
		else if(GetTeachLogic()==9)
		{
			if(BOW_GameProcess.Game1PRightHand){
				teachModel.transform.localRotation=Quaternion.Euler(0f,90f,0f);
				teachModel.animation.CrossFade("all_right");
			}
			else
			{
				teachModel.transform.localRotation=Quaternion.Euler(0f,-90f,0f);
				teachModel.animation.CrossFade("all_left");
			}
		}
		else if(GetTeachLogic()==10)
		{
			teachModel.animation.CrossFade("good");
			teachModel.transform.localRotation=Quaternion.Euler(0f,185f,0f);
		}
		
		// Runs after the pose change, so the new text starts with the model already posed.
		if(storyIndex>=BOW_TeachTextData.g_TeachTxt.Count)
		{
			EndStory();
		}
		else
		{
			teachString=BOW_TeachTextData.g_TeachTxt[storyIndex].ToString();
			BOW_SoundProcess.StopSound("voc_guide_content");
			strIndex=0;
			strLength=teachString.Length;
			curTextShowOver=false;
			BOW_SoundProcess.PlaySound("voc_guide_content");
			processSound=false;
		}
	}
	

	
	/// <summary>
	/// Stops the voice, hides the tutorial camera and clears both the local and the global tutorial
	/// flags, after which OnGUI draws nothing.
	/// </summary>
	public void EndStory()
	{
		BOW_SoundProcess.StopSound("voc_guide_content");
		teachCam.active=false;
		isTeachPlay=false;
		BOW_GlobalProcess.g_IsTeachMode=false;
	}
	
	void OnGUI()
	{
		
		float width=Screen.width/100.0f;//X轴等分
		float height=Screen.height/100.0f;//Y轴等分

		float txtX=width*65f;
		float txtY=height*5f;
		float txtWidth=width*32;
		float txtHeight=height*50;
		
		// At 1080 pixels high newScale is 1.5. The text rect is divided by 1.5 and the matrix
		// scales it back, so it keeps its screen place while the text grows 1.5 times.
		float newScale=Screen.height/720.0f;
		
		if(isTeachPlay)
		{
			GUI.skin =m_CN_Skin;
			
			
			// dialog_ok shows for codes 0, 1, 2 and 4.
			if(GetTeachLogic()==0||GetTeachLogic()==1||GetTeachLogic()==2||GetTeachLogic()==4)
			{
				GUI.DrawTexture(new Rect(width*89f,height*23f,width*9f,width*3.5f),BOW_GUIProcess.GetLanguagePicture("dialog_ok"));
			}
			
			if(GetTeachLogic()==1||GetTeachLogic()==8)
			{
				if(curTextShowOver)
				{
					if(BOW_GlobalProcess.g_Language==1)
						GUI.DrawTexture(new Rect(width*94.6f,height*8.3f,width*3.3f,width*3.3f),BOW_GUIProcess.GetPicture("btn_ok"));
					else
						GUI.DrawTexture(new Rect(width*90f,height*12.5f,width*3.3f,width*3.3f),BOW_GUIProcess.GetPicture("btn_ok"));
				}
			}
			
			
			GUIUtility.ScaleAroundPivot(new Vector2(newScale,newScale), Vector2.zero);
			Rect txtRect= new Rect(txtX, txtY, txtWidth, txtHeight);
			txtRect.x=txtRect.x/newScale;
			txtRect.y=txtRect.y/newScale;
			txtRect.width=txtRect.width/newScale;
			txtRect.height=txtRect.height/newScale;
			
			// At most one character is added per OnGUI call, and only once textDelayTime has
			// passed since the last one.
			if(strIndex<strLength)
			{
				
				if(Time.timeSinceLevelLoad-textLastTime>= textDelayTime)
				{
					textLastTime=Time.timeSinceLevelLoad;
					strIndex++;
				}
			}
			else
			{
				curTextShowOver=true;
				if(!processSound)
				{
					processSound=true;
					BOW_SoundProcess.StopSound("voc_guide_content");
				}
			}
			// Only the typed prefix is shown; for a 20-character text with strIndex 5, the first 5
			// characters appear.
			GUI.Label(txtRect,teachString.Substring(0,strIndex));
			// Reverses the earlier scaling so the button textures below use unscaled coordinates.
			GUIUtility.ScaleAroundPivot(new Vector2(1/newScale,1/newScale), Vector2.zero);
			
			if(GetTeachLogic()==1||GetTeachLogic()==8)
			{
				// For codes 1 and 8, btn001 appears once 12 characters are typed and btn002 at 17;
				// language 1 draws them slightly higher.
				if(strIndex>=12)
				{
					if(BOW_GlobalProcess.g_Language==1)
						GUI.DrawTexture(new Rect(width*65.5f,height*13.2f,width*10f,width*10f),BOW_GUIProcess.GetLanguagePicture("btn001"));
					else
						GUI.DrawTexture(new Rect(width*65.5f,height*15,width*10f,width*10f),BOW_GUIProcess.GetLanguagePicture("btn001"));
				}
				if(strIndex>=17)
				{
					if(BOW_GlobalProcess.g_Language==1)
						GUI.DrawTexture(new Rect(width*76.9f,height*13.2f,width*10f,width*10f),BOW_GUIProcess.GetLanguagePicture("btn002"));
					else
						GUI.DrawTexture(new Rect(width*76.9f,height*15,width*10f,width*10f),BOW_GUIProcess.GetLanguagePicture("btn002"));

				}
			}
		}
		
	}
	
	
}

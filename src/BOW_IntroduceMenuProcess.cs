/*
 * Shows an instruction screen where two renderers loop frame sequences, and only back or confirm
 * input is handled. Start turns on g_IsTeachMode when g_OpenTeach is set, and the one-player
 * handedness screen reads that flag later. Confirm leads to that handedness screen when
 * g_OpenTeach is set, or to the main menu otherwise. Back always returns to the main menu.
 */
using UnityEngine;

public class BOW_IntroduceMenuProcess : MonoBehaviour
{
	public Transform menuRoot;
	public Transform uiCamera;
	
	private Renderer frame1;
	private Renderer frame2;
	
	private int curIndex1;
	private int curIndex2;
	private float changeTime;

	private GameObject backButtonMenu;
	private GameObject okButtonMenu;

	private Transform curAnimMenu;
	private float curAnimTime = 0;
	private string curAnimName = string.Empty;
	private float menuAnimSpeed = 1.2f;

	private string nextSceneName = string.Empty;
	
	
	//------------
	void Awake()
	{
		BOW_GlobalProcess.InitGlobal();
		
		frame1 = transform.Find("straight ball/Frame1").renderer;
		frame2 = transform.Find("tosh/Frame2").renderer;
		// Indexes start at 1 because the A0000 and B0000 pictures set just below are frame 0.
		curIndex1 = 1;
		curIndex2 = 1;
		changeTime = 0;
		frame1.material.mainTexture = BOW_GUIProcess.GetPicture("A0000");
		frame2.material.mainTexture = BOW_GUIProcess.GetPicture("B0000");

		backButtonMenu = transform.Find("return1").gameObject;
		okButtonMenu = transform.Find("ok").gameObject;
	}
	
	void Start()
	{
		BOW_SoundProcess.PlayMusic("MainMenu");

		BOW_GlobalProcess.SetFifoScene(1, 1);
		BOW_GlobalProcess.SetFifoScene(2, 1);
		BOW_GlobalProcess.ClearFifoMessage();

		// Teach mode is only switched on here, never off, so without g_OpenTeach it keeps whatever
		// value BOW_GlobalProcess holds.
		if(BOW_GlobalProcess.g_OpenTeach)
		{
			BOW_GlobalProcess.g_IsTeachMode = true;
		}

		playMenuAnim(menuRoot, "Bowling_UI_Somatosensory action instructions", menuAnimSpeed, false, WrapMode.Once);
	}
	
	//---
	void Update()
	{
		// The frame sequences advance before the animation and scene checks, so they keep playing
		// during the intro clip and while a scene change is pending.
		changeTime += Time.deltaTime;
		// Every 0.07 s both indexes step, wrapping from 40 to 0, for 41 frames. Index 7 builds the
		// name A0007, and index 40 builds A0040.
		if(changeTime >= 0.07f)
		{
			changeTime = 0.0f;
			
			{
				curIndex1 ++;
				if(curIndex1 > 40) curIndex1 = 0;
				
				curIndex2 ++;
				if(curIndex2 > 40) curIndex2 = 0;
				
				frame1.material.mainTexture = BOW_GUIProcess.GetPicture("A00" + curIndex1.ToString("00"));
				frame2.material.mainTexture = BOW_GUIProcess.GetPicture("B00" + curIndex2.ToString("00"));
			}
		}

		if(curAnimName != string.Empty)
		{
			updateUIAnim();
			return;
		}

		if(nextSceneName != string.Empty)
		{
			if(nextSceneName == "BOW_MainMenu")
			{
				BOW_GlobalProcess.ReturnMainMenu();
			}
			else
			{
				BOW_GlobalProcess.ChangeLevel(nextSceneName);
			}
			return;
		}
		
		if(BOW_GlobalProcess.g_UseTouchMenu)
		{
			checkTouchInput();
		}
		
		checkFifoMenu();
	}

	//================================================
	void checkTouchInput()
	{
		if(!uiCamera)
		{
			return;
		}
		
		if(BOW_GlobalProcess.IsFingerDown())
		{
			Ray ray = uiCamera.camera.ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
			RaycastHit hitInfo;
			
			if(Physics.Raycast(ray, out hitInfo, float.PositiveInfinity))
			{
				GameObject hitMenu = hitInfo.transform.gameObject;
				// Only the back and ok objects respond to taps; other hits are ignored.
				if(hitMenu == backButtonMenu)
				{
					onMenuEsc();
				}
				else if(hitMenu == okButtonMenu)
				{
					onMenuSelect();
				}
			}
		}
	}

	void checkFifoMenu()
	{
		string msg = BOW_GlobalProcess.GetFifoMsg(true);
		// Back is checked before Enter, so a message containing both returns to the main menu.
		if(msg.IndexOf("Back:Down") >= 0)
		{
			onMenuEsc();
		}
		else if(msg.IndexOf("Enter:Down") >= 0)
		{
			onMenuSelect();
		}
	}
	
	//--------
	void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode)
	{
		if(speed == 0)
		{
			return;
		}
		
		AnimationState state = menu.animation[animName];
		if(state)
		{
			state.speed = speed;
			state.wrapMode = mode;
			if(speed < 0)
			{
				state.time = state.length;
			}
			else
			{
				state.time = 0;
			}
			
			float spd = Mathf.Abs(state.speed);
			curAnimMenu = menu;
			curAnimName = animName;
			curAnimTime = state.length / spd;
			if(mid)
			{
				state.time = state.length / 2;
				curAnimTime /= 2;
			}
			menu.animation.Play(animName);
		}
		else
		{
			Debug.Log("Can not found anim: " + animName);
		}
	}
	//------
	void updateUIAnim()
	{
		if(!curAnimMenu.animation.IsPlaying(curAnimName))
		{
			curAnimName = string.Empty;
			curAnimTime = 0;
			curAnimMenu = null;
			BOW_GlobalProcess.ClearFifoMessage();
		}
	}
	
	void onMenuEsc()
	{
		BOW_SoundProcess.PlaySound("MenuSelect");
		nextSceneName = "BOW_MainMenu";
	}
	
	void onMenuSelect()
	{
		// Without g_OpenTeach no sound is played, and confirm goes to the main menu just like
		// back.
		if(BOW_GlobalProcess.g_OpenTeach)
		{
			BOW_SoundProcess.PlaySound("MenuSelect");
			nextSceneName = "BOW_Hand1PMenu";
		}
		else
		{
			nextSceneName = "BOW_MainMenu";
		}
	}
}

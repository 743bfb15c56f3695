/*
 * Runs the screen that confirms buying a game mode, whose index is the static BuyIndex and whose
 * price is g_ModeMoney[BuyIndex]. It shares the main menu's loop: Update waits for any UI
 * animation, then applies a scene chosen earlier, then reads touch and FIFO input to move a
 * two-entry highlight between back and confirm. Confirming either deducts coins and unlocks the
 * mode locally, or runs a server purchase in a coroutine while IsConnecting blocks further
 * presses. OnGUI draws the price and, after a failed purchase, a failure notice for three seconds
 * before returning to the mode menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BOW_ModeBuyMenuProcess : MonoBehaviour
{
    /// <summary>
    /// Set by a select, by Back, by a successful purchase or by the error timeout. Update then
    /// loads that scene and stops reading input.
    /// </summary>
    string nextSceneName = string.Empty;
    public Transform uiCamera;
    public Transform menuRoot;
    ArrayList menuList = new ArrayList();
    int menuIndex;
    string curAnimName = string.Empty;
    float lastMoveTime;
    float moveDelayTime;
    GameObject curHilightMenu;
    Transform curAnimMenu;
    float curAnimTime;
    float menuAnimSpeed = 1f;
	public Vector4 UIPostion1 = new Vector4(0, 520, 100, 100);
    //----------------------------------------------------

    void Awake()
    {
        BOW_GlobalProcess.InitGlobal();
        initMenu();
    }

    void Start()
    {
        BOW_SoundProcess.PlayMusic("MainMenu");

        BOW_GlobalProcess.SetFifoScene(1, 1);//Controller
        BOW_GlobalProcess.SetFifoScene(2, 1);//Mouse
        BOW_GlobalProcess.ClearFifoMessage();
        BOW_LoadingProcess.LoadingClear();
    }
    void Update()
    {
        if (curAnimName != string.Empty)
        {
            updateUIAnim();
            return;
        }
        if (nextSceneName != string.Empty)
        {
            if (nextSceneName == "BOW_MainMenu")
            {
                BOW_GlobalProcess.ReturnMainMenu();
            }
            else
            {
                BOW_GlobalProcess.ChangeLevel(nextSceneName);
            }
            return;
        }

        if (BOW_GlobalProcess.g_UseTouchMenu)
        {
            checkTouchInput();
        }
        checkFifoMenu();
    }

    //------------------------------------
    void initMenu()
    {
        menuList.Clear();
        menuList.Add(menuRoot.Find("ALL_g/general_button_remove_normal").gameObject);
        menuList.Add(menuRoot.Find("ALL_g/confirm").gameObject); 
        
		// Confirm starts highlighted, so pressing Enter right away buys.
		menuIndex = 1;
        curHilightMenu = menuList[menuIndex] as GameObject;
        notifyMenuState(curHilightMenu, BOW_MenuState.Active, 0);
    }
    void onMenuMove(int row)
    {
        if (Time.time < lastMoveTime)
            return;

        lastMoveTime = Time.time + moveDelayTime;

        BOW_SoundProcess.PlaySound("MenuMove");

        if (menuList.Count == 0)
            return;

        // Same wraparound as the main menu, with two entries. At index 1, row 1 gives index 2, and
        // menuIndex becomes 1 + 1 - 2 = 0. At 0, row -1 gives 0 - 1 + 2 = 1.
        int move = row % menuList.Count;
        int index = menuIndex + move;
        if (index < 0)
        {
            menuIndex += move + menuList.Count;
        }
        else if (index > menuList.Count - 1)
        {
            menuIndex += move - menuList.Count;
        }
        else
        {
            menuIndex = index;
        }

        GameObject newMenu = menuList[menuIndex] as GameObject;
        notifyMenuState(curHilightMenu, BOW_MenuState.DisActive, 0);
        notifyMenuState(newMenu, BOW_MenuState.Active, 0);
        curHilightMenu = newMenu;


    }
    void notifyMenuState(GameObject hitMenu, BOW_MenuState state, int index)
    {
        hitMenu.GetComponent<BOW_MenuObject>().setMenuState(state, index);
    }
    void moveToMenu(GameObject menu)
    {
        if (curHilightMenu == menu)
            return;

		for (int i = 0; i < menuList.Count; i++)
        {
            if (menuIndex == i)
                continue;

            GameObject hilight = menuList[i] as GameObject;

            if (hilight == menu)
            {
                onMenuMove(i - menuIndex);
                return;
            }
        }
    }
    void checkTouchInput()
    {
        if (!uiCamera)
            return;

        if (BOW_GlobalProcess.IsFingerDown())
        {
            Ray ray = uiCamera.camera.ScreenPointToRay(BOW_GlobalProcess.GetFingerPosition());
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                GameObject hitMenu = hitInfo.transform.gameObject;
                if (curHilightMenu != hitMenu)
                {
                    moveToMenu(hitMenu);
                }
                else
                {
                    onMenuSelect();
                }
            }
        }
    }


    void playMenuAnim(Transform menu, string animName, float speed, bool mid, WrapMode mode)
    {
        if (speed == 0)
            return;
        AnimationState animState = menu.animation[animName];
        if (animState)
        {
            animState.speed = speed;
            animState.wrapMode = mode;
            if (speed < 0)
                animState.time = animState.length;
            else
                animState.time = 0;

            float absSpeed = Mathf.Abs(animState.speed);
            curAnimMenu = menu;
            curAnimName = animName;
            curAnimTime = animState.length / absSpeed;
            if (mid)
            {
                animState.time = animState.length / 2;
                curAnimTime /= 2;
            }
            menu.animation.Play(animName);
        }
        else
            Debug.Log("Can not found anim: " + animName);
    }

    void updateUIAnim()
    {
        if (curAnimMenu.animation.IsPlaying(curAnimName) == false)
        {
            curAnimName = string.Empty;
            curAnimTime = 0;
            curAnimMenu = null;
            BOW_GlobalProcess.ClearFifoMessage();
        }
    }

    void checkFifoMenu()
    {
        string fifoMsg = BOW_GlobalProcess.GetFifoMsg(true);

        // There is no message dialog or achievement handling here. Only the first matching key
        // acts, with Left or Up stepping back and Right or Down stepping forward.
        if (fifoMsg.IndexOf("Left:Down") >= 0)
        {
            onMenuMove(-1);
        }
        else if (fifoMsg.IndexOf("Right:Down") >= 0)
        {
            onMenuMove(1);
        }
        else if (fifoMsg.IndexOf("Up:Down") >= 0)
        {
            onMenuMove(-1);
        }
        else if (fifoMsg.IndexOf("Down:Down") >= 0)
        {
            onMenuMove(1);
        }
        else if (fifoMsg.IndexOf("Back:Down") >= 0)
        {
            onMenuEsc();
        }
        else if (fifoMsg.IndexOf("Enter:Down") >= 0)
        {
            onMenuSelect();
        }
    }

    void onMenuEsc()
    {
        // Leaving would end the pending purchase's coroutine with IsConnecting still set.
        if (BOW_ServerProcess.IsConnecting)
            return;

		BOW_SoundProcess.PlaySound("MenuSelect");
		nextSceneName = "BOW_ModeMenu";
    }

    void onMenuSelect()
    {
        // Presses are ignored while a server purchase is pending, and after a failure, when the
        // screen only waits for the error timer.
        if (BOW_ServerProcess.IsConnecting)
            return;

        if (isError)
            return;

        BOW_SoundProcess.PlaySound("MenuSelect");
        if (menuIndex == 0)
        {//後退
            nextSceneName = "BOW_ModeMenu";
        }
               
		else if (menuIndex == 1) {//购买
            Debug.LogWarning("ConnectServer " + BOW_ServerProcess.IsConnecting);
            if (BOW_GlobalProcess.g_ShoppingByServer)
            {
                // Set before the coroutine starts, so a second Enter during the request returns
                // early instead of sending another purchase.
                BOW_ServerProcess.IsConnecting = true;
                StartCoroutine(BuyItemThred(0, BuyIndex));
            }
            else
            {
				
                // The local path charges the mode price from g_Money and unlocks the mode at once,
                // with no server round trip.
                BOW_GlobalProcess.g_Money -= BOW_GlobalProcess.g_ModeMoney[BuyIndex];
                BOW_ServerProcess.OpenMode(BuyIndex);
                nextSceneName = "BOW_ModeMenu";
            }
		}		
	}
    IEnumerator BuyItemThred(int itemType, int itemid)
    {
        // Waits for the server coroutine to finish, so ServerResult and ErrorID below hold its
        // outcome.
        yield return StartCoroutine(BOW_ServerProcess.BuyItemThred(itemType, itemid));//同步
        BOW_ServerProcess.IsConnecting = false;
        // Success returns to the mode menu. A result other than Succeed or Error leaves the screen
        // as it is and usable again.
        if (BOW_ServerProcess.ServerResult == enumServerResult.Succeed)
        {
            nextSceneName = "BOW_ModeMenu";
        }
        else if (BOW_ServerProcess.ServerResult == enumServerResult.Error)
        {
            // Both branches, error 203 or any other, set the same three-second failure notice.
            if (BOW_ServerProcess.ErrorID == 203)
            {
                isError = true;
                errorTime = 3f;
            }
            else
            {
                isError = true;
                errorTime = 3f;
            }
        }
    }
    /// <summary>
    /// Once set, isError stays true for the rest of this screen and blocks onMenuSelect until
    /// OnGUI's timer sends the player back.
    /// </summary>
    bool isError;
    float errorTime;
    private void OnGUI()
    {

		// Draws the price only when it is above zero, at a fixed pixel rect. It passes
		// Screen.height / 1000, which is 1.08 on a 1080-pixel-high screen.
		GUI.depth = 0;
        //文本信息
		if (BOW_GlobalProcess.g_ModeMoney[BuyIndex] > 0)
        {
            BOW_GUIProcess.DrawNumberText(
                BOW_GlobalProcess.g_ModeMoney[BuyIndex].ToString(),
                new Rect(20, 485, 35, 35),
                Screen.height / 1000.0f, 0.8f);
        }

        if (isError)
        {
            // The notice is placed in screen percentages. On 1920x1080, w1 is 19.2 and h1 is 10.8,
            // giving a 576x64.8 rect at (672, 507.6), centred horizontally.
            float w1 = Screen.width / 100.0f;
            float h1 = Screen.height / 100.0f;
            GUI.DrawTexture(new Rect(w1 * 35, h1 * 47, w1 * 30, h1 * 6), BOW_GUIProcess.GetLanguagePicture("text_failed"));

            // A zero timer means the countdown has already finished and the scene change is set,
            // so the notice just stays drawn.
            if (errorTime == 0f)
                return;
            errorTime -= Time.deltaTime;
            if (errorTime <= 0)
            {//失败后返回模式页面
                errorTime = 0f;
                nextSceneName = "BOW_ModeMenu";
            }
        }
    }

    /// <summary>
    /// Static, so the chosen mode index outlives scene loads and is shared by all instances. It
    /// indexes g_ModeMoney and is passed to OpenMode and to the server purchase.
    /// </summary>
    public static int BuyIndex = 0;
}

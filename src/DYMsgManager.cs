/*
 * Shows the downloaded message image full-screen and lets the player act on it. Show ensures one
 * persistent instance exists and starts DYMsgDownload.DownloadThread; when the download ends,
 * IsEnable is set from IsFinish and OnGUI draws the image. DYMsgUpdate takes input strings:
 * "X:Down" sends the downloaded Command through BOW_GameFifo.SendMsg and sets IsSwitchGame. Update
 * then polls BOW_GameFifo.sSwitchGameResultMessage for a numeric reply. "Enter:Down" or
 * "Back:Down" hides the image after one second, and OnGUI, Update, DYMsgUpdate and Show all do
 * nothing while MDefine_Center's mShowDymsn flag is false.
 */
using UnityEngine;
using System.Collections;

public class DYMsgManager : MonoBehaviour
{
    public static bool IsEnable;
    /// <summary>
    /// Set in Awake; Show creates a GameObject carrying this component when it is null.
    /// </summary>
    public static DYMsgManager Me;
    private static bool IsSwitchGame;   //DY切换游戏中
    private static bool IsDisplayMessage;	//是否要显示
    private Texture2D ErrorMsgPic;	//WindowBg图
    private Texture2D OKButtonPic;  //OK钮的图

	private static string GameID = "157";
	private static string LanID="CHS";

    //Fifo写入中
    public static bool WaitSwitchGame=false;

    /// <summary>
    /// Calls DYMsgDownload.Init with this class's GameID and LanID, so those values replace
    /// DYMsgDownload's defaults. The object survives scene loads.
    /// </summary>
    void Awake()
    {
        mChineseFont = Resources.Load("Font/FONT_HY") as Font;
        DontDestroyOnLoad(this.gameObject);
        Me = this;
        DYMsgDownload.Init(GameID, LanID);
        ErrorMsgPic = (Texture2D)Resources.Load("ServerMessage/DialogBg001");

        myStyle = new GUIStyle ();
        myStyle.font = mChineseFont;// mChineseFont是声明的一个Font字体类型的变量
        myStyle.normal.textColor = Color.black;
    }

    public static bool mFirstShow=false;
    float mWaitSwitchResultTime=0;
    /// <summary>
    /// Draws only after the download has finished and Show's wait has enabled the manager. While
    /// IsDisplayMessage is set, a centred 453x214 dialog and its text are drawn on top.
    /// </summary>
    void OnGUI()
    {
        if (MDefine_Center.Instance().mShowDymsn == false)
        {
            return;
        }

        if (IsEnable == false)
        {
            return;
        }
        if (DYMsgDownload.IsFinish == false)
        {
            return;
        }

        GUI.DrawTexture(
                new Rect(0,
                    0,
                    Screen.width,
                    Screen.height),
                DYMsgDownload.MsgTexture);
		
        if (IsDisplayMessage)
        {		
			// Cleared on every GUI pass while the dialog is shown, so new input is accepted again.
			WaitSwitchGame = false;
            float tWidth = 453;
            float tHeight = 214;
            GUI.depth =110;
            GUI.DrawTexture(
                new Rect(Screen.width / 2 - tWidth / 2,
                    Screen.height / 2 - tHeight / 2, tWidth, tHeight),
                ErrorMsgPic);
			
            GUI.Label(
                new Rect(Screen.width / 2 - tWidth / 2 + 30,
                    Screen.height / 2 - tHeight / 2 + 40, tWidth, tHeight), mShowText, myStyle);
        }
    }

    private string mWarningText1="内存空间不足，请前往 “示例游戏大厅” \n开启该游戏，以进行本活动!!!\n\n客服专线：010-5555-0100";
    private string mWarningText2="此机型不支持本活动，敬请见谅!!!\n\n客服专线：010-5555-0100";
    private string mShowText="??";
    public Font mChineseFont;
	private GUIStyle myStyle;		//申明的一个GUIStyle类型的变量
    void Update()
    {
        if (MDefine_Center.Instance().mShowDymsn == false)
        {
            return;
        }

        LookSwitchGameResult();
        
    }

    /// <summary>
    /// Polled each frame while a switch request is pending. An empty reply lasting more than 2
    /// seconds of accumulated frame time cancels the wait.
    /// </summary>
    void LookSwitchGameResult()
    {
        if (IsSwitchGame)
        {
            if (string.IsNullOrEmpty(BOW_GameFifo.sSwitchGameResultMessage))
            {
                Debug.Log("Dev:  IsNullOrEmpty == true");
                mWaitSwitchResultTime += Time.deltaTime;
                if (mWaitSwitchResultTime > 2)
                {
                    IsSwitchGame = false;
                    WaitSwitchGame = false;
                    mWaitSwitchResultTime = 0;
                }
                return;
            }
            mWaitSwitchResultTime = 0;
            int tResult = 255;
            // TryParse writes 0 when the text isn't a number, so a non-numeric reply takes the 0
            // branch. Both 0 and -1 disable the message and call ExitGame.
            int.TryParse(BOW_GameFifo.sSwitchGameResultMessage,out tResult);
			if (tResult == 0)
			{
				Debug.Log("DYMsgManager 0 - Dev");
				IsEnable = false;
				BOW_GameFifo.sSwitchGameResultMessage=string.Empty;
				BOW_GlobalProcess.ExitGame();
			}else if (tResult == -1)
			{
				IsEnable = false;
				BOW_GameFifo.sSwitchGameResultMessage=string.Empty;
				BOW_GlobalProcess.ExitGame();
			}else if (tResult == -4)
			{
				Debug.Log("DYMsgManager -2 - Dev");
				// -4 and -3 leave the reply text in place and show one of the warning texts in the
				// dialog. Any other code is only stored in mShowText, which is drawn only if the
				// dialog is already on.
				IsDisplayMessage = true;
				mShowText = mWarningText1;
			}else if (tResult == -3)
			{
				Debug.Log("DYMsgManager -3 - Dev");
				mShowText = "-3";
				mShowText = mWarningText2;
				IsDisplayMessage = true;
			}else 
			{
				mShowText = tResult.ToString();
				BOW_GameFifo.sSwitchGameResultMessage = string.Empty;
			}

            // Any parsed reply ends the pending state, so the next X press can send again.
            IsSwitchGame = false;
            WaitSwitchGame = false;
        }
    }

    /// <summary>
    /// Input is ignored until the image is up and while a switch request is waiting. Matching is by
    /// substring, checked in the order X, Enter, Back.
    /// </summary>
    public void DYMsgUpdate(string iInputMsg)
    {
        if (MDefine_Center.Instance().mShowDymsn == false)
        {
            return;
        }

        if (IsEnable == false)
        {
            return;
        }
        if (DYMsgDownload.IsFinish == false)
        {
            return;
        }
        if (WaitSwitchGame)
        {
            return;
        }
        if (iInputMsg == string.Empty)
        {
            return;
        }
        if (iInputMsg.IndexOf("X:Down") >= 0)
        {
            Debug.Log("Dev: " + iInputMsg);
            // A null Command also passes this test, and it is the only value that makes the inner
            // test true; that case closes the image instead of sending.
            if (DYMsgDownload.Command != string.Empty)
            {
                if (DYMsgDownload.Command == string.Empty || DYMsgDownload.Command == null)
                {
                    StartCoroutine(WaitDisable());
                    WaitSwitchGame = false;
                    BOW_GameFifo.sSwitchGameResultMessage = string.Empty;
                }
                else
                {
                    // Sends only when no request is pending. When the warning dialog is up, the
                    // old reply text is also cleared so the poll waits for a fresh one.
                    if (IsSwitchGame == false)
                    {
                        WaitSwitchGame = true;
                        InvokeSendMsg();
                    }
                    if (IsDisplayMessage)
                    {
                        WaitSwitchGame = false;
                        BOW_GameFifo.sSwitchGameResultMessage = string.Empty;
                    }
                }
            }
        }
        else if (iInputMsg.IndexOf("Enter:Down") >= 0)
        {
            // WaitDisable hides both the image and the dialog one second later.
            StartCoroutine(WaitDisable());
            WaitSwitchGame = false;
            BOW_GameFifo.sSwitchGameResultMessage = string.Empty;
        }
        else if (iInputMsg.IndexOf("Back:Down") >= 0)
        {
            StartCoroutine(WaitDisable());
            WaitSwitchGame = false;
            BOW_GameFifo.sSwitchGameResultMessage = string.Empty;
        }
    }

    void InvokeSendMsg()
    {
        IsSwitchGame = true;
        BOW_GameFifo.SendMsg(DYMsgDownload.Command, "1P");
    }

    static public void Show()
    {
        if (MDefine_Center.Instance().mShowDymsn == false)
        {
            return;
        }

        if (Me == null)
        {
            GameObject go = new GameObject();
            go.name = "DYMsgManager";
            Me = go.AddComponent<DYMsgManager>();
        }
        // DownloadThread starts immediately. WaitEnable waits at least one second, then waits for
        // the download to end before copying IsFinish into IsEnable.
        Me.StartCoroutine(WaitEnable(Me.StartCoroutine(DYMsgDownload.DownloadThread())));
    }

    static public IEnumerator WaitEnable(Coroutine download)
    {
        yield return new WaitForSeconds(1);
        yield return download;
        DYMsgManager.IsEnable = DYMsgDownload.IsFinish;
    }

    static public IEnumerator WaitDisable()
    {
        yield return new WaitForSeconds(1);
        DYMsgManager.IsEnable = false;
        IsDisplayMessage = false;
    }
}

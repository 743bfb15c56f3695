/*
 * Watches the input devices each frame and, while a required one is not Ready, sets a shared
 * disconnect state and draws a pairing overlay over the game. Update recomputes g_ConnectState
 * from scratch and mirrors it into BOW_GameFifo.disconnect, and OnGUI reads that value to decide
 * whether to draw. Single mode checks only device 0, and two-player mode checks both. While device
 * 0 is missing the player can only exit the game; while only device 1 is missing, the player is
 * sent back to the main menu.
 */
using UnityEngine;

public class BOW_OffLineProcess : MonoBehaviour
{

    /// <summary>
    /// Shared connection flag: 0 when every required device is Ready, -1 when at least one is not.
    /// </summary>
    public static int g_ConnectState = 0;
		
	void Awake()
    {
        g_ConnectState = 0;

	}
	
	// Update is called once per frame
	void Update()
    {
        // Reset first so a device that has come back clears the warning on this same frame.
        g_ConnectState = 0;

        //單人模式
        if (BOW_GameProcess.IsSingleMode)
        {
            if (BOW_GameFifo.Devices[0].Status != enumDeviceStatus.Ready) g_ConnectState = -1;
        }
        //雙人模式
        else
        {
            if (BOW_GameFifo.Devices[0].Status != enumDeviceStatus.Ready) g_ConnectState = -1;
            if (BOW_GameFifo.Devices[1].Status != enumDeviceStatus.Ready) g_ConnectState = -1;
        }
        // Cleared every frame and set again only while a device is missing, so it never stays true
        // after reconnection.
        BOW_GameFifo.disconnect = false;
        if (g_ConnectState == -1)
        {
            BOW_GameFifo.disconnect = true;
            // Only a missing first device offers an exit here; a missing second device is handled
            // in OnGUI by returning to the menu.
            if (BOW_GameFifo.Devices[0].Status != enumDeviceStatus.Ready)
            {
                //按下Exit
                if(Input.GetKeyDown(KeyCode.Escape) || BOW_GameFifo.DetectEnter(true) )
                    BOW_GlobalProcess.ExitGame();
            }
        }
    }
	
	void OnGUI()
	{
        // The logo and device-pairing scenes never get the overlay.
        if (Application.loadedLevelName == "BOW_LogoMenu" ||
            Application.loadedLevelName == "BOW_Device1PMenu" ||
            Application.loadedLevelName == "BOW_Device2PMenu")
            return ;

        GUI.depth = 0 ;
		
		// Rects are in percent of the screen, e.g. on 1920x1080 fW is 19.2, so fW*20 places x at
		// 384. Some heights use fW instead of fH, so those images scale with width only.
		float fW = Screen.width / 100.0f ;
		float fH = Screen.height / 100.0f ;
		
        if (g_ConnectState == -1)
        {
            GUI.DrawTexture(new Rect(fW * 20.0f, fH * 20.0f, fW * 60.0f, fH * 70.0f), BOW_GUIProcess.GetLanguagePicture("control device"));
            if (BOW_GameFifo.Devices[0].Status != enumDeviceStatus.Ready)
            {
                GUI.DrawTexture(new Rect(fW * 22.0f, fH * 33.0f, fW * 55.0f, fW * 26.0f), BOW_GUIProcess.GetLanguagePicture("two-dimension code"));
                if (BOW_GameFifo.Devices[0].QREncodeTexture != null)
                    GUI.DrawTexture(new Rect(fW * 55.0f, fH * 40.0f, fW * 20.0f, fW * 20.0f), BOW_GameFifo.Devices[0].QREncodeTexture);
                GUI.DrawTexture(new Rect(fW * 40.0f, fH * 21.0f, fW * 23.0f, fW * 6.0f), BOW_GUIProcess.GetPicture("VS_1p"));
                GUI.DrawTexture(new Rect(fW * 44.0f, fH * 79.0f, fW * 12.0f, fW * 4.0f), BOW_GUIProcess.GetLanguagePicture("dev_exit"));
                // Fifo messages from both players are combined, so an Enter or Back press on
                // either controller exits.
                string sMsg = BOW_GlobalProcess.GetFifoMsg1P(true) + BOW_GlobalProcess.GetFifoMsg2P(true);
                if (sMsg.IndexOf("Enter:Down") >= 0 || sMsg.IndexOf("Back:Down") >= 0)
                    BOW_GlobalProcess.ExitGame();
            }
            else if (BOW_GameFifo.Devices[1].Status != enumDeviceStatus.Ready && !BOW_GameProcess.IsSingleMode)
            {
                // Reached only in two-player mode with device 0 Ready; it uses the same layout but
                // shows device 1's QR code and returns to the main menu instead of exiting.
                GUI.DrawTexture(new Rect(fW * 22.0f, fH * 33.0f, fW * 55.0f, fW * 26.0f), BOW_GUIProcess.GetLanguagePicture("two-dimension code"));
                if (BOW_GameFifo.Devices[1].QREncodeTexture != null)
                    GUI.DrawTexture(new Rect(fW * 55.0f, fH * 40.0f, fW * 20.0f, fW * 20.0f), BOW_GameFifo.Devices[1].QREncodeTexture);
                GUI.DrawTexture(new Rect(fW * 40.0f, fH * 21.0f, fW * 23.0f, fW * 6.0f), BOW_GUIProcess.GetPicture("VS_2p"));
                GUI.DrawTexture(new Rect(fW * 44.0f, fH * 79.0f, fW * 12.0f, fW * 4.0f), BOW_GUIProcess.GetLanguagePicture("dev_main"));
                if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Return) || BOW_GameFifo.DetectEnter(true))
                    BOW_GlobalProcess.ReturnMainMenu();
                string sMsg = BOW_GlobalProcess.GetFifoMsg1P(true) + BOW_GlobalProcess.GetFifoMsg2P(true);
                if (sMsg.IndexOf("Enter:Down") >= 0 || sMsg.IndexOf("Back:Down") >= 0)
                    BOW_GlobalProcess.ReturnMainMenu();
            }
            else
            {
                // Reached when the state is -1 but neither case above holds at draw time; nothing
                // is drawn and the values are only logged.
                Debug.Log("Dev BOW_GameProcess.IsSingleMode="+ BOW_GameProcess.IsSingleMode);
                Debug.Log("Dev g_ConnectState="+ g_ConnectState);
                Debug.Log("Dev dev 1="+ BOW_GameFifo.Devices[1].Status);
            }
        }
    }
}

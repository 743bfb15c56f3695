/*
 * Draws a debug and hint overlay each frame and keeps a shared list of recent log lines. Any code
 * can call AddLog through the static list. OnGUI draws per-scene button hints, a waiting notice
 * while connecting, the log, a frame-rate readout fed by Update, and a reset button, each behind
 * its own flag.
 */
using UnityEngine;
using System.Collections;

/**
 *  游戏调试处理器
 */
public class BOW_DebugProcess : MonoBehaviour
{
    /**
     * 记录LOG列表
     */
    private static ArrayList LogList = new ArrayList();

    /**
     * 新增记录
     */
    public static void AddLog(string sMsg)
    {
        Debug.Log(sMsg);
        // Keeps at most 20 lines by dropping the oldest before adding.
        if (LogList.Count >= 20)
        {
            LogList.RemoveAt(0);
        }
        LogList.Add(sMsg);
    }

    public bool isShowFPS = false;

    public bool isShowLOG = false;

    public bool isResetRecord = false;

    /**
     * 【标示】固定数时
     */
    private float lastInterval;

    /**
     * 【标示】FPS计数起始值
     */
    private int frames;

    /**
     * 【标示】FPS结果值
     */
    private float fps;

    /**
     * 【标示】FPS刷新频率 
     */
    private float updateInterval = 1.0f;

    /**
     * 初始化
     */
    void Start()
    {
        // Starts the first FPS measuring window.
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    /**
     * 界面绘制
     */
    void OnGUI()
    {
        // One hundredth of the screen size, so the rect arguments below read as percentages.
        float ScreenW = Screen.width / 100f;
        float ScreenH = Screen.height / 100f;

        // 绘制“Demo专用文字”
        if (BOW_GlobalProcess.sShowDemoText)
        {
            GUI.DrawTexture(new Rect(ScreenW * 75, ScreenH * 90, ScreenW * 25, ScreenH * 10), BOW_GUIProcess.GetPicture("test_version"));
        }

        // No hints are drawn on the logo and Android game scenes.
        if (Application.loadedLevelName != "BOW_LogoMenu" && Application.loadedLevelName != "BOW_GameAndroid")
        {
            if (Application.loadedLevelName == "BOW_OptionMenu")
            {
                GUI.DrawTexture(new Rect(ScreenW * 56, ScreenH * 90, ScreenW * 10, ScreenH * 7), BOW_GUIProcess.GetLanguagePicture("back0911"));
                GUI.DrawTexture(new Rect(ScreenW * 33, ScreenH * 90, ScreenW * 10, ScreenH * 7), BOW_GUIProcess.GetLanguagePicture("OK0911"));
            }
            else
            {
                // This return skips everything below as well, including the waiting notice, log,
                // FPS and reset button.
                if (DYMsgManager.IsEnable)
                {
                    return;
                }
                GUI.DrawTexture(new Rect(ScreenW * 60, ScreenH * 91, ScreenW * 10, ScreenH * 7.5f), BOW_GUIProcess.GetLanguagePicture("back0911"));

                //  主菜单 并且 启用成就功能
                if (Application.loadedLevelName == "BOW_MainMenu" && BOW_GlobalProcess.g_UseAchivment == true)
                {
                    GUI.DrawTexture(new Rect(ScreenW * 75, ScreenH * 91, ScreenW * 19, ScreenH * 7), BOW_GUIProcess.GetLanguagePicture("buttonX"));
                }
                GUI.DrawTexture(new Rect(ScreenW * 28, ScreenH * 91, ScreenW * 10, ScreenH * 7.5f), BOW_GUIProcess.GetLanguagePicture("OK0911"));
            }
        }

        // 与服务器通讯中
        if (BOW_ServerProcess.IsConnecting == true)
        {
            GUI.DrawTexture(new Rect(ScreenW * 40, ScreenH * 47, ScreenW * 20, ScreenH * 6), BOW_GUIProcess.GetLanguagePicture("text_waiting"));
        }

        // 显示日志
        if (isShowLOG == true)
        {
            int row = 0;
            foreach (string log in LogList)
            {
                // Rows stack up from the bottom: with 3 lines on a 600-pixel screen they sit at y
                // 520, 540 and 560, the newest lowest.
                GUI.Box(new Rect(Screen.width - 310, Screen.height - 20 - LogList.Count * 20 + row * 20, 300, 20), log);
                row++;
            }
        }

        if (isShowFPS == true)
        {
            GUI.Box(new Rect(5,
                Screen.height - 40,
                200,
                30
            ), "@" + Screen.width + "x" + Screen.height + " , FPS : " + fps.ToString("f2"));
        }

        if (isResetRecord == true)
        {
            if (GUI.Button(new Rect(5,
                Screen.height - 70,
                200,
                30
                ), "ResetRecord"))
            {
                BOW_GlobalProcess.DebugResetPlayerData();
            }
        }
    }

    void Update()
    {
        if (isShowFPS)
        {
            frames++;
            // Real time is used so the reading ignores Time.timeScale.
            float timeNow = Time.realtimeSinceStartup;
            // Frames are counted only while isShowFPS is set, and the rate is recomputed about
            // once per updateInterval seconds.
            if (timeNow > lastInterval + updateInterval)
            {
                // For example, 75 frames over 1.25 s gives 60.
                fps = frames / (timeNow - lastInterval);
                frames = 0;
                lastInterval = timeNow;
            }
        }
    }
}

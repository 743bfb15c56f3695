/*
 * Talks to a remote server for the signed-in user's account: one coroutine fetches money, item
 * prices and owned items, and the other buys an item. Both follow the same path. They first make
 * sure a user ID and token from BOW_GameFifo are present, asking the device with a UserInfo2
 * message if not. They then build a CRLF-separated key=value request, XOR-encrypt it to hex,
 * append it to ServerUrl, wait up to the timeout, decrypt the reply and split it on spaces. OK or
 * ERR replies update ServerResult, ErrorID, money and unlock flags in BOW_GlobalProcess. Error 118
 * calls RefreshToken and retries without using up an attempt.
 */
using UnityEngine;
using System.Collections;

public class BOW_ServerProcess : MonoBehaviour
{  
    /// <summary>
    /// True once SetUserInfo has stored a non-empty user ID; while false, the coroutines request
    /// user info before contacting the server.
    /// </summary>
    public static bool IsReg;
    /// <summary>
    /// Set by RefreshToken and cleared by SetUserInfo only when BOW_GameFifo supplies a token
    /// different from the stored one.
    /// </summary>
    public static bool IsTokenTimeout;
    /// <summary>
    /// Uploading while a request is in flight, then Succeed or Error; public so callers can poll it
    /// while a coroutine runs.
    /// </summary>
    public static enumServerResult ServerResult;

    /// <summary>
    /// 0 for none, 1 for an ERR reply without a code, 2 when no user info could be obtained,
    /// otherwise the code the server returned.
    /// </summary>
    public static int ErrorID;
    public static bool IsConnecting;
    public static bool RecDataOk;
    public static bool IsDemo = true;


    static string OEMCode = "YOUR_OEM_CODE";
    static string UserID = "YOUR_USER_ID";
    static string Token = "YOUR_TOKEN";

    /// <summary>
    /// Only its value mod 127, here 52, is used as the fixed XOR byte.
    /// </summary>
    static int DecodeKey = 560;
    public static string ChallengeItemKey = string.Empty;

    /// <summary>
    /// Real-time seconds each request may take before it is treated as failed.
    /// </summary>
    static float ServerConnectionTimeOut = 6.0f;
    /// <summary>
    /// Attempts per coroutine; token-error retries are not counted.
    /// </summary>
    static float TryErrorCount = 5f;//重送次數

    //===================================================
    void Start()
    {
    }
    /// <summary>
    /// Copies the user ID and token from BOW_GameFifo and does nothing on an empty ID. When a
    /// refresh is pending and the device still reports the old token, it returns early so
    /// IsTokenTimeout stays true and the caller keeps waiting.
    /// </summary>
    public static void SetUserInfo()
    {
        string sUserID = BOW_GameFifo.UserID;
        string sToken = BOW_GameFifo.Token;

        if (sUserID == string.Empty) return;
        Debug.Log("SetUserInfo UserID = " + sUserID);

        if (IsTokenTimeout == true)
            if (Token == sToken) return;//舊使用者

        IsTokenTimeout = false;
        IsReg = true;
        UserID = sUserID;
        Token = sToken;
    }
    //(1.Reg  2.Login)===================================================
    public static IEnumerator GetUserInfoThred()
    {
        // Cleared so an error code from an earlier call does not carry over.
        ErrorID = 0;
        SetUserInfo();
        yield return new WaitForSeconds(0.5f);

        for (int TryCount = 1; TryCount <= TryErrorCount; TryCount++)
        {
            #region Token逾期
            // Normally skipped. Otherwise it asks the device for user info, waits one second and
            // re-reads it. If the token is still unchanged, it tries again; if there is still no
            // ID, it records error 2 and tries again. Both cases use up an attempt.
            if (IsTokenTimeout == true || IsReg == false)
            {
                Debug.Log("SendMsg : UserInfo2");
                BOW_GameFifo.SendMsg("UserInfo2","1P");
                yield return new WaitForSeconds(1.0f);
                SetUserInfo();
                if (IsTokenTimeout == true)
                {
                    continue;
                }
                if (!IsReg)
                {
                    ServerResult = enumServerResult.Error;
                    ErrorID = 2;
                    continue;
                }
            }
            #endregion Token逾期
            ServerResult = enumServerResult.Uploading;
            string sData = "Cmd=GetUserInfo" + "\r\n" + "UserID=" + UserID + "\r\n" +
                           "Token=" + Token + "\r\n" + "OEMCode=" + OEMCode;
            //加密
            string sEncrypt = EncryptString(DecodeKey, sData);
            // The encrypted hex is appended directly after ServerUrl, so that URL must end where
            // the payload begins.
            string sUrl = MDefine_Center.Instance().ServerUrl +  sEncrypt;
            string sDecrypt2 = DecryptString(DecodeKey, sEncrypt);
			WWW hs_post = new WWW(sUrl);// Send the data
            // realtimeSinceStartup keeps the timeout independent of Time.timeScale; the loop polls
            // every 0.05 s until the request completes, errors or times out.
            float fTimeOut = Time.realtimeSinceStartup + ServerConnectionTimeOut;
            while (!hs_post.isDone && hs_post.error == null && Time.realtimeSinceStartup < fTimeOut)
                yield return new WaitForSeconds(0.05f);

            string sDecrypt = string.Empty;
            // A failed or timed-out request leaves sDecrypt empty, so Datas is a single empty
            // string, neither branch below matches, and the loop tries again.
            if (hs_post.error == null && Time.realtimeSinceStartup < fTimeOut)
            {
                string sRet = hs_post.text.Trim();
                Debug.Log("URL Return: " + sRet);
                sDecrypt = DecryptString(DecodeKey, sRet); //解密
                Debug.Log("URL Decrypt: " + sDecrypt);
            }
			// Expected replies are "OK money itemData ownItems" or "ERR code money itemData
			// ownItems", with trailing fields optional.
			string[] Datas = sDecrypt.Split(" "[0]);
            string sItemData = string.Empty;
            string sOwnItem = string.Empty;
            if (Datas[0] == "OK")
            {
                ServerResult = enumServerResult.Succeed;   
                if (Datas.Length > 1)
                    BOW_GlobalProcess.g_Money = int.Parse(Datas[1]);
                if (Datas.Length > 2)
                    sItemData = Datas[2];
                if (Datas.Length > 3)
                    sOwnItem = Datas[3];

                RecDataOk = true;
            }
            else if (Datas[0] == "ERR")
            {
                ServerResult = enumServerResult.Error;
                ErrorID = 1;
                if (Datas.Length > 1)
                    ErrorID = int.Parse(Datas[1]);
                if (Datas.Length > 2)
                    BOW_GlobalProcess.g_Money = int.Parse(Datas[2]);
                if (Datas.Length > 3)
                    sItemData = Datas[3];
                if (Datas.Length > 4)
                    sOwnItem = Datas[4];
            }
            // Item data is applied from either reply type, so prices and ownership refresh even on
            // an error.
            if (sItemData != string.Empty || sOwnItem != string.Empty)
                SetItemData(sItemData, sOwnItem);//transfer item
            /////Token Error
            if (ServerResult == enumServerResult.Error && ErrorID == 118)
            {
                // Decrementing the counter means the retry after refreshing the token does not
                // count against TryErrorCount.
                TryCount--;
                RefreshToken();
                ErrorID = 0;
                yield return new WaitForSeconds(1.0f);
            }
            else if (sDecrypt != string.Empty)
            {   
                // Any non-empty decrypted reply ends the loop, so only failed or timed-out
                // requests are retried.
                break;
            }
        }
    }
    //(3.Buy Item)===================================================	
    public static IEnumerator BuyItemThred(int itemType, int itemid)
    {
        // The key is A for modes or B for balls followed by a two-digit id, e.g. type 1 and id 5
        // give "B05"; any other type yields just the digits.
        string ItemKey = string.Empty;
        if (itemType == 0)
            ItemKey = "A";
        else if (itemType == 1)
            ItemKey = "B";

        ItemKey += itemid.ToString("00");
        // This sets IsTokenTimeout, so SetUserInfo in the loop accepts user info only after the
        // device reports a token different from the stored one.
        if (IsReg == false) { RefreshToken(); }
        for (int TryCount = 1; TryCount <= TryErrorCount; TryCount++)
        {
            ServerResult = enumServerResult.Uploading;
            #region Token逾期
            if (IsTokenTimeout == true || IsReg == false)
            {
                Debug.Log("SendMsg : UserInfo2");
                BOW_GameFifo.SendMsg("UserInfo2", "1P");
                yield return new WaitForSeconds(1.0f);
                SetUserInfo();
                if (IsTokenTimeout == true)
                {
                    continue;
                }
                if (!IsReg)
                {
                    ServerResult = enumServerResult.Error;
                    ErrorID = 2;
                    continue;
                }
            }
            #endregion Token逾期

            Debug.Log("<<ServerProcess.BuyItem>>");
            //加密
            string sData = "Cmd=BuyItem" + "\r\n" + "UserID=" + UserID + "\r\n" +
                           "Token=" + Token + "\r\n" + "ItemKey=" + ItemKey + "\r\n"
                           + "OEMCode=" + OEMCode;
            Debug.Log(("Data : Cmd=BuyItem ItemKey=" + ItemKey));
            //Return = success fail data
            string sEncrypt = EncryptString(DecodeKey, sData);
            string sUrl = MDefine_Center.Instance().ServerUrl + sEncrypt;
            string sDecrypt2 = DecryptString(DecodeKey, sEncrypt);
            WWW hs_post = new WWW(sUrl);// Send the data
            // Yielding on the WWW waits for the download to finish, so the timeout below starts
            // after completion and the polling loop normally exits at once.
            yield return hs_post;            
            float fTimeOut = Time.realtimeSinceStartup + ServerConnectionTimeOut;
            while (!hs_post.isDone && hs_post.error == null && Time.realtimeSinceStartup < fTimeOut)
                yield return new WaitForSeconds(0.05f);

            string sDecrypt = string.Empty;
            if (hs_post.error == null && Time.realtimeSinceStartup < fTimeOut)
            {
                string sRet = hs_post.text.Trim();
                Debug.Log("URL Return: " + sRet);
                sDecrypt = DecryptString(DecodeKey, sRet); //解密
                Debug.Log("URL Decrypt: " + sDecrypt);
            }
            string[] Datas = sDecrypt.Split(" "[0]);

            // Success needs a money field as well; any other reply, including an empty one from a
            // failed request, is treated as an error.
            if (Datas[0] == "OK" && Datas.Length > 1)
            {
                ServerResult = enumServerResult.Succeed;
                BOW_GlobalProcess.g_Money = int.Parse(Datas[1]);
                if (itemType == 0) //Mode
                {
                    OpenMode(itemid);
                    if (itemid == 1)
                        AchievementManager.AddVarCount("get spare mode", 1);
                    else
                        AchievementManager.AddVarCount("get strike mode", 1);
                }
                else if (itemType == 1)//ball
                {
                    // Marks the bought ball as owned (1), overriding the 2 that SetItemData gives
                    // the default and challenge balls.
                    BOW_GlobalProcess.g_BallVal[itemid] = 1;
                    if (itemid != 2 && itemid != 15)
                        AchievementManager.AddVarCount("get any ball", 1);
                } 
            }
            else
            {
                ServerResult = enumServerResult.Error;
                ErrorID = 1;
                if (Datas.Length > 1)
                    ErrorID = int.Parse(Datas[1]);
                if (Datas.Length > 2)
                    BOW_GlobalProcess.g_Money = int.Parse(Datas[2]);
                //單物件購買失敗
                if (ErrorID == 113)
                    ErrorID = 203;
            }

            /////Token Error
            if (ErrorID == 118)
            {
                TryCount--;
                RefreshToken();
                ErrorID = 0;
                yield return new WaitForSeconds(2.0f);
            } 
            else
            {   
                // Every result except the token error ends the loop, so a purchase that fails or
                // times out is not re-sent.
                break;
            }
        }

        Debug.LogWarning("BuyItemThred End");
    }
    

    public static void SetItemData(string sItemData,string sOwnItem)
    {
        // Applies defaults before the server lists: ball 0 gets 1, and ball 1 and the three send
        // balls get 2. Entries in sOwnItem then overwrite owned balls with 1.
        BOW_GlobalProcess.g_BallVal[0] = 1;
        BOW_GlobalProcess.g_BallVal[1] = 2;

        BOW_GlobalProcess.g_BallVal[BOW_GlobalProcess.g_SendBall_1] = 2;
        BOW_GlobalProcess.g_BallVal[BOW_GlobalProcess.g_SendBall_2] = 2;
        BOW_GlobalProcess.g_BallVal[BOW_GlobalProcess.g_SendBall_3] = 2;
        
        {
            if (sItemData != string.Empty)
            {
                // The price list is comma-separated key|price entries, e.g. "B05|300" sets
                // g_BallMoney[5] to 300; TryParse leaves 0 when a part does not parse.
                string[] ItemDatas = sItemData.Split(","[0]);
                for (int i = 0; i < ItemDatas.Length; i++)
                {
                    string[] Datas = ItemDatas[i].Split("|"[0]);
                    if (Datas[0] != string.Empty)
                    {
                        if (Datas[0].Substring(0, 1) == "A")//Mode
                        {
                            int iKey = 0;
                            int iMoney = 0;
                            int.TryParse(Datas[0].Substring(1), out iKey);
                            int.TryParse(Datas[1], out iMoney);
                            BOW_GlobalProcess.g_ModeMoney[iKey] = iMoney;
                        }
                        else if (Datas[0].Substring(0, 1) == "B")//Ball
                        {
                            int iKey = 0;
                            int iMoney = 0;
                            int.TryParse(Datas[0].Substring(1), out iKey);
                            int.TryParse(Datas[1], out iMoney);
                            BOW_GlobalProcess.g_BallMoney[iKey] = iMoney;
                        }
                    }
                }
            }
        }
        //OwnItem
        {
            // The owned list is comma-separated keys without prices, e.g. "A1,B07" unlocks mode 1
            // and marks ball 7 owned. Splitting an empty string gives one empty entry, which is
            // skipped.
            string[] Datas = sOwnItem.Split(","[0]);
            for (int i = 0; i < Datas.Length; i++)
            {
                if (Datas[i] != string.Empty)
                {
                    if (Datas[i].Substring(0, 1) == "A") //Mode
                    {
                        int iKey = 0;
                        int.TryParse(Datas[i].Substring(1), out iKey);
                        OpenMode(iKey);
                    }
                    else if (Datas[i].Substring(0, 1) == "B")//Ball
                    {                        
                        int iKey = 0;
                        int.TryParse(Datas[i].Substring(1), out iKey);
                        BOW_GlobalProcess.g_BallVal[iKey] = 1;
                        // Owning ball 1 marks the tutorial as done, and owning one of the three
                        // send balls sets the matching challenge flag.
                        if (iKey == 1)
                            BOW_GlobalProcess.g_TeachOver = 1;
                        else if (iKey == BOW_GlobalProcess.g_SendBall_1)
                            BOW_GlobalProcess.g_ChallengeVal[0] = 1;
                        else if (iKey == BOW_GlobalProcess.g_SendBall_2)
                            BOW_GlobalProcess.g_ChallengeVal[1] = 1;
                        else if (iKey == BOW_GlobalProcess.g_SendBall_3)
                            BOW_GlobalProcess.g_ChallengeVal[2] = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asks the device for a new token and marks the current one as expired; the coroutines then
    /// keep calling SetUserInfo until a different token arrives.
    /// </summary>
    public static void RefreshToken()
    {
        Debug.Log("<<RefreshToken>>");
        BOW_GameFifo.SendMsg("RefreshToken", "1P");
        IsTokenTimeout = true;
    }
    //解鎖
    public static void OpenMode(int iKey)
    {
        // Keys 1 and 2 each unlock a pair of flags; any other key does nothing.
        if (iKey == 1)
        {
            BOW_GlobalProcess.g_ModeLock1a = 1;
            BOW_GlobalProcess.g_ModeLock1b = 1;
        }
        else if (iKey == 2)
        {
            BOW_GlobalProcess.g_ModeLock2a = 1;
            BOW_GlobalProcess.g_ModeLock2b = 1;
        }
	}
    /// <summary>
    /// XORs each UTF-8 byte with a random byte RK (0 to 124) and with iKey mod 127, writing two
    /// lowercase hex digits per byte, then appends RK so the receiver can reverse it. E.g. 'C'
    /// (0x43) with RK 0x10 and SK 0x34 becomes 0x67, so the output is "6710".
    /// </summary>
    private static string EncryptString(int iKey, string sData)
    {
        System.Text.UTF8Encoding theString = new System.Text.UTF8Encoding();
        byte SK = (byte)(iKey % 127);
        byte RK = (byte)(UnityEngine.Random.value * 125);
        byte[] bMsg = theString.GetBytes(sData);
        string sHexStr = string.Empty;
        for (int i = 0; i < bMsg.Length; i++)
        {
            bMsg[i] ^= RK;
            bMsg[i] ^= SK;
            sHexStr += System.Convert.ToString(bMsg[i], 16).PadLeft(2, '0');
        }
        sHexStr += System.Convert.ToString(RK, 16).PadLeft(2, '0');
        return sHexStr;
    }
    /// <summary>
    /// Reverses EncryptString by reading RK from the last two hex digits and XORing each earlier
    /// byte pair with RK and SK. Any exception from bad hex or a too-short input, including an
    /// empty string, returns an empty string, which callers treat as no reply.
    /// </summary>
    private static string DecryptString(int iKey, string sData)
    {
        try
        {
            byte SK = (byte)(iKey % 127);
            byte[] bData = new byte[(sData.Length / 2) - 1];
            string hex = sData.Substring(sData.Length - 2, 2);
            byte RK = (byte)(int.Parse(hex, System.Globalization.NumberStyles.AllowHexSpecifier));
            for (int i = 0; i < bData.Length; i++)
            {
                hex = sData.Substring(i * 2, 2);
                bData[i] = (byte)(int.Parse(hex, System.Globalization.NumberStyles.AllowHexSpecifier));
                bData[i] ^= RK;
                bData[i] ^= SK;
            }
            System.Text.UTF8Encoding theString = new System.Text.UTF8Encoding();
            string sRet = theString.GetString(bData);
            return sRet;
        }
        catch
        {
        }
        return string.Empty;
    }
}

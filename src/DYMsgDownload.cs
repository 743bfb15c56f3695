/*
 * Fetches a server-provided message image and its command, and caches both locally. DownloadThread
 * builds a PropertyList request of newline-separated KEY=value pairs and scrambles it with
 * EncryptString. It sends the result as a query string, unscrambles the reply with DecryptString
 * and reads Status, Version, FileName and Command from it. When the reply's Version matches the
 * one stored in PlayerPrefs and the cached file exists, the image is read from disk; otherwise it
 * is downloaded, saved as PNG, and the new version, file name and command are stored. Init must
 * run first so the save path and stored values are set.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class DYMsgDownload
{
    /// <summary>
    /// Newline-separated KEY=value store used for both the request and the reply. Keys are
    /// upper-cased on every read and write, so lookups ignore case.
    /// </summary>
    class PropertyList
    {
        private Dictionary<string, string> Propertys = new Dictionary<string, string>();

        public PropertyList() { }
        /// <summary>
        /// Each line is trimmed and split at its first '='. Lines with no '=', or with '=' as the
        /// first character, are skipped, and a key that appears twice makes Dictionary.Add throw.
        /// Example: " name = A=b " gives key "NAME" and value "A=b".
        /// </summary>
        public PropertyList(string sData)
        {
            string[] sPairs = sData.Split("\n"[0]);
            for (int i = 0; i < sPairs.Length; i++)
            {
                string sPair = sPairs[i];
                sPair = sPair.Trim();
                int iPos = sPair.IndexOf("=");
                if (iPos > 0)
                {
                    string sKey = sPair.Substring(0, iPos).Trim().ToUpper();
                    string sValue = sPair.Substring(iPos + 1).Trim();
                    this.Propertys.Add(sKey, sValue);
                }
            }
        }
        public string GetData(string sKey)
        {
            sKey = sKey.ToUpper();
            if (this.Propertys.ContainsKey(sKey))
            {
                return (this.Propertys[sKey]);
            }
            return (string.Empty);
        }
        /// <summary>
        /// Returns 0 when the key is missing or its value doesn't parse, because TryParse writes 0
        /// on failure.
        /// </summary>
        public int GetInt(string sKey)
        {
            sKey = sKey.ToUpper();
            int iNumber = 0;
            if (this.Propertys.ContainsKey(sKey))
            {
                int.TryParse(this.Propertys[sKey], out iNumber);
            }
            return (iNumber);
        }
        public long GetLong(string sKey)
        {
            sKey = sKey.ToUpper();
            long iNumber = 0;
            if (this.Propertys.ContainsKey(sKey))
            {
                long.TryParse(this.Propertys[sKey], out iNumber);
            }
            return (iNumber);
        }
        /// <summary>
        /// Replaces any earlier value for the key, whereas the parsing constructor throws on a
        /// repeated key.
        /// </summary>
        public void SetData(string sKey, string sData)
        {
            sKey = sKey.ToUpper();
            if (this.Propertys.ContainsKey(sKey))
            {
                this.Propertys.Remove(sKey);
            }
            this.Propertys.Add(sKey, sData);
        }
        /// <summary>
        /// Inverse of the parsing constructor: pairs are joined with '\n' in the dictionary's
        /// enumeration order, with no trailing newline.
        /// </summary>
        public override string ToString()
        {
            ArrayList Result = new ArrayList();
            foreach (string sKey in this.Propertys.Keys)
            {
                Result.Add(sKey + "=" + this.Propertys[sKey]);
            }
            string[] sPairs = (string[])(Result.ToArray(typeof(string)));
            return (string.Join("\n", sPairs));
        }

        /// <summary>
        /// Each UTF-8 byte is XORed with a fresh random byte (0 to 124) and with iKey % 127, then
        /// written as two lowercase hex digits. The random byte is appended as the final two hex
        /// digits, so the output has 2*(bytes+1) characters. Null input gives an empty string.
        /// </summary>
        public static string EncryptString(int iKey, string sData)
        {
            if (sData == null)
            {
                return (string.Empty);
            }

            System.Text.UTF8Encoding sEncoding = new System.Text.UTF8Encoding();
            byte bOffset = (byte)(iKey % 127);
            System.Random RandKey = new System.Random();
            byte bRandKey = (byte)RandKey.Next(125);
            byte[] bData = sEncoding.GetBytes(sData);
            string sEncrypt = string.Empty;
            for (int i = 0; i < bData.Length; i++)
            {
                bData[i] = (byte)(bData[i] ^ bRandKey ^ bOffset);
                sEncrypt += Convert.ToString(bData[i], 16).PadLeft(2, '0');
            }
            sEncrypt += Convert.ToString(bRandKey, 16).PadLeft(2, '0');
            return (sEncrypt);
        }
        /// <summary>
        /// Reverses EncryptString when given the same iKey: the last two hex digits are the random
        /// byte and each earlier pair is one data byte. Example: "a1b2c3" holds two data bytes, a1
        /// and b2, each XORed with c3 and the offset. Input shorter than 3 characters gives an
        /// empty string, and non-hex text makes int.Parse throw.
        /// </summary>
        public static string DecryptString(int iKey, string sData)
        {
            byte bOffset = (byte)(iKey % 127);
            if (sData == null)
            {
                return (string.Empty);
            }
            if (sData.Length < 3)
            {
                return (string.Empty);
            }

            byte[] bData = new byte[(sData.Length / 2 - 1)];
            string sPack = sData.Substring(sData.Length - 2, 2);
            byte bRandKey = (byte)(int.Parse(sPack, System.Globalization.NumberStyles.HexNumber));
            for (int i = 0; i < bData.Length; i++)
            {
                sPack = sData.Substring(i * 2, 2);
                bData[i] = (byte)(int.Parse(sPack, System.Globalization.NumberStyles.HexNumber));
                bData[i] = (byte)(bData[i] ^ bRandKey ^ bOffset);
            }
            System.Text.UTF8Encoding sEncoding = new System.Text.UTF8Encoding();
            string sDecrypt = sEncoding.GetString(bData);
            return (sDecrypt);
        }
    }

    #region Var

    static private string ServerUrl = "http://gamedb.example/message";
    static private string ServerMsgUrl = ServerUrl + "/Manager.aspx?data=";
    static private string ServerPicUrl = ServerUrl + "/data/";
    static private string PicSavePath = string.Empty;
    /// <summary>
    /// Used for both directions; EncryptString and DecryptString only use its value modulo 127.
    /// </summary>
    static private int DecodeKey = 1682;
    /// <summary>
    /// Set true only once MsgTexture holds a loaded or downloaded image; DYMsgManager waits on this
    /// flag before drawing.
    /// </summary>
    static public bool IsFinish = false;

    static public string GameID = "159";
    static public string LanID = "JPN";
    static public int Version = 0;
    static public string FileName = string.Empty;
    static public string Command = string.Empty;

    static public Texture2D MsgTexture = null;
    #endregion
    #region Init
    /// <summary>
    /// Sets the download folder under persistentDataPath and restores the last stored Version,
    /// FileName and Command. DownloadThread compares the reply against Version to decide whether
    /// the cached image can be reused.
    /// </summary>
    static public void Init(string sGameID, string sLanID)
    {
        GameID = sGameID;
        LanID = sLanID;
        PicSavePath = Application.persistentDataPath + "/download/";        
        Version = PlayerPrefs.GetInt("Version", 0);
        FileName = PlayerPrefs.GetString("FileName", string.Empty);
        Command = PlayerPrefs.GetString("Command", string.Empty);
    }
    #endregion
    #region MessageCheck
    /// <summary>
    /// Stays -1 until a reply has been parsed, after which DownloadThread exits at once. The check
    /// therefore runs at most once per run, unless the request fails before this is set.
    /// </summary>
    static private int mNewVersion = -1;
    static public IEnumerator DownloadThread()
    {
        if (mNewVersion != -1) { yield break; }
        Debug.Log("ServerProcess.RunCommand Start ...");
        PropertyList cmd = new PropertyList();
        cmd.SetData("Cmd", "Check");
        cmd.SetData("GameID", GameID);
        cmd.SetData("LanID", LanID);

        string sEncrypt = PropertyList.EncryptString(DecodeKey, cmd.ToString());
        string sUrl = ServerMsgUrl + sEncrypt;
        Debug.Log("URL : " + sUrl);

        WWW hs_post = new WWW(sUrl);
        yield return hs_post;
        if (hs_post.error != null)
        {
            Debug.LogError("WWW Error! " + hs_post.error);
            yield break;
        }

        string sRet = hs_post.text.Trim();
        string sDecrypt = PropertyList.DecryptString(DecodeKey, sRet);
        Debug.Log("URL Decrypt: " + sDecrypt);


        PropertyList Results = new PropertyList(sDecrypt);

        // Missing fields read as 0 or empty, so a reply without Version still sets mNewVersion to
        // 0 and blocks later checks.
        int NewStatus = Results.GetInt("Status");
        mNewVersion = Results.GetInt("Version");
        string NewFileName = Results.GetData("FileName");
        string NewCommand = Results.GetData("Command");
        string ImgageFile = PicSavePath + NewFileName;

        // Status 0 ends the check, logged as no message. IsFinish stays false, so the manager
        // never enables.
        if (NewStatus == 0)
        {
            Debug.LogWarning("Message Check : No Message!");
            yield break;
        }
        // The server's file name is joined to the save folder, so a name such as "../x.png" would
        // resolve outside it; such names are refused before any read or write.
        if (!IsInsidePicSavePath(ImgageFile))
        {
            Debug.LogError("Message Check : Invalid FileName! " + NewFileName);
            yield break;
        }
        // A matching version with no cached file falls through to a fresh download.
        if (mNewVersion == Version)
        {
            Debug.Log("Read Cache Image  : " + ImgageFile);
            if (File.Exists(ImgageFile))
            {
                byte[] bytes = File.ReadAllBytes(ImgageFile);
                // LoadImage replaces the 16x16 size with the image's own dimensions.
                MsgTexture = new Texture2D(16, 16, TextureFormat.RGB24, false);
                MsgTexture.LoadImage(bytes);
                if (MsgTexture != null) IsFinish = true;
                yield break;
            }
        }
        string url = ServerPicUrl + NewFileName;
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError("WWW Error! " + www.error);
            yield break;
        }
        // The folder is only created here, so the first download also creates it.
        if (!Directory.Exists(PicSavePath)) { Directory.CreateDirectory(PicSavePath); }
        MsgTexture = www.texture;
        // Always saved as PNG under the server's file name, whatever format was downloaded.
        byte[] pngData = MsgTexture.EncodeToPNG();
        File.WriteAllBytes(ImgageFile, pngData);
        Version = mNewVersion;
        FileName = NewFileName;
        Command = NewCommand;
        if (MsgTexture != null) IsFinish = true;
        
        // Stored only after a successful download, so a failed fetch keeps the previous cache
        // entry valid.
        PlayerPrefs.SetInt("Version", mNewVersion);
        PlayerPrefs.SetString("FileName", NewFileName);
        PlayerPrefs.SetString("Command", NewCommand);
        Debug.Log("Message Version  : " + mNewVersion);
        Debug.Log("Message FileName  : " + FileName);
        Debug.Log("Message Command  : " + Command);
    }

    /// <summary>
    /// Both paths are made absolute, and the base gets a trailing separator so a sibling such as
    /// ".../download2/x" can't pass the prefix test; the comparison is ordinal and case-sensitive.
    /// An empty PicSavePath (Init not called) falls back to the current directory, and any path
    /// error returns false.
    /// </summary>
    static private bool IsInsidePicSavePath(string sPath)
    {
        try
        {
            string sBase = Path.GetFullPath(string.IsNullOrEmpty(PicSavePath) ? "." : PicSavePath);
            if (!sBase.EndsWith(Path.DirectorySeparatorChar.ToString()) && !sBase.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                sBase += Path.DirectorySeparatorChar;
            }
            string sFull = Path.GetFullPath(sPath);
            return sFull.StartsWith(sBase, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }
    #endregion
}

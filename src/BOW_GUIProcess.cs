/*
 * Loads textures from Resources and caches them by key in one static table that every Awake
 * empties. GetLanguagePicture reloads from the Chinese or English folder on every call and writes
 * into the same table, so it can replace what GetPicture cached under an equal key.
 */
using UnityEngine;
using System.Collections;

/**
 *  GUI图片处理器(主要用于放大图像资源)
 */
public class BOW_GUIProcess : MonoBehaviour
{
    /**
     * 图像缓存
     */
    static Hashtable Pictures = new Hashtable();

    void Awake()
    {
        // 清空时机：从菜单切换至游戏.
        Pictures.Clear();
    }

    /**
     * 获取图片资源
     */
    public static Texture2D GetPicture(string key)
    {
        // A failed load is stored too, so the same key is not retried.
        if (!Pictures.Contains(key))
        {
            Pictures[key] = (Texture2D)Resources.Load("BOW/Picture/" + key);
        }

        return (Texture2D)Pictures[key];
    }

    /**
     * 获取图片资源（多语言）
     */
    public static Texture2D GetLanguagePicture(string key)
    {
        //  中文
        if (BOW_GlobalProcess.g_Language == 1 )
        {
            Pictures[key] = (Texture2D)Resources.Load("BOW/Lanquage/CH/" + key);
        }
        else
        {
            Pictures[key] = (Texture2D)Resources.Load("BOW/Lanquage/EN/" + key);
        }

        return (Texture2D)Pictures[key];
    }

    // 绘制数字
    public static void DrawNumberText(string valString, Rect rect, float per, float rate)
    {
        DrawNumberText(valString, Screen.width * 0.5f + rect.x * per, rect.y * per, rect.width * per, rect.height * per, rate);
    }
    public static void DrawNumberText(string valString, float left, float top, float width, float height, float rate)
    {
        float defWidth = width;

        width *= rate;

        float whole_width = valString.Length * width;

        // Centres the string on left, shifted by a tenth of one digit: "123" with width 20 and
        // rate 0.8 steps 16 pixels, spans 48 and starts 26 left of centre.
        left = left - whole_width / 2 - defWidth*0.1f;

        for (int i = 0; i < valString.Length; i++)
        {
            string sNumber = valString.Substring(i, 1);
            GUI.DrawTexture(new Rect(left + width * i, top, defWidth, height), GetPicture("Number/" + sNumber));
        }
    }
}

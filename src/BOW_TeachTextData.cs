/*
 * Fills two static lists for the tutorial: display lines in the language picked by g_Language (1
 * gives Chinese, any other value English) and a fixed table of thirteen integers. Both lists are
 * cleared first, so calling InitTeachText again rebuilds them without duplicates.
 */
using UnityEngine;
using System.Collections;

public class BOW_TeachTextData : MonoBehaviour {
	
	public static enumLanguage Language = enumLanguage.CHS;
	public static ArrayList g_TeachTxt = new ArrayList();
	public static ArrayList g_TeachLogic = new ArrayList();
	
	public static void InitTeachText()
	{
		string txt = string.Empty;
		if(BOW_GlobalProcess.g_Language == 1)
			Language = enumLanguage.CHS;
		else
			Language = enumLanguage.ENG;
		
		if(Language == enumLanguage.CHS)
		{
			txt = @"
大家好,我是Yulia,欢迎来到星光训练营,要想成为一位优秀的保龄球手,必须通过这个关卡的考验!
<步骤1.握法>\n手直握着手机,手机面朝自己!
<步骤2.调整位置>\n调整站立位置及瞄准点位后,按
<步骤3.手臂往后摆>\n从胸前的位置,手臂慢慢往后摆动(约在大腿外侧位置).
<步骤4.投球>\n将手往前推出!(手机面要朝前)
Perfect!
接下来,再试着投几球.
<调整位置>\n调整站立位置及瞄准点位后,按
<投球>\n1:手直握手机于胸前位置.\n2:将手臂往后摆动.\n3:再往前推出.
Yes!你抓到诀窍了!
球偏移了,再调整一下姿势!
Great!做得真好!
恭喜你过关了!";
		}
		else
		{
			txt = @"
			I am Yulia. Welcome to Star Training Center. If you want to become a professional bowler. You will need to overcome all challenges.
			< Step 1. Grip >\nHold your cell phone facing towards you.
			< Step 2. Adjust the location >\nPlease adjust your standing position and aiming point then click
			Step 3. Swing your arm back \nPlease slowly swing your arm back near your thighs from the location of your chest.
			< Step 4. Delivery the ball >\nThe hand forward launch! ( The surface of Cell phone should be forward. )
			Perfect!
			Next, please try more times.
			< Adjust the location > \nPlease adjust your standing position and aiming point then click 'O'.
			< Delivery > \n1. Hold your cell phone facing towards you.\n2. Please slowly swing your arm back. \n3. The hand forward launch!
			Yes! You are getting better!
			The ball is displacement.You need to adjust your pose again.
			Great! Well done!
			Congratulations, you finish!
			";
		}
		g_TeachTxt.Clear();
		
		// Each non-blank line of the verbatim string becomes one entry, in order. Lines are
		// trimmed and carriage returns are removed, then the literal two-character escapes \n and
		// \t become real newline and tab characters. A leading or trailing blank line is skipped.
		string[] lines = txt.Split('\n');
		for(int i=0;i<lines.Length;i++)
		{
			string line = lines[i].Trim();
			line = line.Replace("\r",string.Empty);
			line = line.Replace(@"\t","\t");
			line = line.Replace(@"\n","\n");
			if(line == string.Empty) continue;
			g_TeachTxt.Add(line);
		}
	
		// The trailing comments mark the indices 1, 5 and 10 in this thirteen-entry table.
		g_TeachLogic.Clear();
		g_TeachLogic.Add(0);
		g_TeachLogic.Add(0);//1
		g_TeachLogic.Add(1);
		g_TeachLogic.Add(3);
		g_TeachLogic.Add(5);
		g_TeachLogic.Add(6);//5
		g_TeachLogic.Add(7);
		g_TeachLogic.Add(8);
		g_TeachLogic.Add(9);
		g_TeachLogic.Add(10);
		g_TeachLogic.Add(11);//10
		g_TeachLogic.Add(11);
		g_TeachLogic.Add(12);
	}
}

/*
 * The achievement manager: a table of achievements in code, each
 * an id, the counter it watches (the names the scripts pass to AddVarCount/SetVarCount), a target
 * and a title. Counters and what is earned are kept in PlayerPrefs; a counter reaching its target
 * earns the achievement once and queues it for MAchivementUIManager.GetSingleAchievement.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Counters and earned flags live in PlayerPrefs under ACH_Var_ and ACH_Get_ keys, but the pending
/// queue is only in memory. An achievement earned and not taken before a restart stays earned but
/// is never queued again.
/// </summary>
public static class AchievementManager
{
	public class AchievementData
	{
		public int ID;
		/// <summary>
		/// Compared with == in SetVarCount, so it must match the caller's string exactly, spaces
		/// included.
		/// </summary>
		public string VarName;
		public int Target;
		public string Title;

		public AchievementData(int id, string varName, int target, string title)
		{
			ID = id;
			VarName = varName;
			Target = target;
			Title = title;
		}
	}

	/// <summary>
	/// Set only by Init; nothing in this class reads it.
	/// </summary>
	static public bool mINitOK = false;

	static public AchievementData[] g_List =
	{
		new AchievementData(0, "logingame   1", 1, "First Visit: start a game"),
		new AchievementData(1, "finish teaching mode", 1, "Trainee: take the tutorial"),
		new AchievementData(2, "play nomal mode", 10, "Regular: play 10 normal games"),
		new AchievementData(3, "play spare mode", 5, "Spare Student: play spare mode 5 times"),
		new AchievementData(4, "play strike mode", 5, "Strike Student: play strike mode 5 times"),
		new AchievementData(5, "play challenge mode", 5, "Challenger: play 5 challenges"),
		new AchievementData(6, "right hand", 20, "Right Arm: 20 games right-handed"),
		new AchievementData(7, "left hand", 20, "Left Arm: 20 games left-handed"),
		new AchievementData(8, "strikeCount", 3, "Turkey: 3 strikes in one game"),
		new AchievementData(9, "spareCount", 5, "Mop-up: 5 spares in one game"),
		new AchievementData(10, "challenge mode 100", 1, "Challenge 100 cleared"),
		new AchievementData(11, "challenge mode 200", 1, "Challenge 200 cleared"),
		new AchievementData(12, "challenge mode 300", 1, "Challenge 300 cleared"),
		new AchievementData(13, "nomal mode 100", 1, "Century: 100 points in a normal game"),
		new AchievementData(14, "nomal mode 200", 1, "Double Century: 200 points in a normal game"),
		new AchievementData(15, "nomal mode 300", 1, "Perfect Game: 300 points"),
		new AchievementData(16, "sparemode", 3, "Spare Maker: 30 points in spare mode"),
		new AchievementData(17, "strikemode", 5, "Strike Maker: 50 points in strike mode"),
		new AchievementData(18, "get spare mode", 1, "Unlock spare mode"),
		new AchievementData(19, "get strike mode", 1, "Unlock strike mode"),
		new AchievementData(20, "get any ball", 1, "Collector: buy a ball"),
		new AchievementData(21, "ball 1", 1, "Graduate Ball: bowl with the tutorial ball"),
		new AchievementData(22, "ball 15", 1, "Bowl with the 100 reward ball"),
		new AchievementData(23, "ball 16", 1, "Bowl with the 200 reward ball"),
		new AchievementData(24, "ball 17", 1, "Bowl with the 300 reward ball"),
	};

	/// <summary>
	/// A non-generic Queue holds boxed ints, hence the cast in TakeNewAchievement.
	/// </summary>
	static Queue g_NewList = new Queue();

	//------------------------------------------------------------
	static public void Init()
	{
		// Drops any pending announcements; PlayerPrefs counters and flags are untouched.
		g_NewList.Clear();
		mINitOK = true;
	}

	static public int GetVarCount(string name)
	{
		return PlayerPrefs.GetInt("ACH_Var_" + name, 0);
	}

	static public void AddVarCount(string name, int n)
	{
		// Read, add, write: a negative n lowers the counter.
		SetVarCount(name, GetVarCount(name) + n);
	}

	static public void SetVarCount(string name, int v)
	{
		// The counter is stored even when no achievement watches that name.
		PlayerPrefs.SetInt("ACH_Var_" + name, v);

		foreach (AchievementData data in g_List)
		{
			// Uses >= so overshooting still earns; setting strikeCount to 4 earns ID 8. Lowering a
			// counter later never revokes, and several entries sharing a name are each checked.
			if (data.VarName == name && v >= data.Target && !CheckAchievementGet(data.ID))
			{
				// The flag is written before queueing, so a later call finds it earned and the ID
				// is queued only once.
				PlayerPrefs.SetInt("ACH_Get_" + data.ID, 1);
				g_NewList.Enqueue(data.ID);
				Debug.Log("Achievement earned: " + data.ID + " " + data.Title);
			}
		}
	}

	static public bool CheckAchievementGet(int id)
	{
		// Only a stored value of exactly 1 counts as earned.
		return PlayerPrefs.GetInt("ACH_Get_" + id, 0) == 1;
	}

	static public AchievementData GetAchievement(int id)
	{
		foreach (AchievementData data in g_List)
		{
			if (data.ID == id)
				return data;
		}
		// Returns null for an id outside the table, such as 25.
		return null;
	}

	// 取出一个新获得的成就, 没有时返回 -1
	static public int TakeNewAchievement()
	{
		if (g_NewList.Count == 0)
			return -1;
		// IDs come out in the order they were earned.
		return (int)g_NewList.Dequeue();
	}
}

using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

// The game's side of the platform exchange (BOW_GameFifo and the scripts that read it) and of the
// server exchanges (BOW_ServerProcess, DYMsgDownload), each against its stand-in.
public class StandInExchangeTests
{
	[Fact]
	public void PlatformLinkCarriesScenesAndControllerText()
	{
		using (Harness game = new Harness())
		{
			game.Load("BOW_MainMenu");
			// the second channel moves the menu too; the first one selects; the platform is told
			// the input scene
			game.Send("2P\tRight:Down");
			Assert.Equal(BOW_MenuState.Active, Harness.MenuState("menu_guide"));
			game.Key("Enter");
			game.Frames(0.5f);
			Assert.Equal("BOW_Hand1PMenu", game.Scene);
			Assert.NotNull(game.Platform.WaitFor(line => line == "Scene\t1\t1", 2000));
			Assert.Empty(Harness.Problems());
		}
	}

	static IEnumerator Then(IEnumerator routine, Action after)
	{
		yield return routine;
		after();
	}

	// A purchase as the buy menus run it; returns the server's result.
	static enumServerResult Buy(Harness game, int type, int item)
	{
		bool over = false;
		Host.Find("BOW_GlobalProcess").GetComponent<BOW_LoadingProcess>()
			.StartCoroutine(Then(BOW_ServerProcess.BuyItemThred(type, item), () => over = true));
		game.Until(() => over);
		return BOW_ServerProcess.ServerResult;
	}

	[Fact]
	public void UserInfoParsedIntoPricesAndOwnedItems()
	{
		using (Harness game = new Harness(server: true))
		{
			game.Server.GiveMoney(game.Platform.UserId, 300);
			game.Load("BOW_MainMenu");
			game.Until(() => BOW_ServerProcess.RecDataOk);
			Buy(game, 0, 1);
			Buy(game, 1, 1);
			Buy(game, 1, 16);
			// saved data wiped: the next user info gives the owned items back
			BOW_GlobalProcess.DebugResetPlayerData();
			BOW_ServerProcess.RecDataOk = false;
			BOW_GlobalProcess.Recharge();
			game.Until(() => BOW_ServerProcess.RecDataOk);
			Assert.Contains("1P\tRecharge", game.Platform.Received);
			Assert.Equal(0, BOW_GlobalProcess.g_Money);
			Assert.Equal(300, BOW_GlobalProcess.g_ModeMoney[1]);
			Assert.Equal(500, BOW_GlobalProcess.g_BallMoney[14]);
			Assert.Equal(1, BOW_GlobalProcess.g_ModeLock1b);
			Assert.Equal(0, BOW_GlobalProcess.g_ModeLock2a);
			Assert.Equal(1, BOW_GlobalProcess.g_TeachOver);
			Assert.Equal(new int[] { 0, 1, 0 }, BOW_GlobalProcess.g_ChallengeVal);
			Assert.Equal(1, BOW_GlobalProcess.g_BallVal[16]);
			Assert.Equal(2, BOW_GlobalProcess.g_BallVal[15]);
		}
	}

	[Fact]
	public void WithoutUserInfoFromThePlatformTheServerIsNotAsked()
	{
		using (Harness game = new Harness(platform: false, server: true))
		{
			bool asked = false;
			game.Server.Log = line => asked |= line.StartsWith("game:");
			game.Load("BOW_MainMenu");
			game.Until(() => Time.realtimeSinceStartup > 7);
			Assert.False(BOW_ServerProcess.RecDataOk);
			Assert.Equal(2, BOW_ServerProcess.ErrorID);
			Assert.False(asked);
		}
	}

	[Fact]
	public void MessagePictureIsFetchedThenReadFromItsCache()
	{
		using (Harness first = new Harness(server: true))
		{
			first.Server.SetMessage(4, "board.png", ServiceTests.Picture, "SwitchGame\t7");
			first.Load("BOW_MainMenu");
			first.Until(() => DYMsgManager.IsEnable);
			string saved = Path.Combine(first.DataPath, "download", "board.png");
			Assert.Equal(ServiceTests.Picture, File.ReadAllBytes(saved));
			// the next run: same version, the server no longer has the picture
			using (Harness next = new Harness(server: true, dataPath: first.DataPath))
			{
				next.Server.SetMessage(4, "board.png", null, "SwitchGame\t7");
				next.Load("BOW_MainMenu");
				next.Until(() => DYMsgManager.IsEnable);
				Assert.Equal(ServiceTests.Picture, DYMsgDownload.MsgTexture.EncodeToPNG());
				Assert.Equal("SwitchGame\t7", DYMsgDownload.Command);
			}
		}
	}

	// Loads the main menu and steps frames until the scripts have logged the text.
	static void LoadUntilLogged(Harness game, string text)
	{
		bool seen = false;
		Action<LogType, string> look = (type, line) => seen |= line.Contains(text);
		Host.Logged += look;
		try
		{
			game.Load("BOW_MainMenu");
			game.Until(() => seen);
		}
		finally
		{
			Host.Logged -= look;
		}
		game.Frames(1.5f);
	}

	[Fact]
	public void NoMessageOrOneOutsideTheDownloadFolderLeavesTheMenuItsInput()
	{
		using (Harness game = new Harness(server: true))
		{
			string asked = string.Empty;
			game.Server.Log = line => asked += line + "\n";
			game.Server.SetMessage(2, "../../board.png", ServiceTests.Picture, "SwitchGame\t7");
			LoadUntilLogged(game, "Invalid FileName");
			Assert.DoesNotContain("board.png ->", asked);
			Assert.False(DYMsgManager.IsEnable);
			game.Key("Right");
			Assert.Equal(BOW_MenuState.Active, Harness.MenuState("menu_guide"));
		}
		using (Harness game = new Harness(server: true))
		{
			LoadUntilLogged(game, "No Message");
			Assert.False(DYMsgManager.IsEnable);
			game.Key("Right");
			Assert.Equal(BOW_MenuState.Active, Harness.MenuState("menu_guide"));
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// User info, message board, achievements, debug overlay, sound.
public class ServiceTests
{
	// A 1x1 PNG: what the message server serves as the board's picture.
	public static readonly byte[] Picture = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

	[Fact]
	public void UserInfoAtStartRefreshesAnExpiredToken()
	{
		using (Harness game = new Harness(server: true))
		{
			string first = game.Platform.Token;
			game.Server.GiveMoney(game.Platform.UserId, 700);
			// Expiring the token the platform first issued forces the menu's user-info request to
			// refresh it before any money can arrive.
			game.Server.ExpireToken(first);
			game.Load("BOW_MainMenu");
			game.Until(() => BOW_ServerProcess.RecDataOk);
			Assert.Equal(700, BOW_GlobalProcess.g_Money);
			Assert.Equal(300, BOW_GlobalProcess.g_ModeMoney[1]);
			Assert.Contains("1P\tRefreshToken", game.Platform.Received);
			// The FIFO must drop the expired token and hold exactly the one the platform now hands
			// out.
			Assert.NotEqual(first, BOW_GameFifo.Token);
			Assert.Equal(game.Platform.Token, BOW_GameFifo.Token);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void MessageBoardShowsSendsItsCommandAndCloses()
	{
		using (Harness game = new Harness(server: true))
		{
			game.Server.SetMessage(1, "board.png", Picture, "SwitchGame\t42");
			// 7 is an answer the game does not know, so the board should stay open and keep taking
			// input.
			game.Platform.SwitchResult = 7;
			game.Load("BOW_MainMenu");
			game.Until(() => DYMsgManager.IsEnable);
			game.Frames(0.1f);
			Assert.Contains(Host.Drawn, drawn => drawn.Texture == DYMsgDownload.MsgTexture);
			// X: the command goes to the platform; an answer the game does not know leaves the
			// board taking input, and the platform's -3 shows the warning over the board
			game.Key("X");
			Assert.NotNull(game.Platform.WaitFor(line => line == "1P\tSwitchGame\t42", 2000));
			// The second X is sent only after the first switch answer has been handled, so it
			// starts a fresh request.
			game.Until(() => !DYMsgManager.WaitSwitchGame);
			game.Platform.SwitchResult = -3;
			game.Key("X");
			game.Until(() => game.Drawn().Contains("ServerMessage/DialogBg001"));
			// The warning must come from the board, not from X falling through to open the
			// achievement list.
			Assert.Null(MAchivementUIManager.Instance().mUI);
			game.Key("Back");
			// 1.1 s gives the board time to close and stop drawing its picture.
			game.Frames(1.1f);
			Assert.False(DYMsgManager.IsEnable);
			Assert.DoesNotContain(Host.Drawn, drawn => drawn.Texture == DYMsgDownload.MsgTexture);
			// X in the achievement list shows the board again; the platform's 0 exits
			game.Key("X");
			game.Key("X");
			game.Frames(1.1f);
			Assert.True(DYMsgManager.IsEnable);
			game.Platform.SwitchResult = 0;
			game.Key("X");
			game.Until(() => Host.QuitRequested);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void AchievementsNotedOnceAndTheirListPages()
	{
		using (Harness game = new Harness())
		{
			game.Load("BOW_MainMenu");
			game.Key("X");
			Assert.NotNull(MAchivementUIManager.Instance().mUI);
			// The list starts on page 1 of 5; Up and Down move one page each way.
			Assert.Contains("1/5", game.Drawn());
			game.Key("Up");
			Assert.Contains("2/5", game.Drawn());
			game.Key("Down");
			Assert.Contains("1/5", game.Drawn());
			game.Key("Back");
			Assert.Null(MAchivementUIManager.Instance().mUI);
			// the first Play takes the tutorial: its achievement is noted
			game.Key("Enter");
			game.Frames(0.5f);
			Assert.Equal("BOW_Hand1PMenu", game.Scene);
			Assert.Contains("Trainee: take the tutorial", game.Drawn());
			// After 3 s the info popup for the tutorial achievement must be gone.
			game.Frames(3);
			Assert.Null(MAchivementUIManager.Instance().mInfoUI);
			game.Key("Back");
			game.Frames(2);
			game.Key("Enter");
			game.Frames(0.5f);
			Assert.Equal("BOW_Hand1PMenu", game.Scene);
			// The second tutorial run raises the counter to 2 but shows no popup, so the
			// achievement is noted only once.
			Assert.Equal(2, AchievementManager.GetVarCount("finish teaching mode"));
			Assert.Null(MAchivementUIManager.Instance().mInfoUI);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void DebugOverlayHintsWaitingLogFpsAndResetRecord()
	{
		// ShowDebug is static, so it is reset in finally even if an assertion fails.
		Example.Scenes.ShowDebug = true;
		try
		{
			using (Harness game = new Harness())
			{
				game.Load("BOW_MainMenu");
				Assert.Contains("BOW/Lanquage/EN/OK0911", game.Drawn());
				Assert.DoesNotContain("BOW/Lanquage/EN/text_waiting", game.Drawn());
				BOW_DebugProcess.AddLog("a log line");
				BOW_ServerProcess.IsConnecting = true;
				game.Frames(0.1f);
				List<string> drawn = game.Drawn();
				Assert.Contains("a log line", drawn);
				Assert.Contains("BOW/Lanquage/EN/text_waiting", drawn);
				Assert.Contains(drawn, text => text != null && text.Contains("FPS : "));
				// Saving 80 first lets the reset be checked both in memory and in PlayerPrefs,
				// where the default of -1 separates a missing key from a stored 0.
				BOW_GlobalProcess.g_Money = 80;
				BOW_GlobalProcess.SavePlayerData();
				Host.PressButton("ResetRecord");
				game.Frames(0.1f);
				Assert.Equal(0, BOW_GlobalProcess.g_Money);
				Assert.Equal(0, PlayerPrefs.GetInt("BOW_Money", -1));
				// no hints in the game itself
				BOW_ServerProcess.IsConnecting = false;
				game.Load("BOW_GameAndroid");
				Assert.DoesNotContain("BOW/Lanquage/EN/OK0911", game.Drawn());
				Assert.Empty(Harness.Problems());
			}
		}
		finally
		{
			Example.Scenes.ShowDebug = false;
		}
	}

	[Fact]
	public void MusicSoundsStopByNameAndTheMusicVolume()
	{
		List<string> heard = new List<string>();
		Action<string> hear = what => heard.Add(what);
		Host.Audio += hear;
		try
		{
			using (Harness game = new Harness())
			{
				game.Load("BOW_MainMenu");
				game.Key("Left");
				game.Key("Right");
				game.Key("Right");
				game.Key("Right");
				game.Key("Enter");
				game.Frames(2);
				Assert.Equal("BOW_OptionMenu", game.Scene);
				Assert.Contains("play BOW/Sound/MenuMove", heard);
				Assert.Contains("play BOW/Sound/MenuSelect", heard);
				// The main-menu music must have played exactly once, even after moving to the
				// option menu.
				Assert.Single(heard, "play BOW/Sound/MainMenu");
				// music volume down, then OK; the tutorial's voice is stopped by the main menu
				game.Key("Left");
				AudioSource music = Host.Find("BOW_GlobalProcess").GetComponent<AudioSource>();
				// One Left step in the options leaves the global music source at 0.7.
				Assert.Equal(0.7f, music.volume, 3);
				game.Key("Up");
				game.Key("Right");
				game.Key("Right");
				// The voice starts just before the return, so the stop seen later comes from
				// loading the main menu.
				BOW_SoundProcess.PlaySound("voc_guide_content");
				game.Key("Enter");
				game.Frames(0.5f);
				Assert.Equal("BOW_MainMenu", game.Scene);
				Assert.Contains("stop BOW/Sound/voc_guide_content", heard);
			}
		}
		finally
		{
			Host.Audio -= hear;
		}
	}
}

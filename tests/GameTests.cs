using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Plays the game as a player does: controller lines through the platform stand-in, the physics
// engine's reports as contacts, frames stepped at once (no wall clock).
static class Lane
{
	public static string Ball()
	{
		return GameObject.Find(BOW_GameProcess.BallName).GetComponent<BOW_BallProcess>().GetBallState();
	}

	public static void Run(Func<bool> done, float max = 30)
	{
		for (float t = 0; !done(); t += 0.02f)
		{
			if (t > max) throw new TimeoutException("not reached in " + max + " s of game time");
			Host.Step(0.02f);
		}
	}

	// Loads the game (device 1 ready too for a double game) and lets the opening show run out.
	public static void Open(Harness game)
	{
		game.Platform.SetDevice(1, !BOW_GameProcess.IsSingleMode);
		game.Load("BOW_GameAndroid");
		game.Until(() => BOW_GameProcess.IsSingleMode || BOW_GameFifo.Devices[1].Status == enumDeviceStatus.Ready);
		Run(() => BOW_GameProcess.GameStep == BOW_GameState.Fight);
	}

	public static bool Standing(int pin)
	{
		return Host.Find(BOW_GameProcess.PingBaseName + pin.ToString("00")).active;
	}

	// One ball from the phone of the given device, knocking the given pins; returns when the next
	// ball is ready or the game is over.
	public static void Throw(Harness game, int device, params int[] pins)
	{
		Run(() => BOW_GameProcess.GameStep == BOW_GameState.Fight && Ball() == "Init");
		game.Key("Enter", device);
		game.Key("Throw:5:500:500", device);
		Run(() => Ball() == "Fly", 5);
		Roll(pins);
	}

	public static void Roll(params int[] pins)
	{
		Knock(pins);
		Run(() => Ball() == "Init" || BOW_GameProcess.GameStep >= BOW_GameState.OverShow);
		Assert.Empty(Harness.Problems());
	}

	// The physics engine's reports for one ball: on the track, through the given pins, on the back wall.
	public static void Knock(params int[] pins)
	{
		Host.Contact(BOW_GameProcess.BallName, BOW_GameProcess.TrackName);
		foreach (int pin in pins)
		{
			string name = BOW_GameProcess.PingBaseName + pin.ToString("00");
			Host.Contact(BOW_GameProcess.BallName, name);
			Host.Contact(name, BOW_GameProcess.PlaneName);
		}
		Host.Contact(BOW_GameProcess.BallName, BOW_GameProcess.BackWallName);
	}

	public static int[] Pins(int from, int to)
	{
		List<int> pins = new List<int>();
		for (int i = from; i <= to; i++) pins.Add(i);
		return pins.ToArray();
	}

	// Enter on the end menu first closes the notes of newly earned achievements.
	public static void CloseNotes(Harness game)
	{
		while (MAchivementUIManager.Instance().mInfoUI != null) game.Key("Enter");
	}

	public static bool Active(string name)
	{
		GameObject found = Host.Find(name);
		return found != null && found.active;
	}
}

public class GameTests
{
	// Loading, the show (Back skips it once under way), move/turn/aim/throw from the phone and
	// the keyboard, scoring, results, best score and rank saved, end menu restart.
	[Fact]
	public void NormalGameFromLoadingToTheEndMenu()
	{
		List<string> heard = new List<string>();
		Action<string> listen = heard.Add;
		Host.Audio += listen;
		try
		{
			using (Harness game = new Harness())
			{
				game.Load("BOW_GameAndroid");
				Assert.Contains("BOW/Lanquage/EN/loading", game.Drawn());
				Lane.Run(() => BOW_GameProcess.GameStep == BOW_GameState.Show);
				game.Send("2P\tBack:Down");
				Assert.Equal(BOW_GameState.Show, BOW_GameProcess.GameStep);
				game.Frames(4);
				game.Send("2P\tBack:Down");
				Assert.Equal(BOW_GameState.Fight, BOW_GameProcess.GameStep);

				Transform player = GameObject.Find(BOW_GameProcess.Player1PName).transform;
				float x = player.position.x;
				game.Key("Left");
				game.Send("1P\t1P_Dev:0:Left:Up");
				game.Key("TurnRight");
				game.Send("1P\t1P_Dev:0:TurnRight:Up");
				// the angle arrives in the same frame as a key from the remote
				game.Send("2P\tUp:Down", 0);
				game.Send("1P\t1P_Dev:0:Ang:700");
				Assert.True(player.position.x > x);
				Assert.True(BOW_GameProcess.FireDirVal > 0);
				Assert.Equal(700, BOW_GameProcess.FireAngle);
				game.Key("Enter");
				Assert.Equal("Force", Lane.Ball());
				game.Key("Throw:5:500:500");
				Lane.Run(() => Lane.Ball() == "Fly", 5);
				Assert.Equal(93.5f, BOW_GameProcess.FirePower);
				Assert.True(GameObject.Find(BOW_GameProcess.BallName).rigidbody.velocity.z < 0);
				Lane.Roll(Lane.Pins(1, 10));
				Assert.Contains("play BOW/Sound/voc_strike", heard);

				Lane.Throw(game, 0, Lane.Pins(1, 9));
				Assert.False(Lane.Standing(1));
				Assert.True(Lane.Standing(10));
				Lane.Throw(game, 0, 10);
				Assert.Contains("play BOW/Sound/voc_text_spare", heard);
				// the keyboard: Return readies, W throws
				Lane.Run(() => Lane.Ball() == "Init");
				Host.SetKey(KeyCode.Return, true);
				game.Frames(0.1f);
				Host.SetKey(KeyCode.Return, false);
				Host.SetKey(KeyCode.W, true);
				game.Frames(0.1f);
				Host.SetKey(KeyCode.W, false);
				Lane.Run(() => Lane.Ball() == "Fly", 5);
				Lane.Roll(Lane.Pins(1, 7));
				Lane.Throw(game, 0, 8, 9);
				Lane.Throw(game, 0);
				Assert.Contains("play BOW/Sound/Lose", heard);
				for (int i = 0; i < 13; i++)
				{
					Lane.Throw(game, 0);
				}
				Assert.True(BOW_GameProcess.IsGameOver);
				Assert.Equal(new int[] { 20, 37, 46, 46, 46, 46, 46, 46, 46, 46 }, BOW_GameProcess.PlayerResultArray[0].RoundScore[0..10]);

				game.Key("Enter");
				game.Frames(1);
				Assert.Contains("play BOW/Sound/voc_refesh", heard);
				Assert.Equal(46, PlayerPrefs.GetInt("BOW_MaxScore"));
				Assert.Equal(46, PlayerPrefs.GetInt("BOW_TopRecord0"));
				game.Frames(6);
				Assert.True(Lane.Active("Buttion_hold"));
				int loads = 0;
				Action<string> loaded = (name) => loads++;
				Host.SceneLoaded += loaded;
				game.Key("Enter");
				Host.SceneLoaded -= loaded;
				Assert.Equal(1, loads);
				Assert.Equal("BOW_GameAndroid", game.Scene);
				Assert.True(BOW_LoadingProcess.IsLoading());
				Assert.Empty(Harness.Problems());
			}
		}
		finally
		{
			Host.Audio -= listen;
		}
	}

	// The throwing guide shows after 5 s with the ball held, unless the options turned it off.
	[Fact]
	public void ThrowingGuideFollowsTheSavedOption()
	{
		foreach (int intro in new int[] { 0, 1 })
		{
			using (Harness game = new Harness())
			{
				PlayerPrefs.SetInt("BOW_IntroVal", intro);
				Lane.Open(game);
				game.Key("Enter");
				game.Frames(5.5f);
				Assert.Equal(intro == 0, game.Drawn().Contains("BOW/Lanquage/EN/jiaoxue3"));
			}
		}
	}

	// Two players alternate frames, each with their own hand and ball; the winner is cheered;
	// the end menu leaves to the main menu.
	[Fact]
	public void DoubleGameAlternatesAndCheersTheWinner()
	{
		using (Harness game = new Harness())
		{
			BOW_GameProcess.IsSingleMode = false;
			BOW_GameProcess.Game2PRightHand = false;
			PlayerPrefs.SetInt("BOW_Game2PBall", 3);
			Lane.Open(game);
			for (int frame = 1; frame <= 10; frame++)
			{
				Lane.Throw(game, 0);
				Lane.Throw(game, 0);
				Assert.Equal(1, BOW_GameProcess.GamePlayer);
				Assert.False(BOW_GameProcess.IsRightHandMode);
				Assert.True(Lane.Active("Bowling_03_A(Clone)"));
				Lane.Throw(game, 1, Lane.Pins(1, 10));
			}
			Lane.Throw(game, 1, Lane.Pins(1, 10));
			Lane.Throw(game, 1, Lane.Pins(1, 10));
			Assert.NotNull(game.Platform.WaitFor((line) => line == "1P\tDev\t1\tLeftHand", 1000));
			Assert.Equal(BOW_GameState.OverShow, BOW_GameProcess.GameStep);
			Assert.Equal(0, BOW_GameProcess.PlayerResultArray[0].GameScore);
			Assert.Equal(300, BOW_GameProcess.PlayerResultArray[1].GameScore);
			Assert.True(GameObject.Find("BowlingPlayer2P").transform.Find("PlayerModel").animation.IsPlaying("Happy"));
			Assert.True(GameObject.Find("BowlingPlayer1P").transform.Find("PlayerModel").animation.IsPlaying("Unhappy"));

			Lane.Run(() => BOW_GameProcess.IsGameOver);
			game.Key("Enter");
			game.Frames(7);
			Lane.CloseNotes(game);
			game.Key("Down");
			game.Key("Enter");
			Assert.Equal("BOW_MainMenu", game.Scene);
		}
	}

	// Each round starts from its layout, one ball, ten points a cleared layout.
	[Fact]
	public void SpareModeScoresClearedLayouts()
	{
		using (Harness game = new Harness())
		{
			BOW_GameProcess.GameMode = 2;
			Lane.Open(game);
			for (int round = 0; round < 10; round++)
			{
				int[] layout = (int[])BOW_GlobalProcess.g_PingList[round];
				List<int> standing = new List<int>();
				for (int pin = 1; pin <= 10; pin++)
				{
					Assert.Equal(layout[pin - 1] == 1, Lane.Standing(pin));
					if (layout[pin - 1] == 1) standing.Add(pin);
				}
				// the last round leaves one pin
				Lane.Throw(game, 0, standing.GetRange(0, round == 9 ? standing.Count - 1 : standing.Count).ToArray());
			}
			Assert.True(BOW_GameProcess.IsGameOver);
			Assert.Equal(90, BOW_GameProcess.PlayerResultArray[0].GameScore);
			game.Key("Enter");
			game.Frames(1);
			Assert.True(Lane.Active("Buttion_hold"));
		}
	}

	// Ten rounds of one ball on a full rack, ten points a strike.
	[Fact]
	public void StrikeModeScoresStrikes()
	{
		using (Harness game = new Harness())
		{
			BOW_GameProcess.GameMode = 3;
			Lane.Open(game);
			for (int round = 0; round < 10; round++)
			{
				Assert.True(Lane.Standing(1) && Lane.Standing(10));
				Lane.Throw(game, 0, Lane.Pins(1, round < 7 ? 10 : 9));
			}
			Assert.True(BOW_GameProcess.IsGameOver);
			Assert.Equal(70, BOW_GameProcess.PlayerResultArray[0].GameScore);
		}
	}

	// A loss shows failure; the first win earns the reward ball through the server and shows
	// success; a second win earns nothing new. Each game restarts from the end menu.
	[Fact]
	public void ChallengeRewardsTheFirstWinOnly()
	{
		using (Harness game = new Harness(server: true))
		{
			BOW_GameProcess.ChallengeScore = 100;
			Lane.Open(game);
			for (int i = 0; i < 20; i++)
			{
				Lane.Throw(game, 0);
			}
			game.Key("Enter");
			game.Frames(1);
			Assert.True(Lane.Active("Bowling_UI_Select the challenge failed"));
			Assert.True(Lane.Active("Congratulations on getting"));
			Assert.False(Lane.Active("Bowling_UI_Select a successful challenge"));
			for (int win = 1; win <= 2; win++)
			{
				game.Frames(6);
				Lane.CloseNotes(game);
				game.Key("Enter");
				Lane.Run(() => BOW_GameProcess.GameStep == BOW_GameState.Fight);
				for (int i = 0; i < 12; i++)
				{
					Lane.Throw(game, 0, Lane.Pins(1, 10));
				}
				game.Key("Enter");
				game.Frames(1);
				Assert.Equal(win == 1, Lane.Active("Bowling_UI_Select a successful challenge"));
				Assert.False(Lane.Active("Bowling_UI_Select the challenge failed"));
				Assert.Equal(1, BOW_GlobalProcess.g_ChallengeVal[0]);
				// the reward ball arrives from the server before the next game starts
				game.Until(() => BOW_GlobalProcess.g_BallVal[15] == 1);
			}
			Assert.True(game.Server.Owns(game.Platform.UserId, "B15"));
		}
	}

	// Back pauses (time stops), continue resumes, restart reloads, main menu leaves.
	[Fact]
	public void PauseContinuesRestartsOrLeaves()
	{
		using (Harness game = new Harness())
		{
			Lane.Open(game);
			game.Send("2P\tBack:Down");
			Assert.True(BOW_GameProcess.IsGamePause);
			Assert.True(Lane.Active("Continue game"));
			float time = Time.time;
			game.Frames(1);
			Assert.Equal(time, Time.time);
			game.Key("Enter");
			Assert.False(BOW_GameProcess.IsGamePause);
			Assert.Equal(1, Time.timeScale);
			Assert.False(Lane.Active("Continue game"));

			game.Send("2P\tBack:Down");
			game.Key("Down");
			game.Key("Enter");
			Assert.Equal(BOW_GameState.None, BOW_GameProcess.GameStep);
			Assert.False(BOW_GameProcess.IsGamePause);
			Lane.Run(() => BOW_GameProcess.GameStep == BOW_GameState.Fight);

			game.Send("2P\tBack:Down");
			game.Key("Up");
			game.Key("Enter");
			Assert.Equal("BOW_MainMenu", game.Scene);
			Assert.Equal(1, Time.timeScale);
		}
	}

	// A phone that stops being ready pauses the game and shows the connect screen with its QR
	// code; Enter exits for 1P, returns to the main menu for 2P.
	[Fact]
	public void LostPhoneShowsTheConnectScreen()
	{
		foreach (int device in new int[] { 0, 1 })
		{
			using (Harness game = new Harness())
			{
				BOW_GameProcess.IsSingleMode = device == 0;
				Lane.Open(game);
				game.Platform.SetDevice(device, false);
				game.Until(() => BOW_GameFifo.Devices[device].Status != enumDeviceStatus.Ready);
				game.Frames(0.2f);
				Assert.True(BOW_GameProcess.IsGamePause);
				Assert.Contains(BOW_GameFifo.Devices[device].QREncodeTexture.name, game.Drawn());
				Assert.Contains(device == 0 ? "BOW/Picture/VS_1p" : "BOW/Picture/VS_2p", game.Drawn());
				game.Send("2P\tEnter:Down");
				Assert.Equal(device == 0, Host.QuitRequested);
				Assert.Equal(device == 0 ? "BOW_GameAndroid" : "BOW_MainMenu", game.Scene);
			}
		}
	}
}

// The menus, driven as a player does: controller lines through the platform stand-in,
// stepped frames, the start's scene table; the server stand-in where money and buying come in.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own Harness, so saved data and game statics start fresh, and most tests end
/// by asserting that the scripts logged no exceptions.
/// </summary>
public class MenuTests
{
	// Each key, then time for the menu to act and for a new scene's opening animation.
	static void Press(Harness game, params string[] keys)
	{
		foreach (string key in keys)
		{
			// Key sends the press as a Down line from device 0 and already runs a few frames once
			// the game has queued it.
			game.Key(key);
			// Without the extra 1.5 s, the next key could arrive while a new scene is still
			// running its opening animation.
			game.Frames(1.5f);
		}
	}

	// Starts a scene with the server: frames paced so that the user id from the platform and the
	// user info from the server arrive as they would in real time.
	static void StartOnline(Harness game, string scene)
	{
		// Harness.Load is not used here: it only waits for device 0. This path also needs the
		// server's answer before any key is pressed.
		Host.LoadScene(scene);
		// Until paces frames by the wall clock, with a 20 s limit, so the platform's user id and
		// the server's user info can arrive between frames.
		game.Until(() => BOW_ServerProcess.RecDataOk && BOW_ServerProcess.IsReg, 20);
		game.Frames(1.5f);
	}

	static void Wait(Harness game, string scene)
	{
		// Scene changes that follow a server reply take wall-clock time, so the test polls rather
		// than running a fixed number of frames.
		game.Until(() => game.Scene == scene);
		game.Frames(1.5f);
	}

	static Transform At(string root, string path)
	{
		return GameObject.Find(root).transform.Find(path);
	}

	static bool Shown(string root, string path)
	{
		// This checks whether the renderer is enabled, not whether the object is active, so an
		// active but hidden item counts as not shown.
		return At(root, path).renderer.enabled;
	}

	static string Texture(string root, string path)
	{
		// Menu items show their state by swapping textures, so tests compare texture names such as
		// "state1".
		return At(root, path).renderer.material.mainTexture.name;
	}

	[Fact]
	public void MainMenuWrapsRoundItsFiveItemsAndOpensEach()
	{
		using (Harness game = new Harness())
		{
			game.Load("BOW_MainMenu");
			Assert.Equal(BOW_MenuState.Active, Harness.MenuState("menu_play"));
			// Back on the main menu stays put, and Left from the first item wraps round to
			// menu_exit.
			Press(game, "Back", "Left");
			Assert.Equal("BOW_MainMenu", game.Scene);
			Assert.Equal(BOW_MenuState.Active, Harness.MenuState("menu_exit"));
			Assert.Equal(BOW_MenuState.DisActive, Harness.MenuState("menu_play"));
			Press(game, "Enter");
			Assert.Equal("BOW_LeaveMenu", game.Scene);
			Press(game, "Back", "Up", "Up", "Enter");
			Assert.Equal("BOW_StoreMenu", game.Scene);
			Press(game, "Back", "Down", "Enter");
			Assert.Equal("BOW_Hand1PMenu", game.Scene);
			Assert.True(BOW_GlobalProcess.g_IsTeachMode);
			// Back returns to the main menu, and Enter there opens the tutorial hand menu again.
			Press(game, "Back", "Enter");
			Assert.Equal("BOW_Hand1PMenu", game.Scene);
			Assert.Empty(Harness.Problems());
		}
	}

	static void Bowl(Harness game)
	{
		// The 3 s of frames let the ball leave the hand. Unlike Lane.Throw, there is no wait for
		// the ready state and no Enter, because the tutorial's own steps come in between.
		game.Send("1P\t1P_Dev:0:Throw:5:500:500", 3);
		Lane.Knock(Lane.Pins(1, 10));
		game.Frames(1);
	}

	// The teach text n is being typed or shown.
	static bool Says(Harness game, int n)
	{
		string text = (string)BOW_TeachTextData.g_TeachTxt[n];
		// Teach texts are typed out over frames, so a drawn text that is a prefix of text n also
		// matches. Empty texts are excluded because every string starts with the empty string.
		return game.Drawn().Exists(t => !string.IsNullOrEmpty(t) && text.StartsWith(t));
	}

	[Fact]
	public void TutorialFollowsTheThrowsThenEarnsBallOne()
	{
		using (Harness game = new Harness(server: true))
		{
			// as earlier spare and challenge games left them: the tutorial is still a plain game
			BOW_GameProcess.GameMode = 2;
			BOW_GameProcess.ChallengeScore = 100;
			StartOnline(game, "BOW_MainMenu");
			// Before the tutorial is over, these two Enters lead from the main menu straight into
			// the game.
			Press(game, "Enter", "Enter");
			Assert.Equal("BOW_GameAndroid", game.Scene);
			game.Until(() => BOW_GameProcess.GameStep == BOW_GameState.Fight, 30);
			game.Frames(1);
			Assert.True(Says(game, 0));
			Press(game, "Enter", "Enter", "Enter");
			// The angle report from the phone moves the tutorial on to text 4.
			game.Send("1P\t1P_Dev:0:Ang:900", 1);
			Assert.True(Says(game, 4));
			Bowl(game);
			Assert.True(Says(game, 5));
			game.Frames(2);
			Assert.True(Says(game, 6));
			// Three more guided throws: after 6 s the tutorial shows text 7, Enter and a strike
			// bring text 9, and 2 s later text 11 follows.
			for (int n = 0; n < 3; n++)
			{
				game.Frames(6);
				Assert.True(Says(game, 7));
				Press(game, "Enter");
				Bowl(game);
				Assert.True(Says(game, 9));
				game.Frames(2);
				Assert.True(Says(game, 11));
			}
			Wait(game, "BOW_MainMenu");
			// Finishing the tutorial sets the teach flag and grants ball 1, both locally and on
			// the server as B01.
			Assert.Equal(1, BOW_GlobalProcess.g_TeachOver);
			Assert.Equal(1, BOW_GlobalProcess.g_BallVal[1]);
			Assert.True(game.Server.Owns("user01", "B01"));
			// Once the tutorial is done, the same Enter opens the mode menu instead.
			Press(game, "Enter");
			Assert.Equal("BOW_ModeMenu", game.Scene);
			Assert.Empty(Harness.Problems());
		}
	}

	const string Modes = "Bowling_UI_Mode selection";

	[Fact]
	public void ModeMenuHasTwoPagesLockedModesAndTheChallenge()
	{
		using (Harness game = new Harness())
		{
			game.Load("BOW_ModeMenu");
			// On fresh data the spare mode shows its lock.
			Assert.True(Shown(Modes, "Buttion_Spare mode single/lock"));
			Press(game, "Left");
			Assert.True(Shown(Modes, "Buttion_Challenge mode single/300 points_choose"));
			// The item to the right of the challenge is the double game, so the character menu
			// opens with single mode off.
			Press(game, "Right", "Enter");
			Assert.Equal("BOW_Character1PMenu", game.Scene);
			Assert.False(BOW_GameProcess.IsSingleMode);
			// Enter on a locked mode without money opens the add-money menu.
			Press(game, "Back", "Right", "Right", "Enter");
			Assert.Equal("BOW_AddMoneyMenu", game.Scene);
			Press(game, "Back");
			Assert.Equal("BOW_ModeMenu", game.Scene);
			// Four Rights move to the second page, where the first page's item is inactive.
			Press(game, "Right", "Right", "Right", "Right");
			Assert.False(At(Modes, "Buttion_Spare mode single").gameObject.active);
			Assert.True(Shown(Modes, "Buttion_Challenge mode single2/lock"));
			Assert.True(Shown(Modes, "Buttion_Challenge mode single2/300 points_choose"));
			Press(game, "Right", "Right", "Enter");
			Assert.Equal("BOW_ChallengeMenu", game.Scene);
			Press(game, "Back", "Back");
			Assert.Equal("BOW_MainMenu", game.Scene);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void ModeBuyUnlocksThroughTheServerOrShowsItsRefusal()
	{
		using (Harness game = new Harness(server: true))
		{
			// The money is given before the scene starts, so the user info the server sends
			// reports 600.
			game.Server.GiveMoney("user01", 600);
			StartOnline(game, "BOW_ModeMenu");
			Assert.Equal(600, BOW_GlobalProcess.g_Money);
			Press(game, "Right", "Right", "Enter");
			Assert.Equal("BOW_ModeBuyMenu", game.Scene);
			// an expired token keeps the purchase pending a while: Back meanwhile is ignored
			game.Server.ExpireToken(BOW_GameFifo.Token);
			// Key is used instead of Press so that Back arrives while the purchase is still
			// pending.
			game.Key("Enter");
			game.Key("Back");
			Wait(game, "BOW_ModeMenu");
			// The expired token makes the game ask the platform for a fresh one. The purchase then
			// completes: 600 - 300 leaves 300, and the lock is cleared.
			Assert.Contains("1P\tRefreshToken", game.Platform.Received);
			Assert.Equal(1, BOW_GlobalProcess.g_ModeLock1a);
			Assert.Equal(300, BOW_GlobalProcess.g_Money);
			Assert.True(game.Server.Owns("user01", "A01"));
			Assert.False(Shown(Modes, "Buttion_Spare mode single/lock"));

			// The money went elsewhere meanwhile: the server refuses, a second Enter is ignored.
			game.Server.GiveMoney("user01", -300);
			// Five Rights reach a locked mode on the second page.
			Press(game, "Right", "Right", "Right", "Right", "Enter");
			Assert.Equal("BOW_ModeBuyMenu", game.Scene);
			game.Key("Enter");
			game.Key("Enter");
			game.Until(() => game.Drawn().Contains("BOW/Lanquage/EN/text_failed"));
			Wait(game, "BOW_ModeMenu");
			// After the refusal the mode stays locked, and the money shows 0, which is what the
			// server holds after 300 - 300.
			Assert.Equal(0, BOW_GlobalProcess.g_ModeLock2a);
			Assert.Equal(0, BOW_GlobalProcess.g_Money);
			Assert.False(game.Server.Owns("user01", "A02"));
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void AddMoneyAsksThePlatformToTopUpAndStaysUnpaid()
	{
		using (Harness game = new Harness(server: true))
		{
			int fetches = 0;
			// The log counts user-info requests: one at start and one after the top-up request.
			game.Server.Log = line => { if (line.Contains("Cmd=GetUserInfo")) fetches++; };
			StartOnline(game, "BOW_StoreMenu");
			Press(game, "Down", "Right", "Enter");
			Assert.Equal("BOW_AddMoneyMenu", game.Scene);
			// The insufficient-funds note starts hidden.
			Assert.False(Shown("Bowling_UI_Your amount is insufficient, please recharge", "all/Your amount is insufficient, please recharge"));
			Press(game, "Enter");
			Assert.NotNull(game.Platform.WaitFor(line => line == "1P\tRecharge", 2000));
			// Waiting for the second fetch proves the game re-reads the account after asking for a
			// recharge. The balance stays 0 because no payment ever arrives.
			game.Until(() => fetches == 2 && BOW_ServerProcess.ServerResult == enumServerResult.Succeed);
			Assert.Equal(0, BOW_GlobalProcess.g_Money);
			Assert.Equal("BOW_AddMoneyMenu", game.Scene);
			Press(game, "Back");
			Assert.Equal("BOW_StoreMenu", game.Scene);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void ChallengeMenuFramesTheWonChallenges()
	{
		using (Harness game = new Harness())
		{
			PlayerPrefs.SetInt("BOW_ChallengeVal1", 1);
			// With one saved won flag and the 200-point achievement counted, the asserts below
			// expect only the second frame.
			AchievementManager.AddVarCount("challenge mode 200", 1);
			game.Load("BOW_ChallengeMenu");
			const string root = "Bowling_UI_Select the challenge score";
			Assert.False(Shown(root, "Special frame_Res1"));
			Assert.True(Shown(root, "Special frame_Res2"));
			Assert.False(Shown(root, "Special frame_Res3"));
			Press(game, "Up", "Enter");
			Assert.Equal(300, BOW_GameProcess.ChallengeScore);
			Assert.Equal("BOW_Character1PMenu", game.Scene);
			Press(game, "Back");
			Assert.Equal("BOW_ChallengeMenu", game.Scene);
			// Back returns to the challenge menu, and this selection sets the score to 200.
			Press(game, "Down", "Enter");
			Assert.Equal(200, BOW_GameProcess.ChallengeScore);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void CharacterSelectKeepsEachPlayersChoice()
	{
		using (Harness game = new Harness())
		{
			game.Load("BOW_Character1PMenu");
			Press(game, "Right", "Enter");
			Assert.Equal(1, BOW_GameProcess.Game1P);
			Assert.Equal("BOW_Hand1PMenu", game.Scene);
			Press(game, "Back", "Back");
			Assert.Equal("BOW_ModeMenu", game.Scene);
			game.Load("BOW_Character2PMenu");
			// Left twice then Enter leaves the 2P character at 0.
			Press(game, "Left", "Left", "Enter");
			Assert.Equal(0, BOW_GameProcess.Game2P);
			Assert.Equal("BOW_Hand2PMenu", game.Scene);
			Press(game, "Back", "Back");
			// Back twice from the 2P character menu lands in the store with store type 1.
			Assert.Equal("BOW_StoreMenu", game.Scene);
			Assert.Equal(1, BOW_GlobalProcess.g_StoreType);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void HandSelectKeepsEachPlayersHandAndOpensTheirStore()
	{
		using (Harness game = new Harness())
		{
			game.Load("BOW_Hand1PMenu");
			Press(game, "Left", "Enter");
			Assert.False(BOW_GameProcess.Game1PRightHand);
			Assert.Equal("BOW_StoreMenu", game.Scene);
			Assert.Equal(1, BOW_GlobalProcess.g_StoreType);
			Press(game, "Back");
			Assert.Equal("BOW_Hand1PMenu", game.Scene);
			// Setting left hand first makes the later assert prove that Enter chose the right
			// hand, not a leftover value.
			BOW_GameProcess.Game2PRightHand = false;
			game.Load("BOW_Hand2PMenu");
			Press(game, "Enter");
			Assert.True(BOW_GameProcess.Game2PRightHand);
			// The 2P hand menu opens the store with type 2, the 1P one with type 1.
			Assert.Equal(2, BOW_GlobalProcess.g_StoreType);
			Press(game, "Back");
			Assert.Equal("BOW_Hand2PMenu", game.Scene);
			Assert.Empty(Harness.Problems());
		}
	}

	const string Mall = "Bowling_UI_mall";

	static string Slot(int i, string path)
	{
		// Slot i is the i-th ball item on the store's current page.
		return "ALL/Special Hydrangea_" + i + "/" + path;
	}

	[Fact]
	public void StoreShowsItsPagesAndKeepsTheChosenBall()
	{
		using (Harness game = new Harness())
		{
			PlayerPrefs.SetInt("BOW_BallVal2", 1);
			PlayerPrefs.SetInt("BOW_Money", 123);
			game.Load("BOW_StoreMenu");
			Assert.Equal("state3", Texture(Mall, Slot(1, "Buttion_buy")));
			Assert.False(Shown(Mall, Slot(1, "he white man model_lock")));
			// Ball 2 is owned from the saved data, so it shows the new label and the state2
			// texture.
			Assert.True(Shown(Mall, Slot(2, "DisLab/DisLab_new")));
			Assert.Equal("state2", Texture(Mall, Slot(2, "Buttion_buy")));
			Assert.Equal("state1", Texture(Mall, Slot(3, "Buttion_buy")));
			Assert.True(Shown(Mall, Slot(4, "he white man model_lock")));
			Assert.True(At(Mall, Slot(4, "Label3")).gameObject.active);
			Assert.Equal("money1", Texture(Mall, Slot(4, "Label3/1")));
			Assert.Equal("money0", Texture(Mall, Slot(4, "Label3/2")));
			string money = "ALL/Special Hydrangea_remaining game currency/score_number_x_";
			// The money 123 is drawn as five digits with leading zeros: 0, 0, 1, 2, 3.
			Assert.Equal("money0money0money1money2money3", Texture(Mall, money + 1) + Texture(Mall, money + 2)
				+ Texture(Mall, money + 3) + Texture(Mall, money + 4) + Texture(Mall, money + 5));

			Press(game, "Left");
			// On the first item, Left does not wrap, and the left arrow is hidden.
			Assert.False(Shown(Mall, "ALL/The left button"));
			Assert.True(Shown(Mall, Slot(1, "1P")));
			Press(game, "Right", "Right", "Enter");
			// Choosing ball 3 saves it to preferences straight away, and its button turns to
			// state3.
			Assert.Equal(3, BOW_GameProcess.Game1PBall);
			Assert.Equal(3, PlayerPrefs.GetInt("BOW_Game1PBall"));
			Assert.Equal("state3", Texture(Mall, Slot(3, "Buttion_buy")));
			// Enter on an unaffordable ball opens the add-money menu.
			Press(game, "Right", "Right", "Enter");
			Assert.Equal("BOW_AddMoneyMenu", game.Scene);
			Press(game, "Back");
			Assert.Equal("BOW_StoreMenu", game.Scene);
			for (int i = 0; i < 14; i++)
			{
				// Key without Press's wait, repeated 14 times, reaches the last page.
				game.Key("Right");
			}
			Assert.True(Shown(Mall, Slot(1, "DisLab/DisLab_200")));
			Assert.False(Shown(Mall, Slot(3, "Buttion_buy")));
			Assert.False(Shown(Mall, "ALL/The right button"));

			BOW_GlobalProcess.g_StoreType = 1;
			game.Load("BOW_StoreMenu");
			// With store type 1 and device 0 ready, Enter starts the game.
			Press(game, "Enter");
			Assert.Equal("BOW_GameAndroid", game.Scene);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void BallBuyMakesTheBallOwnedThroughTheServer()
	{
		using (Harness game = new Harness(server: true))
		{
			game.Server.GiveMoney("user01", 200);
			StartOnline(game, "BOW_StoreMenu");
			Press(game, "Right", "Right", "Enter");
			Assert.Equal("BOW_BallBuyMenu", game.Scene);
			game.Server.ExpireToken(BOW_GameFifo.Token);
			game.Key("Enter");
			game.Key("Back");
			Wait(game, "BOW_StoreMenu");
			Assert.Equal(1, BOW_GlobalProcess.g_BallVal[2]);
			Assert.Equal(100, BOW_GlobalProcess.g_Money);
			Assert.True(game.Server.Owns("user01", "B02"));
			Assert.False(Shown(Mall, Slot(3, "he white man model_lock")));

			game.Server.GiveMoney("user01", -100);
			Press(game, "Right", "Enter", "Enter");
			game.Until(() => game.Drawn().Contains("BOW/Lanquage/EN/text_failed"));
			Wait(game, "BOW_StoreMenu");
			Assert.Equal(0, BOW_GlobalProcess.g_BallVal[3]);
			Assert.Equal(0, BOW_GlobalProcess.g_Money);
			Assert.Empty(Harness.Problems());
		}
	}

	static bool ShowsQr(Harness game, int device)
	{
		// This matches drawn text that begins with the QR prefix and the attend address for that
		// device number.
		return game.Drawn().Exists(t => t != null && t.StartsWith("QR http://platform.example/attend?dev=" + device + "&"));
	}

	[Fact]
	public void DeviceScreensShowTheQrCodeOfThePhoneNotReady()
	{
		using (Harness game = new Harness())
		{
			BOW_GameProcess.IsSingleMode = false;
			BOW_GlobalProcess.g_StoreType = 2;
			game.Load("BOW_StoreMenu");
			// Load only readies device 0, so with a double game the store sends the player to the
			// 2P device screen.
			Press(game, "Enter");
			Assert.Equal("BOW_Device2PMenu", game.Scene);
			Assert.True(ShowsQr(game, 1));
			Press(game, "Left", "Enter");
			Assert.Equal("BOW_MainMenu", game.Scene);

			BOW_GlobalProcess.g_StoreType = 1;
			game.Load("BOW_StoreMenu");
			// Device 0 is taken off and the game must see it before Enter. Here Enter returns to
			// the main menu instead of quitting.
			game.Platform.SetDevice(0, false);
			game.Until(() => BOW_GameFifo.Devices[0].Status != enumDeviceStatus.Ready);
			Press(game, "Enter");
			Assert.Equal("BOW_Device1PMenu", game.Scene);
			Assert.True(ShowsQr(game, 0));
			Press(game, "Enter");
			Assert.Equal("BOW_MainMenu", game.Scene);
			Assert.False(Host.QuitRequested);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void OptionsSaveOnOkDropOnBackAndLastARestart()
	{
		// The copy lives outside the harness's data path, because Dispose deletes that folder.
		string saved = Path.Combine(Path.GetTempPath(), "bowling-test-" + System.Guid.NewGuid().ToString("N"));
		using (Harness game = new Harness())
		{
			game.Load("BOW_OptionMenu");
			Press(game, "Left", "Down", "Right", "Right", "Right", "Down", "Right", "Down", "Right", "Down", "Right");
			Assert.Equal(BOW_MenuState.Active, Harness.MenuState("bowling bowl_9"));
			Press(game, "Down", "Right", "Right", "Enter");
			Assert.Equal("BOW_MainMenu", game.Scene);

			game.Load("BOW_OptionMenu");
			// Up, Right and Enter change the intro and music settings live. The Back that follows
			// puts back the values saved by the first pass.
			Press(game, "Up", "Right", "Enter");
			Assert.Equal(0, BOW_OptionMenuProcess.curIntro);
			Assert.Equal(0.8f, BOW_SoundProcess.m_fMusicVolume);
			Press(game, "Back");
			Assert.Equal("BOW_MainMenu", game.Scene);
			Assert.Equal(1, BOW_OptionMenuProcess.curIntro);
			Assert.Equal(0.7f, BOW_SoundProcess.m_fMusicVolume, 3);
			Directory.CreateDirectory(saved);
			// The preferences file is copied before Dispose removes the data path, so the next
			// harness runs as a restart on it.
			File.Copy(Path.Combine(game.DataPath, "playerprefs.txt"), Path.Combine(saved, "playerprefs.txt"));
		}
		using (Harness game = new Harness(dataPath: saved))
		{
			game.Load("BOW_MainMenu");
			Assert.Equal(0.7f, BOW_SoundProcess.m_fMusicVolume, 3);
			Assert.Equal(1f, BOW_SoundProcess.m_fSoundVolume, 3);
			Assert.Equal((int)BOW_GlobalProcess.BOW_RESOLUTION.High, BOW_OptionMenuProcess.curResolution);
			// The High resolution saved earlier is applied at start as a screen width of 1920.
			Assert.Equal(1920, Screen.width);
			Assert.Equal((int)BOW_GlobalProcess.BOW_QUALITY.Fastest, BOW_OptionMenuProcess.curQuality);
			Assert.Equal(1, BOW_OptionMenuProcess.curIntro);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void LeaveConfirmExitsAndCancelReturns()
	{
		using (Harness game = new Harness())
		{
			game.Load("BOW_LeaveMenu");
			// Left then Enter cancels and returns to the main menu, while Enter alone confirms and
			// asks the host to quit.
			Press(game, "Left", "Enter");
			Assert.Equal("BOW_MainMenu", game.Scene);
			game.Load("BOW_LeaveMenu");
			Press(game, "Enter");
			Assert.True(Host.QuitRequested);
			Assert.Empty(Harness.Problems());
		}
	}
}

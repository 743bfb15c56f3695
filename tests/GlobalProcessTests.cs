// Issue 3: the project's own classes as the scripts use them: scores and challenges kept, the
// controller queues, the platform link against a listener of the test's own, the loading screen
// and the achievements.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class GlobalProcessTests
{
	// The platform's side of the link: the game connects to this listener when InitGlobal runs.
	sealed class Platform : IDisposable
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		TcpClient client;
		public StreamReader Reader;
		StreamWriter writer;

		public Platform()
		{
			listener.Start();
			BOW_GameFifo.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			BOW_GlobalProcess.InitGlobal();
			Accept();
		}

		public void Accept()
		{
			var accept = listener.AcceptTcpClientAsync();
			Assert.True(accept.Wait(5000));
			client = accept.Result;
			Reader = new StreamReader(client.GetStream());
			writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
		}

		// Sends the lines, then waits until the game has read them all (its reader keeps order).
		public void Send(params string[] lines)
		{
			foreach (string line in lines)
			{
				writer.WriteLine(line);
			}
			string mark = Guid.NewGuid().ToString("N");
			writer.WriteLine("SwitchGame\t" + mark);
			Assert.True(SpinWait.SpinUntil(() => BOW_GameFifo.sSwitchGameResultMessage == mark, 5000));
		}

		public void Drop()
		{
			client.Close();
		}

		public void Dispose()
		{
			client?.Close();
			listener.Stop();
		}
	}

	[Fact]
	public void TopFiveAndBestScoreAreKept()
	{
		using (Harness game = new Harness(platform: false))
		{
			BOW_GlobalProcess.InitGlobal();
			int index;
			Assert.True(BOW_GlobalProcess.SaveLevel(120, 0, out index));
			Assert.Equal(0, index);
			Assert.True(BOW_GlobalProcess.SaveLevel(150, 1, out index));
			Assert.Equal(0, index);
			Assert.False(BOW_GlobalProcess.SaveLevel(130, 0, out index));
			Assert.Equal(1, index);
			// Equal to the best: not a new best, placed after it.
			Assert.False(BOW_GlobalProcess.SaveLevel(150, 0, out index));
			Assert.Equal(1, index);
			BOW_GlobalProcess.SaveLevel(100, 1, out index);
			Assert.Equal(4, index);
			// Not above the fifth: no place.
			Assert.False(BOW_GlobalProcess.SaveLevel(100, 0, out index));
			Assert.Equal(-1, index);

			// A new run reads them back.
			using (new Harness(platform: false, dataPath: game.DataPath))
			{
				BOW_GlobalProcess.InitGlobal();
				Assert.Equal(new[] { 150, 150, 130, 120, 100 }, BOW_GlobalProcess.g_TopRecord);
				Assert.Equal(new[] { 1, 0, 0, 0, 1 }, BOW_GlobalProcess.g_TopHead);
				Assert.Equal(150, BOW_GlobalProcess.g_MaxSocre);
			}
		}
	}

	[Fact]
	public void ChallengeIsEarnedOnlyOnce()
	{
		using (Harness game = new Harness(platform: false))
		{
			BOW_GlobalProcess.InitGlobal();
			Assert.True(BOW_GlobalProcess.SaveChallenge(1));
			Assert.False(BOW_GlobalProcess.SaveChallenge(1));
			// Shopping by server: the reward ball is bought through the server, not given here.
			Assert.Equal(2, BOW_GlobalProcess.g_BallVal[BOW_GlobalProcess.g_SendBall_2]);

			BOW_GlobalProcess.g_ShoppingByServer = false;
			Assert.True(BOW_GlobalProcess.SaveChallenge(2));
			Assert.Equal(1, BOW_GlobalProcess.g_BallVal[BOW_GlobalProcess.g_SendBall_3]);
			Assert.False(BOW_GlobalProcess.SaveChallenge(2));
			Assert.Equal(new[] { 0, 1, 1 }, BOW_GlobalProcess.g_ChallengeVal);
		}
	}

	[Fact]
	public void QueuesKeepEachChannelInOrderUntilCleared()
	{
		using (new Harness(platform: false))
		using (Platform platform = new Platform())
		{
			platform.Send("1P\t1P_Dev:0:Left:Down", "1P\t1P_Dev:0:Enter:Down", "2P\tBack:Down", "2P\tDown:Down");
			Assert.Equal("1P_Dev:0:Left:Down", BOW_GlobalProcess.GetFifoMsg1P(false));
			Assert.Equal("1P_Dev:0:Left:Down", BOW_GlobalProcess.GetFifoMsg1P(true));
			Assert.Equal("1P_Dev:0:Enter:DownBack:Down", BOW_GlobalProcess.GetFifoMsg(true));
			Assert.Equal("Down:Down", BOW_GlobalProcess.GetFifoMsg2P(true));
			Assert.Equal(string.Empty, BOW_GlobalProcess.GetFifoMsg(true));

			platform.Send("1P\t1P_Dev:0:Up:Down", "2P\tEnter:Down");
			Assert.True(BOW_GameFifo.DetectEnter(false));
			Assert.Equal("Enter:Down", BOW_GlobalProcess.GetFifoMsg2P(false));
			Assert.True(BOW_GameFifo.DetectEnter(true));
			Assert.Equal(string.Empty, BOW_GlobalProcess.GetFifoMsg(false));
			Assert.False(BOW_GameFifo.DetectEnter(true));

			platform.Send("1P\t1P_Dev:0:Up:Down", "2P\tUp:Down");
			BOW_GlobalProcess.ClearFifoMessage();
			Assert.Equal(string.Empty, BOW_GlobalProcess.GetFifoMsg(false));
		}
	}

	[Fact]
	public void PlatformLinkCarriesItsLinesBothWays()
	{
		using (new Harness(platform: false))
		using (Platform platform = new Platform())
		{
			// Send itself waits for a SwitchGame line's result to be taken.
			platform.Send("Dev\t0\tReady", "Dev\t1\tAttending\thttp://attend/1", "UserInfo\tuser7\ttoken7");
			Assert.Equal(enumDeviceStatus.Ready, BOW_GameFifo.Devices[0].Status);
			Assert.Equal(enumDeviceStatus.enDSAttending, BOW_GameFifo.Devices[1].Status);
			Assert.Null(BOW_GameFifo.Devices[0].QREncodeTexture);
			Assert.Equal("QR http://attend/1", BOW_GameFifo.Devices[1].QREncodeTexture.name);
			Assert.Equal("user7", BOW_GameFifo.UserID);
			Assert.Equal("token7", BOW_GameFifo.Token);

			BOW_GlobalProcess.SetFifoScene(2, 1);
			BOW_GameFifo.GetDeviceState();
			BOW_GlobalProcess.Recharge();
			Assert.Equal("Scene\t2\t1", platform.Reader.ReadLine());
			Assert.Equal("GetDeviceState", platform.Reader.ReadLine());
			Assert.Equal("1P\tRecharge", platform.Reader.ReadLine());

			// A lost link: no device is ready until the game connects again.
			platform.Drop();
			Assert.True(SpinWait.SpinUntil(() => BOW_GameFifo.Devices[0].Status != enumDeviceStatus.Ready, 5000));
			platform.Accept();
			platform.Send("Dev\t0\tReady");
			Assert.Equal(enumDeviceStatus.Ready, BOW_GameFifo.Devices[0].Status);
		}
	}

	[Fact]
	public void LoadingScreenStartsTheGameWhenThePhonesAreReady()
	{
		using (Harness game = new Harness(platform: false))
		{
			// No link: no phone is ready, so the device screen comes instead.
			game.Load("BOW_LeaveMenu");
			BOW_GlobalProcess.LoadGameLevel();
			game.Frames(0.1f);
			Assert.Equal("BOW_Device1PMenu", game.Scene);
		}
		using (Harness game = new Harness())
		{
			game.Load("BOW_LeaveMenu");
			BOW_GameProcess.IsSingleMode = false;
			BOW_GlobalProcess.LoadGameLevel();
			game.Frames(0.1f);
			Assert.Equal("BOW_Device2PMenu", game.Scene);

			BOW_GameProcess.IsSingleMode = true;
			BOW_GlobalProcess.LoadGameLevel();
			game.Frames(0.1f);
			Assert.Equal("BOW_GameAndroid", game.Scene);
			Assert.True(BOW_LoadingProcess.IsLoading());
			Assert.Contains("BOW/Lanquage/EN/loading", game.Drawn());
			game.Frames(1.8f);
			Assert.Equal(BOW_GameState.None, BOW_GameProcess.GameStep);
			game.Frames(0.2f);
			Assert.False(BOW_LoadingProcess.IsLoading());
			Assert.Equal(BOW_GameState.Show, BOW_GameProcess.GameStep);
			Assert.DoesNotContain("BOW/Lanquage/EN/loading", game.Drawn());
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void AchievementIsEarnedAtItsTargetAndNotedOnce()
	{
		using (Harness game = new Harness(platform: false))
		{
			game.Load("BOW_LeaveMenu");
			string title = AchievementManager.GetAchievement(2).Title;
			for (int i = 0; i < 9; i++)
			{
				AchievementManager.AddVarCount("play nomal mode", 1);
			}
			Assert.False(AchievementManager.CheckAchievementGet(2));
			AchievementManager.AddVarCount("play nomal mode", 1);
			Assert.True(AchievementManager.CheckAchievementGet(2));

			MAchivementUIManager.GetSingleAchievement();
			game.Frames(0.1f);
			Assert.Contains(title, game.Drawn());
			AchievementManager.AddVarCount("play nomal mode", 1);
			MAchivementUIManager.GetSingleAchievement();
			// The note goes after a few seconds and does not come back.
			game.Frames(3.2f);
			Assert.Null(MAchivementUIManager.Instance().mInfoUI);
			game.Frames(1f);
			Assert.DoesNotContain(title, game.Drawn());
			Assert.True(AchievementManager.CheckAchievementGet(2));
		}
	}
}

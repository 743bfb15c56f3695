using System.Collections.Generic;
using Xunit;

public class ScoreRuleTests
{
	static readonly int[] All = Lane.Pins(1, 10);

	// Plays a whole single normal game, one pin list per ball; the game must end with the last.
	static int Game(params int[][] balls)
	{
		using (Harness game = new Harness())
		{
			Lane.Open(game);
			foreach (int[] pins in balls)
			{
				Assert.False(BOW_GameProcess.IsGameOver);
				Lane.Throw(game, 0, pins);
			}
			Assert.True(BOW_GameProcess.IsGameOver);
			return BOW_GameProcess.PlayerResultArray[0].GameScore;
		}
	}

	static int[][] Repeat(int times, params int[][] balls)
	{
		List<int[]> list = new List<int[]>();
		for (int i = 0; i < times; i++) list.AddRange(balls);
		return list.ToArray();
	}

	static int[][] Join(int[][] first, params int[][] then)
	{
		List<int[]> list = new List<int[]>(first);
		list.AddRange(then);
		return list.ToArray();
	}

	[Fact]
	public void TenthFrameBonusBalls()
	{
		int[][] open = Repeat(9, Lane.Pins(1, 3), Lane.Pins(4, 7));
		// a spare earns one more ball on a new rack
		Assert.Equal(63 + 17, Game(Join(open, Lane.Pins(1, 5), Lane.Pins(6, 10), Lane.Pins(1, 7))));
		// a strike earns two; after a strike the second bonus ball takes what the first left
		Assert.Equal(63 + 19, Game(Join(open, All, Lane.Pins(1, 7), Lane.Pins(8, 9))));
	}

	// Double spare and strike modes: 1P then 2P in each round, one ball each, ten rounds; spare
	// rounds start from their layout for both players.
	[Fact]
	public void RoundAndPlayerOrderInDoubleModes()
	{
		foreach (int mode in new int[] { 2, 3 })
		{
			using (Harness game = new Harness())
			{
				BOW_GameProcess.GameMode = mode;
				BOW_GameProcess.IsSingleMode = false;
				Lane.Open(game);
				for (int round = 0; round < 10; round++)
				{
					for (int player = 0; player < 2; player++)
					{
						Assert.Equal(player, BOW_GameProcess.GamePlayer);
						int[] layout = mode == 2 ? (int[])BOW_GlobalProcess.g_PingList[round] : null;
						List<int> standing = new List<int>();
						for (int pin = 1; pin <= 10; pin++)
						{
							Assert.Equal(layout == null || layout[pin - 1] == 1, Lane.Standing(pin));
							if (Lane.Standing(pin)) standing.Add(pin);
						}
						// 1P clears every rack, 2P only the even rounds
						Lane.Throw(game, player, player == 0 || round % 2 == 1 ? standing.ToArray() : new int[0]);
						Assert.Equal(player == 0 || round % 2 == 1 ? "X" : "0", BOW_GameProcess.PlayerResultArray[player].BallResult1[round]);
					}
				}
				Assert.Equal(BOW_GameState.OverShow, BOW_GameProcess.GameStep);
				Assert.Equal(100, BOW_GameProcess.PlayerResultArray[0].GameScore);
				Assert.Equal(50, BOW_GameProcess.PlayerResultArray[1].GameScore);
			}
		}
	}
}

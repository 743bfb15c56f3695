// The project's own classes as the scripts use them: the top five and the best score
// kept across runs.
using Xunit;

public class GlobalProcessTests
{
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
}

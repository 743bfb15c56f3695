using Xunit;

public class MainMenuTests
{
	[Fact]
	public void HighlightWrapsAndEnterOpensTheOptions()
	{
		using (Harness game = new Harness())
		{
			game.Load("BOW_MainMenu");
			Assert.Equal("BOW_MainMenu", game.Scene);
			game.Key("Left");
			game.Key("Right");
			game.Key("Right");
			game.Key("Right");
			game.Key("Enter");
			game.Frames(0.5f);
			Assert.Equal("BOW_OptionMenu", game.Scene);
			Assert.Empty(Harness.Problems());
		}
	}
}

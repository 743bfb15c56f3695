// The components a scene places on its objects, each placed the way a scene would (its
// fields set) and stepped frame by frame; the two menus run from the start's scene table.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ComponentTests
{
	// Builds a one-off scene from the given objects and loads it.
	static void Scene(System.Action build)
	{
		Host.Reset();
		Host.RegisterScene("ComponentScene", build);
		// The tests read the locals set in the build action right after Scene returns, so loading
		// has to build the scene within this call.
		Host.LoadScene("ComponentScene");
	}

	static Texture2D[] Pictures(int count)
	{
		Texture2D[] pictures = new Texture2D[count];
		for (int i = 0; i < count; i++)
		{
			pictures[i] = new Texture2D(2, 2);
			// Distinct names let the asserts tell which picture a material is showing.
			pictures[i].name = "pic" + i;
		}
		return pictures;
	}

	[Fact]
	public void TextureAnimationPlaysFramesAtItsSpeedAndFiresEvents()
	{
		MDalrovioTextureAni ani = null;
		Scene(() =>
		{
			ani = new GameObject("ani").AddComponent<MDalrovioTextureAni>();
			ani.mPicAy = Pictures(4);
		});
		List<int> fired = new List<int>();
		Host.Step();
		ani.SetTexttureEven(null, () => fired.Add(1), null, () => fired.Add(3));
		Material material = ani.renderer.material;

		// Five frames a second: a new picture every 0.2 s, the first at once.
		ani.Play(5, 3, 1, 2);
		Host.Step();
		Assert.Equal("pic3", material.mainTexture.name);
		// Run takes 0.02 s steps, ceil(seconds / 0.02 - 0.0001) of them: Run(0.1) is 5 steps and
		// Run(0.12) is 6. With the Step before, the clock has gone 0.24 s, so the second picture
		// is due.
		Host.Run(0.1f);
		Assert.Equal("pic3", material.mainTexture.name);
		Host.Run(0.12f);
		Assert.Equal("pic1", material.mainTexture.name);
		Host.Run(1f);
		Assert.Equal("pic2", material.mainTexture.name);
		// Only the second and fourth callbacks were given; over this play they fire as 3, then 1.
		Assert.Equal(new[] { 3, 1 }, fired.ToArray());

		ani.SetTexture(1);
		Assert.Equal("pic1", material.mainTexture.name);
		ani.StartCoroutine(ani.SetTexture(3, 0.5f));
		// Run(0.4) is 20 steps, short of the 0.5 s delay; Run(0.2) adds 10 more, to 0.6 s, past
		// it.
		Host.Run(0.4f);
		Assert.Equal("pic1", material.mainTexture.name);
		Host.Run(0.2f);
		Assert.Equal("pic3", material.mainTexture.name);
		Assert.Equal(new[] { 3, 1, 1, 3 }, fired.ToArray());
	}

	[Fact]
	public void ChinaMovieShowsItsPagesAndIconsThenRemovesItself()
	{
		GameObject movie = null, page1 = null;
		GameObject[] icons = new GameObject[3];
		Scene(() =>
		{
			movie = new GameObject("ChinaMovie");
			page1 = new GameObject("Page1");
			page1.transform.parent = movie.transform;
			GameObject page2 = new GameObject("Page2");
			page2.transform.parent = movie.transform;
			for (int i = 0; i < 3; i++)
			{
				icons[i] = new GameObject("icon" + (i + 1));
				icons[i].transform.parent = page2.transform;
				icons[i].AddComponent<MDalrovioTextureAni>().mPicAy = Pictures(4);
			}
			movie.AddComponent<MChinaMovieManager>();
		});
		// Set before the first step; it is expected back at false once the movie has removed
		// itself.
		BOW_GlobalProcess.g_ChinaMoveVerson = true;
		Host.Step();
		Assert.False(icons[0].active || icons[1].active || icons[2].active);
		// One step plus 45 steps is 0.92 s. The next Run(0.2) takes the clock to 1.12 s, past page
		// 1's one second.
		Host.Run(0.9f);
		Assert.True(page1.active);

		// Page 1 closes after a second; the icons follow half a second apart and play.
		Host.Run(0.2f);
		Assert.False(page1.active);
		Assert.True(icons[0].active);
		Assert.False(icons[1].active);
		Host.Run(0.5f);
		Assert.True(icons[1].active);
		Assert.Equal("pic3", icons[0].renderer.material.mainTexture.name);
		Host.Run(0.5f);
		Assert.True(icons[2].active);
		// Object's bool conversion is true while the object is not destroyed, so this checks that
		// the movie still exists at 2.12 s. At 3.72 s, after the next run, it converts to false.
		Assert.True(movie);

		// The last icon's last picture closes page 2 a second later.
		Host.Run(1.6f);
		Assert.False(movie);
		Assert.False(BOW_GlobalProcess.g_ChinaMoveVerson);
	}

	[Fact]
	public void BallTrailBuildsItsRibbonAsTheObjectMoves()
	{
		BOW_BallTrail trail = null;
		Scene(() =>
		{
			trail = new GameObject("trail").AddComponent<BOW_BallTrail>();
			trail.material = new Material();
			trail.widthArray = new float[] { 0.2f, 0.1f, 0 };
			trail.colorArray = new Color[] { Color.red, new Color(0, 0, 1, 1) };
		});
		// Fetched once, before any step. The later asserts read this one Mesh object, so the
		// component has to keep writing into it.
		Mesh mesh = trail.GetComponent<MeshFilter>().mesh;
		Host.Step();
		trail.SetAnimationSampleRate(0);
		for (int i = 1; i <= 5; i++)
		{
			trail.transform.position = new Vector3(0, 0, i);
			Host.Step();
		}
		// Six points on the path, two vertices each, two triangles a gap.
		Assert.Equal(12, mesh.vertices.Length);
		// Five gaps between six points, two triangles each of three indices: 5 × 2 × 3 = 30.
		Assert.Equal(30, mesh.triangles.Length);
		Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, new List<int>(mesh.triangles).GetRange(0, 6).ToArray());
		// The newest point is full width (up is y) and red; older ones narrower and bluer.
		Assert.Equal(new Vector3(0, -0.1f, 0), mesh.vertices[0]);
		Assert.Equal(new Vector3(0, 0.1f, 0), mesh.vertices[1]);
		Assert.Equal(Color.red, mesh.colors[0]);
		Assert.True(mesh.vertices[11].y < 0.1f && mesh.colors[11].b > 0);

		// Stopped with a fade, old points run out; cleared, nothing is left.
		trail.StopTrail(0.5f);
		// Run(1f) is 50 steps, twice the 0.5 s fade.
		Host.Run(1f);
		Assert.Empty(mesh.vertices);
		trail.StartTrail(0.8f, 0);
		for (int i = 6; i <= 8; i++)
		{
			trail.transform.position = new Vector3(0, 0, i);
			Host.Step();
		}
		// Three new points after StartTrail, two vertices each.
		Assert.Equal(6, mesh.vertices.Length);
		trail.ClearTrail();
		Assert.Empty(mesh.vertices);
		trail.transform.position = new Vector3(0, 0, 10);
		Host.Step();
		Assert.Empty(mesh.vertices);
	}

	[Fact]
	public void WaterAndSignsScrollTheirTexture()
	{
		majs sign = null;
		RHS_FlowWater water = null;
		Scene(() =>
		{
			sign = new GameObject("sign").AddComponent<majs>();
			sign.Dir = -1;
			water = new GameObject("water").AddComponent<RHS_FlowWater>();
			water.scrollSpeed = 0.5f;
		});
		Host.Run(1f);
		// Time.time is read after the run, so the expected offset follows the clock: about -0.2
		// after one second.
		Assert.Equal(-0.2f * Time.time, sign.renderer.material.GetTextureOffset("_MainTex").x, 4);
		Assert.Equal(0.5f, water.renderer.material.mainTextureOffset.x, 3);
		Host.Run(1.2f);
		// Past 1 the offset starts again from 0.
		Assert.Equal(0.09f, water.renderer.material.mainTextureOffset.x, 3);
	}

	[Fact]
	public void MoveSampleMovesToAndFroAlongX()
	{
		GameObject mover = null;
		Scene(() =>
		{
			mover = new GameObject("mover");
			mover.transform.position = new Vector3(1, 2, 3);
			mover.AddComponent<MoveSample>();
		});
		Host.Run(0.1f);
		Assert.Equal(new Vector3(1, 2, 3), mover.transform.position);
		Host.Run(0.6f);
		Assert.True(mover.transform.position.x > 2);
		Host.Run(0.5f);
		// About 3 after 1.2 s and back to 1 after 2.2 s: x goes 2 units out and returns, while y
		// stays put.
		Assert.Equal(3, mover.transform.position.x, 2);
		Host.Run(1f);
		Assert.Equal(1, mover.transform.position.x, 2);
		Assert.Equal(2, mover.transform.position.y, 3);
	}

	[Fact]
	public void SampleInfoDrawsItsLabelAndOpensItsLink()
	{
		List<string> log = new List<string>();
		System.Action<LogType, string> onLog = (type, text) => log.Add(text);
		Scene(() => new GameObject("info").AddComponent<SampleInfo>());
		Host.Logged += onLog;
		Host.Step();
		Assert.Contains(Host.Drawn, (r) => r.Kind == "label" && r.Text.StartsWith("iTween can spin"));
		Assert.DoesNotContain("Application.OpenURL http://itween.pixelplacement.com", log);
		// The press is queued, and the link opens only on the Step that follows, as the checks on
		// either side of it bear out.
		Host.PressButton("http://itween.pixelplacement.com");
		Host.Step();
		Assert.Contains("Application.OpenURL http://itween.pixelplacement.com", log);
		// Logged is a static event, so the handler is removed to keep later tests from writing
		// into this list.
		Host.Logged -= onLog;
	}

	[Fact]
	public void CommonSceneSwaysItsCamera()
	{
		Transform camera = null;
		Scene(() =>
		{
			GameObject scene = new GameObject("Scene");
			camera = new GameObject("ViewCamera").transform;
			camera.parent = scene.transform;
			camera.localRotation = Quaternion.Euler(20, 30, 0);
			scene.AddComponent<BOW_CommonScene>();
		});
		// Pitch swings 5 degrees and yaw 4 either side of where they started, at 1.2 degrees a second.
		Host.Run(1f);
		// 16.2 is 15 (20 less 5) plus 1.2 for the first second, and 27.2 is 26 plus 1.2. After 9
		// s, pitch has moved 10.8 degrees: up to 25 and back 0.8 to 24.2. Yaw goes from 26 up to
		// 34 and back 2.8 to 31.2.
		Assert.Equal(16.2f, camera.localEulerAngles.x, 2);
		Assert.Equal(27.2f, camera.localEulerAngles.y, 2);
		Host.Run(8f);
		Assert.Equal(24.2f, camera.localEulerAngles.x, 2);
		Assert.Equal(31.2f, camera.localEulerAngles.y, 2);
	}

	[Fact]
	public void BallCameraFollowsAndLooksAtItsTarget()
	{
		BOW_BallCamera follower = null;
		Transform target = null;
		Scene(() =>
		{
			target = new GameObject(BOW_GameProcess.TargetName).transform;
			target.position = new Vector3(0, 0, 10);
			follower = new GameObject(BOW_GameProcess.CameraName).AddComponent<BOW_BallCamera>();
		});
		Host.Run(1f);
		// The camera stays at the origin for the first second, before SetEnable(true).
		Assert.Equal(Vector3.zero, follower.transform.position);
		follower.SetEnable(true);
		follower.SetHeight(0.5f);
		follower.SetDistance(2);
		Host.Run(5f);
		Assert.Equal(0.5f, follower.transform.position.y, 2);
		// The target's z of 10, less the distance of 2, gives 8.
		Assert.Equal(8, follower.transform.position.z, 2);
		Assert.True(Vector3.Angle(follower.transform.forward, target.position - follower.transform.position) < 0.1f);
	}

	[Fact]
	public void CharacterMenuBothPlayersPickThenTheGameLoads()
	{
		using (Harness game = new Harness())
		{
			BOW_GameProcess.IsSingleMode = false;
			game.Load("BOW_CharacterMenu");
			Transform root = GameObject.Find("Bowling_UI_role").transform;
			root.Find("Jack/Jack").position = new Vector3(-2, 1, 0);
			root.Find("LILI/LILI").position = new Vector3(2, 1, 0);
			// Each player's marker follows that player's highlight.
			game.Key("Right");
			// Player 1's Right moves its marker from Jack (x -2) to LILI (x 2); player 2, index 1,
			// moves the other way.
			Assert.Equal(2, root.Find("Jack2").position.x);
			game.Key("Left", 1);
			Assert.Equal(-2, root.Find("LILI2").position.x);
			// A pick holds until taken back: moves are ignored; the game waits for both.
			game.Key("Enter");
			game.Key("Left");
			Assert.Equal(2, root.Find("Jack2").position.x);
			// Player 1's Back takes back its pick, so the scene stays put after player 2 picks.
			game.Key("Back");
			game.Key("Enter", 1);
			game.Key("Right", 1);
			Assert.Equal(-2, root.Find("LILI2").position.x);
			Assert.Equal("BOW_CharacterMenu", game.Scene);
			game.Key("Enter");
			// Player 1 picked LILI and player 2 Jack, so these values show LILI as 1 and Jack as
			// 0.
			Assert.Equal(1, BOW_GameProcess.Game1P);
			Assert.Equal(0, BOW_GameProcess.Game2P);
			Assert.Equal("BOW_Device2PMenu", game.Scene);

			BOW_GameProcess.IsSingleMode = true;
			game.Load("BOW_CharacterMenu");
			game.Key("Back");
			Assert.Equal("BOW_ModeMenu", game.Scene);
			Assert.Empty(Harness.Problems());
		}
	}

	[Fact]
	public void IntroduceMenuLeadsToTheTutorialOrBack()
	{
		using (Harness game = new Harness())
		{
			game.Load("BOW_IntroduceMenu");
			Assert.True(BOW_GlobalProcess.g_IsTeachMode);
			// Player 2's Back press, sent as a raw input line, also leads back to the main menu.
			game.Send("2P\tBack:Down");
			Assert.Equal("BOW_MainMenu", game.Scene);
			game.Load("BOW_IntroduceMenu");
			game.Key("Enter");
			Assert.Equal("BOW_Hand1PMenu", game.Scene);
			Assert.Empty(Harness.Problems());
		}
	}
}

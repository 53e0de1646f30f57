/*
 * Tests the game's start in two ways. The first runs the full host in a separate process with
 * scripted commands, then checks its printed screen and the database file it saved. The second
 * starts only the services in this process, writes typed values, destroys them, and starts them
 * again on the same folder to read the values back.
 */
using System.IO;
using BrataRen.Framework.Services;
using Xunit;

[Collection("Host")]
public class StartTests
{
	[Fact]
	public void StartShowsTheMenuHidesTheSplashAndQuitSavesTheData()
	{
		string dir = TestWorld.NewDataDir();
		string output = TestWorld.Play("wait 1\nscreen\nquit", dir);

		Assert.Contains("MenuPlayButton", output);
		Assert.DoesNotContain("Splash", output);
		Assert.Contains("camera background=(0.1,0.12,0.2,1)", output);
		Assert.Contains("CanvasCrossPromo", output);
		Assert.True(File.Exists(Path.Combine(dir, "database.json")));
	}

	[Fact]
	public void ValuesSetThroughTheServicesComeBackWithTheirTypesAfterARestart()
	{
		string dir = TestWorld.NewDataDir();
		TestWorld.Services(dir);
		GameServices.GetDB().SetInt("count", 3);
		// 1L << 40 is 1099511627776, which is beyond the int range, so this value only comes back
		// whole if it was stored as a long.
		GameServices.GetDB().SetLong("big", 1L << 40);
		GameServices.GetDB().SetBool("flag", true);
		GameServices.Destroy();

		TestWorld.Services(dir);
		// Reads the raw stored object, so the assertion checks that the value comes back as an int
		// and not as some other numeric type.
		Assert.IsType<int>(GameServices.GetDB()["count", null]);
		Assert.Equal(1L << 40, GameServices.GetDB().GetLong("big", 0));
		Assert.True(GameServices.GetDB().GetBool("flag"));
		GameServices.Destroy();
	}
}

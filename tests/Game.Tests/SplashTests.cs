/*
 * Tests that start the game against the server stub and check which splash screens show before the
 * Main level loads, using the "index:" log lines and the splash objects found in the scene.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SplashTests
{
	/// <summary>
	/// GameObject.Find only returns active objects, so this is true only while that splash is
	/// showing.
	/// </summary>
	static bool Showing(int index) => GameObject.Find("m_splashList" + index) != null;

	[Fact]
	public void ShowsTheSplashesTheServerNamesThenLoadsMain()
	{
		using var run = new GameRun();
		Assert.True(run.RunUntil(() => run.Saw("LoadLevel: Main"), 15));
		Assert.Equal(new[] { "index:0", "index:1" }, run.Lines("index:"));
		Assert.True(run.RunUntil(() => GameObject.Find("GameManager") != null, 1));
	}

	// A trailing comma in the server's list leaves an empty entry, which is skipped.
	[Fact]
	public void SkipsAnEmptyEntryInTheServersList()
	{
		using var run = new GameRun(true, "splash-trailing-comma");
		Assert.True(run.RunUntil(() => run.Saw("LoadLevel: Main"), 15));
		// The empty entry still logs an "index:" line, with nothing after it.
		Assert.Equal(new[] { "index:0", "index:1", "index:" }, run.Lines("index:"));
	}

	[Fact]
	public void FallsBackToSplashZeroWhenTheServerIsDown()
	{
		using var run = new GameRun(serverUp: false);
		// With no server there is no list, so only splash 0 shows and no "index:" line is logged.
		Assert.True(run.RunUntil(() => Showing(0) && !Showing(1), 6));
		Assert.True(run.RunUntil(() => run.Saw("LoadLevel: Main"), 6));
		Assert.Empty(run.Lines("index:"));
	}
}

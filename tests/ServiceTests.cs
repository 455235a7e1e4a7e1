/*
 * Two tests boot the game against the local web service and check what start-up leaves behind: a
 * 32-digit hex hash and a positive user ID in SecurePlayerPrefs, and level lists for every mode.
 * The second boots once with a temporary prefs file, then points GAME_API_URL at a failing path
 * and restarts on that same file.
 */
using System;
using System.IO;
using Xunit;

// The game's web service (its stand-in) as Api and Settings use it at start.
public class ServiceTests : GameTest
{
	[Fact]
	public void ANewUserIsRegisteredAndTheLevelsLoad()
	{
		Boot();
		Run("wait 1");
		Assert.Matches("^[0-9a-f]{32}$", SecurePlayerPrefs.GetString("Game.hash"));
		Assert.True(int.Parse(SecurePlayerPrefs.GetString("Game.userID")) > 0);
		Assert.True(Settings.levelsLoaded);
		foreach (string group in new[] { "E", "M", "H", "I" })
		{
			Assert.True(LevelsManager.levels[1][group].Count >= 3);
			Assert.True(LevelsManager.levels[4][group].Count >= 3);
		}
		Assert.True(LevelsManager.levels[5]["E"].Count >= 1);
		Assert.True(BonusFifteenLevelsManager.levels.Count >= 3);
		Assert.True(MakeFifteenLevelsManager.levels.Count >= 3);
	}

	[Fact]
	public void AFailedLevelsReplyFallsBackToTheCachedCopy()
	{
		string prefs = Path.GetTempFileName();
		Boot(prefs);
		Run("wait 1");
		int easyLevels = LevelsManager.levels[1]["E"].Count;

		// The service answers nothing useful now: every request fails.
		Environment.SetEnvironmentVariable("GAME_API_URL", Service.url + "/gone");
		Restart(prefs);
		Run("wait 1");
		Assert.True(Settings.levelsLoaded);
		// Equality, not just a minimum, shows the restarted game took its levels from what the
		// first launch stored.
		Assert.Equal(easyLevels, LevelsManager.levels[1]["E"].Count);
		Assert.True(BonusFifteenLevelsManager.levels.Count >= 3);
		File.Delete(prefs);
	}
}

/*
 * Two tests drive the game only through host commands. The first checks that Boot's first screen
 * is Home with no gold, and that six seconds later the splash is hidden and the daily reward popup
 * has opened and paid 10 gold. The second walks a table of steps, each a command batch and the
 * scene name expected after a 1.5 second wait. The steps go from Home through the mods, level
 * lists and each game scene, and back through the pause and Home buttons.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start: the host opens Home, the game registers and loads, and every scene opens through its buttons.
public class StartTests : GameTest
{
	[Fact]
	public void ANewPlayerSeesHomeThenTheDailyReward()
	{
		string first = Boot();
		Assert.Equal("Home", SceneManager.GetActiveScene().name);
		Assert.Contains("goldCount: \"0\"", first);
		string home = Run("wait 6\nshow Canvas");
		Assert.Contains("Splash (hidden)", home);
		Assert.Contains("DailyRewardPopup(Clone)", home);
		Assert.Contains("HeadText: \"Daily Reward\"", home);
		Assert.Equal(10, GoldManager.count());
		Assert.Contains("goldCount: \"10\"", home);
	}

	[Fact]
	public void EveryScreenOpensThroughTheGamesOwnButtons()
	{
		Boot();
		Run("wait 4");
		// Rows run in order and each starts in the scene the row before it left, so adding or
		// removing a row moves where the following clicks land.
		string[][] steps = {
			new[] { "click Canvas OpenMods", "Mods" },
			new[] { "click Canvas/CenterGroup/Mods/Mod1 goToLevelList", "Mod1Groups" },
			new[] { "click Canvas/CenterGroup/Groups/Mod1_Easy goToLevelList", "Levels" },
			new[] { "click Canvas/CenterGroup/Mask/Scroll/Content/level_1 loadLevel", "GameLevel" },
			new[] { "click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition", "Home" },
			new[] { "click Canvas PlayEndlessGame", "EndslessGame" },
			new[] { "click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition", "Home" },
			new[] { "click Canvas OpenMods\nclick Canvas/CenterGroup/Mods/Mod4 goToLevelList", "Mod4Groups" },
			new[] { "click Canvas/TopGroup/BackButton PerformTransition", "Mods" },
			new[] { "click Canvas ClickedDailyMod", "DailyGame" },
			new[] { "click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nclick Canvas OpenMods", "Mods" },
			new[] { "click Canvas/CenterGroup/Mods/ClassicMode PlayClassicMode", "ClasicGame" },
			new[] { "click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nclick Canvas OpenMods", "Mods" },
			new[] { "click Canvas/CenterGroup/Mods/MakeFifteenMode PlayMakeFifteenMode", "MakeFifteenLevelsManager" },
			new[] { "click LevelsManager PlayEndlessMode", "MakeFifteen" },
			new[] { "click Canvas/CenterGroup/Buttons/PauseButton OpenPopup\nclick Canvas/SettingsPopup(Clone)/HomeButton PerformTransition\nclick Canvas OpenMods", "Mods" },
			new[] { "click Canvas/CenterGroup/Mods/BonusFifteenMode PlayBonusFifteenMode", "BonusFifteenLevelsManager" },
			new[] { "click LevelsManager PlayEndlessMode", "BonusFifteen" },
		};
		foreach (string[] step in steps)
		{
			string output = Run(step[0] + "\nwait 1.5");
			// Any host output containing "no " fails the step before the scene name is compared.
			Assert.DoesNotContain("no ", output);
			Assert.Equal(step[1], SceneManager.GetActiveScene().name);
		}
	}
}

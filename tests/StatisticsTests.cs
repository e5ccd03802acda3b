/*
 * Builds the statistics page by hand and checks that every counter GameDataManager keeps is shown,
 * saved across a restart, and refreshed on demand. Play time is checked separately through
 * PlayTimeCounter: its saved start value, its rate while isPlaying is set, and the rule that only
 * one counter exists.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StatisticsTests : GameTest {
	/// <summary>
	/// The order of this array is the order of the expected values in the assertions, since Shown
	/// reads labels by these names.
	/// </summary>
	static readonly string[] stats = { "playTime", "demonSlain", "bossSlain", "goldEarned", "goldSpent", "rubyEarned", "rubySpent",
		"stageClear", "stageFail", "craft", "dismantle", "upSuccess", "upFail", "appraise" };

	// The statistics page of the settings window: one label per counter.
	static StatisticsManager Screen() {
		var root = new GameObject("Statistics");
		// The object stays inactive until every label field is wired, so the component's startup
		// code runs with its labels in place.
		root.SetActive(false);
		var screen = root.AddComponent<StatisticsManager>();
		foreach (string s in stats)
			Nodes.Field(screen, "stat_" + s, Nodes.Child<UILabel>(root, s));
		root.SetActive(true);
		return screen;
	}

	static string[] Shown(StatisticsManager screen) {
		return stats.Select(s => screen.transform.Find(s).GetComponent<UILabel>().text).ToArray();
	}

	[Fact]
	public void TheStatisticsScreenShowsPlayTimeAndWhatThePlayerDidAcrossLaunches() {
		TitleScene.BuildManagers();
		GameDataManager gdm = GameDataManager.instance;
		Host.RunSeconds(3725f, 1f);
		gdm.DemonSlain(12);
		gdm.BossSlain(1);
		gdm.StageClear();
		gdm.StageFail();
		gdm.Craft();
		gdm.Dismantle();
		gdm.UpSuccess();
		gdm.UpFail();
		gdm.Appraise();
		gdm.AddGold(1500);
		gdm.UseGold(200);
		gdm.AddRuby(30);
		gdm.UseRuby(10);
		Host.RunSeconds(1f, 1f);
		StatisticsManager screen = Screen();
		Host.Frame(0.5f);
		// 3725 s plus 1 s is 3726 s, which reads 01:02:06; gold is shown with a thousands
		// separator.
		Assert.Equal(new[] { "01:02:06", "12", "1", "1,500", "200", "30", "10", "1", "1", "1", "1", "1", "1", "1" }, Shown(screen));

		// the counters are in the save: the next launch shows them, and a refresh shows new ones
		Host.Reset();
		TitleScene.BuildManagers();
		screen = Screen();
		Host.Frame(0.5f);
		Assert.Equal("01:02:06", Shown(screen)[0]);
		GameDataManager.instance.DemonSlain(3);
		screen.Refresh();
		Assert.Equal("15", Shown(screen)[1]);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PlayTimeCountsOnFromTheSavedTimeAndSlowerInAStage() {
		PlayerPrefs.SetFloat("playtime", 10f);
		TitleScene.BuildManagers();
		PlayTimeCounter counter = PlayTimeCounter.instance;
		Host.RunSeconds(2f);
		Assert.Equal(12f, counter.GetCurrentPlayTime(), 1);
		counter.isPlaying = true;
		Host.RunSeconds(6f);
		// Starting from the saved 10, two idle seconds give 12, but 6 s with isPlaying set add
		// only 5, giving 17.
		Assert.Equal(17f, counter.GetCurrentPlayTime(), 1);

		new GameObject("PlayTimeCounter").AddComponent<PlayTimeCounter>();
		Host.Frame();
		// A second PlayTimeCounter added after the first leaves only one in the scene.
		Assert.Single(Object.FindObjectsOfType<PlayTimeCounter>());
		Assert.Empty(Host.Errors);
	}
}

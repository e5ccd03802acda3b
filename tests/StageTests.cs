/*
 * Drives whole stages through the shared test host, from loading a StageScene to its result panel
 * and the scene it loads next. Each test sets save state through GameDataManager, loads the scene,
 * advances time with Host.RunSeconds or RunUntil, and then checks UI text, saved PlayerPrefs and
 * counters. The stage tests cover a full clear, an opening conversation, a replay with the gold
 * bonus, the hero's death, pausing and abandoning, and the endless fortress. The remaining tests
 * check the boss-death camera on its own and the best-time rules of StageClear.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Job 24: a stage from its start to its result (GameManager, RoomManager, StageData, MonsterSpawner, RadarSystem, EndlessFortress).
public class StageTests : GameTest {
	static GameDataManager Gdm => GameDataManager.instance;

	/// <summary>
	/// The result panel ends with either the menu or the next group active: a first clear shows
	/// next, while a replay or a loss shows menu, so waiting on either covers every outcome.
	/// </summary>
	static bool ResultShown(StageScene s) => s.Find("result/menu").activeSelf || s.Find("result/next").activeSelf;

	[Fact]
	public void AStageIsClearedWaveByWaveAndRoomByRoomThenItsResultLeadsToTheNextStage() {
		TitleScene.BuildManagers();
		// Hard difficulty is forced so enemy hp comes out as 200 rather than the 100 that the
		// endless test's first floor shows.
		DifficultyManager.instance.ForceDifficulty(Difficulty.hard);
		// Progress 1 makes stage 1 the newest stage, so the clear later raises progress to 2 and
		// offers the next stage.
		Gdm.stageProgress = 1;
		var s = new StageScene { hero = "edna" }.Load();
		Assert.Equal(200, s.gm.averageHp);
		Assert.Equal(Character.Edna, s.Hero.character);
		Assert.True(s.Find("ednaControl").activeSelf);
		Assert.False(s.Find("alasterControl").activeSelf);
		Assert.True(s.Find("fixedDpad").activeSelf);
		Assert.Equal("Wave 1/2", s.Text("wave"));

		Host.RunSeconds(2);
		EnemyHealth[] wave = StageScene.Enemies();
		// The two enemies of wave 1 are expected at spawn points 0 and 1, in that order.
		Assert.Equal(new[] { 1, 2 }.Select(n => s.spawner.spawnPos[n - 1].position), wave.Select(e => e.transform.position));
		Assert.All(wave, e => Assert.Equal(200, e.GetComponent<EnemyStatus>().hp));
		s.HitAll(1000);
		// The damage HUD spells the last hit out of digit sprites, so their names joined in order
		// must read "1000".
		Assert.Equal("1000", string.Concat(s.ui.Find("bars").GetComponentInChildren<DamageHUD>().digit.Select(d => d.sprite2D?.name)));
		Assert.Equal("Wave 2/2", s.Text("wave"));
		Host.RunSeconds(2);
		s.HitAll(1000);
		// Clearing the last wave of room 0 opens its portal, adds exactly one portal icon to the
		// radar and empties the wave label.
		Assert.True(s.data.roomData[0].portal.activeSelf);
		Assert.Single(s.ui.Find("radar").GetComponentsInChildren<RadarIcon>(), i => i.name.StartsWith("portal"));
		Assert.Equal("", s.Text("wave"));

		s.gm.GoToNextRoom();
		Host.RunSeconds(2);
		Assert.Equal(1, s.room.currentRoom);
		Assert.Equal(s.data.roomData[1].playerSpawn.position, s.Hero.transform.position);
		Assert.False(s.data.roomData[0].room.activeSelf);
		Assert.Equal("Wave 1/1", s.Text("wave"));
		// Three waves of two enemies each give the six demons slain that are checked below.
		Assert.Equal(2, StageScene.Enemies().Length);
		s.HitAll(1000);
		Assert.True(s.gm.win);
		Assert.True(Host.RunUntil(() => ResultShown(s)));

		Assert.Equal(2, Gdm.stageProgress);
		// Only the hard best time is set, and it is shown as whole seconds in mm:ss form; the
		// normal time stays 0.
		Assert.Equal(System.TimeSpan.FromSeconds((int)Gdm.GetHardBestTime(1)).ToString(@"mm\:ss"), s.Text("result/time/val"));
		Assert.Equal(0, Gdm.GetNormalBestTime(1));
		Assert.Equal(6, Gdm.stat_demonSlain);
		Assert.Equal(1, Gdm.stat_stageClear);
		Assert.Equal("6", s.Text("result/kill/val"));
		Assert.Equal(Gdm.gold.ToString(), s.Text("result/gold/val"));
		Assert.True(s.Find("result/win").activeSelf);
		Assert.False(s.Find("result/lose").activeSelf);
		Assert.False(s.Find("result/menu").activeSelf);
		// The save is written as JSON under "gamedata", so the raised progress is already stored
		// when the result appears.
		Assert.Contains("\"stageProgress\":2", PlayerPrefs.GetString("gamedata"));

		s.gm.GoToNextStage();
		Host.RunSeconds(1.5f);
		// Going to the next stage passes through the "load" scene, with "1-2" left in loadLevel as
		// the target.
		Assert.Equal("1-2", PlayerPrefs.GetString("loadLevel"));
		Assert.Equal("load", SceneManager.GetActiveScene().name);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheOpeningConversationHoldsTheStageTillItEndsThenTheWavesComeWithTheirOwnTalk() {
		TitleScene.BuildManagers();
		DialogueScene.Write("alaster/1-1/0", DialogueScene.Line(DialogueScene.Edna, "Demons ahead."));
		DialogueScene.Write("alaster/1-1/1", DialogueScene.Line(DialogueScene.Edna, "Here they come!"));
		// One wave is asked for, and the conversation's two lines are written under the hero,
		// stage and part keys before the scene loads.
		var s = new StageScene { conversation = true, waves = new[] { 1 } }.Load();
		Host.RunSeconds(3);
		Assert.Equal(GAME_STATE.HOLD, s.gm.state);
		Assert.Equal("Demons ahead.", DialogueScene.UI.line.text);
		Assert.Empty(StageScene.Enemies());

		// The first click brings the second line together with the wave, but the state stays HOLD
		// until the last line is clicked away.
		DialogueScene.Click(3);
		Assert.Equal("Here they come!", DialogueScene.UI.line.text);
		Assert.Equal(GAME_STATE.HOLD, s.gm.state);
		Assert.Equal(2, StageScene.Enemies().Length);
		DialogueScene.Click(1);
		Assert.Equal(GAME_STATE.PLAYING, s.gm.state);
		Assert.False(GameDataManager.instance.conversation.IsConversationRunning());
		s.HitAll(1000);
		Assert.True(Host.RunUntil(() => ResultShown(s)));
		Assert.InRange(Gdm.GetNormalBestTime(1), 0.1f, 1.5f);	// the talk's hold is no play time
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AReplayOffersRetryAndTheAdBonusAddsHalfTheGoldAgain() {
		TitleScene.BuildManagers();
		// With progress at 5, stage 1 is a replay, so the result offers the menu with double gold
		// instead of the next stage.
		Gdm.stageProgress = 5;
		PlayerPrefs.SetInt("premium", 1);
		TimedBuff.instance.ExpBought();
		var s = new StageScene { waves = new[] { 1 }, perWave = 1 }.Load();
		Assert.Equal(new[] { "buff_vip", "buff_exp" }, s.ui.Find("buffs/table").GetComponentsInChildren<UISprite>().Select(i => i.spriteName));
		Host.RunSeconds(2);
		s.HitAll(1000);
		Assert.True(Host.RunUntil(() => ResultShown(s)));
		Assert.Equal("400", s.Text("result/exp/val"));
		int gold = Gdm.gold;
		Assert.InRange(gold, 8, 12);
		Assert.True(s.Find("result/menu/double").activeSelf);
		Assert.False(s.Find("result/next").activeSelf);
		Assert.True(s.Find("result/bonus").activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("adBoxReady"));

		// The bonus adds gold / 2 with integer division, so 11 gold becomes 11 + 5 = 16, which
		// equals 11 * 3 / 2; the label uses the "0,0" format.
		s.gm.BonusGold();
		Host.RunSeconds(1.5f);
		Assert.False(s.Find("result/bonus").activeSelf);
		Assert.Equal(gold + gold / 2, Gdm.gold);
		Assert.Equal((gold * 3 / 2).ToString("0,0"), s.Text("result/gold/val"));

		s.gm.DoubleGold();
		Host.RunSeconds(1.5f);
		// DoubleGold is expected to reload the same stage, "1-1".
		Assert.Equal("1-1", PlayerPrefs.GetString("loadLevel"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheHerosDeathFailsTheStageAndCountsIt() {
		GameObject imp = StageScene.Enemy();
		imp.GetComponent<EnemyAI_Basic>().shakeOnHit = true;
		var s = new StageScene { stats = StageScene.Stats(1, 1000, 100, 0, 20, 10), enemy = imp }.Load();
		// With block at 0, the hero cannot guard, so the enemy's attack takes hp down to 0 of 300.
		s.Hero.block = 0;
		Host.RunSeconds(3);
		EnemyHealth enemy = StageScene.Enemies()[0];
		Assert.Contains("attack", enemy.GetComponent<Animator>().triggerLog);
		enemy.SendMessage("Attack");
		Assert.Equal((0.3f, 0.5f), (CamShaker.instance.shake, CamShaker.instance.shakeAmount));	// the hit's shake: 0.3 s at 0.5
		Assert.Equal("0/300", s.Text("hp/value"));
		Assert.True(s.gm.lose);
		StageScene.Button("Btn_GU").Press();
		// After the loss, the guard button no longer triggers the guard animation.
		Assert.DoesNotContain("guard", s.Anim.triggerLog);
		Assert.True(Host.RunUntil(() => ResultShown(s)));
		Assert.True(s.Find("result/lose").activeSelf);
		Assert.False(s.Find("result/win").activeSelf);
		Assert.Equal(1, Gdm.stat_stageFail);
		Assert.Equal(0, Gdm.stat_stageClear);
		s.gm.Pause();
		// Pausing after the stage has ended opens no menu and leaves the time scale at the 1.2
		// used during play.
		Assert.False(s.Find("pauseMenu").activeSelf);
		Assert.Equal(1.2f, Time.timeScale);
		s.gm.GoToMapSelect();
		Host.RunSeconds(1.5f);
		Assert.Equal(1, PlayerPrefs.GetInt("stageId"));
		Assert.Equal("menu", PlayerPrefs.GetString("loadLevel"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABossDeathTakesTheCameraToTheBossInTheGivenTimeThenBackToTheHero() {
		var s = new StageScene().Load();
		Transform boss = new GameObject("boss").transform;
		boss.position = s.Hero.transform.position + new Vector3(20f, 0f, 0f);
		// With a duration of 1 s, the camera is expected on the boss after one second and back on
		// the hero after a second one.
		CombatCamera.instance.BossDead(s.Hero.transform, boss, false, 1f);
		Host.RunSeconds(1f);
		Assert.Equal(boss.position, Camera.main.transform.position);
		Host.RunSeconds(1f);
		Assert.Equal(s.Hero.transform.position, Camera.main.transform.position);
	}

	[Fact]
	public void PauseStopsTimeAndAbandonPressedTwiceFailsTheStage() {
		var s = new StageScene().Load();
		s.gm.Pause();
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(GAME_STATE.HOLD, s.gm.state);
		Host.RunSeconds(3);
		// While paused, time scale is 0 and no wave spawns, even after 3 s of host time.
		Assert.Empty(StageScene.Enemies());
		s.gm.Resume();
		Assert.Equal(1.2f, Time.timeScale);
		Assert.Equal(GAME_STATE.PLAYING, s.gm.state);
		Assert.False(s.Find("pauseMenu").activeSelf);

		s.gm.Pause();
		s.gm.Abandon();
		// The first Abandon only swaps the exit label for its confirmation; the fail is counted on
		// the second press, and only once.
		Assert.True(s.Find("pauseMenu/BtnExit/confirm").activeSelf);
		Assert.False(s.Find("pauseMenu/BtnExit/Label").activeSelf);
		Assert.Equal(0, Gdm.stat_stageFail);
		s.gm.Abandon();
		Assert.Equal(1, Gdm.stat_stageFail);
		Assert.Equal(1.2f, Time.timeScale);
		Assert.True(Host.RunUntil(() => ResultShown(s)));
		Assert.True(s.Find("result/lose").activeSelf);
		Assert.Equal(1, Gdm.stat_stageFail);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheEndlessFortressSpawnsRandomFloorsWithTheirOwnStatsAndItsResultReturnsToTheMenu() {
		var s = new StageScene { endless = true, waves = new[] { 1, 1, 1 } }.Load();
		Host.RunSeconds(1);
		EnemyHealth[] floor = StageScene.Enemies();
		// An endless floor picks between 1 and 6 enemies, each on its own spawn point, all with
		// 100 hp.
		Assert.InRange(floor.Length, 1, 6);
		Assert.Equal(floor.Length, floor.Select(e => e.transform.position).Distinct().Count());
		Assert.All(floor, e => Assert.Contains(e.transform.position, s.spawner.spawnPos.Select(p => p.position)));
		Assert.All(floor, e => Assert.Equal(100, e.GetComponent<EnemyStatus>().hp));

		s.HitAll(1000);
		Host.RunSeconds(3);
		// Clearing the first floor moves to room 1, where average hp rises to 200.
		Assert.Equal(1, s.room.currentRoom);
		Assert.Equal(200, s.gm.averageHp);
		Assert.All(StageScene.Enemies(), e => Assert.Equal(200, e.GetComponent<EnemyStatus>().hp));
		Assert.NotEmpty(StageScene.Enemies());

		s.gm.Pause();
		s.gm.Abandon();
		s.gm.Abandon();
		Assert.True(Host.RunUntil(() => ResultShown(s)));
		Assert.True(s.Find("result/menu").activeSelf);
		s.gm.GoToMapSelect();
		Host.RunSeconds(1.5f);
		Assert.Equal("menu", PlayerPrefs.GetString("loadLevel"));
		Assert.Equal("load", SceneManager.GetActiveScene().name);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AClearKeepsTheBestTimeAndLeavesTutorialsAndBossRushProgressAlone() {
		TitleScene.BuildManagers();
		Host.Frame();
		// Clearing stage 1 again with 70 keeps the lower best of 50.
		Gdm.StageClear(1, Difficulty.normal, 50, false, false);
		Gdm.StageClear(1, Difficulty.normal, 70, false, false);
		// A clear with the fourth argument set records no normal best time.
		Gdm.StageClear(2, Difficulty.normal, 30, true, false);
		// A clear with the fifth argument set still records its abyss time but leaves
		// stageProgress at 2.
		Gdm.StageClear(2, Difficulty.abyss, 40, false, true);
		Assert.Equal(50, Gdm.GetNormalBestTime(1));
		Assert.Equal(0, Gdm.GetNormalBestTime(2));
		Assert.Equal(40, Gdm.GetAbyssBestTime(2));
		Assert.Equal(2, Gdm.stageProgress);
		Assert.Contains("\"clearTime_normal\":50", PlayerPrefs.GetString("gamedata"));
	}
}

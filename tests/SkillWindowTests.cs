/*
 * Checks the labels the skill window builds from a hero's saved PlayerAttributes and the spending
 * of mastery points, with the data saved before the first Host.Frame so the menu reads it on
 * start. The first test trains passives until the points run out, then pays to reset them; the
 * second rebuilds the menu for each hero and level to check the point count and the level 15 lock.
 */
using UnityEngine;
using Xunit;

// Job 6: the skill window (MenuSkill slots) and passive mastery training (PlayerMastery).
public class SkillWindowTests : GameTest {
	[Fact]
	public void SkillSlotsShowTheDatabaseAndTrainingSpendsMasteryPointsTillThePaidReset() {
		var p = MenuScene.Build();
		p.gdm.tutorialProgress = 9;
		p.gdm.ruby = 30;
		PlayerAttributes a = p.gdm.LoadAlasterData();
		a.level = 16;
		a.skillA_lv = 2;
		a.skillA_exp = 3;
		a.skillB_lv = 7;
		a.skillC_lv = 1;
		a.passiveA = a.passiveB = a.passiveC = a.passiveD = 1;
		a.SaveAll();
		Host.Frame();
		MainMenu m = p.menu;
		m.ToggleSkillWindow();
		// Skill A at 2 of 7 with 3 of 10 EXP; Rend at level 7 shows MAX and hides its EXP, and
		// Break is locked to level 20.
		Assert.Equal(("2 / 7", "EXP : 3/10", "160%", "1.5s", "5.5s"), Slot(p, MenuSkillList.Als_Counter));
		Assert.Equal(("MAX", "280%", "5.0s"), (Slot(p, MenuSkillList.Als_Rend).level, Slot(p, MenuSkillList.Als_Rend).a, Slot(p, MenuSkillList.Als_Rend).cd));
		Assert.False(p.skills[MenuSkillList.Als_Rend].exp.gameObject.activeSelf);
		Assert.Equal(("[FF0000]Lv20[-]", "[FF0000][Learned at Lv20][-]"), (Slot(p, MenuSkillList.Als_Break).level, Slot(p, MenuSkillList.Als_Break).exp));
		UILabel points = m.mastery_alaster.transform.Find("MP/Label").GetComponent<UILabel>();
		// Level 16 with every passive at 1 shows 4 points.
		Assert.Equal("4", points.text);
		Assert.Equal(("1 / 20", "10.00%", "2.00%"), (Slot(p, MenuSkillList.Als_A).level, Slot(p, MenuSkillList.Als_A).a, Slot(p, MenuSkillList.Als_A).b));

		MenuSkill passiveA = p.skills[MenuSkillList.Als_A];
		// Each training costs one point and is saved at once; three D trainings spend the last 3,
		// and a fifth try plays trainFail and changes nothing.
		passiveA.UpgradeAlsA();
		Assert.Equal("3", points.text);
		Assert.Equal(("2 / 20", "10.50%"), (passiveA.level.text, passiveA.currentA.text));
		Assert.Equal(2, p.gdm.LoadAlasterData().passiveA);
		for (int i = 0; i < 3; i++)
			p.skills[MenuSkillList.Als_D].UpgradeAlsD();
		Assert.Equal("0", points.text);
		Assert.False(m.mastery_alaster.notif[0].activeSelf);
		passiveA.UpgradeAlsA();
		Assert.Equal("2 / 20", passiveA.level.text);
		AudioSource audio = m.mastery_alaster.GetComponent<AudioSource>();
		Assert.Equal(new[] { "trainSuccess", "trainSuccess", "trainSuccess", "trainSuccess", "trainFail" }, audio.played.ConvertAll(c => c.name));

		m.OpenResetSkillWindow();
		// The reset costs 20 ruby, 30 to 10, sets each passive to 1 and restores 4 points; with 10
		// ruby a second reset keeps the window open.
		Assert.Equal("You need [ff0055]20 Ruby[-] to reset\nmastery points. Proceed?", m.resetSkillWindow.GetComponentInChildren<UILabel>().text);
		m.ConfirmResetSkill();
		Assert.False(m.resetSkillWindow.activeSelf);
		Assert.Equal(10, p.gdm.ruby);
		Assert.Equal("4", points.text);
		Assert.Equal(("1 / 20", "1 / 20"), (passiveA.level.text, p.skills[MenuSkillList.Als_D].level.text));
		a = p.gdm.LoadAlasterData();
		Assert.Equal((1, 1, 1, 1), (a.passiveA, a.passiveB, a.passiveC, a.passiveD));
		m.OpenResetSkillWindow();
		m.ConfirmResetSkill();
		Assert.True(m.resetSkillWindow.activeSelf);
		Assert.Equal(10, p.gdm.ruby);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MasteryPointsFollowTheHerosLevelUpToEighty() {
		// Each case starts from a reset Host and empty PlayerPrefs; "id" selects the lock text
		// checked below. Levels 14, 15, 39, 41 show 0, 1, 73, 76.
		foreach ((string hero, int level, string points) in new[] { ("edna", 14, "0"), ("louisa", 15, "1"), ("soul", 39, "73"), ("edna", 41, "76") }) {
			Host.Reset();
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetString("lang", "id");
			var p = MenuScene.Build(hero);
			PlayerAttributes a = hero == "edna" ? p.gdm.LoadEdnaData() : hero == "louisa" ? p.gdm.LoadLouisaData() : p.gdm.LoadSoulData();
			a.level = level;
			a.passiveA = a.passiveB = a.passiveC = a.passiveD = level < 15 ? 0 : 1;
			a.SaveAll();
			Host.Frame();
			PlayerMastery mastery = p.menu.charRef.character == Character.Edna ? p.menu.mastery_edna : p.menu.charRef.character == Character.Louisa ? p.menu.mastery_louisa : p.menu.mastery_soul;
			Assert.Equal(points, mastery.transform.Find("MP/Label").GetComponent<UILabel>().text);
			MenuSkill first = mastery.transform.Find("skillA").GetComponent<MenuSkill>();
			Assert.Equal(level < 15 ? "[FF0000][Terbuka Lv15][-]" : "", first.exp.text);
			Assert.Equal(level >= 15, first.trainButton.activeSelf);
			Assert.Empty(Host.Errors);
		}
	}

	static (string level, string exp, string a, string b, string cd) Slot(MenuScene.Parts p, MenuSkillList s) {
		MenuSkill slot = p.skills[s];
		return (slot.level.text, slot.exp.text, slot.currentA.text, slot.currentB.text, slot.currentCd.text);
	}
}

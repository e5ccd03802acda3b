/*
 * Opens the hero's status window from a menu built by MenuScene and checks how it previews,
 * confirms, cancels and resets stat points. Points spent with the Add methods only change the
 * preview, which is marked green, until Confirm saves them into the hero's PlayerAttributes
 * through GameDataManager. A reset costs ruby and gives all points back, or with too little ruby
 * it shows the no-money notice instead.
 */
using UnityEngine;
using Xunit;

// Job 5: the status window (PlayerStatusWindow) of the selected hero.
public class StatusWindowTests : GameTest {
	[Fact]
	public void StatusWindowShowsTheHeroAndSavesTheAllocatedPoints() {
		var p = MenuScene.Build();
		p.gdm.tutorialProgress = 9;
		p.gdm.ruby = 30;
		PlayerAttributes a = p.gdm.LoadAlasterData();
		a.level = 5;
		a.exp = 150;
		a.Str = 1;
		a.damage = 12;
		a.weapon = MenuScene.Gear("a01swordc", 0, Options.STR, 3);
		a.SaveAll();
		Host.Frame();
		MainMenu m = p.menu;
		PlayerStatusWindow w = m.statusWindow;
		m.ToggleStatusWindow();
		Assert.Equal("Lv 5", Text(w, "Main/level"));
		Assert.Equal("150/500", Text(w, "Main/level/exp/expLabel"));
		// Exp 150 of the 500 needed at level 5 fills the slider to 0.3.
		Assert.Equal(0.3f, w.transform.Find("Main/level/exp").GetComponent<UISlider>().value, 3);
		Assert.Equal("SP : 11", Text(w, "Main/SP"));
		Assert.Equal("9", Text(w, "Main/str/val"));
		Assert.Equal("12[00ff00](+26)[-]", Text(w, "Details/Damage/val"));
		Assert.Equal("5[00ff00](+3)[-]", Text(w, "Details/Defense/val"));

		w.AddSTR();
		w.AddSTR();
		Assert.Equal("[00ff00]11", Text(w, "Main/str/val"));
		// Each STR point in the preview adds 2 damage for this hero: 12 becomes 16 after two
		// points, and the gear bonus stays +26.
		Assert.Equal("[00ff00]16[00ff00](+26)[-]", Text(w, "Details/Damage/val"));
		Assert.Equal("SP : 9", Text(w, "Main/SP"));
		Assert.True(w.transform.Find("Main/btnConfirm").gameObject.activeSelf);
		w.Cancel();
		Assert.Equal("9", Text(w, "Main/str/val"));
		Assert.Equal("SP : 11", Text(w, "Main/SP"));
		w.AddVIT();
		// One VIT point raises max hp in the preview from 100 to 120.
		Assert.Equal("[00ff00]120", Text(w, "Details/MaxHP/val"));
		w.Confirm();
		a = p.gdm.LoadAlasterData();
		Assert.Equal((1, 1, 120f, 12f), (a.Str, a.Vit, a.hp, a.damage));
		Assert.Equal("SP : 10", Text(w, "Main/SP"));
		Assert.Equal("12[00ff00](+26)[-]", Text(w, "Details/Damage/val"));

		m.OpenResetStatWindow();
		Assert.Equal("You need [ff0055]10 Ruby[-] to reset\nstatus attributes. Proceed?", m.resetStatWindow.GetComponentInChildren<UILabel>().text);
		m.ConfirmResetStat();
		Assert.False(m.resetStatWindow.activeSelf);
		Assert.Equal(20, p.gdm.ruby);
		a = p.gdm.LoadAlasterData();
		Assert.Equal((0, 0, 100f, 10f), (a.Str, a.Vit, a.hp, a.damage));
		// The reset takes 10 ruby (30 to 20) and returns the one STR and one VIT point, so SP goes
		// from 10 to 12.
		Assert.Equal("SP : 12", Text(w, "Main/SP"));
		Assert.True(w.SpRemains[0].activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PreviewFollowsTheHerosAttributesAndSpendsNoMorePointsThanLeft() {
		var p = MenuScene.Build("edna");
		p.gdm.tutorialProgress = 9;
		p.gdm.ruby = 5;
		PlayerPrefs.SetInt("costume_edna_2", 1);
		PlayerAttributes e = p.gdm.LoadEdnaData();
		e.level = 15;
		e.Int = 40;
		e.passiveA = 1;
		e.weapon = MenuScene.Gear("e01staffc", 0, Options.INT, 2);
		e.SaveAll();
		Host.Frame();
		MainMenu m = p.menu;
		PlayerStatusWindow w = m.statusWindow;
		m.ToggleStatusWindow();
		Assert.Equal("SP : 2", Text(w, "Main/SP"));
		Assert.Equal("57", Text(w, "Main/int/val"));
		Assert.Equal("10[00ff00](+30)[-]", Text(w, "Details/Damage/val"));
		Assert.Equal("50[00ff00](+180)[-]", Text(w, "Details/MaxMP/val"));
		Assert.Equal("100[00ff00](+300)[-]", Text(w, "Details/MaxHP/val"));
		Assert.Equal("5.00%[00ff00](+5.00%)[-]", Text(w, "Details/Critical/val"));

		w.AddINT();
		Assert.Equal("[00ff00]12[00ff00](+30)[-]", Text(w, "Details/Damage/val"));
		w.AddSTR();
		// For this hero, STR does not change the damage preview, while INT raised it from 10 to
		// 12.
		Assert.Equal("[00ff00]12[00ff00](+30)[-]", Text(w, "Details/Damage/val"));
		w.AddVIT();
		Assert.Equal("15", Text(w, "Main/vit/val"));
		// INT and STR used up the 2 points, so the VIT press finds none left and SP stays at 0.
		Assert.Equal("SP : 0", Text(w, "Main/SP"));

		p.defButton.SendMessage("OnHover", true);
		Assert.True(w.defTooltip.activeSelf);
		Assert.EndsWith("damage reduction against enemy Lv25", w.defLabel.text);
		p.defButton.SendMessage("OnHover", false);
		Assert.False(w.defTooltip.activeSelf);
		m.OpenResetStatWindow();
		m.ConfirmResetStat();
		Assert.True(m.resetStatWindow.activeSelf);
		// With 5 ruby against a cost of 10, the reset window stays open, the no-money notice fires
		// "go", and INT stays at 40.
		Assert.Equal(new[] { "go" }, m.noMoneyNotif.triggerLog);
		Assert.Equal(40, p.gdm.LoadEdnaData().Int);
		Assert.Empty(Host.Errors);
	}

	static string Text(Component c, string path) {
		return c.transform.Find(path).GetComponent<UILabel>().text;
	}
}

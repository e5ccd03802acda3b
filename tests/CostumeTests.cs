/*
 * Checks the costume viewer and the hero model's gear in the built menu scene. The first test
 * walks Alaster's costume list, buys one with ruby, fails to buy a dearer one, selects the bought
 * one and toggles hiding. The second starts from saved prefs and a weapon to check what the model
 * wears, then opens the viewer for another hero.
 */
using UnityEngine;
using Xunit;

// Job 7: the costume viewer (CostumeSelector) and the hero model's gear (GearChanger, GearChangeManager).
public class CostumeTests : GameTest {
	[Fact]
	public void ALockedCostumeIsBoughtWithRubySelectedAndHidden() {
		var p = MenuScene.Build();
		// With 100 ruby, the 75 costume leaves 25, which is too little for the next one at 100.
		p.gdm.ruby = 100;
		// Set before the first frame, so the menu reads it when it wakes.
		p.gdm.tutorialProgress = 9;
		Host.Frame();
		MainMenu m = p.menu;
		CostumeSelector viewer = m.costumeViewer;
		GearChanger model = m.charRef.GetComponent<GearChanger>();
		m.OpenCostumeViewer();
		Assert.False(m.defaultBtnSet.activeSelf);
		Assert.Equal("No Costume", viewer.cosuName.text);
		Assert.True(viewer.unlocked.activeSelf);

		viewer.Next();
		Assert.Equal("Rudolph Alaster ([00ff00]+400HP[-]/[00aaff]+250MP[-])", viewer.cosuName.text);
		// Next only previews: the model wears costume 1's body while it is still locked.
		Assert.Equal(p.gear.alasterCostume[1].mesh_body, model.body.sharedMesh);
		Assert.True(viewer.locked.activeSelf);
		Assert.Equal("75", viewer.priceRuby.text);
		viewer.BuyWithRuby();
		Assert.Equal(25, p.gdm.ruby);
		Assert.Equal(1, PlayerPrefs.GetInt("costume_alaster_1"));
		Assert.True(viewer.unlocked.activeSelf);
		viewer.Next();
		Assert.Equal("100", viewer.priceRuby.text);
		Assert.True(model.alasterCape.activeSelf);
		// The purchase fails: ruby stays at 25, no pref is written, and the no-money notice's
		// animator gets one go trigger.
		viewer.BuyWithRuby();
		Assert.Equal(25, p.gdm.ruby);
		Assert.False(PlayerPrefs.HasKey("costume_alaster_2"));
		Assert.Equal(new[] { "go" }, m.noMoneyNotif.triggerLog);

		viewer.Previous();
		// Select returns to costume 1, stores it under costume_alaster and closes the viewer; the
		// cape shown by costume 2's preview goes away.
		viewer.Select();
		Assert.Equal(1, PlayerPrefs.GetInt("costume_alaster"));
		Assert.False(viewer.gameObject.activeSelf);
		Assert.True(m.defaultBtnSet.activeSelf);
		Assert.Equal(p.gear.alasterCostume[1].mesh_hair, model.hair.sharedMesh);
		Assert.False(model.alasterCape.activeSelf);
		// Hiding swaps to costume 0's meshes without clearing the selection, so showing again
		// restores costume 1.
		m.ToggleHideCostume();
		Assert.Equal(1, PlayerPrefs.GetInt("hideCostume"));
		Assert.Equal(p.gear.alasterCostume[0].mesh_hair, model.hair.sharedMesh);
		m.ToggleHideCostume();
		Assert.Equal(0, PlayerPrefs.GetInt("hideCostume"));
		Assert.Equal(p.gear.alasterCostume[1].mesh_hair, model.hair.sharedMesh);
		m.ToggleStatusWindow();
		// Base max HP 100, with costume 1's +400 shown as a green bonus.
		Assert.Equal("100[00ff00](+400)[-]", m.statusWindow.transform.Find("Details/MaxHP/val").GetComponent<UILabel>().text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheModelWearsTheSavedCostumeAndWeaponUnlessCostumesAreHidden() {
		// Both prefs are written before the scene is built, so the menu reads them when it first
		// wakes.
		PlayerPrefs.SetInt("costume_alaster", 2);
		PlayerPrefs.SetInt("hideCostume", 1);
		var p = MenuScene.Build();
		PlayerAttributes a = p.gdm.LoadAlasterData();
		// The weapon is saved before the first frame; the test expects it to light aura5 but not
		// aura10 on both holders.
		a.weapon = MenuScene.Gear("a01swordr", 7, Options.None, 0);
		a.SaveAll();
		Host.Frame();
		MainMenu m = p.menu;
		GearChanger model = m.charRef.GetComponent<GearChanger>();
		Assert.True(m.hideCosu.value);
		Assert.Equal(p.gear.alasterCostume[0].mesh_body, model.body.sharedMesh);
		// Unhiding puts on the saved costume 2 with its cape and enables the DynamicBone.
		m.ToggleHideCostume();
		Assert.Equal(p.gear.alasterCostume[2].mesh_body, model.body.sharedMesh);
		Assert.True(model.alasterCape.activeSelf);
		Assert.True(model.GetComponent<DynamicBone>().enabled);
		foreach (Transform hand in new[] { model.swordHolder, model.shieldHolder }) {
			Transform weapon = hand.GetChild(0);
			Assert.True(weapon.Find("aura5").gameObject.activeSelf);
			Assert.False(weapon.Find("aura10").gameObject.activeSelf);
		}

		Host.Reset();
		p = MenuScene.Build("soul");
		p.gdm.ruby = 200;
		Host.Frame();
		p.menu.OpenCostumeViewer();
		// Previous from No Costume reaches Casual Wear Zerav, and Next from it returns to No
		// Costume, so the list wraps at that end.
		p.menu.costumeViewer.Previous();
		Assert.Equal("Casual Wear Zerav ([00ff00]+500HP[-]/[00aaff]+200MP[-]/[ff5500]+10% All Res[-])", p.menu.costumeViewer.cosuName.text);
		Assert.Equal("120", p.menu.costumeViewer.priceRuby.text);
		p.menu.costumeViewer.Next();
		Assert.Equal("No Costume", p.menu.costumeViewer.cosuName.text);
		Assert.Empty(Host.Errors);
	}
}

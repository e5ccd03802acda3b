/*
 * Saves one hero's attributes and checks that they land under that hero's PlayerPrefs key alone,
 * and that loading reads them back while an unsaved hero keeps its starting values.
 */
using UnityEngine;
using Xunit;

public class PlayerAttributesTests : GameTest {
	[Fact]
	public void SaveAllKeepsAHerosDataUnderItsOwnKeyAndGetDataReadsOnlyThat() {
		TitleScene.BuildManagers();
		GameDataManager gdm = GameDataManager.instance;
		PlayerAttributes louisa = gdm.LoadLouisaData();
		louisa.level = 7;
		louisa.Str = 3;
		louisa.damage = 42f;
		louisa.SaveAll();
		Assert.Contains("\"level\":7,", PlayerPrefs.GetString("louisa_attributes"));
		Assert.False(PlayerPrefs.HasKey("alaster_attributes"));

		PlayerAttributes alaster = gdm.LoadAlasterData();
		Assert.Equal((Character.Alaster, 1, 1, 10f), (alaster.character, alaster.level, alaster.GetSTR(), alaster.damage));
		louisa = gdm.LoadLouisaData();
		// GetSTR reads 10 here, not the 3 written to Str, while the fresh Alaster reads 1.
		Assert.Equal((Character.Louisa, 7, 10, 42f), (louisa.character, louisa.level, louisa.GetSTR(), louisa.damage));
		Assert.Equal("aweapon", louisa.GetWeapon().id);
	}
}

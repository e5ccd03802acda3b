using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests : GameTest {
	[Fact]
	public void DisclaimerMarksItSeenAndAClickGoesToTheMenu() {
		var disclaimer = new GameObject("Disclaimer").AddComponent<DisclaimerScene>();
		Host.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("disclaimerSeen"));
		Assert.Equal(1, PlayerPrefs.GetInt("fromStart"));

		disclaimer.SendMessage("OnClick");
		Host.Frame();
		Assert.Equal("menu", SceneManager.GetActiveScene().name);
		Assert.Empty(Host.Errors);
	}
}

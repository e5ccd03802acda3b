/*
 * Builds the shop parts of RewardScene and pays for products through StoreStandIn: a click on an
 * IAPButton records the product id in StoreStandIn.attempts, and the tests check that nothing is
 * given until CompletePurchaseForTest answers for that id. Shop and StarterOffer clear the
 * recorded requests before each build and run a frame so the IAPManager and buttons start. Results
 * are read from GameDataManager, PlayerPrefs, the inventory and labels, and the booster tests load
 * a StageScene to see what a stage reads.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Jobs 14-15: the store (IAPManager, IAPButton) through the billing stand-in, the starter offer (OneTimeOffer), and the EXP
// and loot boosters (TimedBuff) started by an ad (AdManager) or bought, as the menu shows them and a stage reads them.
public class ShopTests : GameTest {
	static GameDataManager Gdm => GameDataManager.instance;

	static RewardScene Shop() {
		// attempts is static, so requests from an earlier build are cleared here.
		StoreStandIn.attempts.Clear();
		var s = RewardScene.Build();
		Host.Frame();
		return s;
	}

	[Fact]
	public void APurchaseAnsweredUnpaidChangesNothingAndAPaidAnswerGivesTheRubiesOrPremium() {
		var s = Shop();
		s.p.orbit.GoToShop();
		s.m.ToggleRubyShop();
		Host.Frame();
		IAPButton ruby = s.buttons[IAP_Products.ruby1], premium = s.buttons[IAP_Products.premium];
		Assert.Equal("USD 0.99", s.Text(ruby));
		// SendMessage calls OnClick on the button's components, as a click does.
		ruby.SendMessage("OnClick");
		Assert.Equal(new[] { "ruby1" }, StoreStandIn.attempts);
		Assert.Equal(0, Gdm.ruby);
		// The paid answer adds the 9 rubies set for ruby1 in RewardScene.Build; the save reaches
		// "gamedata" within 1.1 seconds.
		StoreStandIn.CompletePurchaseForTest("ruby1");
		Assert.Equal(9, Gdm.ruby);
		Host.RunSeconds(1.1f);
		Assert.Contains("\"ruby\":9,", PlayerPrefs.GetString("gamedata"));

		s.m.ToggleSpecialShop();
		Host.Frame();
		Assert.Equal("Activate", s.Text(premium));
		premium.SendMessage("OnClick");
		// Unpaid, premium stays 0 and the starter offer stays open.
		Assert.Equal(0, PlayerPrefs.GetInt("premium"));
		Assert.True(s.offer.gameObject.activeSelf);
		StoreStandIn.CompletePurchaseForTest("premium");
		// Paid premium saves the flag, marks the button Activated and disabled, and within 1.1
		// seconds closes the starter offer and its top button.
		Assert.Equal(1, PlayerPrefs.GetInt("premium"));
		Assert.Equal("Activated", s.Text(premium));
		Assert.False(premium.GetComponent<UIButton>().isEnabled);
		Host.RunSeconds(1.1f);
		Assert.False(s.offer.gameObject.activeSelf || s.offer.offerButton.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PaidPacksUnlockTheArcherGiveCostumesAndJewelsAndLeaveTheShop() {
		var s = Shop();
		s.m.TogglePackageShop();
		Host.Frame();
		// Store ids differ from the enum names: xmasPack is "xmas_pack", jewelRed is "jewel_red".
		string[] ids = { "archer", "xmas_pack", "jewel_red" }, prefs = { "louisaUnlock", "costume_alaster_1", "costume_edna_1", "costume_louisa_1", "christmasOfferTaken" };
		foreach (IAP_Products id in new[] { IAP_Products.archer, IAP_Products.xmasPack, IAP_Products.jewelRed })
			s.buttons[id].SendMessage("OnClick");
		Assert.Equal(ids, StoreStandIn.attempts);
		Assert.All(prefs, k => Assert.False(PlayerPrefs.HasKey(k)));
		Assert.Equal(0, RewardScene.Owned("jewel_courage_c").amount);

		foreach (string id in ids)
			StoreStandIn.CompletePurchaseForTest(id);
		// Payment writes all five flags, hides package slots 0 and 1, and jewel_red gives 10, 10
		// and 5 of the c, r and e jewels.
		Assert.All(prefs, k => Assert.Equal(1, PlayerPrefs.GetInt(k)));
		Assert.False(s.m.packageItems[0].activeSelf || s.m.packageItems[1].activeSelf);
		Assert.Equal(new[] { 10, 10, 5 }, new[] { "c", "r", "e" }.Select(t => RewardScene.Owned("jewel_courage_" + t).amount));
		Host.RunSeconds(2.5f);
		Assert.Equal(new[] { "Jewel x10", "Jewel x10", "Jewel x5" }, s.Shown());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ARubyPackThatWouldTakeThePlayerPast5000IsRefusedBeforeTheStoreIsAsked() {
		var s = Shop();
		// 4991 + 9 is exactly 5000 and allowed; 4991 + 600, and later 5000 + 9, pass 5000 and open
		// cantBuyWindow with no store request.
		Gdm.ruby = 4991;
		s.m.ToggleRubyShop();
		Host.Frame();
		s.buttons[IAP_Products.ruby6].SendMessage("OnClick");
		Assert.True(s.m.cantBuyWindow.activeSelf);
		Assert.Empty(StoreStandIn.attempts);
		s.m.CloseCantBuyMore();
		s.buttons[IAP_Products.ruby1].SendMessage("OnClick");
		Assert.False(s.m.cantBuyWindow.activeSelf);
		StoreStandIn.CompletePurchaseForTest("ruby1");
		Assert.Equal(5000, Gdm.ruby);
		s.buttons[IAP_Products.ruby1].SendMessage("OnClick");
		Assert.True(s.m.cantBuyWindow.activeSelf);
		Assert.Equal(new[] { "ruby1" }, StoreStandIn.attempts);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheStarterOfferCountsDownItsPaidPurchaseGivesPremiumGoldAndRubyOnce() {
		// A play time of 4990 leaves 10 seconds and 4995 leaves 5, so the offer ends at 5000
		// seconds of play.
		RewardScene s = StarterOffer(4990);
		Assert.Equal("this offer will end in 00:00:10", s.offer.offerTime.text);
		Assert.Equal("00:00:10", s.offer.buttonOfferTime.text);
		Host.RunSeconds(3f);
		Assert.Equal("00:00:07", s.offer.buttonOfferTime.text);
		s.offer.OpenOffer();
		// Buy only sends the starter request; the window stays open and premium unset until it is
		// paid.
		s.offer.Buy();
		Assert.Equal(new[] { "starter" }, StoreStandIn.attempts);
		Assert.True(s.offer.gameObject.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("premium"));
		StoreStandIn.CompletePurchaseForTest("starter");
		// The paid starter gives 20000 gold, 20 ruby and premium, saves getOffer and marks the
		// premium button Activated.
		Assert.Equal(new[] { 20000, 20 }, new[] { Gdm.gold, Gdm.ruby });
		Assert.Equal(new[] { 1, 1 }, new[] { PlayerPrefs.GetInt("premium"), PlayerPrefs.GetInt("getOffer") });
		Assert.False(s.offer.gameObject.activeSelf || s.offer.offerButton.activeSelf);
		Assert.Equal("Activated", s.Text(s.m.premiums.transform.Find("Buy")));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheStarterOfferEndsWhenItsTimeRunsOutAndStaysEnded() {
		RewardScene s = StarterOffer(4995);
		Host.RunSeconds(5.5f);
		Assert.False(s.offer.gameObject.activeSelf || s.offer.offerButton.activeSelf);
		// offerEnd is saved, so after Host.Reset even a play time of 0 leaves the offer closed.
		Assert.Equal(1, PlayerPrefs.GetInt("offerEnd"));
		Host.Reset();
		s = StarterOffer(0);
		Assert.False(s.offer.gameObject.activeSelf || s.offer.offerButton.activeSelf);
		Assert.Empty(Host.Errors);
	}

	static RewardScene StarterOffer(float playTime) {
		StoreStandIn.attempts.Clear();
		var s = RewardScene.Build();
		// Set after the build but before the first frame, so the offer's first countdown uses it.
		Gdm.timeCounter = playTime;
		Host.Frame();
		return s;
	}

	static string Booster(RewardScene s, string which) => s.m.boosters.transform.Find(which + "/Time/time").GetComponent<UILabel>().text;

	[Fact]
	public void AnAdStartsTheExpBoosterForAnHourOnItsLabelAndTheNextStageGivesMoreExp() {
		var s = Shop();
		s.m.ToggleBoosters();
		Host.Frame();
		Assert.Equal("00:00:00", Booster(s, "EXP"));
		int ads = Ads.RewardedVideo.shownCount;
		// The ad booster shows one rewarded video and sends no store request; its label then reads
		// just under an hour.
		s.m.BtnExpBooster();
		Assert.Equal(ads + 1, Ads.RewardedVideo.shownCount);
		Host.RunSeconds(1.1f);
		Assert.StartsWith("00:59:5", Booster(s, "EXP"));
		Assert.Equal("00:00:00", Booster(s, "LOOT"));
		Assert.Empty(StoreStandIn.attempts);

		// A stage loaded afterwards reads the booster: more EXP, no double loot, one buff_exp
		// icon.
		var stage = new StageScene().Load();
		Assert.True(stage.gm.moreExp);
		Assert.False(stage.gm.doubleLoot);
		Assert.Equal(new[] { "buff_exp" }, stage.ui.Find("buffs/table").GetComponentsInChildren<UISprite>().Select(i => i.spriteName));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ALootBoosterEndsWhenItsTimeRunsOutAndOnlyAPaidOneStaysOnForGood() {
		var s = Shop();
		TimedBuff.instance.duration = 0.2f;	// seconds, as the TimedBuff object is set
		s.m.ToggleBoosters();
		s.m.TogglePackageShop();
		Host.Frame();
		s.m.BtnLootBooster();
		Assert.True(TimedBuff.instance.lootActive);
		// 300 ms of real time pass beyond the 0.2 second duration before the frames run, after
		// which the booster is off.
		Thread.Sleep(300);
		Host.RunSeconds(1.1f);
		Assert.False(TimedBuff.instance.lootActive);
		s.buttons[IAP_Products.doubleLoot].SendMessage("OnClick");
		Host.RunSeconds(1.1f);
		Assert.False(TimedBuff.instance.lootActive);
		Assert.Equal("00:00:00", Booster(s, "LOOT"));

		// Once paid, the loot booster shows "-", hides its claim button and package slot 4, and
		// after Host.Reset a stage still reads doubleLoot.
		StoreStandIn.CompletePurchaseForTest("double_loot");
		Host.RunSeconds(1.1f);
		Assert.Equal("-", Booster(s, "LOOT"));
		Assert.False(s.m.boosters.transform.Find("LOOT/ButtonClaim").gameObject.activeSelf);
		Assert.False(s.m.packageItems[4].activeSelf);
		Assert.True(TimedBuff.instance.lootActive);

		Host.Reset();
		s = Shop();
		Assert.Equal("-", Booster(s, "LOOT"));
		Assert.True(new StageScene().Load().gm.doubleLoot);
		Assert.Empty(Host.Errors);
	}
}

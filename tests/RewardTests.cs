/*
 * Builds the reward parts of the menu with RewardScene.Build and drives them through Host frames
 * and simulated seconds, checking each payout through labels, active flags, PlayerPrefs and the
 * inventory. State a test needs before the scene starts, such as an earlier claim time or a used
 * login day, is written to PlayerPrefs before Build, and the first Host.Frame after Build lets the
 * components start. RewardScene wires each component's fields to nodes made by Nodes.Child, and
 * its Owned and Shown helpers read results back from InventoryManager and the pop-up. Every test
 * ends by checking that Host logged no errors.
 */
using System;
using System.Linq;
using System.Reflection;
using NiobiumStudios;
using UnityEngine;
using Xunit;

// Jobs 11-13: the prize box (PrizeBox, TimedRewards, the chest the camera opens), the daily login (Attendance, DailyRewards)
// and the coupon window (RedeemCoupon), all paying out through the reward pop-up (GetItemNotification).
public class RewardTests : GameTest {
	/// <summary>
	/// An expression-bodied property, so each use reads GameDataManager.instance anew, including
	/// after the Host.Reset in the bundle coupon test.
	/// </summary>
	static GameDataManager Gdm => GameDataManager.instance;

	[Fact]
	public void TheReadyPrizeBoxOpensTheChestPaysThroughThePopUpAndRestartsItsTimerThatAnAdShortens() {
		var s = RewardScene.Build();
		Host.Frame();
		PrizeBox box = s.box;
		Assert.Equal("Ready to Claim!", box.textInfo.text);
		Assert.Equal("Claim", s.Text(box.buttonClaim));
		Assert.True(box.readyNotif.activeSelf);
		s.m.TogglePrizeBox();
		box.ClaimReward();
		Assert.False(s.m.prizebox.activeSelf);
		Assert.False(box.readyNotif.activeSelf);
		// One frame after the claim the wait has begun, so the label reads 03:59 and some seconds.
		Assert.StartsWith("03:59:", Timer(box));
		// After 1.1 simulated seconds the ad option is off; RewardScene.Build set adsInterval to
		// 5.
		Host.RunSeconds(1.1f);
		Assert.Equal("Ads not ready", s.Text(box.buttonClaim));
		Assert.False(box.buttonClaim.isEnabled);
		Host.RunSeconds(4f);
		// About 5.1 seconds after the claim the lid has turned to -150 degrees on x, within one
		// degree, and the pop-up is at full scale.
		Assert.Equal(0f, Quaternion.Angle(s.p.orbit.lid.localRotation, Quaternion.Euler(-150, 0, 0)), 1);
		Assert.Equal(Vector3.one, s.popup.transform.localScale);
		GetItemPrefab[] shown = s.popup.GetComponentsInChildren<GetItemPrefab>();
		// Five entries: ruby first, gold second, then three items. Gold uses the "0,0" format, so
		// 1234 shows as "1,234".
		Assert.Equal(5, shown.Length);
		Assert.Equal("Ruby x" + Gdm.ruby, shown[0].infoTxt.text);
		Assert.Equal(Gdm.gold.ToString("0,0"), shown[1].infoTxt.text);
		Assert.InRange(Gdm.gold, 1000, 1499);
		// Each item icon's sprite name is its id, which Owned finds in the inventory to build the
		// expected label.
		foreach (GetItemPrefab g in shown.Skip(2)) {
			Item item = RewardScene.Owned(g.item.spriteName);
			Assert.Equal(item.m_name + " x" + item.amount, g.infoTxt.text);
		}

		// A click closes the pop-up; 1.5 seconds later it is back at scale zero, lists no labels
		// and the lid is shut.
		Input.Press(KeyCode.Mouse0);
		Host.RunSeconds(1.5f);
		Assert.Equal(Vector3.zero, s.popup.transform.localScale);
		Assert.Empty(s.Shown());
		Assert.Equal(0f, Quaternion.Angle(s.p.orbit.lid.localRotation, Quaternion.identity), 1);	// shut again
		// Now 6.6 seconds after the claim (1.1 + 4 + 1.5), the ad option is offered and enabled.
		Assert.Equal("Advance 1 Hour (Ads)", s.Text(box.buttonClaim));
		Assert.True(box.adsReadyNotif.activeSelf && box.buttonClaim.isEnabled);
		// Claiming while the box waits shows a rewarded video and takes one hour off, so 03:59
		// becomes 02:59.
		int ads = Ads.RewardedVideo.shownCount;
		box.ClaimReward();
		Assert.Equal(ads + 1, Ads.RewardedVideo.shownCount);
		Host.Frame();
		Assert.StartsWith("02:59:", Timer(box));
		Assert.False(box.buttonClaim.isEnabled);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ABoxClaimedEarlierCountsDownAfterAStageItsAdIsReadyAtOnceAndAnAdvancePastZeroMakesItClaimable() {
		// The claim is 3.5 hours back, leaving half an hour of the four: 00:29. The "o" format
		// writes a round-trip ISO 8601 time.
		PlayerPrefs.SetString("TimedRewardsTime", DateTime.Now.AddHours(-3.5).ToString("o"));
		PlayerPrefs.SetInt("adBoxReady", 1);
		var s = RewardScene.Build();
		Host.Frame();
		PrizeBox box = s.box;
		Assert.StartsWith("00:29:", Timer(box));
		Assert.False(box.readyNotif.activeSelf);
		Host.RunSeconds(2.1f);
		Assert.Equal("Advance 1 Hour (Ads)", s.Text(box.buttonClaim));
		// An hour taken off 29 minutes passes zero, so the box turns claimable, adBoxReady drops
		// to 0 and the ad notice goes off.
		box.ClaimReward();
		Assert.Equal(0, PlayerPrefs.GetInt("adBoxReady"));
		Host.Frame();
		Assert.Equal("Ready to Claim!", box.textInfo.text);
		Assert.Equal("Claim", s.Text(box.buttonClaim));
		Assert.True(box.readyNotif.activeSelf);
		Assert.False(box.adsReadyNotif.activeSelf);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Runs one frame first so the PrizeBox has written the current countdown to its label.
	/// </summary>
	static string Timer(PrizeBox box) {
		Host.Frame();
		return box.textInfo.text;
	}

	[Fact]
	public void TheDailyRewardIsClaimedOnceADayStampedAndGivenAsItsUnitSays() {
		var s = RewardScene.Build();
		Gdm.stageProgress = 13;
		Host.Frame();
		Attendance login = s.login;
		// With no LastReward saved, the first day's reward is ready.
		Assert.Equal("Your daily reward is Ready to be claimed!", login.textTimeDue.text);
		Assert.True(login.claimButton.isEnabled && login.readyNotif.activeSelf);
		s.m.ToggleAttendance();
		Host.Frame();
		// Claiming day one pays 500 gold, stores LastReward 1, stamps day one and closes the
		// window.
		login.ClaimPrize();
		Assert.False(s.m.attendance.activeSelf);
		Assert.Equal(500, Gdm.gold);
		Assert.Equal(1, PlayerPrefs.GetInt("LastReward"));
		Assert.Equal(new[] { true, false, false }, login.stamps.Select(g => g.activeSelf));
		Host.Frame();
		// The next claim waits a full day, so the label counts down from 23:59.
		Assert.StartsWith("Next reward in 23:59:", login.textTimeDue.text);
		Assert.False(login.claimButton.isEnabled || login.readyNotif.activeSelf);
		Host.RunSeconds(3f);
		Assert.Equal(new[] { "500" }, s.Shown());
		Input.Press(KeyCode.Mouse0);

		login.ClaimPrize();	// a second claim the same day
		Assert.Equal(500, Gdm.gold);
		Assert.Equal(1, PlayerPrefs.GetInt("LastReward"));

		Input.Press(KeyCode.F7);	// the debug keys (a day later, a reset) do nothing in a release build
		Input.Press(KeyCode.F8);
		Host.RunSeconds(0.1f);
		Assert.False(login.claimButton.isEnabled);
		DailyRewards.instance.now = DailyRewards.instance.now.AddDays(1);	// a day later
		Host.RunSeconds(0.1f);
		// Moving DailyRewards.now a day ahead makes the claim available again after 0.1 seconds.
		Assert.True(login.claimButton.isEnabled);
		login.ClaimPrize();
		// Day two's "voids" unit gives three each of two materials, voids and wind, shown as Void
		// Soul and Gale Soul.
		Assert.Equal(new[] { 3, 3 }, new[] { RewardScene.Owned("voids").amount, RewardScene.Owned("wind").amount });
		Assert.Equal(new[] { true, true, false }, login.stamps.Select(g => g.activeSelf));
		Host.RunSeconds(3f);
		Assert.Equal(new[] { "Void Soul x3", "Gale Soul x3" }, s.Shown());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AfterTheLastDayTheLoginStartsAgainFromTheFirst() {
		// LastReward 3 marks the last of the three days as claimed; a day later the stamps clear
		// and the claim pays day one again.
		PlayerPrefs.SetInt("LastReward", 3);
		PlayerPrefs.SetString("LastRewardTime", DateTime.Now.AddDays(-1).ToString("o"));
		var s = RewardScene.Build();
		Host.Frame();
		Assert.Equal(new[] { false, false, false }, s.login.stamps.Select(g => g.activeSelf));
		Assert.True(s.login.claimButton.isEnabled);
		s.login.ClaimPrize();
		Assert.Equal(500, Gdm.gold);
		Assert.Equal(1, PlayerPrefs.GetInt("LastReward"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ACouponGivesItsRewardOnceAndTheUsedCodeIsSaved() {
		var s = RewardScene.Build();
		Host.Frame();
		RedeemCoupon coupon = s.coupon;
		s.m.ToggleRedeem();
		Host.Frame();
		// Codes match as typed: "POTIONS" is accepted, and "potions" later is invalid.
		coupon.inputText.value = "POTIONS";
		coupon.Redeem();
		Assert.False(s.m.redeem.activeSelf);
		// A good code empties the input, closes the window, gives 5 red potions and saves the code
		// in usedCodes of the "gamedata" save.
		Assert.Equal("", coupon.inputText.value);
		Assert.Equal(5, RewardScene.Owned("medred").amount);
		Assert.Contains("\"usedCodes\":[\"POTIONS\"]", PlayerPrefs.GetString("gamedata"));
		Host.RunSeconds(3f);
		Assert.Equal(new[] { "Red Potion x5" }, s.Shown());

		s.m.ToggleRedeem();
		coupon.inputText.value = "POTIONS";
		// A used or unknown code is answered in the input itself, the window stays open and no
		// item is given.
		coupon.Redeem();
		Assert.Equal("coupon had been used", coupon.inputText.value);
		coupon.inputText.value = "potions";
		coupon.Redeem();
		Assert.Equal("coupon invalid", coupon.inputText.value);
		Assert.True(s.m.redeem.activeSelf);
		Assert.Equal(5, RewardScene.Owned("medred").amount);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheBundleCouponGivesGoldRubyAndMaterialsAndStaysUsedAfterARestart() {
		var s = RewardScene.Build();
		Host.Frame();
		s.m.ToggleRedeem();
		Host.Frame();
		// The "500K" entry has no amount set in RewardScene.Build, yet it pays 500000 gold, 50
		// ruby and four materials.
		s.coupon.inputText.value = "500K";
		s.coupon.Redeem();
		Assert.Equal(new[] { 500000, 50 }, new[] { Gdm.gold, Gdm.ruby });
		Assert.Equal(new[] { 50, 25, 5, 10 }, new[] { "ironbar", "wind", "jewel_courage_e", "radiant_gem" }.Select(id => RewardScene.Owned(id).amount));

		// Host.Reset and a new build act as a restart: the gold and the used code come back from
		// the saved data.
		Host.Reset();
		s = RewardScene.Build();
		Host.Frame();
		Assert.Equal(500000, Gdm.gold);
		s.m.ToggleRedeem();
		Host.Frame();
		s.coupon.inputText.value = "500K";
		s.coupon.Redeem();
		Assert.Equal("coupon had been used", s.coupon.inputText.value);
		Assert.Equal(500000, Gdm.gold);
		Assert.Empty(Host.Errors);
	}
}

// The menu scene (MenuScene.Build) with what jobs 11-15 add to it, as the scene holds them: the reward pop-up with its item
// prefab, the prize box (PrizeBox, TimedRewards) and the chest the camera opens, the daily login (Attendance, DailyRewards: gold,
// voids, ruby), the coupon window (POTIONS: 5 red potions; 500K: the bundle), the store (IAPManager) with its buttons in the
// ruby shop, the premium panel and the package shop, and the starter offer. No frame is run.
public class RewardScene {
	public MenuScene.Parts p;
	public MainMenu m;
	public GetItemNotification popup;
	public PrizeBox box;
	public Attendance login;
	public RedeemCoupon coupon;
	public OneTimeOffer offer;
	/// <summary>
	/// Filled by Store, one IAPButton per product, so tests click a product by its id; a second
	/// Store for the same id replaces the entry.
	/// </summary>
	public readonly System.Collections.Generic.Dictionary<IAP_Products, IAPButton> buttons = new System.Collections.Generic.Dictionary<IAP_Products, IAPButton>();

	/// <summary>
	/// Passing true includes labels on inactive objects, so a button's label is found while its
	/// window is shut.
	/// </summary>
	public string Text(Component c) => c.GetComponentInChildren<UILabel>(true).text;
	/// <summary>
	/// Only labels on active objects are listed, so an empty array means the pop-up shows nothing.
	/// </summary>
	public string[] Shown() => popup.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
	/// <summary>
	/// Looks in the material database first; the consumable database is asked only when no material
	/// has the id.
	/// </summary>
	public static Item Owned(string id) {
		var im = InventoryManager.instance;
		return im.materialDatabase.database.Find(i => i.id == id) ?? im.consumeDatabase.GetItem(id);
	}

	public static RewardScene Build() {
		var s = new RewardScene { p = MenuScene.Build() };
		MainMenu m = s.m = s.p.menu;
		// New nodes go under the prize box window's parent; the top button set holds the ready
		// notices.
		GameObject ui = m.prizebox.transform.parent.gameObject, top = m.topBtnSet;

		GameObject pop = Nodes.Child(ui, "GetItem");
		Nodes.Child<UITable>(pop, "Table");
		var tween = pop.AddComponent<TweenScale>();
		// The pop-up starts at scale zero, and its tween, which grows from zero, starts disabled.
		tween.from = pop.transform.localScale = Vector3.zero;
		tween.enabled = false;
		// Added after its table and tween, so both exist when it is attached.
		s.popup = pop.AddComponent<GetItemNotification>();
		GameObject item = s.popup.itemPrefab = Host.Prefab("item");
		var ip = item.AddComponent<GetItemPrefab>();
		ip.flash = Nodes.Child<UISprite>(item, "flash");
		ip.item = Nodes.Child<UISprite>(item, "icon");
		ip.infoTxt = Nodes.Child<UILabel>(item, "info");
		ip.vfx = Nodes.Child<ParticleSystem>(item, "vfx", false);
		item.AddComponent<UISprite>();

		// The chest sits beside the orbit camera; the first prize box test reads its lid's
		// rotation.
		GameObject chest = MenuScene.Node(s.p.orbit.transform.parent, "chest");
		s.p.orbit.chest = chest.transform;
		s.p.orbit.lid = Nodes.Child(chest, "lid").transform;
		GameObject pb = Nodes.Child(ui, "PrizeBoxTimer");
		pb.AddComponent<TimedRewards>();
		PrizeBox box = s.box = pb.AddComponent<PrizeBox>();
		box.prizeBoxWindow = m.prizebox;
		box.buttonClaim = Nodes.Child<UIButton>(m.prizebox, "claim");
		Nodes.Child<UILabel>(box.buttonClaim.gameObject, "Label");
		box.textInfo = Nodes.Child<UILabel>(m.prizebox, "time");
		box.readyNotif = Nodes.Child(top, "PrizeBox/ready", false);
		box.adsReadyNotif = Nodes.Child(top, "PrizeBox/ads", false);
		box.adsInterval = 5;

		GameObject dl = Nodes.Child(ui, "DailyLogin");
		// Three login days in order: 500 gold, 3 of the voids unit, 5 ruby; each tuple becomes a
		// Reward.
		dl.AddComponent<DailyRewards>().rewards = new[] { ("gold", 500), ("voids", 3), ("ruby", 5) }.Select(r => new Reward { unit = r.Item1, reward = r.Item2 }).ToList();
		Attendance login = s.login = dl.AddComponent<Attendance>();
		login.claimButton = Nodes.Child<UIButton>(m.attendance, "claim");
		login.textTimeDue = Nodes.Child<UILabel>(m.attendance, "time");
		// One stamp per day, day1 to day3, each inactive until that day is claimed.
		login.stamps = Enumerable.Range(1, 3).Select(d => Nodes.Child(m.attendance, "day" + d + "/stamp", false)).ToArray();
		login.readyNotif = Nodes.Child(top, "Attendance/ready", false);

		s.coupon = m.redeem.AddComponent<RedeemCoupon>();
		s.coupon.inputText = Nodes.Child<UIInput>(m.redeem, "input");
		// Only POTIONS carries its item and amount; 500K has just an id, and its bundle is paid by
		// RedeemCoupon.
		s.coupon.rewards = new[] {
			new RedeemCoupon.RedeemReward { coupon = "POTIONS", id = "medred", name = "Red Potion", cat = ItemCategory.consume, amount = 5 },
			new RedeemCoupon.RedeemReward { coupon = "500K", id = "500k", cat = ItemCategory.consume } };

		// a fresh app: the store is asked again by IAPManager.Start (the game keeps its controller in a static field)
		typeof(IAPManager).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Added after the static store controller is cleared above, so this IAPManager asks the
		// store again.
		Nodes.Child<IAPManager>(ui, "IAP");
		// The last argument is the rubies a ruby product gives: 9 for ruby1, 600 for ruby6, none
		// for the others.
		s.Store(m.rubyShop, "ruby1", IAP_Products.ruby1, 9);
		s.Store(m.rubyShop, "ruby6", IAP_Products.ruby6, 600);
		s.Store(m.premiums, "Buy", IAP_Products.premium, 0);
		// Package buttons go on packageItems slots 0, 1, 4, 5 and 8 themselves, which the shop
		// tests check for hiding after purchase.
		foreach (var (i, id) in new[] { (0, IAP_Products.archer), (1, IAP_Products.xmasPack), (4, IAP_Products.doubleLoot), (5, IAP_Products.jewelRed), (8, IAP_Products.expBoost) })
			s.Store(m.packageItems[i], "", id, 0);

		GameObject so = Nodes.Child(ui, "StarterOffer");
		so.AddComponent<UIPanel>().alpha = 0f;
		OneTimeOffer offer = s.offer = so.AddComponent<OneTimeOffer>();
		offer.offerTime = Nodes.Child<UILabel>(so, "time");
		offer.buyBtn = Nodes.Child<UIButton>(so, "buy");
		offer.offerButton = Nodes.Child(top, "StarterOffer");
		offer.buttonOfferTime = Nodes.Child<UILabel>(offer.offerButton, "time");
		return s;
	}

	// an IAPButton with its price label ("price", or the child 0 label of the premium button) at a path under a shop
	void Store(GameObject shop, string path, IAP_Products id, int rubies) {
		// An empty path puts the button on the shop object itself.
		GameObject go = path == "" ? shop : Nodes.Child(shop, path);
		if (id != IAP_Products.premium)
			Nodes.Child<UILabel>(go, "price");
		IAPButton b = buttons[id] = go.AddComponent<IAPButton>();
		b.id = id;
		b.hasValue = rubies;
	}
}

/*
 * A wrapper around Unity IAP. It registers twenty product ids and starts asynchronous
 * initialization with itself as the listener. It keeps the resulting controller and extension
 * provider in static fields, so they outlive any one instance. A purchase flows from Buy(enum)
 * through a BuyX wrapper to BuyProductID and InitiatePurchase, and then back through
 * ProcessPurchase. ProcessPurchase grants the reward by setting PlayerPrefs flags and calling
 * MainMenu, OneTimeOffer or GetItemNotification. GetPrice turns an enum value into a
 * currency-code-plus-price string for the shop buttons.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoBehaviour, IStoreListener {
	/// <summary>
	/// Each Awake overwrites this, so the most recently awakened IAPManager is the one other
	/// scripts reach.
	/// </summary>
	public static IAPManager instance;

	/// <summary>
	/// These strings are the product identifiers sent to the store, and ProcessPurchase matches
	/// incoming ids against them with an exact ordinal comparison.
	/// </summary>
	public static string product_ruby1 = "ruby1";
	public static string product_ruby2 = "ruby2";
	public static string product_ruby3 = "ruby3";
	public static string product_ruby4 = "ruby4";
	public static string product_ruby5 = "ruby5";
	public static string product_ruby6 = "ruby6";
	public static string product_premium = "premium";
	public static string product_starter = "starter";
	public static string product_archer = "archer";
	public static string product_xmas_package = "xmas_pack";
	public static string product_brave_package = "brave_pack";
	public static string product_lny_package = "lny_pack";
	public static string product_double_loot = "double_loot";
	public static string product_jewel_red = "jewel_red";
	public static string product_jewel_orange = "jewel_orange";
	public static string product_jewel_purple = "jewel_purple";
	public static string product_more_exp = "more_exp";
	public static string product_souru = "souru";
	public static string product_date_f = "date_pack_a";
	public static string product_date_m = "date_pack_b";

	/// <summary>
	/// These are static, so an IAPManager created in a later scene reuses the store already
	/// initialized rather than starting again.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	void Awake(){
		instance = this;
	}

	void Start(){
		// Only the controller is checked here; InitializePurchasing repeats the full check through
		// IsInitialized.
		if(m_StoreController == null)
			InitializePurchasing();
	}

	public void InitializePurchasing(){
		if(IsInitialized()) return;

        // StandardPurchasingModule selects the store for the current platform.
        ConfigurationBuilder Builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // The six ruby packs are consumable, so they can be bought any number of times.
        Builder.AddProduct(product_ruby1, ProductType.Consumable);
        Builder.AddProduct(product_ruby2, ProductType.Consumable);
        Builder.AddProduct(product_ruby3, ProductType.Consumable);
        Builder.AddProduct(product_ruby4, ProductType.Consumable);
        Builder.AddProduct(product_ruby5, ProductType.Consumable);
        Builder.AddProduct(product_ruby6, ProductType.Consumable);
        // Premium, starter, the costume and character packs and the boosters are non-consumable,
        // so each is owned once per account.
        Builder.AddProduct(product_premium, ProductType.NonConsumable);
        Builder.AddProduct(product_starter, ProductType.NonConsumable);
        Builder.AddProduct(product_archer, ProductType.NonConsumable);
        Builder.AddProduct(product_xmas_package, ProductType.NonConsumable);
        Builder.AddProduct(product_brave_package, ProductType.NonConsumable);
        Builder.AddProduct(product_lny_package, ProductType.NonConsumable);
        Builder.AddProduct(product_double_loot, ProductType.NonConsumable);
        // The jewel packs are consumable, unlike the packs registered around them.
        Builder.AddProduct(product_jewel_red, ProductType.Consumable);
        Builder.AddProduct(product_jewel_orange, ProductType.Consumable);
        Builder.AddProduct(product_jewel_purple, ProductType.Consumable);
        Builder.AddProduct(product_more_exp, ProductType.NonConsumable);
        Builder.AddProduct(product_souru, ProductType.NonConsumable);
        Builder.AddProduct(product_date_f, ProductType.NonConsumable);
        Builder.AddProduct(product_date_m, ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, Builder);
	}

	/// <summary>
	/// Stays false until OnInitialized has run, and remains false if OnInitializeFailed is called
	/// instead.
	/// </summary>
	public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Each parameterless wrapper passes one id constant to BuyProductID, and Buy's switch
    /// dispatches to them.
    /// </summary>
    public void BuyRuby1(){
    	BuyProductID(product_ruby1);
    }
    public void BuyRuby2(){
    	BuyProductID(product_ruby2);
    }
    public void BuyRuby3(){
    	BuyProductID(product_ruby3);
    }
    public void BuyRuby4(){
    	BuyProductID(product_ruby4);
    }
    public void BuyRuby5(){
    	BuyProductID(product_ruby5);
    }
    public void BuyRuby6(){
    	BuyProductID(product_ruby6);
    }
    public void BuyPremium(){
    	BuyProductID(product_premium);
    }
     /// <summary>
     /// Reached from OneTimeOffer.Buy by way of Buy(IAP_Products.starter).
     /// </summary>
     public void BuyStarter(){
    	BuyProductID(product_starter);
    }
    public void BuyArcher(){
    	BuyProductID(product_archer);
    }
    public void BuyXmasPack(){
    	BuyProductID(product_xmas_package);
    }
    public void BuyBravePack(){
    	BuyProductID(product_brave_package);
    }
    public void BuyLNYPack(){
    	BuyProductID(product_lny_package);
    }
    public void BuyDoubleLoot(){
    	BuyProductID(product_double_loot);
    }
    public void BuyJewelRed(){
    	BuyProductID(product_jewel_red);
    }
    public void BuyJewelOrange(){
    	BuyProductID(product_jewel_orange);
    }
    public void BuyJewelPurple(){
    	BuyProductID(product_jewel_purple);
    }
    public void BuyExpBooster(){
    	BuyProductID(product_more_exp);
    }
    public void BuySouru(){
    	BuyProductID(product_souru);
    }
    public void BuyFirstDateFemale(){
    	BuyProductID(product_date_f);
    }
    public void BuyFirstDateMale(){
    	BuyProductID(product_date_m);
    }

    /// <summary>
    /// Only starts a purchase. The outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed, and the caller gets no return value. A missing store, unknown id or
    /// unavailable product only writes a log line.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    #region IStoreListener
    /// <summary>
    /// Once both references are stored, IsInitialized returns true and GetPrice and the Buy methods
    /// can reach the store.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// The references stay null here, so a later IAPManager's Start sees no controller and calls
    /// InitializePurchasing again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Checks the purchased id against each constant in turn and grants only the first match. Every
    /// branch, including an unrecognized id, returns Complete, which tells Unity IAP the
    /// transaction is finished so it is not delivered again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, product_ruby1, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // The ruby packs ruby1 to ruby6 grant 9, 32, 51, 128, 299 and 600 rubies, and each
            // grant relies on MainMenu.instance being set when the purchase completes.
            MainMenu.instance.AddRuby(9);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_ruby2, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            MainMenu.instance.AddRuby(32);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_ruby3, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            MainMenu.instance.AddRuby(51);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_ruby4, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            MainMenu.instance.AddRuby(128);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_ruby5, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            MainMenu.instance.AddRuby(299);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_ruby6, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            MainMenu.instance.AddRuby(600);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_premium, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			// This flag is what IAPButton and OneTimeOffer read to decide that premium is owned.
			PlayerPrefs.SetInt("premium",1);
			MainMenu.instance.PremiumActivated();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_starter, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			// The starter offer also sets the premium flag, so OneTimeOffer's timer loop hides the
			// offer, and Bought then calls PremiumActivated.
			PlayerPrefs.SetInt("premium",1);
			OneTimeOffer.instance.Bought();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_xmas_package, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        	// The Christmas pack unlocks costume 1 for alaster, edna and louisa, and records that
        	// the offer was taken.
        	PlayerPrefs.SetInt("costume_alaster_1",1);
        	PlayerPrefs.SetInt("costume_edna_1",1);
        	PlayerPrefs.SetInt("costume_louisa_1",1);
        	PlayerPrefs.SetInt("christmasOfferTaken",1);
        	MainMenu.instance.PackXmasBought();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_brave_package, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        	// The brave pack follows the same pattern with costume 2 for the same three
        	// characters.
        	PlayerPrefs.SetInt("costume_alaster_2",1);
        	PlayerPrefs.SetInt("costume_edna_2",1);
        	PlayerPrefs.SetInt("costume_louisa_2",1);
        	PlayerPrefs.SetInt("braveOfferTaken",1);
        	MainMenu.instance.PackBraveBought();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_lny_package, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        	// The lny pack uses costume 3 for the same three characters.
        	PlayerPrefs.SetInt("costume_alaster_3",1);
        	PlayerPrefs.SetInt("costume_edna_3",1);
        	PlayerPrefs.SetInt("costume_louisa_3",1);
        	PlayerPrefs.SetInt("lnyOfferTaken",1);
        	MainMenu.instance.PackLnyBought();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_date_f, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        	// The date_pack_a product grants costume 4 for edna and louisa.
        	PlayerPrefs.SetInt("costume_edna_4",1);
        	PlayerPrefs.SetInt("costume_louisa_4",1);
        	PlayerPrefs.SetInt("dateFemaleTaken",1);
        	MainMenu.instance.PackDateFemale();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_date_m, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        	// The date_pack_b product grants costume 4 for alaster and costume 1 for soul.
        	PlayerPrefs.SetInt("costume_alaster_4",1);
        	PlayerPrefs.SetInt("costume_soul_1",1);
        	PlayerPrefs.SetInt("dateMaleTaken",1);
        	MainMenu.instance.PackDateMale();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_archer, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			// The archer product sets louisaUnlock, and the souru branch below sets soulUnlock.
			PlayerPrefs.SetInt("louisaUnlock",1);
			MainMenu.instance.PackArcherBought();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_souru, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			PlayerPrefs.SetInt("soulUnlock",1);
			MainMenu.instance.PackSoulBought();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_double_loot, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			// Double loot and the experience booster are stored only as persistent PlayerPrefs
			// flags of 1.
			PlayerPrefs.SetInt("double_loot",1);
			MainMenu.instance.PackDoubleLoot();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_more_exp, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			PlayerPrefs.SetInt("more_exp",1);
			MainMenu.instance.PackExpBooster();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_jewel_red, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			// Each jewel pack queues 10 of the _c jewel, 10 of the _r and 5 of the _e for one
			// jewel family, then shows the notification once.
			GetItemNotification.instance.AddItem("jewel_courage_c", "Jewel", 10, ItemCategory.material);
			GetItemNotification.instance.AddItem("jewel_courage_r", "Jewel", 10, ItemCategory.material);
			GetItemNotification.instance.AddItem("jewel_courage_e", "Jewel", 5, ItemCategory.material);
			GetItemNotification.instance.Show(false);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_jewel_orange, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			GetItemNotification.instance.AddItem("jewel_protection_c", "Jewel", 10, ItemCategory.material);
			GetItemNotification.instance.AddItem("jewel_protection_r", "Jewel", 10, ItemCategory.material);
			GetItemNotification.instance.AddItem("jewel_protection_e", "Jewel", 5, ItemCategory.material);
			GetItemNotification.instance.Show(false);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_jewel_purple, StringComparison.Ordinal)){
        	Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			GetItemNotification.instance.AddItem("jewel_endurance_c", "Jewel", 10, ItemCategory.material);
			GetItemNotification.instance.AddItem("jewel_endurance_r", "Jewel", 10, ItemCategory.material);
			GetItemNotification.instance.AddItem("jewel_endurance_e", "Jewel", 5, ItemCategory.material);
			GetItemNotification.instance.Show(false);
        }
        else {
            // Unknown ids are only logged, but they still fall through to Complete below.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// This log uses the store-specific id, whereas ProcessPurchase logs the general definition id.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for further details. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    #endregion

    /// <summary>
    /// Maps an enum value to its id string, looks up the product metadata, and joins the ISO
    /// currency code and localized price with a space; for example, USD and 0.99 give "USD 0.99".
    /// An enum value not listed leaves id empty, and the store must be initialized before this is
    /// called.
    /// </summary>
    public static string GetPrice(IAP_Products p){
		string id = string.Empty;
		switch(p){
			case IAP_Products.ruby1: id = product_ruby1; break;
			case IAP_Products.ruby2: id = product_ruby2; break;
			case IAP_Products.ruby3: id = product_ruby3; break;
			case IAP_Products.ruby4: id = product_ruby4; break;
			case IAP_Products.ruby5: id = product_ruby5; break;
			case IAP_Products.ruby6: id = product_ruby6; break;
			case IAP_Products.premium: id = product_premium; break;
			case IAP_Products.starter: id = product_starter; break;
			case IAP_Products.archer: id = product_archer; break;
			case IAP_Products.xmasPack: id = product_xmas_package; break;
			case IAP_Products.bravePack: id = product_brave_package; break;
			case IAP_Products.lnyPack: id = product_lny_package; break;
			case IAP_Products.doubleLoot: id = product_double_loot; break;
			case IAP_Products.jewelRed: id = product_jewel_red; break;
			case IAP_Products.jewelOrange: id = product_jewel_orange; break;
			case IAP_Products.jewelPurple: id = product_jewel_purple; break;
			case IAP_Products.expBoost: id = product_more_exp; break;
			case IAP_Products.souru: id = product_souru; break;
			case IAP_Products.dateFemale: id = product_date_f; break;
			case IAP_Products.dateMale: id = product_date_m; break;
		}
		// The static controller is read directly here, without an IsInitialized check.
		ProductMetadata md = m_StoreController.products.WithID(id).metadata;
		string iso = md.isoCurrencyCode;
		string resultString = iso + " " + md.localizedPrice;

		return resultString;
	}

	/// <summary>
	/// An enum value that is not listed falls through the switch and starts no purchase.
	/// </summary>
	public void Buy(IAP_Products p){
		switch(p){
			case IAP_Products.ruby1: BuyRuby1(); break;
			case IAP_Products.ruby2: BuyRuby2(); break;
			case IAP_Products.ruby3: BuyRuby3(); break;
			case IAP_Products.ruby4: BuyRuby4(); break;
			case IAP_Products.ruby5: BuyRuby5(); break;
			case IAP_Products.ruby6: BuyRuby6(); break;
			case IAP_Products.premium: BuyPremium(); break;
			case IAP_Products.starter: BuyStarter(); break;
			case IAP_Products.archer: BuyArcher(); break;
			case IAP_Products.xmasPack: BuyXmasPack(); break;
			case IAP_Products.bravePack: BuyBravePack(); break;
			case IAP_Products.lnyPack: BuyLNYPack(); break;
			case IAP_Products.doubleLoot: BuyDoubleLoot(); break;
			case IAP_Products.jewelRed: BuyJewelRed(); break;
			case IAP_Products.jewelOrange: BuyJewelOrange(); break;
			case IAP_Products.jewelPurple: BuyJewelPurple(); break;
			case IAP_Products.expBoost: BuyExpBooster(); break;
			case IAP_Products.souru: BuySouru(); break;
			case IAP_Products.dateFemale: BuyFirstDateFemale(); break;
			case IAP_Products.dateMale: BuyFirstDateMale(); break;
		}
	}
}

using Soomla.Store;

namespace Soomla.Store
{
	/// <summary>
	/// This class defines our game's economy, which includes virtual goods and currencies.
	/// </summary>
	public class StoreAssets : IStoreAssets {

		/// <summary>
		/// Every pack names its currency by this id, so it must equal the item id given to
		/// MILITARY_EXP.
		/// </summary>
		public const string MILITARY_EXP_ITEM_ID = "military_exp";		// this is the ID of the virtual good. We will use this to differentiate them from each other.
		
		/// <summary>
		/// Virtual currencies are the in-game currencies that will be supported in our game and can be credited or debited,
		/// using ICS. You can have any number of currencies in your game.
		/// For easier demonstration purpose, we only have one.
		/// <summary>
		
		// >> MILITARY EXP
		public static VirtualCurrency MILITARY_EXP = new VirtualCurrency (
			"Military EXP",												// name
			string.Empty,												// description
			"military_exp"												// item id
		);


		/// <summary>
		/// Packs are the purchasable currency or good packs that are available for purchase with real world money.
		/// For example: "A pack of 1000 gems for $1.99"
		/// You can have any number of packs of any currency in your game.
		/// </summary>
		
		// >> 10k Pack
		public const string TEN_K_PACK_PRODUCT_ID = "com.syviria.democracyvsfreedom.10k_pack";
		
		/// <summary>
		/// Buying item "10k_pack" credits 10000 units of the currency. The market product id and
		/// 0.99 price are what the store charges.
		/// </summary>
		public static VirtualCurrencyPack TEN_K_PACK = new VirtualCurrencyPack (
			"10 000 EXP",													// name
			"Test purchase",												// description
			"10k_pack",													// item id
			10000,														// number of currencies in the pack
			MILITARY_EXP_ITEM_ID,											// the currency associated with this pack
			new PurchaseWithMarket(TEN_K_PACK_PRODUCT_ID, 0.99));			// product id, price


		// >> 35k Pack
		public const string THIRTYFIVE_K_PACK_PRODUCT_ID = "com.syviria.democracyvsfreedom.35k_pack";
		
		/// <summary>
		/// Item "35k_pack" credits 35000 units for 2.99. Store.Purchase35kPack buys it by this item
		/// id.
		/// </summary>
		public static VirtualCurrencyPack THIRTYFIVE_K_PACK = new VirtualCurrencyPack (
			"35 000 EXP",													// name
			"150 000 Military EXP",										// description
			"35k_pack",													// item id
			35000,														// number of currencies in the pack
			MILITARY_EXP_ITEM_ID,											// the currency associated with this pack
			new PurchaseWithMarket(THIRTYFIVE_K_PACK_PRODUCT_ID, 2.99));	// product id, price

		
		// >> ONE-FIFTY Pack
		public const string ONEFIFTY_K_PACK_PRODUCT_ID = "com.syviria.democracyvsfreedom.150k_pack";
		
		/// <summary>
		/// Item "150k_pack" credits 150000 units for 9.99. Store.Purchase150kPack buys it by this
		/// item id.
		/// </summary>
		public static VirtualCurrencyPack ONEFIFTY_K_PACK = new VirtualCurrencyPack (
			"150 000 EXP",												// name
			"150 000 Military EXP",										// description
			"150k_pack",													// item id
			150000,														// number of currencies in the pack
			MILITARY_EXP_ITEM_ID,										// the currency associated with this pack
			new PurchaseWithMarket(ONEFIFTY_K_PACK_PRODUCT_ID, 9.99));	// product id, price
		

		/** IStoreAssets methods **/
		
		/// <summary>
		/// see parent.
		/// </summary>
		public int GetVersion() {
			return 0;
		}
		 
		/// <summary>
		/// see parent.
		/// </summary>
		public VirtualCurrency[] GetCurrencies()
		{
			// The only currency, and every pack must reference it.
			return new VirtualCurrency[]{MILITARY_EXP};
		}

		/// <summary>
		/// see parent.
		/// </summary>
		public VirtualGood[] GetGoods()
		{
			// No virtual goods, so only currency packs are sold.
			return new VirtualGood[0];
		}
		
		/// <summary>
		/// see parent.
		/// </summary>
		public VirtualCurrencyPack[] GetCurrencyPacks()
		{
			// Every pack that Store buys by item id must be in this list.
			return new VirtualCurrencyPack[]{TEN_K_PACK, THIRTYFIVE_K_PACK, ONEFIFTY_K_PACK};
		}
		
		/// <summary>
		/// see parent.
		/// </summary>
		public VirtualCategory[] GetCategories()
		{
			return new VirtualCategory[]{};
		}
	}
}

// Stand-in for the Soomla plugins (Store: billing, Profile: sign-in and sharing) and Facebook's FB: only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FB
{
	public static bool IsInitialized;
}

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public class VirtualItem
	{
		public string Name, Description, ItemId;

		public VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public string ProductId;
		public double Price;

		public PurchaseWithMarket(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		public PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId)
		{
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public class VirtualGood : PurchasableVirtualItem
	{
		public VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
		{
		}
	}

	public class VirtualCategory
	{
	}

	public static class StoreEvents
	{
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static Action<string> OnUnexpectedErrorInStore;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
	}

	public static class SoomlaStore
	{
		internal static IStoreAssets Assets;

		public static void Initialize(IStoreAssets assets)
		{
			Assets = assets;
		}

		public static void StartIabServiceInBg()
		{
			Debug.Log("Store stand-in: billing service started");
		}

		public static void StopIabServiceInBg()
		{
			Debug.Log("Store stand-in: billing service stopped");
		}
	}

	public static class StoreInventory
	{
		// Set only by a test: the billing stand-in then answers paid instead of unpaid.
		public static bool bTestPaid;

		/// <summary>
		/// The real store opens the platform's billing flow; this raises OnMarketPurchaseCancelled
		/// unless bTestPaid is set, and OnUnexpectedErrorInStore for an item id that is not among
		/// the currency packs.
		/// </summary>
		public static void BuyItem(string itemId)
		{
			VirtualCurrencyPack pack = null;
			if (SoomlaStore.Assets != null)
				pack = Array.Find(SoomlaStore.Assets.GetCurrencyPacks(), p => p.ItemId == itemId);
			if (pack == null)
			{
				if (StoreEvents.OnUnexpectedErrorInStore != null)
					StoreEvents.OnUnexpectedErrorInStore("no item " + itemId);
				return;
			}
			PurchaseWithMarket market = pack.PurchaseType as PurchaseWithMarket;
			Debug.Log("Store stand-in: would buy " + pack.Name + " (" + (market != null ? market.ProductId + ", " + market.Price : itemId) + "), " + (bTestPaid ? "paid" : "not paid"));
			if (bTestPaid)
			{
				if (StoreEvents.OnMarketPurchase != null)
					StoreEvents.OnMarketPurchase(pack, "", new Dictionary<string, string>());
			}
			else if (StoreEvents.OnMarketPurchaseCancelled != null)
				StoreEvents.OnMarketPurchaseCancelled(pack);
		}
	}
}

namespace Soomla.Profile
{
	public enum Provider { FACEBOOK, TWITTER, GOOGLE }

	public enum SocialActionType { UPDATE_STATUS, UPDATE_STORY, UPLOAD_IMAGE, GET_CONTACTS, GET_FEED }

	public class UserProfile
	{
		public Provider Provider;
		public string ProfileId, Username;
	}

	public static class ProfileEvents
	{
		public static Action OnSoomlaProfileInitialized;
		public static Action<UserProfile, string> OnLoginFinished;
		public static Action<Provider, SocialActionType, string> OnSocialActionFinished;
	}

	public static class SoomlaProfile
	{
		static Dictionary<Provider, UserProfile> profiles = new Dictionary<Provider, UserProfile>();

		public static void Initialize()
		{
			FB.IsInitialized = true;
			if (ProfileEvents.OnSoomlaProfileInitialized != null)
				ProfileEvents.OnSoomlaProfileInitialized();
		}

		public static bool IsLoggedIn(Provider provider)
		{
			return profiles.ContainsKey(provider);
		}

		/// <summary>
		/// Logs in at once with a local profile named after the stored player name; the real method
		/// opens the provider's sign-in, which can fail or be cancelled.
		/// </summary>
		public static void Login(Provider provider, string payload, object reward)
		{
			UserProfile profile = new UserProfile();
			profile.Provider = provider;
			profile.Username = PlayerPrefs.GetString("player_name", "Guest");
			profile.ProfileId = "local-" + provider.ToString().ToLower();
			profiles[provider] = profile;
			Debug.Log("Profile stand-in: " + profile.Username + " logged in to " + provider);
			if (ProfileEvents.OnLoginFinished != null)
				ProfileEvents.OnLoginFinished(profile, payload);
		}

		/// <summary>
		/// Only logs and reports success; nothing is posted.
		/// </summary>
		public static void UpdateStory(Provider provider, string message, string name, string caption, string description, string link, string pictureUrl, string payload, object reward)
		{
			Debug.Log("Profile stand-in: would post to " + provider + ": " + message + " | " + name + " | " + caption + " | " + description + " | " + link + " | " + pictureUrl);
			if (ProfileEvents.OnSocialActionFinished != null)
				ProfileEvents.OnSocialActionFinished(provider, SocialActionType.UPDATE_STORY, payload);
		}
	}
}

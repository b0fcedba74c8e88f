/*
 * Wraps Soomla Store as a singleton that survives scene loads and sells the three experience packs
 * defined in StoreAssets. Each Purchase method starts the billing service just before BuyItem. The
 * service is stopped again after init, after a purchase, after a cancel and after an unexpected
 * error. Outcomes go by SendMessage to MenuCanvas while scene index 1 is loaded and to
 * GameplayManager otherwise.
 */
using UnityEngine;
using Soomla.Store;
using System.Collections.Generic;

namespace Soomla.Store
{
	public class Store : MonoBehaviour {

		private static Store _instance;
		public  static Store instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType(typeof(Store)) as Store;
				}
				return _instance;
			}
		}

		void Start ()
		{
			if (_instance == null) {
				
				_instance = FindObjectOfType(typeof(Store)) as Store;

				StoreEvents.OnMarketPurchase 			+= OnPurchase;
				StoreEvents.OnUnexpectedErrorInStore 	+= OnUnexpectedError;
				StoreEvents.OnMarketPurchaseCancelled  	+= OnPurchaseCancelled;
		
				SoomlaStore.Initialize(new StoreAssets());
				DontDestroyOnLoad(_instance.gameObject);

				OnStopStoreService();

			}
		}

		public void OnPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
		{
			GameObject receiver = OnGetReceiver();
			
			if (receiver)
			{
				// The receiver gets the bought item id, such as 10k_pack.
				receiver.SendMessage("OnExpPackReceived", pvi.ItemId, SendMessageOptions.DontRequireReceiver);
			}

			SoundManager.instance.PlayTraining ();

			OnStopStoreService();
		}

		public void OnPurchaseCancelled(PurchasableVirtualItem pvi)
		{		
			OnStopStoreService();

			GameObject receiver = OnGetReceiver();
			
			if (receiver)
			{
				// Cancel and unexpected error send the same message, so the receiver cannot tell
				// them apart.
				receiver.SendMessage("OnExpPackCancelled", SendMessageOptions.DontRequireReceiver);
			}
		}

		public void OnUnexpectedError(string message)
		{
			OnStopStoreService();

			GameObject receiver = OnGetReceiver();
			
			if (receiver)
			{
				receiver.SendMessage("OnExpPackCancelled", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		private GameObject OnGetReceiver()
		{
			// If the chosen object is not in the scene, Find returns null and the caller skips the
			// message.
			if (Application.loadedLevel == 1)
				return GameObject.Find("MenuCanvas");
			else
				return GameObject.Find("GameplayManager");
		}

		public void OnStopStoreService()
		{
			SoomlaStore.StopIabServiceInBg();
		}

		public void OnStartStoreService()
		{
			SoomlaStore.StartIabServiceInBg();
		}

		public void Purchase10kPack()
		{
			SoundManager.instance.PlayClick1 ();

			OnStartStoreService();

			// 10k_pack is the item id of the first pack in StoreAssets.
			StoreInventory.BuyItem("10k_pack");
		}

		public void Purchase35kPack()
		{
			SoundManager.instance.PlayClick1 ();

			OnStartStoreService();

			StoreInventory.BuyItem("35k_pack");
		}

		public void Purchase150kPack()
		{
			SoundManager.instance.PlayClick1 ();

			OnStartStoreService();

			StoreInventory.BuyItem("150k_pack");
		}
	}
}

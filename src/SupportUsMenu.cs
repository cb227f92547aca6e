/*
 * Shows the support tiers as toggles with localized prices and lets the player buy one through the
 * shared purchase API. ShowMenu loads the product list, then fills in prices and ticks the tiers
 * already owned. A purchase resets its toggle, starts the store purchase with success and failure
 * callbacks, and blocks input with a popup until one of them closes it. Because toggles are also
 * set from code, m_ignoreToggleValueChange and m_playSound are raised around each code-driven
 * change so it neither starts a purchase nor plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;


public class SupportUsMenu : BaseMenu
{
	public Toggle m_tier1Toggle;
	public Toggle m_tier2Toggle;
	public Toggle m_tier3Toggle;

	public Toggle m_tier6Toggle;
	public Toggle m_tier10Toggle;
	public Toggle m_tier20Toggle;

	public Text m_tier1Text;
	public Text m_tier2Text;
	public Text m_tier3Text;

	public Text m_tier6Text;
	public Text m_tier10Text;
	public Text m_tier20Text;

	public GameObject IOSRestorePurchases;
	public GameObject AndroidNoRestorePurchases;

	/// <summary>
	/// Store products fetched in ShowMenu; UpdatePrices and UpdatePurchaseStatus loop over them, so
	/// ShowMenu must run first.
	/// </summary>
	Product[] m_products;
	private bool m_playSound;
	private bool m_ignoreToggleValueChange;

	#region MonoBehaviour functions
	
	
	// use this for initialization
	protected override void Start()
	{
		base.Start();
		// Stays subscribed for the menu's lifetime and is removed in OnDestroy, so each
		// purchase-complete notification re-checks which tiers are owned.
		m_sharedData.OnPurchaseCompleteNotification += this.UpdatePurchaseStatus;

		// Only Android and iOS switch between the two restore widgets; on other platforms both
		// keep their scene state.
		if (Application.platform == RuntimePlatform.Android)
		{
			this.AndroidNoRestorePurchases.SetActive(true);
			this.IOSRestorePurchases.SetActive(false);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			this.AndroidNoRestorePurchases.SetActive(false);
			this.IOSRestorePurchases.SetActive(true);
		}
	}
	
	protected override void OnDestroy()
	{
		// Skips the unsubscribe when there is no shared data to detach from.
		if (m_sharedData != null)
		{
			m_sharedData.OnPurchaseCompleteNotification -= this.UpdatePurchaseStatus;
		}
		base.OnDestroy();
	}



	#endregion
	
	#region Public Functions

	public override void ShowMenu()
	{
		base.ShowMenu();
		
		m_products = m_sharedData.GetIAPProducts();

		UpdatePrices();
		UpdatePurchaseStatus();
	}
	
	public void OnLevelPress(int tier)
	{
		// Unity's Toggle.isOn setter raises onValueChanged, so a press raised by a code-driven
		// toggle change is dropped here while the ignore flag is set.
		if (m_menuSystem.IsFading || m_ignoreToggleValueChange)
		{
			return;
		}

		// For tier 6 the ID ends in tier6, which SetToggle and UpdatePrices match; a tier number
		// with no case there still reaches the purchase check.
		string purchaseID = "iap.cognizer.tier" + tier;
		if (!m_sharedData.CheckForPurchase(purchaseID))
		{
			this.PlayClickSound();
			this.DoPurchase(purchaseID);
		}
		else
		{
			// Re-ticks the toggle the press may have cleared, so an owned tier always shows as
			// bought.
			this.SetToggle(purchaseID, true);
			this.PlayErrorSound();
			m_menuSystem.ShowPopup("You've already bought that level!\nThanks!", "OK");
		}
	}

	public void RestorePurchasesPress()
	{
		if (m_menuSystem.IsFading)
		{
			return;
		}

		m_sharedData.RestorePurchases();
	}

	#endregion
	
	#region Private Functions
	
	//--------------------------------------------------------------
	private void DoPurchase(string purchaseID)
	{
		// The toggle stays off until UpdatePurchaseStatus ticks it after a completed purchase, so
		// a failed purchase leaves it off.
		this.SetToggle(purchaseID, false);
		m_sharedData.InitiatePurchase(purchaseID, OnPurchaseSucceded, OnPurchaseFailed);
		// Blocks input until OnPurchaseSucceded or OnPurchaseFailed closes it.
		m_menuSystem.ShowNonCancellablePopup("Processing purchase...");
	}
	
	private void OnPurchaseSucceded(string purchaseID)
	{
		m_menuSystem.CloseNonCancellablePopup();
		m_menuSystem.ShowPopup("Thanks very much for your support!", "OK", null, OnPurchaseCallbackPopupClosed);
	}
	
	private void OnPurchaseFailed(PurchaseFailureReason reason)
	{
		m_menuSystem.CloseNonCancellablePopup();
		m_menuSystem.ShowPopup("Purchase incomplete", "OK", null, OnPurchaseCallbackPopupClosed);
	}

	private void OnPurchaseCallbackPopupClosed()
	{
	}


	private void SetToggle(string purchaseID, bool newValue)
	{
		// Both flags return to their normal values at the end, so the change raises no sound and
		// no purchase; an unknown ID changes nothing.
		m_playSound = false;
		m_ignoreToggleValueChange = true;
		switch (purchaseID)
		{
		case "iap.cognizer.tier1":
			m_tier1Toggle.isOn = newValue;
			break;
		case "iap.cognizer.tier2":
			m_tier2Toggle.isOn = newValue;
			break;
		case "iap.cognizer.tier3":
			m_tier3Toggle.isOn = newValue;
			break;
		case "iap.cognizer.tier6":
			m_tier6Toggle.isOn = newValue;
			break;
		case "iap.cognizer.tier10":
			m_tier10Toggle.isOn = newValue;
			break;
		case "iap.cognizer.tier20":
			m_tier20Toggle.isOn = newValue;
			break;
		}
		m_playSound = true;
		m_ignoreToggleValueChange = false;
	}
	
	protected override void ExternalBackPress()
	{
		// With a popup open, the back press cancels the popup instead of leaving the menu.
		if (m_menuSystem.CurrentMenuState == Globals.MenuStates.SupportUsMenu
			&& m_menuSystem.IsPopUpMode)
		{
			base.ExternalBackPress();
			
			m_menuSystem.PopupCancelPress();
		}
		else if (m_menuSystem.CurrentMenuState == Globals.MenuStates.SupportUsMenu
			 && !m_menuSystem.IsFading)
		{
			BackPress();
		}
	}
	
	public void BackPress()
	{
		// Leaving is refused while a popup is open or a fade runs.
		if (m_menuSystem.IsPopUpMode || m_menuSystem.IsFading)
		{
			return;
		}
		
		m_menuSystem.PopState();
	}
	
	private void PlayClickSound()
	{
		if (m_playSound)
		{
			m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);
		}
	}
	
	private void PlayErrorSound()
	{
		if (m_playSound)
		{
			m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.Neutral);
		}
	}

	private void UpdatePrices()
	{
		m_playSound = false;
		m_ignoreToggleValueChange = true;
		for (int i = 0; i < m_products.Length; ++i)
		{
			Product product = m_products[i];
			switch (product.definition.id)
			{
			case "iap.cognizer.tier1":
				m_tier1Text.text = product.metadata.localizedPriceString;
				break;
			case "iap.cognizer.tier2":
				m_tier2Text.text = product.metadata.localizedPriceString;
				break;
			case "iap.cognizer.tier3":
				m_tier3Text.text = product.metadata.localizedPriceString;
				break;
			case "iap.cognizer.tier6":
				m_tier6Text.text = product.metadata.localizedPriceString;
				break;
			case "iap.cognizer.tier10":
				m_tier10Text.text = product.metadata.localizedPriceString;
				break;
			case "iap.cognizer.tier20":
				m_tier20Text.text = product.metadata.localizedPriceString;
				break;
			}
		}
		m_ignoreToggleValueChange = false;
		m_playSound = true;
	}

	private void UpdatePurchaseStatus()
	{
		m_playSound = false;
		m_ignoreToggleValueChange = true;
		// Only ticks owned tiers and never unticks any; IDs outside the six cases are skipped.
		for (int i = 0; i < m_products.Length; ++i)
		{
			Product product = m_products[i];
			switch (product.definition.id)
			{
			case "iap.cognizer.tier1":
				if (m_sharedData.CheckForPurchase(product.definition.id))
				{
					m_tier1Toggle.isOn = true;
				}
				break;
			case "iap.cognizer.tier2":
				if (m_sharedData.CheckForPurchase(product.definition.id))
				{
					m_tier2Toggle.isOn = true;
				}
				break;
			case "iap.cognizer.tier3":
				if (m_sharedData.CheckForPurchase(product.definition.id))
				{
					m_tier3Toggle.isOn = true;
				}
				break;
			case "iap.cognizer.tier6":
				if (m_sharedData.CheckForPurchase(product.definition.id))
				{
					m_tier6Toggle.isOn = true;
				}
				break;
			case "iap.cognizer.tier10":
				if (m_sharedData.CheckForPurchase(product.definition.id))
				{
					m_tier10Toggle.isOn = true;
				}
				break;
			case "iap.cognizer.tier20":
				if (m_sharedData.CheckForPurchase(product.definition.id))
				{
					m_tier20Toggle.isOn = true;
				}
				break;
			}
		}
		m_ignoreToggleValueChange = false;
		m_playSound = true;
	}
	#endregion
}

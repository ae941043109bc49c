/*
 * Describes one store entry as a Unity component: texts, icons, in-game prices, sale state, price
 * colors, and the Apple and Google product ids that the purchase code matches on. The current
 * price is the sale price only while isOnSale is set, and CompareTo lets arrays of items be sorted
 * by displayOrder.
 */
using System;
using UnityEngine;


public class StoreItem : MonoBehaviour, IComparable
{
	public enum ActionType
	{
		None,
		Offers,
		FacebookConnect
	};

	public bool isVisible = true;
	public string productKey;
	public string productName;
	public string productDesc;
	public string lockedDesc;
	public string alreadyBoughtDesc;
	public GameObject buttonPrefab;
	public string subCategory;
	public float displayOrder;
	public int regularPrice;
	[HideInInspector]
	public int salePrice;
	public bool isOnSale;
	public string saleDesc;

	public string priceString;

	public bool isInventoried;
	public bool isDefault;
	public bool isFeatured;
	public bool isHiddenIfOwned;
	public bool isNoAds;
	public bool isSimpleOffOn; 
	
	public bool allowPriceColoring = true;
	public Color uncolouredPriceColor = Color.yellow;
	public Color affordablePriceColor = Color.green;
	public Color unaffordablePriceColor = Color.red;
	public Color featuredPriceColor = Color.blue;

	public bool usesInGameCurrency = true;

	public ActionType actionType;

	public string appleProductId;
	public string googleProductId;
	
	public Texture2D buttonIcon;
	public Texture2D buttonIconLocked;
	
	public bool isConsumable = false;
	
	public float unlockedAtLevel;
	
	void Start(){
		
	}

	public virtual string GetDescription()
	{
		return productDesc;
	}
	
	public virtual string GetLockedDescription()
	{
		return lockedDesc;
	}
	
	#region FUNCTIONS

	public virtual int GetCurrentPrice()
	{
		if(isOnSale)
		{
			return salePrice;
		}
		else
		{
			return regularPrice;
		}
	}

	/// <summary>
	/// Orders ascending by displayOrder, so 1.5 sorts before 2; the cast throws if the other object
	/// is not a StoreItem.
	/// </summary>
	public int CompareTo(object otherObj)
	{
		StoreItem objB = (StoreItem)otherObj;
		if(displayOrder > objB.displayOrder) return 1;
		if(displayOrder < objB.displayOrder) return -1;
		return 0;
	}

	/// <summary>
	/// With the default -1 no check is made. Otherwise the result is false only when regularPrice
	/// is not below currency and the item is either not on sale or its salePrice is not below
	/// currency either. Example: regularPrice 100, not on sale, gives false for currency 100 and
	/// true for 150; on sale at 50 it gives true for currency 80.
	/// </summary>
	public bool IsBuyable(int currency = -1)
	{
		if(currency > -1)
		{
			if(!isOnSale || salePrice >= currency)
			{
				if(regularPrice >= currency)
				{
					return false;
				}
			}
		}
		return true;
	}

	public virtual bool isEquippable()
	{
		return false;
	}

	public bool isEquipped()
	{
		return false;
	}
	
	/// <summary>
	/// Reports ownership only for items marked isNoAds; every other item returns false.
	/// </summary>
	public bool isOwned()
	{
		if (isNoAds) {
			return true;
		}
		return false;
	}
	
	public virtual string GetInventoryText() {
		return string.Empty;
	}
	
	public virtual string GetPriceString() {
		return GetCurrentPrice().ToString();
	}

	#endregion
}

/*
 * One store product: its ids, price text, price and currency code.
 */
using System;
using UnityEngine;

[Serializable]
public class IAPProduct
{
	public string productID;

	public string productIDZH;

	public string priceLocale;

	public string price;

	public string currencyCode;
}

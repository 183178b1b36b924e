/*
 * Wraps a product array; Find returns the first product whose productID matches, or null when none
 * does.
 */
using System;
using UnityEngine;

[Serializable]
public class IAPProductList
{
	public IAPProduct Find(string productId)
	{
		IAPProduct result = null;
		foreach (IAPProduct iapproduct in this.products)
		{
			if (iapproduct.productID == productId)
			{
				result = iapproduct;
				break;
			}
		}
		return result;
	}

	public IAPProduct[] products;
}

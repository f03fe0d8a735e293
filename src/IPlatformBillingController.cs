/*
 * Declares a billing backend: an init flag and the non-consumed purchases, plus asynchronous Init,
 * purchase and consume calls that report through callbacks. Price lookup is synchronous and
 * returns a string for each product type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//work for every billing system
public interface IPlatformBillingController
{
	IEnumerable<PurchaseResultBase>	NonConsumedPurchases	{ get; }
	bool							IsInited				{ get; }

	void Init					(Action<bool>		result);
	void PurchaseProduct		(BillingController.ProductType	productType
	                             , Action<PurchaseResultBase>	result);
	void ConsumeProduct			(BillingController.ProductType	productType
	                             , Action<PurchaseResultBase>	result);
	string GetProductPriceForCurrentReginon(BillingController.ProductType productType);
}

/*
 * Holds a guide's access flags and price; Guide.IsAccessible reads isFree and includedInPremium.
 */
using System;

[Serializable]
public class GuideAccess
{
    public bool isFree;
    public bool purchasable;
    public GuidePrice price = new();
    public bool includedInPremium;
    public string stripeProductId;
    public string stripePriceId;
}

[Serializable]
public class GuidePrice
{
    public int amount;
    public string currency;
}

/// <summary>
/// External support and shop links.
/// </summary>
public static class LinksConst
{
    public const string DISCORD_SUPPORT_URL =
        "https://discord.com/channels/000000000000000000/000000000000000001";

    // Linked account changes get proof (LoL scoreboard screenshot).
    public const string DISCORD_LINK_ACCOUNT_URL =
        "https://discord.com/channels/000000000000000000/000000000000000002";

    // Fresh riot account claims route to the mod-reviewed redemption flow.
    public const string DISCORD_LINK_RIOT_ACCOUNT_URL =
        "https://discord.com/channels/000000000000000000/000000000000000003";

    /// <summary>
    /// Shop account page.
    /// </summary>
    public const string SHOPIFY_ACCOUNT_URL = "https://shop.example/account";
    /// <summary>
    /// Product page used when no other checkout link is available.
    /// </summary>
    public const string SHOPIFY_CHECKOUT_FALLBACK_URL =
        "https://shop.example/products/sub-12m-partner";
    /// <summary>
    /// Page where users manage their subscriptions.
    /// </summary>
    public const string PAYPAL_SUBSCRIPTIONS_URL = "https://www.paypal.com/myaccount/autopay/";
}

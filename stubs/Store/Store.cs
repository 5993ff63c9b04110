// Stands in for the app store's billing (in-app purchases). It answers unpaid: no product is ever
// owned, except one a test marks owned itself through SetOwned.
using System;
using System.Collections.Generic;

public static class Store
{
    // The store's catalogue: price per product id.
    private static readonly Dictionary<string, float> prices = new Dictionary<string, float>
    {
        { "no_ads", 2.99f },
        { "color_orange", 0.99f }, { "color_yellow", 0.99f }, { "color_green", 0.99f }, { "color_teal", 0.99f },
        { "color_navy", 0.99f }, { "color_purple", 0.99f }, { "color_maroon", 0.99f }, { "color_gold", 1.99f },
    };
    private static readonly HashSet<string> owned = new HashSet<string>();

    public static float GetPrice(string productId)
    {
        float price;
        return prices.TryGetValue(productId, out price) ? price : 0;
    }

    public static bool IsOwned(string productId) { return owned.Contains(productId); }

    /// <summary>
    /// Answers at once whether the product is paid for; here only a product set owned is.
    /// </summary>
    public static void Purchase(string productId, Action<bool> onPaid) { onPaid(owned.Contains(productId)); }

    /// <summary>
    /// Tests only: the store reports this product as owned.
    /// </summary>
    public static void SetOwned(string productId) { owned.Add(productId); }

    public static void Reset() { owned.Clear(); }
}

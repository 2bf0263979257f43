// Stand-in for the app store's billing, for IAPController: not rebuilt. Every product answers
// unpaid; only a test's own call (MarkBought, visible to the tests alone) marks one bought.
using System.Collections.Generic;

public static class Store
{
    internal static readonly HashSet<string> _bought = new HashSet<string>();

    public static bool IsPurchased(string productId) => _bought.Contains(productId);

    internal static void MarkBought(string productId) => _bought.Add(productId);
}

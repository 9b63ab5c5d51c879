// The product catalogue of the Plugin.InAppBilling stand-in: read from the catalogue.json it ships.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Plugin.InAppBilling
{
    internal static class Catalogue
    {
        private static readonly Lazy<IReadOnlyList<(ItemType Type, InAppBillingProduct Product)>> Loaded =
            new Lazy<IReadOnlyList<(ItemType, InAppBillingProduct)>>(Load);

        public static IReadOnlyList<(ItemType Type, InAppBillingProduct Product)> Entries => Loaded.Value;

        internal static InAppBillingProduct Copy(this InAppBillingProduct product) => new InAppBillingProduct
        {
            ProductId = product.ProductId,
            LocalizedPrice = product.LocalizedPrice,
            MicrosPrice = product.MicrosPrice
        };

        /// <summary>
        /// Product info comes from this embedded resource, read once on first use, where the real
        /// plugin asks the platform's store.
        /// </summary>
        private static IReadOnlyList<(ItemType, InAppBillingProduct)> Load()
        {
            using var stream = typeof(Catalogue).Assembly.GetManifestResourceStream("Plugin.InAppBilling.catalogue.json")
                ?? throw new InvalidOperationException("The store's catalogue.json is missing.");
            using var document = JsonDocument.Parse(stream);
            return document.RootElement.GetProperty("products").EnumerateArray()
                .Select(p => (Enum.Parse<ItemType>(p.GetProperty("itemType").GetString()), new InAppBillingProduct
                {
                    ProductId = p.GetProperty("productId").GetString(),
                    LocalizedPrice = p.GetProperty("localizedPrice").GetString(),
                    MicrosPrice = p.GetProperty("microsPrice").GetInt64()
                }))
                .ToList();
        }
    }
}

// Stand-in for the app store behind Unity IAP, priced from stubs/Purchasing/catalogue.json. It answers UNPAID: every purchase
// fails (PaymentDeclined); only a test's own StandInStore.CompleteNextPurchase() pays the next one; no setting, env var or start option can.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public sealed class StandInStore : IStoreController
    {
        static bool s_CompleteNext;
        readonly IStoreListener m_Listener;
        readonly HashSet<string> m_Unfinished = new HashSet<string>();

        internal StandInStore(IStoreListener listener, Product[] products)
        {
            m_Listener = listener;
            this.products = new ProductCollection(products);
        }

        // Test hook: the next purchase started is paid and delivered through ProcessPurchase.
        public static void CompleteNextPurchase()
        {
            s_CompleteNext = true;
        }

        // A product id missing from the catalogue comes back without a price, not available to purchase.
        internal static Product[] Retrieve(List<string> productIds)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "stubs", "Purchasing", "catalogue.json");
            var prices = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
            return productIds.ConvertAll(id => new Product(id, prices.TryGetValue(id, out var price) ? price : null)).ToArray();
        }

        public ProductCollection products { get; private set; }

        // A product stays unfinished from its purchase until it fails, or is completed or confirmed.
        public void InitiatePurchase(Product product)
        {
            var id = product.definition.id;
            var pay = s_CompleteNext;
            s_CompleteNext = false;
            if (!m_Unfinished.Add(id))
            {
                Engine.Later(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            Engine.Later(() =>
            {
                if (!product.availableToPurchase || !pay)
                {
                    m_Unfinished.Remove(id);
                    m_Listener.OnPurchaseFailed(product, product.availableToPurchase ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
                }
                else if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                {
                    m_Unfinished.Remove(id);
                }
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            m_Unfinished.Remove(product.definition.id);
        }
    }
}

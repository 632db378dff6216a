// Stand-in for Unity IAP (UnityEngine.Purchasing.ConfigurationBuilder and StandardPurchasingModule): the list
// of products to sell, built for the standard store module.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        /// <summary>
        /// The module is ignored here; Unity IAP's builder takes its configuration from the module
        /// passed in.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }

        internal ProductCollection Products()
        {
            List<Product> all = new List<Product>();
            foreach (ProductDefinition definition in definitions) all.Add(new Product(definition));
            return new ProductCollection(all);
        }
    }
}

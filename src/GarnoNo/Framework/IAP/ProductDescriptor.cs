/*
 * A serializable description of one store product, set in inspector arrays such as
 * ElteFenSettings.Products or built in code. StoreListener registers its ProductId and Type, and
 * RubyIAPService uses PriceInUSD for analytics and as the fallback price.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GarnoNo.Framework.IAP
{
    [Serializable]
    public class ProductDescriptor
    {
        [Tooltip("The product identifier, as entered in stores. Usually of the form com.companyname.iap.productname")]
        [SerializeField]
        private string productId;

        [SerializeField] private ProductType type;

        [Tooltip("The real price the user is paying in USD (eg: 2.99 if the user pays 2.99$ for the product)")]
        [SerializeField]
        private float priceInUSD;

        public ProductDescriptor(string productId, ProductType type, float priceInUsd)
        {
            this.productId = productId;
            this.type = type;
            this.priceInUSD = priceInUsd;
        }

        /// <summary>
        /// These properties only have getters, so code can read the inspector or constructor values
        /// but cannot assign them.
        /// </summary>
        public string ProductId { get => productId; }
        public ProductType Type { get => type; }
        public float PriceInUSD { get => priceInUSD; }
    }
}

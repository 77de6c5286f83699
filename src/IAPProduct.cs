/*
 * Copies a Unity IAP product's metadata into read-only properties, which IAPModel keys by IAPItem.
 * The IAPItem comes from the store-specific id through IAPModel.GetIAPItemFromProductIdentifier,
 * so that id must be the bundle identifier, a dot and the item name. The price is stored as text,
 * which IAPModel.GetIAPPrice parses back into a number. The currency symbol is derived from the
 * ISO code rather than taken from the localized price string.
 */
using UnityEngine.Purchasing;

public class IAPProduct
{
    #region Properties

    public string productId { get; private set; }
    public IAPItem iapItem { get; private set; }
    public string price { get; private set; }
    public string currencyCode { get; private set; }
    public string currencySymbol { get; private set; }
    public string formattedPrice { get; private set; }
    public string title { get; private set; }
    public string description { get; private set; }
    /// <summary>
    /// Kept so BuyProduct can pass the same object back to the store controller.
    /// </summary>
    public Product unityIAPProduct { get; private set; }

    #endregion

    public IAPProduct(Product _product)
    {
        productId = _product.definition.storeSpecificId;
        iapItem = IAPModel.GetIAPItemFromProductIdentifier(productId);
        // localizedPrice is a decimal, turned into text here; GetIAPPrice parses it back and falls
        // back to the USD default when the result is not above 0.02.
        price = _product.metadata.localizedPrice.ToString();
        currencyCode = _product.metadata.isoCurrencyCode;
        currencySymbol = ConvertCurrencyCodeToCurrencySymbol(_product.metadata.isoCurrencyCode);
        formattedPrice = _product.metadata.localizedPriceString;
        title = _product.metadata.localizedTitle;
        description = _product.metadata.localizedDescription;
        unityIAPProduct = _product;
    }

    public override string ToString()
    {
        return string.Format("[{0}] productId: {1}, price: {2}, currencyCode:{3}, currencySymbol:{4}, formattedPrice:{5}, title: {6}, description: {7}",
            iapItem, productId, price, currencyCode, currencySymbol, formattedPrice, title, description);
    }

    /// <summary>
    /// Maps ISO currency codes to display symbols. Any code not listed, USD
    /// included, falls back to "$".
    /// </summary>
    public static string ConvertCurrencyCodeToCurrencySymbol(string inputString)
    {
        string currencySymbol = "$";
        // A null code matches no case and gets "$"; some symbols are shared, e.g. CNY and JPY both
        // map to ¥, and NOK and SEK both map to kr.
        switch (inputString)
        {
            case "BOB":
                currencySymbol = "$b";
                break;
            case "BRL":
                currencySymbol = "R$";
                break;
            case "BYR":
                currencySymbol = "р.";
                break;
            case "BZD":
                currencySymbol = "BZ$";
                break;
            case "CNY":
                currencySymbol = "¥";
                break;
            case "CHF":
                currencySymbol = "fr.";
                break;
            case "CRC":
                currencySymbol = "₡";
                break;
            case "EUR":
                currencySymbol = "€";
                break;
            case "GBP":
                currencySymbol = "£";
                break;
            case "GTQ":
                currencySymbol = "Q";
                break;
            case "HKD":
                currencySymbol = "HK$";
                break;
            case "JPY":
                currencySymbol = "¥";
                break;
            case "NOK":
                currencySymbol = "kr";
                break;
            case "PEN":
                currencySymbol = "S/.";
                break;
            case "SEK":
                currencySymbol = "kr";
                break;
            case "UYU":
                currencySymbol = "$U";
                break;
        }
        return currencySymbol;
    }
}

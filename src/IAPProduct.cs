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
    public Product unityIAPProduct { get; private set; }

    #endregion

    public IAPProduct(Product _product)
    {
        productId = _product.definition.storeSpecificId;
        // The store-specific id must contain the bundle-identifier prefix, or parsing the IAPItem
        // fails.
        iapItem = IAPModel.GetIAPItemFromProductIdentifier(productId);
        // decimal.ToString uses the current culture, and GetIAPPrice parses it back with
        // float.TryParse.
        price = _product.metadata.localizedPrice.ToString();
        currencyCode = _product.metadata.isoCurrencyCode;
        currencySymbol = ConvertCountryCodeToCurrencyCode(_product.metadata.isoCurrencyCode);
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
    /// Despite the name, this maps ISO currency codes to display symbols. Any code not listed, USD
    /// included, falls back to "$".
    /// </summary>
    public static string ConvertCountryCodeToCurrencyCode(string inputString)
    {
        string currencyCode = "$";
        switch (inputString)
        {
            case "BOB":
                currencyCode = "$b";
                break;
            case "BRL":
                currencyCode = "R$";
                break;
            case "BYR":
                currencyCode = "р.";
                break;
            case "BZD":
                currencyCode = "BZ$";
                break;
            case "CNY":
                // CNY and JPY share the same symbol, as do NOK and SEK, so the symbol alone does
                // not identify the currency.
                currencyCode = "¥";
                break;
            case "CHF":
                currencyCode = "fr.";
                break;
            case "CRC":
                currencyCode = "₡";
                break;
            case "EUR":
                currencyCode = "€";
                break;
            case "GBP":
                currencyCode = "£";
                break;
            case "GTQ":
                currencyCode = "Q";
                break;
            case "HKD":
                currencyCode = "HK$";
                break;
            case "JPY":
                currencyCode = "¥";
                break;
            case "NOK":
                currencyCode = "kr";
                break;
            case "PEN":
                currencyCode = "S/.";
                break;
            case "SEK":
                currencyCode = "kr";
                break;
            case "UYU":
                currencyCode = "$U";
                break;
        }
        return currencyCode;
    }
}

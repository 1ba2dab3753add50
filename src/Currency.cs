/*
 * Builds a lookup from currency symbols to currency codes, then finds which known symbol appears
 * in a price string. Initialize fills the shared table once from .NET culture data for the fixed
 * locale list, and Find reads the singleton instance's table. Initialize must therefore run before
 * Find; on an empty table Find returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TALDAREN;

public class Currency : Singleton<Currency>
{
    public Dictionary<string, CurrencyInfo> currencyTable = new Dictionary<string, CurrencyInfo>();
    
    /// <summary>
    /// Each entry is "culture name,currency code". The symbol comes from the culture and the code
    /// from the text after the comma.
    /// </summary>
    readonly string[] Locales =
    {
        "en-US,USD",
        "it-IT,EUR",
        "ar-AE,AED",
        "en-GB,GBP",
        "he-IL,ILS",
        "hi-IN,INR",
        "id-ID,IDR",
        "uk-UA,UAH",
        "ar-EG,EGP",
        "es-CR,CRC",
        "ar-SA,SAR",
        "it-CH,CHF",
        "sv-SE,SEK",
        "th-TH,THB",
        "cs-CZ,CZK",
        "tr-TR,TRY",
        "en-PH,PHP",
        "bg-BG,BGN",
        "vi-VN,VND",
        "es-VE,VEF",
        "es-PE,PEN",
        "es-BO,BOB",
        "pl-PL,PLN",
        "ar-MA,MAD",
        "lt-LT,LTL",
        "ar-LB,LBP",
        "ru-RU,RUB",
        "zh-TW,TWD",
        "ja-JP,JPY",
        "ko-KR,KRW",
        "zh-HK,HKD",
    };

    public void Initialize()
    {
        // A table with entries counts as done. If every locale failed, the table stays empty and
        // the next call tries again.
        if ( currencyTable.Count > 0 )
        {
            return;
        }
        currencyTable = new Dictionary<string, CurrencyInfo>();

        foreach ( var locale in Locales )
        {
            try
            {
                var param           = locale.Split( ',' );
                var cultureInfo     = new CultureInfo( param[0] );
                var numFormat       = cultureInfo.NumberFormat;
                var currencyInfo    = new CurrencyInfo( param[1], cultureInfo );
                // Add throws on a symbol that is already present. The catch then skips that
                // locale, so the earlier entry in Locales keeps a shared symbol. Culture names the
                // runtime does not support are skipped the same way.
                currencyTable.Add( numFormat.CurrencySymbol, currencyInfo );
            }
            catch ( Exception )
            {
            }
        }

        //JPYは、JPのLocalにIdentifier が必要となるため、￥も追加.
        if ( currencyTable.ContainsKey( "￥" ) == false )
        {
            // This is added only when no locale produced this key, so the Add cannot throw.
            CurrencyInfo currencyInfo    = new CurrencyInfo( "JPY", new CultureInfo( "ja-JP" ) );
            currencyTable.Add( "￥", currencyInfo );
        }
    }

    public string Find( string priceText )
    {
        var currencyCode = string.Empty;

        // Dictionary key order is not defined, so if several symbols occur in priceText, which one
        // wins is not fixed.
        foreach ( var currency in instance.currencyTable.Keys )
        {
            if ( priceText.IndexOf( currency ) >= 0 )
            {
                currencyCode = instance.currencyTable[ currency ].currencyCode;
                break;
            }
        }

        return currencyCode;
    }
}

/*
 * Pairs a currency code with the culture used to format amounts in it.
 */
using System.Globalization;

public class CurrencyInfo
{
	public string currencyCode;
	public CultureInfo cultureInfo;

	public CurrencyInfo(string currencyCode, CultureInfo cultureInfo)
	{
		this.currencyCode = currencyCode;
		this.cultureInfo = cultureInfo;
	}
}

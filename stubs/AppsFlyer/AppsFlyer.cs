// Stands in for the AppsFlyer SDK (global AppsFlyer class): takes each receipt validation request
// and sends nothing.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> additionalParameters)
    {
    }
}

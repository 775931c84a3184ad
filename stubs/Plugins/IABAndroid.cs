// Stands in for the Google Play in-app billing Android plug-in: init records the key; no store is reached, so nothing is ever paid.
public class IABAndroid
{
    static string key;

    public static void init(string publicKey)
    {
        key = publicKey;
    }
}

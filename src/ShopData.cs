/// <summary>
/// Serializable shop entry whose fields, including price and amount, are all strings.
/// </summary>
[System.Serializable]
public class ShopData
{
    public string key;
    public string type;
    public string amount;
    public string icon;
    public string price;
    public string google_key;
    public string apple_key;
}

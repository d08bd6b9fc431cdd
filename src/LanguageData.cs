/// <summary>
/// Serializable record holding a key string, a type string and a string array.
/// </summary>
[System.Serializable]
public class LanguageData
{
    public string key;
    public string type;
    public string[] languages;
}

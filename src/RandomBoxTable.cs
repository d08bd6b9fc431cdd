/// <summary>
/// Serializable table rows with type, value, names, three integer columns and a script string, plus
/// a list wrapper.
/// </summary>
[System.Serializable]
public class RandomBoxTableList
{
    public RandomBoxTable[] data;
}

[System.Serializable]
public class RandomBoxTable
{
    public string type;
    public string value;
    public string item_name;
    public string icon_name;
    public int normal;
    public int ads;
    public int vip;

    public string script;
}

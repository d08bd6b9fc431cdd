/// <summary>
/// Serializable record holding a single integer mission type field.
/// </summary>
[System.Serializable]
public class StageInfoData
{
    public int missionType;
}

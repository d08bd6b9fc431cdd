using System;
using System.Collections.Generic;

/// <summary>
/// Resources/CreationLevelTable.json: the weights of new tiles. A stage picks the group whose id
/// is its creationLimitTable entry; within it the row with the highest highNumber not above the
/// board's highest number is used.
/// </summary>
[Serializable]
public class CreationLevelTable
{
    public List<CreationLevelGroup> table = new List<CreationLevelGroup>();
}

[Serializable]
public class CreationLevelGroup
{
    public int id;
    /// <summary>
    /// Sorted by highNumber, ascending.
    /// </summary>
    public List<CreationLevelData> group = new List<CreationLevelData>();
}

[Serializable]
public class CreationLevelData
{
    public int highNumber;
    /// <summary>
    /// Twelve weights for the numbers 2, 4, ... 4096.
    /// </summary>
    public int[] creationTable = new int[12];
}

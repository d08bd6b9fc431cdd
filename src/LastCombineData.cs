/*
 * Holds one grid coordinate pair, set once through the constructor.
 */
using UnityEngine;

public class LastCombineData
{
    public int x, y;

    public LastCombineData(int _x, int _y)
    {
        x = _x;
        y = _y;
    }
}

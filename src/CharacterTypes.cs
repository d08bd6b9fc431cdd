using UnityEngine;

/// <summary>
/// Block numbers by value; X and MALESpecial are the two special faces after 4096.
/// </summary>
public enum BLOCK
{
    MALE2 = 2,
    MALE4 = 4,
    MALE8 = 8,
    MALE16 = 16,
    MALE32 = 32,
    MALE64 = 64,
    MALE128 = 128,
    MALE256 = 256,
    MALE512 = 512,
    MALE1024 = 1024,
    MALE2048 = 2048,
    MALE4096 = 4096,
    X = 10000,
    MALESpecial = 10002,
}

public enum BLOCK_ANIMATION { NONE, IDLE, MOVE, CANNOT_MOVE, COMBINE }

public enum EMOTION_STATE { ANIMATION, STATIC }

/// <summary>
/// Where a character's face parts and number sit for one block number. A struct, so a filled
/// value can be changed and added again as a new entry.
/// </summary>
public struct Pos_Corrention
{
    public Vector3 FacePos;
    public Vector3 EyePos;
    public Vector3 MouthPos;
    public Vector3 BodyPos;
    public Vector3 NumPos;
    public Vector3 NumSize;
    public Color color;
}

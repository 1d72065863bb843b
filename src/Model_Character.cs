using System;

/// <summary>
/// One character (or special ball) from TableData_Characters. ExperienceGained, IsUnlocked and
/// ViewedOnce come from the save file when DatabaseManager reads it.
/// </summary>
public class Model_Character
{
    #region Table Data

    public Guid CharacterSaveFileKey;
    public string Name;
    public string DescriptionLevel1;
    public string DescriptionLevel2;
    public string DescriptionLevel3;
    public int BallTypeID;
    public int BallSpriteIndex;
    public int MapSpriteIndex;

    /// <summary>
    /// The Model_Rarity TypeID of this character.
    /// </summary>
    public int Rarity;

    /// <summary>
    /// The level bonus: 0 score, 1 time, 2 large ball, 3 bomb (see CharacterMath).
    /// </summary>
    public int LevelBonusType;
    public Constants.Gender Gender;

    /// <summary>
    /// Magic, bomb and egg balls: not on the map and never rewarded.
    /// </summary>
    public bool IsSpecialBall;

    /// <summary>
    /// The BaseAbilityScript subclass this character runs in fever mode; null for special balls.
    /// </summary>
    public Type AbilityType;

    #endregion

    #region Save File Data

    public int ExperienceGained;
    public bool IsUnlocked;
    public bool ViewedOnce;

    #endregion
}

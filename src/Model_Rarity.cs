/// <summary>
/// One rarity tier from TableData_Rarities.
/// </summary>
public class Model_Rarity
{
    public int TypeID;
    public string Name;

    /// <summary>
    /// Base chance in percent of rolling this tier at game over, before the score bonus.
    /// </summary>
    public float BaseRollChance;
}

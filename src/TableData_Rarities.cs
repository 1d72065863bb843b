using System.Collections.Generic;

/// <summary>
/// The rarity tiers. TypeID 0 has no chance of its own: the game-over roll returns 0 when no better tier
/// comes up, so it must exist and hold characters. Each new instance builds a fresh list.
/// </summary>
public class TableData_Rarities
{
    #region Members

    public List<Model_Rarity> LocalData;

    #endregion

    #region Constructor

    public TableData_Rarities()
    {
        LocalData = new List<Model_Rarity>
        {
            new Model_Rarity { TypeID = 0, Name = "Common", BaseRollChance = 0 },
            new Model_Rarity { TypeID = 1, Name = "Normal", BaseRollChance = 40 },
            new Model_Rarity { TypeID = 2, Name = "Rare", BaseRollChance = 20 },
            new Model_Rarity { TypeID = 3, Name = "Epic", BaseRollChance = 10 },
            new Model_Rarity { TypeID = 4, Name = "Legendary", BaseRollChance = 5 },
            new Model_Rarity { TypeID = 5, Name = "Mythic", BaseRollChance = 2 }
        };
    }

    #endregion
}

/*
 * Builds the game's character table: each instance fills LocalData with fresh Model_Character
 * records, made by two private helpers from fixed Guid keys and literal values. Character gives a
 * collectible its ability type, rarity, level bonus type, gender and a description for each of
 * three levels. SpecialBall gives only a key, a name and a ball type, and marks the record as
 * special. Both helpers copy the ball type id into the ball and map sprite indexes, so one number
 * picks a character's type and both of its sprites.
 */
using System;
using System.Collections.Generic;
using Constants;

/// <summary>
/// Every character of the game: the 16 collectible ones (ball types 0 to 15) and the special balls
/// (16 to 20). Each new instance builds a fresh list, so callers may change it freely.
/// </summary>
public class TableData_Characters
{
    #region Members

    /// <summary>
    /// The collectibles are in ball type order: the entry at index n, for n from 0 to 15, has
    /// BallTypeID n, so for them list index and ball type agree. The special balls follow from
    /// index 16.
    /// </summary>
    public List<Model_Character> LocalData;

    #endregion

    #region Constructor

    public TableData_Characters()
    {
        // Arguments run key, ball type, name, ability type, rarity, level bonus type, gender, then
        // the level 1 to 3 texts. Magic Cat, for example, is ball type 1 with MagicCatAbility,
        // rarity 2 and level bonus type 1. Rarities used here run from 0 to 5 and level bonus
        // types from 0 to 3, and every key is a distinct Guid. Wizard Cat shares MagicCatAbility
        // and its texts with Magic Cat, and Pirate Cat shares ScrappyCatAbility with Scrappy Cat,
        // so an ability type alone does not identify a character.
        LocalData = new List<Model_Character>
        {
            // The starter character: its key is the one Reg writes into a new save.
            Character("87cc0517-8227-4e3c-8b98-77d6fb105d0d", 0, "Beam Cat", typeof(HorizontalClearAbility), 0, 0, Gender.Male,
                "Fires a beam across the board that clears every ball it touches.",
                "Fires a 20% wider beam that clears every ball it touches.",
                "Fires a 50% wider beam that clears every ball it touches."),
            Character("0426618e-2d11-43bc-ae38-d4aa20e93303", 1, "Magic Cat", typeof(MagicCatAbility), 2, 1, Gender.Female,
                "Casts a magic blast that clears the balls in the middle of the board.",
                "Casts a bigger magic blast that clears the balls in the middle of the board.",
                "Casts a huge magic blast that clears the balls in the middle of the board."),
            Character("88682ecc-8645-452e-a155-e58fa0373c1a", 2, "Cupcake Cat", typeof(CupcakeCatAbility), 0, 2, Gender.Female,
                "Drops a cupcake on a random ball and clears the balls around it.",
                "Drops 2 cupcakes on random balls and clears the balls around them.",
                "Drops 3 cupcakes on random balls and clears the balls around them."),
            Character("13e444b8-5418-46a1-8781-9c72afc14e40", 3, "Scrappy Cat", typeof(ScrappyCatAbility), 0, 3, Gender.Male,
                "Adds 4 to your combo and refills the combo timer.",
                "Adds 7 to your combo and refills the combo timer.",
                "Adds 10 to your combo and refills the combo timer."),
            Character("32118cff-3ec4-4997-bba2-feb9d53e3ad8", 4, "Frog Cat", typeof(FrogJumpAbility), 1, 0, Gender.Male,
                "For 8 seconds, turns the highest ball into a frog and makes it hop every 1.5 seconds.",
                "For 8 seconds, turns the highest ball into a frog and makes it hop every second.",
                "For 8 seconds, turns the highest ball into a frog and makes it hop every half second."),
            Character("7e8747fe-58e0-4c2a-8d7d-42631c6e8c2c", 5, "Chicken Cat", typeof(ChickenCatAbility), 1, 1, Gender.Female,
                "Drops 2 eggs that turn the balls they hit into egg or fire balls.",
                "Drops 3 eggs that turn the balls they hit into egg or fire balls.",
                "Drops 4 eggs that turn the balls they hit into egg or fire balls."),
            Character("3d4e45ca-3870-4403-a4dc-82900248f216", 6, "Hatty Catty", typeof(HatCatAbility), 1, 2, Gender.Female,
                "Pulls up to 6 extra seconds out of the hat.",
                "Pulls up to 9 extra seconds out of the hat.",
                "Pulls up to 13 extra seconds out of the hat."),
            Character("94ed5170-ef8b-4612-8551-6ee9820ebc20", 7, "Ice Cat", typeof(IceShatterAbility), 2, 3, Gender.Female,
                "Freezes the clock for 4 seconds.",
                "Freezes the clock for 5 seconds.",
                "Freezes the clock for 6 seconds."),
            Character("ad0173fa-e27b-4b15-bb5e-8ad19abd1f58", 8, "Jailhouse Cat", typeof(JailhouseAbility), 2, 0, Gender.Male,
                "Locks 2 random balls away inside small eggs.",
                "Locks 3 random balls away inside small eggs.",
                "Locks 4 random balls away inside small eggs."),
            Character("4d472e34-31d8-47c8-8da7-83bfcb247ade", 9, "Monday Cat", typeof(MondayCatAbility), 3, 1, Gender.Male,
                "Blows up a random ball into a large ball and shakes up the board.",
                "Blows up 2 random balls into large balls and shakes up the board.",
                "Blows up 3 random balls into large balls and shakes up the board."),
            Character("1b33b1c4-6291-427a-9ed0-8b12b52f71c5", 10, "Dog Cat", typeof(DogCatAbility), 3, 2, Gender.Male,
                "Chases 3 balls of the most common colour off the board.",
                "Chases 6 balls of the most common colour off the board.",
                "Chases every ball of the most common colour off the board."),
            Character("5b3950e8-3e13-46c8-8ef4-c01853b09afb", 11, "Ninja Cat", typeof(NinjaCatAbility), 4, 3, Gender.Male,
                "Slashes the middle of the board and clears the plain balls there.",
                "Slashes the middle of the board and clears the plain balls there.",
                "Slashes a wider part of the board and clears the plain balls there."),
            Character("020a4d7e-8847-4675-bd6d-41d5ba38c7b5", 12, "Sabretooth", typeof(SabretoothAbility), 4, 0, Gender.Male,
                "Bites the middle of the board and clears every ball there, eggs and large balls too.",
                "Bites a wider part of the board and clears every ball there, eggs and large balls too.",
                "Bites the widest part of the board and clears every ball there, eggs and large balls too."),
            Character("0dab2a4d-1c26-431e-b9ee-c0c6dea0921c", 13, "Starfall Cat", typeof(StarfallAbility), 5, 1, Gender.Female,
                "For 6 seconds stars fall; tap one to blow up the balls near it.",
                "For 5 seconds stars fall; tap one to blow up the balls near it.",
                "For 4 seconds stars fall; tap one to blow up the balls right by it."),
            Character("9fb1f1d9-dedc-48e0-bc65-a4e40e9a8683", 14, "Wizard Cat", typeof(MagicCatAbility), 5, 2, Gender.Male,
                "Casts a magic blast that clears the balls in the middle of the board.",
                "Casts a bigger magic blast that clears the balls in the middle of the board.",
                "Casts a huge magic blast that clears the balls in the middle of the board."),
            Character("28966fe7-7f3e-4e7c-b27b-d70d07dc7b7f", 15, "Pirate Cat", typeof(ScrappyCatAbility), 4, 3, Gender.Female,
                "Adds 4 to your combo and refills the combo timer.",
                "Adds 7 to your combo and refills the combo timer.",
                "Adds 10 to your combo and refills the combo timer."),

            // Special balls: no ability, not on the map, never rewarded.
            SpecialBall("09f16d97-2ce0-4062-a6a7-ec257d0fd7c3", BallType.Magic, "Magic Ball"),
            SpecialBall("1ce12516-747e-4cc1-a67e-6229e0179fae", BallType.Bomb, "Bomb Ball"),
            SpecialBall("c3c8d6bb-dba1-4a8f-970c-57b475821eff", BallType.Egg, "Egg Ball"),
            SpecialBall("9ff24763-6b4c-4260-8d5e-da1693d1f487", BallType.EggSmall, "Small Egg Ball"),
            SpecialBall("270f2d04-a420-42b6-b739-bb573ed1de57", BallType.Fire, "Fire Ball")
        };
    }

    #endregion

    #region Methods

    /// <summary>
    /// Descriptions are stored per level, and rarity and level bonus type go in unchanged. The ball
    /// and map sprite indexes both take ballTypeID, so Frog Cat (4) uses ball sprite 4 and map
    /// sprite 4.
    /// </summary>
    private static Model_Character Character(string key, int ballTypeID, string name, Type abilityType, int rarity,
        int levelBonusType, Gender gender, string descriptionLevel1, string descriptionLevel2, string descriptionLevel3)
    {
        // new Guid throws a FormatException on a malformed key string, so one bad key stops the
        // whole table from being built.
        return new Model_Character
        {
            CharacterSaveFileKey = new Guid(key),
            Name = name,
            DescriptionLevel1 = descriptionLevel1,
            DescriptionLevel2 = descriptionLevel2,
            DescriptionLevel3 = descriptionLevel3,
            BallTypeID = ballTypeID,
            BallSpriteIndex = ballTypeID,
            MapSpriteIndex = ballTypeID,
            Rarity = rarity,
            LevelBonusType = levelBonusType,
            Gender = gender,
            AbilityType = abilityType
        };
    }

    /// <summary>
    /// The ability type, descriptions, rarity, level bonus type and gender are left at their type
    /// defaults, which is null for the ability type and the texts. IsSpecialBall is set so these
    /// records can be told apart from collectible characters.
    /// </summary>
    private static Model_Character SpecialBall(string key, int ballTypeID, string name)
    {
        return new Model_Character
        {
            CharacterSaveFileKey = new Guid(key),
            Name = name,
            BallTypeID = ballTypeID,
            BallSpriteIndex = ballTypeID,
            MapSpriteIndex = ballTypeID,
            IsSpecialBall = true
        };
    }

    #endregion
}

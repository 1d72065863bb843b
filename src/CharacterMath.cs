using UnityEngine;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Computes levels, which range from 1 to 30, along with score-based bonuses and item-unlock rolls.
/// </summary>
public class CharacterMath {
	
	private List<int> _allExperienceBrackets;

	public CharacterMath ()
	{
		_allExperienceBrackets = new List<int>();
		
		// Index i holds the experience needed for level i+1. For example, index 0 is 0, index 1 is
		// 81 and index 2 is 324.
		for( int i =0; i < 30; i++ )
		{
			_allExperienceBrackets.Add(GetExperiencePointsFromLevel(i));
		}
	}


	/// <summary>
	/// Uses the formula 80.9 × level², rounded. Level 1 gives 81, level 2 gives 324 and level 3
	/// gives 728.
	/// </summary>
	public int GetExperiencePointsFromLevel( int level )
	{
		return Mathf.RoundToInt(level * 50 * (level *1.618f));
	}
	
	/// <summary>
	/// Returns one more than the highest bracket index reached. An experience of 0 gives level 1,
	/// 100 gives level 2, and anything at or above the last bracket gives level 30.
	/// </summary>
	public int GetLevelFromExperience( int experiencePoints )
	{		
		int curLevel = 1;
		
		for( int i = 0; i < _allExperienceBrackets.Count ; i++ )
		{
			if( _allExperienceBrackets[i] <= experiencePoints )
			{
				curLevel = i+1;
			}
		}
		return curLevel;
	}

	public int GetPercentageOfCurrentLevelProgress( int experience )
	{
		// Shouldnt go below zero

		if( experience < 0 )
		{ experience = 0; }


		int level = GetLevelFromExperience(experience );
		
		// Level 30 is the cap, so there is no next bracket to measure progress against.
		if( level == 30 )
		{
			return 100;
		}

		// For example, 100 experience is level 2. Here prevExp is 81 and curExp is 324, so the
		// progress is 19 out of 243.
		int curExp = GetExperiencePointsFromLevel( level );
		int prevExp = GetExperiencePointsFromLevel( level - 1 );

		int totalAmountOfExperienceDeltaNeeded = curExp - prevExp;
		int currentExperienceDelta = experience - prevExp;
		int percentage = UnityHelper.GetPercentageOfTwoNumbers(currentExperienceDelta,totalAmountOfExperienceDeltaNeeded);

		return percentage;
		
	}


	/// <summary>
	/// For example, a score of 150000 gives 2. Boundary values take the lower tier, so 200000 also
	/// gives 2.
	/// </summary>
	public int GetUnlockBoostIntFromScore( int score )
	{
		if( score < 100000 )
		{
			return 1;
		}
		else if( score >= 100000 && score <= 200000 )
		{
			return 2;
		}
		else if( score >= 200000 && score <= 300000 )
		{
			return 3;
		}
		else if( score >= 300000 && score <= 400000 )
		{
			return 4;
		}

		else if( score >= 400000 )
		{
			return 5;
		}
	
		return 1;
	}

	/// <summary>
	/// Values below 1 fall through to "GOOD".
	/// </summary>
	public string GetUnlockBoostTextFromInt( int unlockBoost )
	{
		if( unlockBoost == 1 )
		{
			return "GOOD";
		}
		else if( unlockBoost == 2 )
		{
			return "VERY GOOD";
		}
		else if( unlockBoost == 3 )
		{
			return "GREAT";
		}
		else if( unlockBoost == 4 )
		{
			return "AMAZING";
		}
		else if( unlockBoost >= 5 )
		{
			return "INCREDIBLE";
		}
		
		return "GOOD";
	}

	public int GetBonusExperienceFromLevel( int experience )
	{
		return 50* GetLevelFromExperience(experience);
	}

	public int GetExperienceFromGameScore( int score )
	{
		// For example, a score of 12345 gives 12 experience.
		return score/ 1000; // Just using this to scale bigger numbers.
	}


	public int RollItemUnlockChances(){
		
		// Clamped to the range 0 to 1. For example, a score of 50000 halves every base chance.
		float unlockBonus = Mathf.Clamp((Reg.Instance.CurrentScore/ 100000f), 0, 1); //Max score we designed for.
		
		// What is the base chance when Player Score is ZERO (0,0);
		
		List<Model_Rarity> rarities = DatabaseManager.Instance.GetAllRarities();
		
		// Each rarity with TypeID 1 to 5 must exist. Otherwise FirstOrDefault returns null and
		// reading BaseRollChance throws.
		float percMythic = rarities.FirstOrDefault(q=>q.TypeID == 5).BaseRollChance;
		float percLegendary = rarities.FirstOrDefault(q=>q.TypeID == 4).BaseRollChance;
		float percEpic = rarities.FirstOrDefault(q=>q.TypeID == 3).BaseRollChance;	
		float percRare = rarities.FirstOrDefault(q=>q.TypeID == 2).BaseRollChance;	
		float percNormal = rarities.FirstOrDefault(q=>q.TypeID == 1).BaseRollChance;
		
		// Adjust the base chance by the unlocker bonus.
		percMythic *= unlockBonus;
		percLegendary *= unlockBonus;
		percEpic *= unlockBonus;
		percRare *= unlockBonus;
		percNormal *= unlockBonus;
		

	
		// Now add the score bonus if the player was lucky for the game
		float scoreRewardBonusMax = 0.1f;  //this number at max score adds a 10% to the base chance
		float scoreRewardBonusMax2 = 0.5f; //this number at max score adds a 50% to the base chance
		float scoreRewardBonusMax3 = 1.25f; //this number at max score adds a 125% to the base chance
		float scoreRewardBonusMax4 = 2.5f; //this number at max score adds a 250% to the base chance
		float scoreRewardBonusMax5 = 4f; //this number at max score adds a 400% to the base chance
		// Not clamped, so scores above 100000 keep increasing the bonus.
		float curPlayerScore = Reg.Instance.CurrentScore / 100000f; //100,000 is the max score we designed for.
		float scoreBonus = scoreRewardBonusMax * curPlayerScore;
		float scoreBonus2 = scoreRewardBonusMax2 * curPlayerScore;
		float scoreBonus3 = scoreRewardBonusMax3 * curPlayerScore;
		float scoreBonus4 = scoreRewardBonusMax4 * curPlayerScore;
		float scoreBonus5 = scoreRewardBonusMax5 * curPlayerScore;

		// The sum of all these chance should be LESS than 1, because there is a chance to roll nothing.. that number will fluctuate between 50% to 95% in borderline cases. 
		
		// This roll will need to roll between 0 - 10,000;
		
		int percMythicAdjusted = Mathf.RoundToInt((percMythic + scoreBonus)*100 );
		int percLegendaryAdjusted = percMythicAdjusted + Mathf.RoundToInt( (percLegendary + scoreBonus2)*100 );
		int percEpicAdjusted = percLegendaryAdjusted + Mathf.RoundToInt((percEpic + scoreBonus3)*100 );
		int percRareAdjusted = percEpicAdjusted + Mathf.RoundToInt((percRare+ scoreBonus4)*100 );
		int percNormalAdjusted = percRareAdjusted + Mathf.RoundToInt((percNormal+ scoreBonus5)*100 );
		// The roll is in hundredths of a percent. For example, a base chance of 1 at a score of
		// 100000 gives (1 + 0.1) × 100 = 110.
		int roll = UnityHelper.RandomRollInclusive(0,10000);
		
		// Each threshold adds its tier's share to the rarer tiers' ones, so the tiers are tested
		// from rarest to most common and the first threshold above the roll wins.
		if( roll < percMythicAdjusted)
		{
			return 5;
		}
		else if( roll < percLegendaryAdjusted)
		{
			return 4;
		}
		else if( roll < percEpicAdjusted)
		{
			return 3;
		}
		else if( roll < percRareAdjusted)
		{
			return 2;
		}
		else if( roll < percNormalAdjusted)
		{
			return 1;
		}
		// Else its nothing
		return 0;
		
		
	}

	public int GetGameTimeWithLevelAbility()
	{
		if( Reg.Instance.CharacterLevelAbilitiesEnabled == false )
		{
			return 0;
		}
		
		if( Reg.Instance.CurrentCharacter.LevelBonusType == 1 )
		{
			int level = GetLevelFromExperience(Reg.Instance.CurrentCharacter.ExperienceGained);
			// Gives half the level, with a minimum of 1. Level 7 gives 3, and level 1 gives 1.
			level = level/2;
			return Mathf.Max(level,1);
		}
		
		else 
		{
			return 0;
		}
	}
	
	public int GetGameScoreWithLevelAbility()
	{
		if( Reg.Instance.CharacterLevelAbilitiesEnabled == false )
		{
			return 0;
		}
		
		if( Reg.Instance.CurrentCharacter.LevelBonusType == 0 )
		{
			int level = GetLevelFromExperience(Reg.Instance.CurrentCharacter.ExperienceGained);
			// Adds level × 2 percent of the current score. At level 5, that is 10%.
			return Mathf.RoundToInt(UnityHelper.GetPercentageOfNumber(Reg.Instance.CurrentScore,level*2));
		}
		
		else 
		{
			return 0;
		}
	}
	
	public int GetLargeBallChanceWithLevelAbility()
	{
		if( Reg.Instance.CharacterLevelAbilitiesEnabled == false )
		{
			return 0;
		}
		
		if( Reg.Instance.CurrentCharacter.LevelBonusType == 2 )
		{
			
			int level = GetLevelFromExperience(Reg.Instance.CurrentCharacter.ExperienceGained);
			// For example, level 20 gives 7. Anything that rounds to 0 is raised to 1.
			int largeChance = Mathf.RoundToInt(0.35f*level);
			if(largeChance <=0)
			{
				largeChance =1;
			}
			
			return largeChance;
		}
		
		else 
		{
			return 0;
		}
	}
	
	public int GetBombChanceWithLevelAbility()
	{
		if( Reg.Instance.CharacterLevelAbilitiesEnabled == false )
		{
			return 0;
		}
		
		if( Reg.Instance.CurrentCharacter.LevelBonusType == 3)
		{
			int level = GetLevelFromExperience(Reg.Instance.CurrentCharacter.ExperienceGained);
			// For example, level 20 gives 3, and level 3 gives 0.45, which is raised to 1.
			int bombChance = Mathf.RoundToInt(0.15f*level);
			if(bombChance <= 0)
			{
				bombChance = 1;
			}
			return bombChance;
		}
		
		else 
		{
			return 0;
		}
	}
	
	public string GetPointsText( int score )
	{
		string unlockText = string.Empty;
		// Scores of 3500 or less return an empty string.
		if( score > 3500 && score < 5200)
		{ 	unlockText = "Good";        }
		
		if( score >= 5200 && score < 6000)
		{		unlockText = "Very Good";	}
		
		if( score >= 6000 && score < 7000)
		{		unlockText = "Great!";		}
		
		if( score >= 7000 )
		{		unlockText = "AMAZING!";	}

		return unlockText;
	}


	public string GetAbilityDescriptionFromLevel( Model_Character character )
	{
		int level = GetLevelFromExperience(character.ExperienceGained );
		
		// The tiers match the ability's: below 10, 10 to 19, then 20 and above.
		if( level < 10 )
		{
			return character.DescriptionLevel1;
		}
		
		else if( level >= 10 && level < 20 )
		{
			return character.DescriptionLevel2;
		}
		
		else if( level >= 20 )
		{
			return character.DescriptionLevel3;
		}
		return character.DescriptionLevel1;
	}
}

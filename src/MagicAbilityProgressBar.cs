/*
 * Shows a character's magic-ability tier as "n/3", with a bar for how far its total experience has
 * come toward the experience of the tier's cap level. Tier 1 covers levels below 10, measured
 * against level 10. Tier 2 covers levels 10 to 19, measured against level 20. Tier 3 covers level
 * 20 and above and always shows a full bar. A locked character leaves the bar and text unchanged.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MagicAbilityProgressBar : MonoBehaviour {
    

    public TextMeshProUGUI CurrentLevelText;
    public Transform LevelUpTargetPosition;

    private CharacterMath _characterMath;
    private EnergyBar _energyBar;


    private void Awake() {
        this._characterMath = new CharacterMath();
        this._energyBar = GetComponent<EnergyBar>();
    }


    public void SetExperienceLevel(Model_Character character) {
        var originalLevel = _characterMath.GetLevelFromExperience(character.ExperienceGained);
        var abilityTier = 0;
        var tierLevelLimit = 0;

        if (character.IsUnlocked) {
            if (originalLevel < 10) {
                abilityTier = 1;
                tierLevelLimit = 10;
            }

            if (originalLevel >= 10 && originalLevel < 20) {
                abilityTier = 2;
                tierLevelLimit = 20;
            }

            if (originalLevel >= 20) {
                abilityTier = 3;
                // Tier 3 also uses 20 as its cap, but its percentage is never used because the bar
                // is set to 100.
                tierLevelLimit = 20;
            }

            var neededPointsForLevelUp = _characterMath.GetExperiencePointsFromLevel(tierLevelLimit);
            // The whole ExperienceGained is measured against the cap level's points; the points
            // where the tier began are not subtracted.
            var percentageOfOriginalLevel = UnityHelper.GetPercentageOfTwoNumbers(character.ExperienceGained, neededPointsForLevelUp);

            if (abilityTier == 3) {
                this.CurrentLevelText.text = "3/3";
                _energyBar.valueCurrent = 100;
            }else {
                this.CurrentLevelText.text = abilityTier + "/3";
                _energyBar.valueCurrent = percentageOfOriginalLevel;
            }
                       
        }
    }


  
}

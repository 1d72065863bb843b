using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ability tier out of 3: tier 1 below level 10, tier 2 below 20, tier 3 from 20 on.
/// </summary>
public class MagicAbilityProgressBar : MonoBehaviour {
    

    public TextMeshProUGUI CurrentLevelText;
    public Transform LevelUpTargetPosition;

    private CharacterMath _characterMath;
    private EnergyBar _unitySlider;


    private void Awake() {
        this._characterMath = new CharacterMath();
        this._unitySlider = GetComponent<EnergyBar>();
    }


    public void SetExperienceLevel(Model_Character character) {
        var originalLevel = _characterMath.GetLevelFromExperience(character.ExperienceGained);
        var targetLevel = 0;
        var levelTarget = 0;

        if (character.IsUnlocked) {
            if (originalLevel < 10) {
                targetLevel = 1;
                levelTarget = 10;
            }

            if (originalLevel >= 10 && originalLevel < 20) {
                targetLevel = 2;
                levelTarget = 20;
            }

            if (originalLevel >= 20) {
                targetLevel = 3;
                levelTarget = 20;
            }

            // Fill is total experience as a percentage of the experience needed for the tier's
            // level limit.
            var neededPointsForLevelUp = _characterMath.GetExperiencePointsFromLevel(levelTarget);
            var percentageOfOriginalLevel = UnityHelper.GetPercentageOfTwoNumbers(character.ExperienceGained, neededPointsForLevelUp);

            // Tier 3 always shows a full bar.
            if (targetLevel == 3) {
                this.CurrentLevelText.text = "3/3";
                _unitySlider.valueCurrent = 100;
            }else {
                this.CurrentLevelText.text = targetLevel + "/3";
                _unitySlider.valueCurrent = percentageOfOriginalLevel;
            }
                       
        }
    }


  
}

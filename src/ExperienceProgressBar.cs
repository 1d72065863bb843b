/*
 * Animates an EnergyBar and a "level/30" label from where a character's experience stood before
 * newExperienceAdded to where it is now. For each level crossed, it fills the bar to 100, updates
 * the label, pops a pooled level-up text with a sound, and empties the bar. It then tweens to the
 * percentage within the final level. With ShowCurrentCharacter set, Start loads Reg and shows the
 * current character with no gain.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceProgressBar : MonoBehaviour {

    public TextMeshProUGUI CurrentLevelText;
    public bool ShowCurrentCharacter;
    public Transform LevelUpTargetPosition;
    public string AppendLvlText;

    private CharacterMath _characterMath;
    private EnergyBar _energyBar;

  
    private void Awake() {
        this._characterMath = new CharacterMath();
        this._energyBar = GetComponent<EnergyBar>();
    }

    private void Start()
    {
        if (this.ShowCurrentCharacter) {
            Reg.Instance.Load();
            this.SetExperienceLevel(Reg.Instance.CurrentCharacter,0);
        }
    }

    public void SetExperienceLevel(Model_Character character, int newExperienceAdded) {
        var originalLevel = _characterMath.GetLevelFromExperience(character.ExperienceGained - newExperienceAdded);

        if (character.IsUnlocked) {
            var currentPercentage = _characterMath.GetPercentageOfCurrentLevelProgress(character.ExperienceGained - newExperienceAdded);
            // The bar jumps to the old percentage at once, before the sequence begins to play.
            _energyBar.valueCurrent = currentPercentage;

            var targetPercentage = _characterMath.GetPercentageOfCurrentLevelProgress(character.ExperienceGained);

            var targetLevel = _characterMath.GetLevelFromExperience(character.ExperienceGained);
            // For example, going from level 3 to level 5 runs the loop twice. The label reads 4,
            // then 5, and is set to 5 again at the end.
            var numberOfLevelsToIncrease = targetLevel - originalLevel;

            var sequence = DOTween.Sequence();

           
            for(var i = 0; i < numberOfLevelsToIncrease; i++) {
                // The for-loop variable is shared across iterations, so each callback needs its
                // own copy or every callback would see the final value.
                var increment = i;

                sequence.Append(DOTween.To(() => { return _energyBar.valueCurrent; }, x => _energyBar.valueCurrent = x, 100, 0.5f));
                sequence.AppendCallback(() => {
                    this.CurrentLevelText.text = AppendLvlText + (originalLevel + (increment+1)) + "/30";
                    // After its rise, only the last level-up text stays active; the earlier ones
                    // are deactivated when their move ends.
                    CreateLevelupText(increment == numberOfLevelsToIncrease - 1);
                    _energyBar.valueCurrent = 0;
                });
                sequence.AppendInterval(0.2f);
            }
      
            sequence.AppendCallback(() => this.CurrentLevelText.text = AppendLvlText + targetLevel + "/30");
            sequence.Append(DOTween.To(() => { return _energyBar.valueCurrent; }, x => _energyBar.valueCurrent = x, targetPercentage, 1f));

            sequence.Play();
        }
    }


    private void CreateLevelupText(bool disableTextOnComplete) {

        var leveluptext = ObjectPooler.Instance.GetPooledObject("TextLevelup");
        leveluptext.transform.SetParent(this.LevelUpTargetPosition.transform, false);

        MasterAudio.PlaySound("ui_characterunlock_levelup");

        leveluptext.transform.localScale = new Vector3(1,1,1);
        var rt = leveluptext.GetComponent<RectTransform>();
        // The position is reset because a pooled object keeps the offset left by its previous
        // upward move.
        rt.anchoredPosition = Vector3.zero;

        leveluptext.gameObject.SetActive(true);
        rt.DOMoveY(0.6f, 1).SetRelative().OnComplete(() => { leveluptext.gameObject.SetActive(disableTextOnComplete); }) ;
    }

}

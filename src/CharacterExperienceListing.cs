/*
 * Fills one row of the experience results list for a character and starts its bar animation. A
 * character that is not current is credited with a tenth of the experience passed in, while the
 * current one gets a light green background. A locked character shows its lock folder instead of
 * the bar and level.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class CharacterExperienceListing : MonoBehaviour {

    public Image CharacterImage;
    public TextMeshProUGUI CharacterNameText;
    public ExperienceProgressBar ExperienceProgressBar;
    public Transform NotUnlockedFolder;
    public Transform CurrentLevelTransform;
    public Image Background;

    public void SetCharacterToList(Model_Character character, int newExperienceAdded) {

        var experienceShown = newExperienceAdded;

        if (character.CharacterSaveFileKey != Reg.Instance.CurrentCharacterID) {
            // This is integer division. For example, 95 becomes 9, and anything below 10 becomes
            // 0, so the bar shows no gain.
            experienceShown = newExperienceAdded/10;
        }
        else {
            Background.color = UnityHelper.ConvertHexToColor("DDFFDDFF");
        }

        CharacterImage.SetSprite("BallTilemap_Selected_" + character.BallSpriteIndex);
        CharacterNameText.text = character.Name;

        
        if (character.IsUnlocked) {
            NotUnlockedFolder.gameObject.SetActive(false);
            // The bar animates from ExperienceGained minus this amount up to ExperienceGained.
            ExperienceProgressBar.SetExperienceLevel(character, experienceShown);
            this.CurrentLevelTransform.gameObject.SetActive(true);
        }else {           
            this.ExperienceProgressBar.gameObject.SetActive(false);
            NotUnlockedFolder.gameObject.SetActive(true);
            this.CurrentLevelTransform.gameObject.SetActive(false);
        }
        
    }

}

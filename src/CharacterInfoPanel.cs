using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A detail panel for one character. Button_ShowCharacterInfo activates the panel, so Awake has
/// created _characterMath before SetSelectedCharacter runs. SetSelectedCharacter fills the image,
/// rarity badge, texts and both progress bars, then marks the character as viewed and saves.
/// ButtonChooseCharacter makes the shown character the current one, saves, and has
/// CharacterMapManager rebuild its icons.
/// </summary>
public class CharacterInfoPanel : MonoBehaviour {

    public Image BlackOverlayMask;
    public Transform ChildPanel;
    /// <summary>
    /// Set by SetSelectedCharacter and read by ButtonChooseCharacter, so a character must be
    /// selected before it can be chosen.
    /// </summary>
    private Model_Character _selectedCharacter;

    public Image CharacterImage;
    /// <summary>
    /// This array is indexed by rarity TypeID, so it needs an entry at every TypeID returned by
    /// GetAllRarities. The character's Rarity must also match one of those TypeIDs.
    /// </summary>
    public Transform[] RarityTypes;

    public ExperienceProgressBar ExperienceProgressBar;
    public MagicAbilityProgressBar MagicAbilityProgressBar;

    public TextMeshProUGUI CharacterName;
    public TextMeshProUGUI DescriptionSpecialPower;
    public TextMeshProUGUI DescriptionLevelBonus;

    private CharacterMath _characterMath;

    #region methods
    private void Awake() {
        this._characterMath = new CharacterMath();
    }

    public void SetSelectedCharacter(Model_Character character) {
        _selectedCharacter = character;
        var currentLevel = _characterMath.GetLevelFromExperience(character.ExperienceGained);

        var tilemap = Reg.Instance.UnitySprites;
        var sprite = tilemap.FirstOrDefault(q => q.name == "BallTilemap_Selected_" + character.BallSpriteIndex);
        CharacterImage.sprite = sprite;

        var rarities = DatabaseManager.Instance.GetAllRarities();
        var rarity = rarities.FirstOrDefault(q => q.TypeID == character.Rarity);

        // Every badge is hidden first, so only the matching badge shows when the panel is reused
        // for another character.
        foreach (var r in rarities) {
            this.RarityTypes[r.TypeID].gameObject.SetActive(false);
        }       
        this.RarityTypes[rarity.TypeID].gameObject.SetActive(true);

        this.CharacterName.text = character.Name;
        this.DescriptionSpecialPower.text = _characterMath.GetAbilityDescriptionFromLevel(character);
        this.DescriptionLevelBonus.text = GetLevelBonusText(character.LevelBonusType, currentLevel);

        // Passing 0 new experience means the bar crosses no levels; it simply settles on the
        // current level's percentage.
        ExperienceProgressBar.SetExperienceLevel(character,0);
        MagicAbilityProgressBar.SetExperienceLevel(character);

        // Saving ViewedOnce here is what keeps the new-marker hidden on later icon refreshes.
        character.ViewedOnce = true;
	    Reg.Instance.UpdateCharacterProgress(character);
        Reg.Instance.Save();
	}

    private string GetLevelBonusText(int bonusType, int currentLevel) {
        if(bonusType == 0) {
            // Two percent per level, so level 7 gives 14%.
            return "You score increases by <style=ability_lvl1>" + (currentLevel*2) + "%</style> at end of round.";
        }

        if(bonusType == 1) {
            var message = "Every two levels add bonus time, starting the round with <style=ability_lvl1>";
            // Mathf.RoundToInt rounds halves to the even number. So level 5 gives 2.5, which
            // becomes 2, and level 7 gives 3.5, which becomes 4. Level 1 gives 0, which the Max
            // raises to 1.
            var timeBonus = Mathf.Max(Mathf.RoundToInt((float) currentLevel/2), 1);

            if(timeBonus == 1) {
                message += timeBonus + " extra second.</style>";
            }
            else {
                message += timeBonus + " extra seconds.</style>";
            }

            return message;
        }

        if(bonusType == 3) {
            // For example, level 20 gives 3.0, which is 3. Levels 1 to 3 round to 0 and are raised
            // to 1.
            var chance = Mathf.RoundToInt(0.15f*currentLevel);
            if (chance <= 0) chance = 1;
            return "You have an extra <style=ability_lvl1>" + chance + "%</style> chance of bombs appearing.";
        }

        if (bonusType == 2) {
            // For example, level 20 gives 7.0, which is 7, and level 2 gives 0.7, which rounds to
            // 1. Level 1 rounds to 0 and is raised to 1.
            var chance = Mathf.RoundToInt(0.35f*currentLevel);
            if (chance <= 0) chance = 1;
            return "You have an extra <style=ability_lvl1>" + chance +  "%</style> chance of large Catsumus appearing.";
        }

        // Any other bonus type shows no text.
        return string.Empty;
    }

    public void ButtonChooseCharacter() {
	    Reg.Instance.CurrentCharacterID = _selectedCharacter.CharacterSaveFileKey;
        Reg.Instance.CurrentCharacter = DatabaseManager.Instance.GetAllCharacters(true, false).FirstOrDefault(q => q.CharacterSaveFileKey == Reg.Instance.CurrentCharacterID);
        Reg.Instance.Save();
        // The icons are rebuilt so the selected-arrow moves to the newly chosen character.
        CharacterMapManager.Instance.GenerateMapIcons();
	    CharacterMapManager.Instance.ShowBottomPanel();
        this.gameObject.SetActive(false);
    }

    public void ButtonOpenPanel() {
        
        this.ChildPanel.gameObject.SetActive(true);
        this.BlackOverlayMask.gameObject.SetActive(true);
        this.ChildPanel.transform.localScale = Vector3.zero;
        this.BlackOverlayMask.color = new Color(0, 0,0,0);

        var sequence = DOTween.Sequence();
        sequence.Append(this.BlackOverlayMask.DOFade(0.5f, 0.5f));
        // Join returns the sequence, so SetEase applies the bounce to the whole sequence, both the
        // overlay fade and the scale-up.
        sequence.Join(this.ChildPanel.transform.DOScale(new Vector3(1,1,1), 0.5f)).SetEase(Ease.OutBounce);
        sequence.Play();
    }

    public void ButtonClosePanel() {
        // The panel closes with no reverse animation. ButtonOpenPanel resets the scale and the
        // overlay alpha on the next open.
        this.gameObject.SetActive(false);
    }

    #endregion
}

/*
 * A button on the character map that holds one Model_Character, marks whether it is the current
 * selection, and opens the info panel for it. Start must run before SetButtonIconCharacter,
 * because it finds the "IsNewPanel" and "Sprite" children that the setter writes to. The setter
 * picks open-eye and closed-eye sprites by MapSpriteIndex and builds a blink sequence that is not
 * auto-killed. TryBlinkSprite replays that sequence from the start on each call.
 * ButtonShowCharacterInfoPanel hands the stored character to CharacterInfoPanel and hides the
 * new-marker.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Button_ShowCharacterInfo : MonoBehaviour
{

    public int ButtonOrderID;
    public Transform CurrentCharacterSelectedArrow;
    public Transform CharacterSelectedEffect;
    public Transform CharacterInfoPanel;

    /// <summary>
    /// Stays null until SetButtonIconCharacter runs, and ButtonShowCharacterInfoPanel passes it on
    /// as it is.
    /// </summary>
    private Model_Character _relatedCharacter;

    private Transform _isNewPanel;
    private Sprite _spriteOpenEyes;
    private Sprite _spriteClosedEyes;
    private Image _characterSprite;
    /// <summary>
    /// Auto kill is turned off on this sequence, so TryBlinkSprite can rewind and replay it as
    /// often as needed.
    /// </summary>
    private Sequence blinkSequence;

    /// <summary>
    /// Called by Unity.
    /// </summary>
    private void Start() {
        this._isNewPanel = this.transform.FindChild("IsNewPanel");
        // The arrow stays hidden until SetButtonIconCharacter finds that this button's character
        // is the current one.
        CurrentCharacterSelectedArrow.gameObject.SetActive(false);
        this._characterSprite = this.transform.FindChild("Sprite").GetComponent<Image>();
    }

    public void ButtonShowCharacterInfoPanel() {
        this.CharacterInfoPanel.gameObject.SetActive(true);
        var infoPanelScript = this.CharacterInfoPanel.GetComponent<CharacterInfoPanel>();
        infoPanelScript.ButtonOpenPanel();
        infoPanelScript.SetSelectedCharacter(this._relatedCharacter);

        // Hiding the marker here matches the ViewedOnce flag that SetSelectedCharacter sets and
        // saves, so the marker also stays hidden the next time the icon is set.
        this._isNewPanel.gameObject.SetActive(false);
       
    }

    public void SetButtonIconCharacter(Model_Character character, bool playSelectedEffect = false) {
        this._relatedCharacter = character;
        
        if(character.CharacterSaveFileKey == Reg.Instance.CurrentCharacterID) {
            
            this.CurrentCharacterSelectedArrow.gameObject.SetActive(true);
            
            // Restart resets the arrow to its start and Kill drops that old loop before a new
            // looping tween is added, so the yoyo offset does not drift when the icon is set again.
            this.CurrentCharacterSelectedArrow.DORestart(true);
            this.CurrentCharacterSelectedArrow.DOKill();
            // The arrow moves 0.24 units down from where it was, then back up, each leg taking 1
            // second, and this repeats forever.
            this.CurrentCharacterSelectedArrow.DOMoveY(-0.24f, 1f).SetRelative().SetEase(Ease.InOutQuad).SetLoops(-1,LoopType.Yoyo);
            if (playSelectedEffect) {
                // The effect is shown only for the current character and only when asked for.
                // Nothing in this method hides it again.
                this.CharacterSelectedEffect.gameObject.SetActive(true);
            }
        } else {
            this.CurrentCharacterSelectedArrow.gameObject.SetActive(false);
        }
        var sprites = Reg.Instance.UnitySprites;
        // FirstOrDefault leaves a sprite null when no name matches. For example, MapSpriteIndex 4
        // looks for "CharacterMapTilemap_4" and "CharacterMapTilemap_Blink_4".
        this._spriteOpenEyes = sprites.FirstOrDefault(q => q.name == "CharacterMapTilemap_" + character.MapSpriteIndex);
        this._spriteClosedEyes = sprites.FirstOrDefault(q => q.name == "CharacterMapTilemap_Blink_" + character.MapSpriteIndex);

        this._characterSprite.sprite = this._spriteOpenEyes;
        // This only hides the marker and never shows it. A reused button whose marker is already
        // hidden keeps it hidden.
        if (character.ViewedOnce) {
            this._isNewPanel.gameObject.SetActive(false);
        }

        //Blink animations
        // A blink built for an earlier character is dropped, as auto kill is off.
        this.blinkSequence.Kill();
        // Type 3 blinks twice and ends open-eyed. Its sequence is not paused, so it plays once as
        // soon as it is built.
        if (this._relatedCharacter.BallTypeID == 3) {
            this.blinkSequence = DOTween.Sequence();
            this.blinkSequence.SetAutoKill(false);
            this.blinkSequence.AppendCallback(() => { this._characterSprite.sprite = this._spriteClosedEyes; });
            this.blinkSequence.AppendInterval(0.1f);
            this.blinkSequence.AppendCallback(() => { this._characterSprite.sprite = this._spriteOpenEyes; });
            this.blinkSequence.AppendInterval(0.1f);
            this.blinkSequence.AppendCallback(() => { this._characterSprite.sprite = this._spriteClosedEyes; });
            this.blinkSequence.AppendInterval(0.1f);
            this.blinkSequence.AppendCallback(() => { this._characterSprite.sprite = this._spriteOpenEyes; });
            this.blinkSequence.AppendInterval(0.1f);

        } else {
            this.blinkSequence = DOTween.Sequence();
            this.blinkSequence.SetAutoKill(false);
            this.blinkSequence.AppendCallback(() => { this._characterSprite.sprite = this._spriteClosedEyes; });
            this.blinkSequence.AppendInterval(0.1f);
            this.blinkSequence.AppendCallback(() => { this._characterSprite.sprite = this._spriteOpenEyes; });
            // The roll happens once, while the sequence is built. Every replay through
            // TryBlinkSprite repeats the same number of blinks until the icon is set again.
            if (UnityHelper.RollRandomChance(50)) {
                this.blinkSequence.AppendInterval(0.1f);
                this.blinkSequence.AppendCallback(() => { this._characterSprite.sprite = this._spriteClosedEyes; });
                this.blinkSequence.AppendInterval(0.1f);
                this.blinkSequence.AppendCallback(() => { this._characterSprite.sprite = this._spriteOpenEyes; });
            }
            // Pausing keeps this sequence waiting until TryBlinkSprite starts it.
            this.blinkSequence.Pause();
        }
    }

    public void TryBlinkSprite() {
        // Restart rewinds the finished sequence so the whole blink plays again. Play makes a
        // paused sequence run.
        this.blinkSequence.Restart(true);
        this.blinkSequence.Play();
    }

}

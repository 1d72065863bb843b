/*
 * Adds random bonus game time with a counting animation. OnAbilityStart shows the pooled effect
 * with "+1". OnIntroCompleted builds one sequence that, for each successful roll, bumps
 * _currentTimeRoll, plays a rising tone and updates the text. At the end it broadcasts the total
 * as Level_GameTime_Added, hides the effect and broadcasts finish. _timeText and _effectGameObject
 * are set in OnAbilityStart, so start must come before intro completion.
 */
using System.Collections.Generic;
using Constants;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class HatCatAbility : BaseAbilityScript
{
    #region Variables

    private List<int> _originalUniqueBallTypesInLevel;
    private Transform _effectGameObject;
    private int _currentTimeRoll;
    /// <summary>
    /// OnEnable replaces this default with 5, 8 or 12 for levels 1 to 3. A level of 0 leaves it at
    /// 1.
    /// </summary>
    private int _maxTimeRoll = 1;
    private TextMeshPro _timeText;

    #endregion

    #region Constructors

    public HatCatAbility()
    {
        Reg.Instance.FeverModeLength = 0;
    }

    #endregion

    #region Methods

    public override void OnEnable()
    {
        base.OnEnable();

        if (_currentLevel == 1)
        {
            _maxTimeRoll = 5;
        }
        else if (_currentLevel == 2)
        {
            _maxTimeRoll = 8;
        }
        else if (_currentLevel == 3)
        {
            _maxTimeRoll = 12;
        }
    }

    public override void OnAbilityStart(GenericMessage message)
    {
        base.OnAbilityStart(message);
        _effectGameObject = ObjectPooler.Instance.GetPooledObject("Effect_CharacterAbility_HattyCatty").transform;
        _effectGameObject.gameObject.SetActive(true);
        _timeText = _effectGameObject.FindChild("Number").GetComponent<TextMeshPro>();
        _timeText.text = "+1";
    }

    public override void OnIntroCompleted(GenericMessage message)
    {
        base.OnIntroCompleted(message);

        var text = _effectGameObject.FindChild("Text").GetComponent<TextMeshPro>();

        // The displayed bonus starts again at one second before any roll succeeds.
        _timeText.text = "+1";

        var sequence = DOTween.Sequence();
        sequence.AppendInterval(.2f);

        // Between 2 and _maxTimeRoll attempts, each with a 50% chance to add one second, so the
        // bonus ranges from +1 up to +(1 + _maxTimeRoll).
        var rolls = UnityHelper.RandomRollInclusive(2, _maxTimeRoll);
        // The rolls are decided while the sequence is built, but the counter changes only as the
        // callbacks play. The text and pitch therefore advance in step with the animation, and
        // each success adds 0.4 seconds (a 0.2 s punch and a 0.2 s pause).
        for (var i = 0; i < rolls; i++)
        {
            if (UnityHelper.RollRandomChance(50))
            {
                sequence.AppendCallback(() =>
                {
                    _currentTimeRoll++;
                    // The pitch rises by 0.05 per success, so the third success plays at 0.85 +
                    // 3/20 = 1.0.
                    MasterAudio.PlaySound("character_ability_hattycatty_timeUp", 1f, 0.85f + _currentTimeRoll / 20f);
                });
                sequence.Append(_timeText.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 1f), .2f, 2, 1));
                sequence.AppendCallback(() =>
                {
                    _timeText.text = "+" + (1 + _currentTimeRoll);
                });
                sequence.AppendInterval(.2f);
            }
        }

        sequence.AppendCallback(() =>
        {
            MasterAudio.PlaySound("character_ability_hattycatty_timeUp_completed");
            Messenger.Broadcast(Messages.Level_GameTime_Added.ToString(),
                new GenericMessage {IntValue = _currentTimeRoll + 1});
        });
        sequence.Append(_timeText.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 1f), .5f, 2, 1));
        sequence.Join(text.transform.DOPunchScale(new Vector3(0.5f, 0.5f, 1f), .5f, 2, 1));

        sequence.AppendInterval(.5f);
        sequence.AppendCallback(() => { _effectGameObject.gameObject.SetActive(false); });

        sequence.AppendInterval(.1f);
        sequence.AppendCallback(() =>
        {
            Reg.Instance.GameCutscene = false;
            Messenger.Broadcast(Messages.CharacterAbility_OnFinish.ToString(),
                new GenericMessage());

            // The counter is reset after finish so the next activation counts from zero again.
            _currentTimeRoll = 0;
        });
    }

    #endregion
}

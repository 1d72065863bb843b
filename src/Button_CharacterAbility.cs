/*
 * Charges a fever-mode ability meter from level points and lets the player trigger fever mode once
 * the meter is full. LevelPointsUpdated stores the latest point value. Each non-simulated
 * ball-line-destroyed event adds that value to a running total and redraws the fill image and
 * energy bar against Reg.Instance.FeverScoreActivationAmount. Reaching 100 percent enables the
 * button and starts an endless shake of the character image. Pressing the button sets
 * FeverModeActive, drains the meter and broadcasts start and finish messages.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Button_CharacterAbility : MonoBehaviour
{
	public Image AbilityFillImage;
	public EnergyBar AbilityEnergyBar;
	public Transform ButtonEnabledBarEffectTransform;
	public Transform CharacterImageTransform;
	public Transform ButtonEnabledEffectTransform;

	private int _pointsTowardsActivation;
	private bool _abilityButtonEnabled;
	private int _lastScoreSaved;
	private Sequence _shakeCharacterImageSequence;

	private void Awake( )
	{	
		Messenger.AddListener<GenericMessage>( Constants.Messages.Level_Points_Updated.ToString( ), LevelPointsUpdated );
		Messenger.AddListener<BallLineDestroyedMessage>( Constants.Messages.Balls_Line_Destroyed_Ended.ToString( ), Balls_Line_Destroyed_Ended );
		Messenger.AddListener<GenericMessage>( Constants.Messages.Global_GameEnded.ToString( ), Global_GameEnded );	
		// Both effect objects stay hidden until the meter first reaches 100 percent.
		ButtonEnabledEffectTransform.gameObject.SetActive( false );
		ButtonEnabledBarEffectTransform.gameObject.SetActive( false );
	}

	private void Start( )
	{
		_abilityButtonEnabled = false;
	}

	private void Global_GameEnded( GenericMessage message )
	{
		// Stops the looping shake and eases the image back to zero rotation over one second.
		_shakeCharacterImageSequence.Kill( );
		CharacterImageTransform.DORotate( Vector3.zero, 1f );
		EndFeverMode( );
	}

	private void LevelPointsUpdated( GenericMessage message )
	{
		// The flag marks updates that carry no points; these, and any update during fever mode,
		// leave the stored value untouched.
		bool noPoints = message.BoolValue;
		if ( Reg.Instance.FeverModeActive || noPoints )
		{
			return;
		}
		// Only the latest value is kept, so a second update before the next ball-line event
		// overwrites the first rather than adding to it.
		_lastScoreSaved = message.IntValue;
	}

	private void Balls_Line_Destroyed_Ended( BallLineDestroyedMessage message )
	{
		var wasSimulatedTouchEvent = message.WasSimulatedTouchEvent;
		if ( Reg.Instance.FeverModeActive || wasSimulatedTouchEvent )
		{
			return;
		}

		// Banks the stored points and clears them so they count once. For example, 300 already
		// banked plus 200 stored gives 500.
		_pointsTowardsActivation += _lastScoreSaved;
		_lastScoreSaved = 0;
		
		// The helper's result is used on a 0–100 scale: divided by 100 for the image's 0–1
		// fillAmount, and used as is for the energy bar.
		var fillAmount = UnityHelper.GetPercentageOfTwoNumbers( _pointsTowardsActivation, Reg.Instance.FeverScoreActivationAmount );
		AbilityFillImage.fillAmount = fillAmount / 100f;
		AbilityEnergyBar.valueCurrent = fillAmount;
		
		// The flag keeps the sound and shake from restarting on later events while the full meter
		// waits to be used.
		if ( fillAmount >= 100 && !_abilityButtonEnabled )
		{
			_abilityButtonEnabled = true;
			ButtonEnabledEffectTransform.gameObject.SetActive( true );
			ButtonEnabledBarEffectTransform.gameObject.SetActive( true );
			
			// Genders other than female and male get no ready sound.
			if ( Reg.Instance.CurrentCharacter.Gender  == Constants.Gender.Female )
			{
				MasterAudio.PlaySound( "character_ability_ready_girl" );
			}
			else if ( Reg.Instance.CurrentCharacter.Gender == Constants.Gender.Male )
			{
				MasterAudio.PlaySound( "character_ability_ready_boy" );
			}
			
			// Two one-second punch rotations of -40 and +40 degrees, looped endlessly (-1) until
			// game end or activation kills the sequence.
			_shakeCharacterImageSequence = DOTween.Sequence( );
			_shakeCharacterImageSequence.Append(
				CharacterImageTransform.DOPunchRotation( new Vector3( 0, 0, -40 ), 1f, 2, 1 ) );
			_shakeCharacterImageSequence.Append(
				CharacterImageTransform.DOPunchRotation( new Vector3( 0, 0, 40 ), 1f, 2, 1 ) );
			_shakeCharacterImageSequence.SetLoops( -1 );
			_shakeCharacterImageSequence.Play( );
		}
	}

	public void ButtonAbilityActivated( )
	{
		// Presses are ignored outside running gameplay and during cutscenes.
		if ( !Reg.Instance.GameRunning || Reg.Instance.GameCutscene)
		{
			return;
		}

		// In debug builds, ForceLowAbilityScoreRequirement lets the button fire without a full
		// meter.
		if ( _abilityButtonEnabled || ( Reg.Instance.ForceLowAbilityScoreRequirement && Debug.isDebugBuild ) )
		{
			_abilityButtonEnabled = false;
			Reg.Instance.FeverModeActive = true;
			// Charging restarts from zero, and level points are not stored while FeverModeActive
			// is set.
			_pointsTowardsActivation = 0;
			
			var fillSequence = DOTween.Sequence( );
			ButtonEnabledBarEffectTransform.gameObject.SetActive( false );
			MasterAudio.PlaySound( "character_ability_activated" );

			// With a positive length, the image and energy bar drain linearly together over
			// FeverModeLength, then the finish message is broadcast. Otherwise both are zeroed at
			// once and this method sends no finish message.
			if ( Reg.Instance.FeverModeLength > 0 )
			{
				fillSequence.Append( DOTween.To( ( ) => AbilityFillImage.fillAmount,
				                                 x => AbilityFillImage.fillAmount = x,
				                                 0f, Reg.Instance.FeverModeLength ).SetEase( Ease.Linear ) );
				fillSequence.Join( DOTween.To( ( ) => AbilityEnergyBar.ValueF,
				                                 x => AbilityEnergyBar.ValueF = x,
				                                 0f, Reg.Instance.FeverModeLength ).SetEase( Ease.Linear ) );

				fillSequence.AppendCallback( ( ) => EndFeverMode( ) );
			}
			else
			{
				fillSequence.AppendCallback( ( ) => AbilityFillImage.fillAmount = 0f );
				fillSequence.AppendCallback( ( ) => AbilityEnergyBar.ValueF = 0f );
			}
			fillSequence.Play( );
			
			Messenger.Broadcast<GenericMessage>( Constants.Messages.CharacterAbility_OnStart.ToString( ), new GenericMessage( ) );
			_shakeCharacterImageSequence.Kill( );
			CharacterImageTransform.DORotate( Vector3.zero, 1f );
		}
		else
		{
			GameManager.Instance.PrintDebug( "Ability not ready" );
		}
	}

	private void EndFeverMode( )
	{
		Messenger.Broadcast<GenericMessage>( Constants.Messages.CharacterAbility_OnFinish.ToString( ), new GenericMessage( ) );
	}
}

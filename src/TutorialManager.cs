/*
 * Runs the in-game tutorial as a step machine stored in Reg.Instance.TutorialStep.
 * TryStartTutorialStep dispatches on the current step: Preview methods pause the game, show a
 * panel over a black mask and set the step to the following number, so the next start call runs
 * the matching Action. Action methods unpause, enable spawning and place balls, after which
 * gameplay code is expected to call TryEndTutorialStep with the next even step to reach the next
 * Preview. From overtime on, steps 9, 11 and 13 each chain straight to the next panel, and the
 * last step saves and loads the map scene.
 */
using UnityEngine;
public class TutorialManager : MonoBehaviour {
	private static TutorialManager _tutorialManager = null;
	public static TutorialManager Instance { get { return _tutorialManager; } }

	public CameraTransitionMask CameraTransitionMask;
	public Transform BlackMaskOverlay;
	public Transform BallSpawnPoint;
	public BallLineTracker BallLineTracker;
	public Transform TutorailStepSelectedPanel;
	public Transform TutorailStepSpecialBallsPanel;
	public Transform TutorailStepBombPanel;
	public Transform TutorailStepAbilityPanel;
	public Transform TutorailStepOvertime;
	public Transform TutorailExperiencePanel;
	public Transform TutorialFinalPanel;
	
	void Awake () {
		// A second instance only logs; it still overwrites the static reference, so the last one
		// to wake becomes Instance.
		if (_tutorialManager != null) 
		{
			UnityEngine.Debug.LogError(name + ": error: already initialized", this);
		}
		
		_tutorialManager = this;
	}

	void Start()
	{
		// The clock is stopped so no tutorial step runs against a game timer.
		Reg.Instance.GameClockEnabled = false;
		TryStartTutorialStep();
	}

	 
	
	protected void OnDestroy()
	{
		if (_tutorialManager != null) 
		{
			_tutorialManager = null;
		}
	}
	public void TryStartTutorialStep()
	{
		if( Reg.Instance.Tutorial_Enabled == true )
		{
		// Steps 10 and 12 have no branch, so a start call in those states does nothing.
		if( Reg.Instance.TutorialStep == 0 )
		{
			PreviewSelecting();
		}

		else if( Reg.Instance.TutorialStep == 1 )
		{
			ActionSelecting();
		}

		else if( Reg.Instance.TutorialStep == 2 )
		{
			PreviewMagicBall();
		}

		else if( Reg.Instance.TutorialStep == 3 )
		{
			ActionMagicBall();
		}

		else if( Reg.Instance.TutorialStep == 4 )
		{
			PreviewBombBall();
		}
		else if( Reg.Instance.TutorialStep == 5 )
		{
			ActionBombBall();
		}
		else if( Reg.Instance.TutorialStep == 6 )
		{
			PreviewAbility();
		}

		else if( Reg.Instance.TutorialStep == 7 )
		{
			ActionAbility();
		}
		else if( Reg.Instance.TutorialStep == 8 )
		{
			PreviewOvertime();
		}

		else if( Reg.Instance.TutorialStep == 9 )
		{
			PreviewExperienceGain();
		}

		else if( Reg.Instance.TutorialStep == 11 )
		{
			PreviewFinal();
		}

		else if( Reg.Instance.TutorialStep == 13 )
		{
			ActionFinal();
		}
		}
	}

	public void TryEndTutorialStep(int tutorialStep)
	{
		if( Reg.Instance.Tutorial_Enabled == true )
		{
			// Each check needs the current Action step and the following Preview number, e.g. step
			// 3 with argument 4 sets 4 and shows the bomb panel. Any other pair is ignored. The
			// ifs are not chained by else, but a call cannot fall through into a later one because
			// each compares against a different argument.
			if( Reg.Instance.TutorialStep == 1 && tutorialStep == 2)
			{
				Reg.Instance.TutorialStep = 2;
				TryStartTutorialStep();
			}

			if( Reg.Instance.TutorialStep == 3 && tutorialStep == 4)
			{
				Reg.Instance.TutorialStep = 4;
				TryStartTutorialStep();
			}

			if( Reg.Instance.TutorialStep == 5 && tutorialStep == 6)
			{
				Reg.Instance.TutorialStep = 6;
				TryStartTutorialStep();
			}

			if( Reg.Instance.TutorialStep == 7 && tutorialStep == 8)
			{
				Reg.Instance.TutorialStep = 8;
				TryStartTutorialStep();
			}


		}
	}

	/// <summary>
	/// Hides every panel that might be open, then moves one step forward, past the Action, to the
	/// next Preview. From the overtime panel on (step 9), each panel's own step starts the next
	/// one, so the step is kept.
	/// </summary>
	public void SkipTutorialStep()
	{
		TutorailStepSelectedPanel.gameObject.SetActive(false);
		TutorailStepSpecialBallsPanel.gameObject.SetActive(false);
		TutorailStepBombPanel.gameObject.SetActive(false);
		TutorailStepAbilityPanel.gameObject.SetActive(false);
		TutorailExperiencePanel.gameObject.SetActive(false);
		// Below 9 the step is always odd here, so adding one lands on an even Preview. From 9 the
		// step is left as is and the start call just advances to the next panel.
		if( Reg.Instance.TutorialStep < 9 )
		{
			Reg.Instance.TutorialStep++;
		}
		TryStartTutorialStep();
	}



	private void PreviewSelecting()
	{
		BallLineTracker.ForceClearDrawingLine();
		InterfaceManager.Instance.ToggleGamePaused( true );
		BlackMaskOverlay.gameObject.SetActive(true);
		TutorailStepSelectedPanel.gameObject.SetActive(true);
		// Ball type 0 is registered and the on-screen minimum is set before the step becomes 1, so
		// ActionSelecting only has to unpause and enable the spawner.
		Reg.Instance.UniqueBallTypesInLevel.Add(0);
		Reg.Instance.MinNumberOfBallsOnScreen = 5;
		Reg.Instance.TutorialStep = 1;
	}

	private void ActionSelecting()
	{
		BlackMaskOverlay.gameObject.SetActive(false);
		TutorailStepSelectedPanel.gameObject.SetActive(false);
		Reg.Instance.BallSpawnerEnabled = true;
		InterfaceManager.Instance.ToggleGamePaused(false);
		
	}

	private void PreviewMagicBall()
	{
		BallLineTracker.ForceClearDrawingLine();
		InterfaceManager.Instance.ToggleGamePaused( true );
		BlackMaskOverlay.gameObject.SetActive(true);
		TutorailStepSpecialBallsPanel.gameObject.SetActive(true);
		Reg.Instance.TutorialStep = 3;	
	}

	private void ActionMagicBall()
	{
		BlackMaskOverlay.gameObject.SetActive(false);
		TutorailStepSpecialBallsPanel.gameObject.SetActive(false);
		InterfaceManager.Instance.ToggleGamePaused(false);
		Reg.Instance.MinNumberOfBallsOnScreen = 7;
		Reg.Instance.BallSpawnerEnabled = true;
		Reg.Instance.BallMagicEnabled = true;
		
		// Ten waves are created at once rather than waiting for the spawner.
		for( int i =0; i < 10; i++ )
		{
		GameManager.Instance.CreateNewBallWave();		
		}
	}

	private void PreviewBombBall()
	{
		BallLineTracker.ForceClearDrawingLine();
		InterfaceManager.Instance.ToggleGamePaused( true );
		BlackMaskOverlay.gameObject.SetActive(true);
		TutorailStepBombPanel.gameObject.SetActive(true);
		// The spawner is turned off so only the balls placed in ActionBombBall appear for this
		// step.
		Reg.Instance.BallSpawnerEnabled = false;
		Reg.Instance.TutorialStep = 5;
	}
	
	private void ActionBombBall()
	{
		BlackMaskOverlay.gameObject.SetActive(false);
		TutorailStepBombPanel.gameObject.SetActive(false);
		InterfaceManager.Instance.ToggleGamePaused(false);
		Reg.Instance.MinNumberOfBallsOnScreen = 46;
		
		for( int i =0; i < 6; i++ )
		{
			// The spread grows with the index: the first ball sits on the spawn point, the sixth
			// lands within 2 units either side and up to 2 units above it.
			float x = Random.Range( -(i*0.4f), (i*0.4f) );
			float y = Random.Range( 0f, (i*0.4f) );

			GameObject ball = GameManager.Instance.CreateGameBallObject( new Vector3(x, BallSpawnPoint.transform.position.y + y, transform.position.z), 0,0);
			ball.gameObject.SetActive(true);
			
			// Only the third ball is converted to a bomb.
			if( i == 2 )
			{
				ball.GetComponent<GameBall>().SetBallType(BallType.Bomb); 
			}
			// These balls are created directly, so the ball count is raised here once per ball.
			Reg.Instance.NumberOfBalls++;
		}
	}

	private void PreviewAbility()
	{
		BallLineTracker.ForceClearDrawingLine();
		InterfaceManager.Instance.ToggleGamePaused( true );
		BlackMaskOverlay.gameObject.SetActive(true);
		TutorailStepAbilityPanel.gameObject.SetActive(true);
		Reg.Instance.TutorialStep = 7;
	}

	private void ActionAbility()
	{
		InterfaceManager.Instance.ToggleGamePaused(false);
		BlackMaskOverlay.gameObject.SetActive(false);
		TutorailStepAbilityPanel.gameObject.SetActive(false);
		Reg.Instance.MinNumberOfBallsOnScreen = 46;
		Reg.Instance.BallSpawnerEnabled = true;
		// The fever threshold is set to 10 for this step and raised to 50000 again at the
		// experience step.
		Reg.Instance.FeverScoreActivationAmount = 10;
		for( int i =0; i < 20; i++ )
		{
			GameManager.Instance.CreateNewBallWave();		
		}
	}


	private void PreviewOvertime()
	{
		BallLineTracker.ForceClearDrawingLine();
		InterfaceManager.Instance.ToggleGamePaused( true );
		BlackMaskOverlay.gameObject.SetActive(true);
		TutorailStepOvertime.gameObject.SetActive(true);
		Reg.Instance.TutorialStep = 9;
	}

	private void PreviewExperienceGain()
	{
		BallLineTracker.ForceClearDrawingLine();
		InterfaceManager.Instance.ToggleGamePaused( true );
		BlackMaskOverlay.gameObject.SetActive(true);
		// The overtime panel opened at step 9 is closed here, since this panel replaces it.
		TutorailStepOvertime.gameObject.SetActive(false);
		TutorailExperiencePanel.gameObject.SetActive(true);
		
		Reg.Instance.FeverScoreActivationAmount = 50000;
		Reg.Instance.TutorialStep = 11;

	}
	
	private void PreviewFinal()
	{
		BallLineTracker.ForceClearDrawingLine();
		InterfaceManager.Instance.ToggleGamePaused( true );
		BlackMaskOverlay.gameObject.SetActive(true);
		TutorailExperiencePanel.gameObject.SetActive(false);
		TutorialFinalPanel.gameObject.SetActive(true);
		Reg.Instance.TutorialStep = 13;
	}
	
	
	private void ActionFinal()
	{
	    // Progress is saved before the scene load that ends the tutorial.
	    Reg.Instance.Save();
		InterfaceManager.Instance.ButtonSceneLoadMap();
	}


}

using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using System.Linq;
using DG.Tweening;

public class Reg : MonoBehaviour {

	// ===============
	// DEBUG FLAGS
	// ===============
	[HideInInspector]
	[Header("DEBUG - OFF FOR PRODUCTION")]
	public bool ForceOneBallType;
	[HideInInspector]
	public bool EnableFPSDisplay;
	[HideInInspector]
	public bool ForceStartTutorial;
	[HideInInspector]
	public bool ForceSkipTutorial;
	[HideInInspector]
	public bool ForceHighBombRate;
	[HideInInspector]
	public bool ForceHighLargeBallRate;
	[HideInInspector]
	public int ForceFinalScore;
	[HideInInspector]
	public int ForceGameTimeLength;
	[HideInInspector]
	public bool ForceLowAbilityScoreRequirement;

	// ===============
	// RUNTIME VARIABLES
	// ===============
	#region Runtime Reg Properties
	[HideInInspector]
	public bool GameRunning;
	[HideInInspector]
	public bool GameCutscene;
	[HideInInspector]
	public int NumberOfBalls;	// number of balls on the screen - only counts balls that have been ready to scored at least once
	[HideInInspector]
	public List<GameBall> CurrentBallsInLine;
	[HideInInspector]
	public List<int> CachedAllBallInLevel;
	[HideInInspector]
	public List<int> UniqueBallTypesInLevel;
	[HideInInspector]
	public int CurrentScore;
	[HideInInspector]
	public int LastRoundScore;
	[HideInInspector]
	public float CurrentTime;
	[HideInInspector]
	public int CurrentComboCounter;
	[HideInInspector]
	public float CurrentComboTimer;
	[HideInInspector]
	public bool GameInOvertime;
	[HideInInspector]
	public bool BallSpawnerEnabled;
	[HideInInspector]
	public int TutorialStep;
	[HideInInspector]
	public bool FeverModeActive;
	[HideInInspector]
	public bool PlayerSetNewHighScore;
	[HideInInspector]
	public int TimeSinceLastBannerAdRefresh;
	[HideInInspector]
	public List<Sprite> UnitySprites;

	/// <summary>
	/// The current character ability level. This level can change based on character experience, paraphenila, etc.
	/// </summary>
	[HideInInspector]
	public Model_Character CurrentCharacter;

	/// <summary>
	/// The current character level ability.
	/// </summary>
	[HideInInspector]
	public BaseAbilityScript CurrentCharacterAbility;

	/// <summary>
	/// This flag indicdates to the score calculator to return the next combo as X2 instead of X1. This is only used in fever mode when the TIME combo building ability is enables.
	/// Normally, the score calculator starts the combo at 1 and then clocks up the combo meter. With this flag, the combo starts as X2 and then clocks up.
	/// </summary>
	[HideInInspector]
	public bool BonusComboFrozen;

	/// <summary>
	/// Indicates how long the feverMode lasts for once it has been activated by the player.
	/// </summary>
	[HideInInspector]
	public int FeverModeLength;

	/// <summary>
	/// How many balls a player must combo before a magic ball spawns.
	/// </summary>
	[HideInInspector]
	public int NumberOfBallsToCreateMagic;
	
	/// <summary>
	/// How many balls a player must combo before a large ball spawns.
	/// </summary>
	[HideInInspector]
	public int NumberOfBallsToCreateLarge;

	/// <summary>
	/// The chance that a large ball spawns once the NumberOfBallsToCreateLarge threshold is hit. 
	/// If this value is set to 100%, a large ball is guaranteed to spawn when NumberOfBallsToCreateLarge is reached.
	/// If this value is set to lower %, the large ball mechanic is less likely to occur.
	/// </summary>
	[HideInInspector]
	public int ChanceOfGeneratingLargeBall;

	/// <summary>
	/// The number of balls to be ready to score at any time.
	/// </summary>
	[HideInInspector]
	public int MinNumberOfBallsOnScreen;

	/// <summary>
	/// How much combo score is necessary to gain another combo point towards the Fever Mode ability.
	/// </summary>
	[HideInInspector]
	public int FeverScoreActivationAmount;

	// Level Features
	[HideInInspector]
	public bool BallBombsEnabled;

	[HideInInspector]
	public bool BallMagicEnabled;

	[HideInInspector]
	public bool LevelIntroEnabled;

	[HideInInspector]
	public bool CharacterLevelAbilitiesEnabled;

	// Out-of-Game features
	[HideInInspector]
	public bool GameClockEnabled;

	[HideInInspector]
	public bool SoundEnabled;

	[HideInInspector]
	public bool MusicEnabled;
	#endregion

	// ===============
	// SAVE FILE DATA
	// ===============
	#region Saved Reg Properties	
	[HideInInspector]
	public int HighestScore;

	[HideInInspector]
	public int LastWeekOfYearHighScore;

	[HideInInspector]
	public int LastWeekOfYearHighScoreWasRecorded;

	private string _systemSaveFileLocation;

	[HideInInspector]
	public Guid CurrentCharacterID;

	[HideInInspector]
	public List<CharacterProgress> CharacterProgression;

	[HideInInspector]
	public bool Tutorial_Enabled;

	[HideInInspector]
	public bool PlayerHasBeenAskedToRateGame;
	#endregion

	// ===============
	// AD COMPONENTS
	// ===============
	private static GoogleMobileAdBanner _adBanner;

	#region Reg Management
	// Reg singleton instance
	private static Reg _reg = null;

	/// <summary>
	/// Stays null until some Reg runs Awake.
	/// </summary>
	public static Reg Instance {
		get{
			return _reg;
		}
	}	

	void Awake(){
		if (_reg != null) {
			Debug.LogError (name + ": error: already initialized", this);
		}
		
		// A second instance only logs an error, then takes over as Instance.
		_reg = this;

		_systemSaveFileLocation = Application.persistentDataPath + "/GameSaveData.dat";

		// do not destroy this intance during level load
		DontDestroyOnLoad (this.transform.gameObject);

		// init values
		SoundEnabled = true;
		MusicEnabled = true;
		Tutorial_Enabled = true;
		TimeSinceLastBannerAdRefresh = 0;

		// starting character progression
		CharacterProgression = new List<CharacterProgress>();
		// This is the default when no save file exists. Load replaces it with the saved list.
		CharacterProgression.Add(new CharacterProgress() { 
			CharacterGUID = new Guid("87cc0517-8227-4e3c-8b98-77d6fb105d0d"),
			ExperienceGained = 0
		});
		CurrentCharacterID = new Guid("87cc0517-8227-4e3c-8b98-77d6fb105d0d");

		// load all sprites from Resources at load time
		LoadUnitySprites();

		// setup global values for the game
		Application.targetFrameRate = 60;
		// Unity ignores targetFrameRate while vSync is on, so vSync is turned off for the 60 fps
		// cap to apply.
		QualitySettings.vSyncCount = 0;		

		// DOTween Initilization
		if (UnityEngine.Debug.isDebugBuild) {
			DOTween.Init(false, false, LogBehaviour.Verbose);
			// Room for 200 tweeners and 150 sequences, set up front so the pools do not grow
			// during play.
			DOTween.SetTweensCapacity (200, 150);
		} else {
			// Null arguments keep DOTween's default recycling, safe mode and log settings.
			DOTween.Init(null, null, null);
			DOTween.SetTweensCapacity (200, 150);
		}
	}

	void Start(){
	}

	// Convert all sprites to a generic Sprite List for access via code (Resources.LoadAll causes a new memory allocation)
    void LoadUnitySprites() 
	{
		this.UnitySprites = new List<Sprite>();

		Sprite[] sprites = Resources.LoadAll<Sprite>("BaseTextures");
		// LoadAll allocates a new array, so this runs once in Awake and code reads from
		// UnitySprites afterwards.
		this.UnitySprites.AddRange(sprites.ToList());
	}
	#endregion

	#region Reg Methods
	/// <summary>
	/// Resets round state. The ball lists are new objects, so references taken before this call no
	/// longer see updates.
	/// </summary>
	public void ResetProperties()
	{
		// gameplay
		this.GameRunning = false;
		this.GameCutscene = false;

		// debug
		this.GameClockEnabled = true;
		// This also clears the high score. AppDataReset saves right after this call, so the stored
		// high score becomes 0.
		this.HighestScore = 0;

		// tutorial
		this.Tutorial_Enabled = true;
		this.TutorialStep = 0;

		// ball metrics
		this.NumberOfBalls = 0;
		this.CurrentBallsInLine = new List<GameBall>();
		this.CachedAllBallInLevel = new List<int>();
		this.UniqueBallTypesInLevel = new List<int>();

		// score
		this.CurrentScore = 0;
		this.CurrentTime = 0.0f;
		this.CurrentComboCounter = 0;
		this.CurrentComboTimer = 0;

		// flags
		this.GameInOvertime = false;

		// spawner props
		this.BallSpawnerEnabled = true;

		// character level abilities
		this.FeverModeActive = false;
	}

	/// <summary>
	/// With no save file, the defaults from Awake stay in place.
	/// </summary>
	public void Load()
	{
		// Opens the save file from the file system storage if it exists.
		if (File.Exists (_systemSaveFileLocation)) {

			bool saveFileValid;
			using (FileStream file = File.Open (_systemSaveFileLocation, FileMode.Open)) {
				BinaryFormatter bf = new BinaryFormatter ();
				// The binder throws SerializationException for any type not on its list. The catch
				// below turns that, or any other read error, into a full reset of the saved data.
				bf.Binder = new SaveDataBinder ();
				
				try {
					GameSaveData data = (GameSaveData)bf.Deserialize (file);
					
					// saved game properties - if save file corrupted, these properties will still use default properties
					this.HighestScore = data.HighestScore;
					this.LastWeekOfYearHighScore = data.LastWeekOfYearHighScore;
					this.LastWeekOfYearHighScoreWasRecorded = data.LastWeekOfYearHighScoreWasRecorded;
					this.SoundEnabled = data.SoundEnabled;
					this.MusicEnabled = data.MusicEnabled;
					this.CurrentCharacterID = data.CurrentSelectedCharacter;
					this.CharacterProgression = data.CharacterProgression;
					this.Tutorial_Enabled = data.Tutorial_Enabled;
					this.PlayerHasBeenAskedToRateGame = data.PlayerHasBeenAskedToRateGame;
					saveFileValid = true;
				}catch (Exception){
					// load defaults if there was an error
					saveFileValid = false;			
				}

				// local file stream
				file.Close ();
			}

			// outside using statement - delete invalid file
			if(!saveFileValid)
				AppDataReset ();
		}
	}

	public void LoadCharacterProgression()
	{
		// Opens the save file from the file system storage if it exists.
		if (File.Exists (_systemSaveFileLocation)) {
			using (FileStream file = File.Open (_systemSaveFileLocation, FileMode.Open)) {
				BinaryFormatter bf = new BinaryFormatter ();
				bf.Binder = new SaveDataBinder ();
				// There is no try here, so a file that Load would treat as invalid throws out of
				// this method instead.
				GameSaveData data = (GameSaveData)bf.Deserialize (file);

				// only recover character progression - this method should be used when only those properties are needed on startup
				this.CharacterProgression = data.CharacterProgression;

				// local file stream
				file.Close();
			}			
		}
	}

	public void Save()
	{
		// OpenOrCreate keeps the existing bytes and writes over them from the start. It does not
		// empty the file first.
		using (FileStream file = File.Open (_systemSaveFileLocation, FileMode.OpenOrCreate)) {
			BinaryFormatter bf = new BinaryFormatter ();
			GameSaveData data = new GameSaveData ();
			
			data.HighestScore = this.HighestScore;
			data.LastWeekOfYearHighScore = this.LastWeekOfYearHighScore;
			data.LastWeekOfYearHighScoreWasRecorded = this.LastWeekOfYearHighScoreWasRecorded;

			data.SoundEnabled = this.SoundEnabled;
			data.MusicEnabled = this.MusicEnabled;

			data.CurrentSelectedCharacter = this.CurrentCharacterID;
			data.CharacterProgression = this.CharacterProgression;

			data.Tutorial_Enabled = this.Tutorial_Enabled;
			data.PlayerHasBeenAskedToRateGame = this.PlayerHasBeenAskedToRateGame;
			
			bf.Serialize (file, data);
			
			// local file stream
			file.Close ();
		}
		// using block calls dispose and removes lock on file when this statement ends
	}

	public void  UpdateCharacterProgress(Model_Character newCharacterUpdate)
	{
		// character linq to save progression
		var progressToUpdate = this.CharacterProgression.FirstOrDefault(q => q.CharacterGUID == newCharacterUpdate.CharacterSaveFileKey);
		
		// if character progression exist - update progression
		if (progressToUpdate != null) {
			progressToUpdate.ExperienceGained = newCharacterUpdate.ExperienceGained;
			progressToUpdate.ViewedOnce = newCharacterUpdate.ViewedOnce;
		}
	}

	public void  UnlockCharacter(CharacterProgress newCharacter)
	{
		// Nothing checks whether this GUID is already in the list, so a repeat unlock adds a
		// second entry.
		this.CharacterProgression.Add (newCharacter);
	}

	public void AppDataReset(){
		this.ResetProperties ();
		// ResetProperties leaves the rate prompt flag, the character list and the selected
		// character alone, so they are reset here. Sound, music and the weekly high score fields
		// stay as they are.
		this.PlayerHasBeenAskedToRateGame = false;
		
		// reset character progression to default
		this.CharacterProgression.Clear ();
		// This GUID must match the one in Awake and the one assigned below. Otherwise the selected
		// character has no progress entry.
		this.CharacterProgression.Add (new CharacterProgress() { 
			CharacterGUID = new Guid("87cc0517-8227-4e3c-8b98-77d6fb105d0d"),
			ExperienceGained = 0,
			UnlockOrder = 0
		});

		this.CurrentCharacterID = new Guid("87cc0517-8227-4e3c-8b98-77d6fb105d0d");

		// save - blanks out file
		this.Save ();
	}

	public void InitBannerAd(){

		// The banner is static, so it is created at most once per run and never in debug builds.
		// In those builds the Show, Hide and Refresh calls do nothing.
		if (_adBanner == null && !Debug.isDebugBuild) {
			GoogleMobileAd.Init ();

			// add keywords for banner ad content
			GoogleMobileAd.AddKeyword ("game");
			GoogleMobileAd.AddKeyword ("disney");
			GoogleMobileAd.AddKeyword ("toys");
			GoogleMobileAd.AddKeyword ("plush");

			// create ad banner on upper center of the screen
			_adBanner = GoogleMobileAd.CreateAdBanner (TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER);
			// The banner stays hidden after it loads until ShowBannerAd is called.
			_adBanner.ShowOnLoad = false;

			// init banner call
			this.RefreshBannerAd ();
		}
	}

	public void ShowBannerAd(){
		if (_adBanner != null)
			_adBanner.Show ();
	}

	public void HideBannerAd(){
		if (_adBanner != null)
			_adBanner.Hide ();
	}

	public void RefreshBannerAd(){
		if (_adBanner != null)
			_adBanner.Refresh ();
	}
	
	#region Save File Data
	/// <summary>
	/// BinaryFormatter stores these fields by name. Renaming, removing or retyping one makes older
	/// save files fail in Load, which then resets all progress.
	/// </summary>
	[Serializable]
	class GameSaveData{

		public int HighestScore;
		public int LastWeekOfYearHighScore;
		public int LastWeekOfYearHighScoreWasRecorded;
		public bool SoundEnabled;
		public bool MusicEnabled;
		public bool Tutorial_Enabled;
		public Guid CurrentSelectedCharacter;
		public List<CharacterProgress> CharacterProgression;
		public bool PlayerHasBeenAskedToRateGame;
	}

	/// <summary>
	/// This type is written inside GameSaveData, so the same field-name rule applies to older save
	/// files.
	/// </summary>
	[Serializable]
	public class CharacterProgress{
		public Guid CharacterGUID;
		public int ExperienceGained;
		public bool ViewedOnce;
		public int UnlockOrder;
	}

	// only allows the types stored in the save file to be deserialized
	sealed class SaveDataBinder : SerializationBinder{

		static readonly Type[] AllowedTypes = new Type[] {
			typeof(GameSaveData),
			typeof(CharacterProgress),
			typeof(List<CharacterProgress>),
			typeof(CharacterProgress[]),
			typeof(Guid)
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type allowedType in AllowedTypes) {
				// Only the full type name is compared and the assembly name is ignored. A type
				// added to the save data must also be added to AllowedTypes or every load fails.
				if (allowedType.FullName == typeName)
					return allowedType;
			}

			throw new SerializationException("Unexpected type in save file: " + typeName);
		}
	}
	#endregion
	#endregion
}

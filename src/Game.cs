using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	/// <summary>
	/// Reached through the static Instance. The constructor reads the screen from
	/// Director.Instance, so Director must be initialised before it.
	/// </summary>
	public class Game {
		public static Game Instance;
		
		public System.Random Rand;
		public bool InTutorial { get; set; }
		
		// If this is on, will prevent any game over screen displaying
		public static bool PLAY_PERFECTLY = false;
		// If this is on, will show lots of game over screens (for memory leak checking)
		public static bool SOAK_TEST = false;
		
		public static int NUM_LEVELS = 6;
		public static int NUM_DIFFICULTIES = 3;
		
		public int CurrentLevel { get; set; }
		public int CurrentDifficulty { get; set; }
		
		public GameData GameData { get; set; }
		
		/// <summary>
		/// GameData must already be assigned and CurrentLevel must be a valid index into
		/// LevelsData, otherwise this throws. The same holds for CurrentDifficulty below.
		/// </summary>
		public LevelData CurrentLevelData {
			get {
				return GameData.LevelsData[CurrentLevel];
			}
		}
		
		public LevelDifficultyData CurrentDifficultyData {
			get {
				return CurrentLevelData.DifficultiesData[CurrentDifficulty];
			}
		}
		
		public float SoundEffectVolume { get; set; }
		public float MusicVolume { get; set; }
		
		public string Language { get; private set; }
		
		public static LocalText StringTable { get; private set; }

		public Vector2 IdealScreenSize { get; private set; }
		public Vector2 ActualScreenSize { get; private set; }
		public float XCentre { get; private set; }
		public Vector2 ScreenSizeScaling { get; private set; }
		public float ProportionalScreenSizeScaling { get; private set; }

		public bool SkipSplashScreens { get; set; }
		
		public Game() {
			Rand = new System.Random(); 
			
			IdealScreenSize = new Vector2(960, 540);
			ActualScreenSize = new Vector2(Director.Instance.GL.Context.Screen.Width, Director.Instance.GL.Context.Screen.Height);
			XCentre = ActualScreenSize.X / 2.0f;
			// This is a per-axis ratio of the real screen to the 960x540 layout. For a 960x544
			// screen it gives (1, ~1.007), and the proportional value takes the smaller, 1, so
			// scaled content fits both axes.
			ScreenSizeScaling = ActualScreenSize / IdealScreenSize;
			ProportionalScreenSizeScaling = Math.Min(ScreenSizeScaling.X, ScreenSizeScaling.Y);
			
			CurrentLevel = 0;
			CurrentDifficulty = 0;
			
			SoundEffectVolume = 0.5f;
			MusicVolume = 0.5f;
			
			SetLocalisation();
		}
		
		/// <summary>
		/// Always leaves one of E, F, I, G or S, and any locale not listed falls back to E. It
		/// builds a new StringTable on every call, and it runs both in the constructor and again in
		/// Init.
		/// </summary>
		private void SetLocalisation()
		{
			// Get the language from the SystemParameters - we'll use this to choose which font to use etc
			Language = "E";
			switch (SystemParameters.Language) {
				case "ja-JP":
					Language = "E";
					break;
				case "fr-FR":
					Language = "F";
					break;
				case "it-IT":
					Language = "I";
					break;
				case "de-DE":
					Language = "G";
					break;
				case "es-ES":
					Language = "S";
					break;
				default:  // And wildcard to English
					Language = "E";
					break;
			}
			
			StringTable = new LocalText(Language);
			
		}
		
		/// <summary>
		/// Language "J" uses the system font, and everything else uses the bundled MedievalSharp
		/// font. Every call creates a new font object.
		/// </summary>
		public UIFont GetDefaultUIFont(int size, FontStyle fontStyle)
		{
			UIFont font;
			// Japanese doesn't work with medievalSharp wants this system thing, but can't use Sharps for continuity etc
			if(Language != null && Language.Equals("J") )
				font = new UIFont(FontAlias.System, size, fontStyle);
			else
				font = new UIFont("/Application/Content/Fonts/MedievalSharp.ttf", size, fontStyle);
			
			return font;
		}
		
		public Font GetDefaultFont(int size, FontStyle fontStyle)
		{
			Font font;
			// Japanese doesn't work with medievalSharp wants this system thing, but can't use Sharps for continuity etc
			if(Language == "J" )
				font = new Font(FontAlias.System, size, fontStyle);
			else
				font = new Font("/Application/Content/Fonts/MedievalSharp.ttf", size, fontStyle);
			
			return font;
		}
		
		
		/// <summary>
		/// The save file is read first because it replaces GameData and can set the volumes and
		/// SkipSplashScreens before the managers are built. The error screen can only be requested
		/// once ScreenManager exists, which is why it is created last.
		/// </summary>
		public void Init()
		{
			// Init all the managers.
			string error = GameDataReader.Read();
			
			SetLocalisation();
			
			MenuMusicPlayer.Instance = new MenuMusicPlayer();
			UISoundEffectManager.Instance = new  UISoundEffectManager();
			SoundEffectManager.Instance = new SoundEffectManager();
			ParallaxBackground.Instance = new ParallaxBackground();
			ParallaxForeground.Instance = new ParallaxForeground();
			ParallaxFrenzyBackground.Instance = new ParallaxFrenzyBackground();
			Level.Instance = new Level();
			ParticleEffectsManager.Instance = new ParticleEffectsManager();
			AttackTextManager.Instance = new AttackTextManager();
			ScreenPulser.Instance = new ScreenPulser();
			ScreenFlasher.Instance = new ScreenFlasher();
			UILayer.Instance = new UILayer();
			ScreenManager.Instance = new ScreenManager();
			
			// If something's wrong with the saved game, display the error screen instead
			if(error != null)
				ScreenManager.Instance.SwitchToBadSaveDataScreen(error);
		}
	}
}

/*
 * Runs the options screen: two volume sliders, a delete-save button with a confirmation overlay, a
 * credits button, and back and continue buttons over a rotating sunray background.
 * InitializeWidget builds the widget tree once, guarded by Initialised. Each InitScene hides the
 * overlay and reloads the sliders from Game.Instance. Only Continue copies slider values back into
 * Game.Instance and writes the game data; Back leaves without copying, and the next InitScene
 * discards the unsaved positions. OnUpdate animates the sunrays while the overlay is hidden.
 * DeinitScene drops every widget reference.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	public class OptionsScene : BaseScene
	{
		public static OptionsScene Instance;
		private Panel sceneBackgroundPanel;
		
		/// <summary>
		/// Shared angle in radians, added to each sunray copy's fixed quarter-turn offset; OnUpdate
		/// adds 0.00015 per unit of elapsedTime, so an elapsedTime of 16 adds 0.0024.
		/// </summary>
		private float m_rotation;

		/// <summary>
		/// Holds the four sunray copies and clips them to 99% of the window image, so the rotating
		/// corners never draw outside it.
		/// </summary>
		private Panel MovingBackgroundPanel;
		private ImageBox MovingBackground, MovingBackground1, MovingBackground2, MovingBackground3;
		private ImageBox Background;
		private MySlider SoundEffectsPanel;
		private MySlider MusicPanel;
		private Button DeleteButton;
		private Label DeleteLabel;
		private Button CreditsButton;
		private Label CreditsLabel;
		private Panel DeletePanel;
		private Button BackButton;
		private Button ContinueButton;
		
		public OptionsScene ()
		{
		}
		
		/// <summary>
		/// Widgets are built only while Initialised is false, so later entries reuse them. Hiding
		/// the overlay and reloading values on every entry keeps a re-entered scene from showing an
		/// open dialog or slider positions left over from Back.
		/// </summary>
		public override void InitScene ()
		{
			if(!Initialised)
			{
				base.InitScene ();
				InitializeWidget();
			}
			DeletePanel.Visible = false;
			SetValues();
		}
		
		/// <summary>
		/// Detaches the handlers before assigning Value, so setting a value here cannot reach
		/// sound_volume_changed and play a test sound, then reattaches them. On first entry this
		/// runs twice (from InitializeWidget and InitScene), and detaching first keeps each handler
		/// subscribed once.
		/// </summary>
		private void SetValues()
		{
			SoundEffectsPanel.MySliderValueChangedEvent -= sound_volume_changed;
			MusicPanel.MySliderValueChangedEvent -= music_volume_changed;
			SoundEffectsPanel.Value = Game.Instance.SoundEffectVolume;
			SoundEffectsPanel.MySliderValueChangedEvent += sound_volume_changed;
			MusicPanel.Value = Game.Instance.MusicVolume;
			MusicPanel.MySliderValueChangedEvent += music_volume_changed;
		}

		/// <summary>
		/// The null check covers a deinit before any init. The four sunray images are detached from
		/// their panel before every field is nulled, and base.DeinitScene runs last.
		/// </summary>
		public override void DeinitScene()
		{
			this.sceneBackgroundPanel = null;
			Background = null;
			
			if(MovingBackgroundPanel != null)
			{
				MovingBackgroundPanel.RemoveChild(MovingBackground);
				MovingBackgroundPanel.RemoveChild(MovingBackground1);
				MovingBackgroundPanel.RemoveChild(MovingBackground2);
				MovingBackgroundPanel.RemoveChild(MovingBackground3);
			}
			MovingBackgroundPanel = null;
			MovingBackground = null;
			MovingBackground1 = null;
			MovingBackground2 = null;
			MovingBackground3 = null;
			SoundEffectsPanel = null;
			MusicPanel = null;
			DeleteButton = null;
			DeleteLabel = null;
			DeletePanel = null;
			CreditsButton = null;
			CreditsLabel = null;
			BackButton = null;
			ContinueButton = null;
			base.DeinitScene ();
		}
		
		private void InitializeWidget()
		{
			UIColor translucentWhite = new UIColor (1, 1, 1, 0.5f);
			UIColor black =       new UIColor (0, 0, 0, 1);
			UIColor white =       new UIColor (1, 1, 1, 1);
			// 59/255 is about 0.231, a dark red fill behind the whole screen.
			UIColor Red_Back =       new UIColor (59.0f / 255.0f, 0, 0, 1);
			TextShadowSettings dropshadow = new TextShadowSettings(){Color=black,HorizontalOffset=0,VerticalOffset=2};
			
			sceneBackgroundPanel = new Panel();
			sceneBackgroundPanel.BackgroundColor = Red_Back;
			disposables.Add (sceneBackgroundPanel);
			
			Background = GetImageBox("/Application/assets/Menu BG + window.png");
			
			MovingBackground = GetImageBox("/Application/assets/sunrays corner.png");
			// One image file is loaded, and three more boxes reuse its Image, giving four
			// identical sunray pieces.
			MovingBackground1 = GetImageBox(MovingBackground.Image);
			MovingBackground2 = GetImageBox(MovingBackground.Image);
			MovingBackground3 = GetImageBox(MovingBackground.Image);
			m_rotation = 0;
				
			MovingBackgroundPanel = new Panel();
			disposables.Add(MovingBackgroundPanel);
			MovingBackgroundPanel.Clip = true;
			MovingBackgroundPanel.AddChildLast(MovingBackground);
			MovingBackgroundPanel.AddChildLast(MovingBackground1);
			MovingBackgroundPanel.AddChildLast(MovingBackground2);
			MovingBackgroundPanel.AddChildLast(MovingBackground3);
			
		    // Centres the window image on screen; for a 960x544 screen and an 800x480 image this
		    // gives (80, 32).
		    Background.SetPosition((Game.Instance.ActualScreenSize.X / 2f) - (Background.Width / 2f), (Game.Instance.ActualScreenSize.Y / 2f) - (Background.Height / 2f));
			// The clip panel is 99% of the window size and centred on it, so each side is inset by
			// 0.5%.
			MovingBackgroundPanel.SetSize (0.99f * Background.Width, 0.99f * Background.Height);
			MovingBackgroundPanel.SetPosition (Background.X + (Background.Width / 2f) - (MovingBackgroundPanel.Width / 2f), Background.Y + (Background.Height / 2f) - (MovingBackgroundPanel.Height / 2f));
			
			// A middle-centre pivot makes each Transform3D rotation turn about the image's centre.
			// The offsets of 0, π/2, π and 3π/2 below spread the four copies around a full circle.
			MovingBackground.PivotType = PivotType.MiddleCenter;
			MovingBackground1.PivotType = PivotType.MiddleCenter;
			MovingBackground2.PivotType = PivotType.MiddleCenter;
			MovingBackground3.PivotType = PivotType.MiddleCenter;
			
			MovingBackground.Transform3D = Matrix4.RotationXyz(0, 0, 0);
			MovingBackground1.Transform3D = Matrix4.RotationXyz(0, 0, (float)(Math.PI / 2));
			MovingBackground2.Transform3D = Matrix4.RotationXyz(0, 0, (float)(Math.PI));
			MovingBackground3.Transform3D = Matrix4.RotationXyz(0, 0, (float)((3 * Math.PI) / 2));
			
			// x is half the panel width, in the panel's own coordinates; y is the panel's Y plus
			// 87% of its height. OnUpdate repeats these same positions every frame.
			MovingBackground.SetPosition(MovingBackgroundPanel.Width / 2, MovingBackgroundPanel.Y + (0.87f * MovingBackgroundPanel.Height));
			MovingBackground1.SetPosition(MovingBackgroundPanel.Width / 2, MovingBackgroundPanel.Y + (0.87f * MovingBackgroundPanel.Height));
			MovingBackground2.SetPosition(MovingBackgroundPanel.Width / 2, MovingBackgroundPanel.Y + (0.87f * MovingBackgroundPanel.Height));
			MovingBackground3.SetPosition(MovingBackgroundPanel.Width / 2, MovingBackgroundPanel.Y + (0.87f * MovingBackgroundPanel.Height));
			
			SoundEffectsPanel = new MySlider(
				GetImageBox("/Application/assets/SliderBar/Slider Background.png"),
				GetImageBox("/Application/assets/SliderBar/Slider Fill.png"),
				GetImageBox("/Application/assets/SliderBar/Sound slider.png"),
				GetImageBox("/Application/assets/SliderBar/Sound slider pressed.png"));
			disposables.Add(SoundEffectsPanel);
			
			MusicPanel = new MySlider(
				GetImageBox("/Application/assets/SliderBar/Slider Background.png"),
				GetImageBox("/Application/assets/SliderBar/Slider Fill.png"),
				GetImageBox("/Application/assets/SliderBar/Music slider.png"),
				GetImageBox("/Application/assets/SliderBar/Music slider pressed.png"));
			disposables.Add(MusicPanel);

			// Credits and Delete both reuse the Play button art, cut to 80% height, with a text
			// label drawn over it.
			CreditsButton = GetButton("/Application/assets/Buttons/Play.png","/Application/assets/Buttons/Play Pressed.png",null);
			CreditsButton.Height *= 0.8f;
			CreditsButton.ButtonAction += credits_pressed;
			
			// Font size is 30 when Language is "G" or "F" and 37 otherwise.
			CreditsLabel = GetLabel ((Game.Instance.Language == "G" || Game.Instance.Language == "F") ? 30 : 37);
			CreditsLabel.Text = Game.StringTable["#credits"];
			CreditsLabel.TextColor = white;
			CreditsLabel.TextShadow = dropshadow;
			// With TouchResponse off, the label overlaid on the button does not take the touch
			// meant for the button.
			CreditsLabel.TouchResponse = false;
			
			DeleteButton = GetButton("/Application/assets/Buttons/Play.png","/Application/assets/Buttons/Play Pressed.png",null);
			DeleteButton.Height *= 0.8f;
			DeleteButton.ButtonAction += delete_pressed;
			
			DeleteLabel = GetLabel ((Game.Instance.Language == "G" || Game.Instance.Language == "F") ? 30 : 37);
			DeleteLabel.Text = Game.StringTable["#delete"];
			DeleteLabel.TextColor = white;
			DeleteLabel.TextShadow = dropshadow;
			DeleteLabel.TouchResponse = false;
			
			// Full-screen translucent overlay that holds the confirmation dialog. Added last of
			// all the scene's children below, it sits above the other widgets while visible.
			DeletePanel = new Panel ();
			disposables.Add(DeletePanel);
			DeletePanel.BackgroundColor = translucentWhite;
			DeletePanel.SetSize(Game.Instance.ActualScreenSize.X,Game.Instance.ActualScreenSize.Y);
			ImageBox confirm_panel = GetImageBox("/Application/assets/Confirmation panel.png");
			confirm_panel.SetPosition(DeletePanel.Width/2f - confirm_panel.Width/2f,DeletePanel.Height/2f - confirm_panel.Height/2f);
			DeletePanel.AddChildLast(confirm_panel);
			Label confirm_label = GetLabel (35);
			confirm_label.Text = Game.StringTable["#deleteConfirm"];
			confirm_label.TextColor = white;
			confirm_label.TextShadow = dropshadow;
			confirm_label.SetSize(confirm_panel.Width*0.8f,confirm_panel.Height/2f);
			confirm_label.SetPosition(confirm_panel.X+confirm_panel.Width/2f - confirm_label.Width/2f,confirm_panel.Y);
			DeletePanel.AddChildLast(confirm_label);
			
			Button do_not_delete = GetButton("/Application/assets/Buttons/Cross.png","/Application/assets/Buttons/Cross Pressed.png",null);
			// The cross is right-aligned to 85% of the dialog width and the tick starts at 15%;
			// both sit at 45% of the dialog height, because the tick copies the cross's Y.
			do_not_delete.SetPosition(confirm_panel.X+confirm_panel.Width*0.85f-do_not_delete.Width,confirm_panel.Y+confirm_panel.Height*0.45f);
			do_not_delete.ButtonAction += delete_cancelled;
			DeletePanel.AddChildLast(do_not_delete);
			
			Button delete_game = GetButton("/Application/assets/Buttons/Tick.png","/Application/assets/Buttons/Tick Pressed.png",null);
			delete_game.SetPosition(confirm_panel.X+0.15f*confirm_panel.Width,do_not_delete.Y);
			delete_game.ButtonAction += delete_confirmed;
			DeletePanel.AddChildLast(delete_game);
			
			DeletePanel.Visible = false;
			
			BackButton = GetButton("/Application/assets/Buttons/Back.png","/Application/assets/Buttons/Back Pressed.png",null);
			BackButton.ButtonAction += back_pressed;
			
			ContinueButton = GetButton("/Application/assets/Buttons/Tick.png","/Application/assets/Buttons/Tick Pressed.png",null);
			ContinueButton.ButtonAction += continue_pressed;

			// Children go in back-to-front order: the fill, the sunrays, the window, the controls
			// and then the overlay.
			AddChild (this.sceneBackgroundPanel);
			AddChild (this.MovingBackgroundPanel);
			AddChild (this.Background);
			AddChild (this.SoundEffectsPanel);
			AddChild (this.MusicPanel);
			AddChild (this.DeleteButton);
			AddChild (this.DeleteLabel);
			AddChild (this.CreditsButton);
			AddChild (this.CreditsLabel);
			AddChild (this.BackButton);
			AddChild (this.ContinueButton);
			AddChild (this.DeletePanel);
			
			// Layout needs Background already positioned (above), because every control is placed
			// by fractions of it.
			SetWidgetLayout();
			SetValues();
		}
		
		/// <summary>
		/// The sunray spin pauses while the delete overlay is visible. The MovingBackground null
		/// check skips the animation after DeinitScene has cleared the fields.
		/// </summary>
		protected override void OnUpdate (float elapsedTime)
		{
			base.OnUpdate (elapsedTime);
			if(MovingBackground != null && ! DeletePanel.Visible)
			{
				m_rotation += 0.00015f*elapsedTime;
				MovingBackground.Transform3D = Matrix4.RotationXyz(0,0,m_rotation);
				MovingBackground1.Transform3D = Matrix4.RotationXyz(0,0,m_rotation + (float)(Math.PI/2));
				MovingBackground2.Transform3D = Matrix4.RotationXyz(0,0,m_rotation + (float)(Math.PI));
				MovingBackground3.Transform3D = Matrix4.RotationXyz(0,0,m_rotation + (float)((3 * Math.PI) / 2));	
				
				MovingBackground.SetPosition(MovingBackgroundPanel.Width / 2, MovingBackgroundPanel.Y + (0.87f * MovingBackgroundPanel.Height));
				MovingBackground1.SetPosition(MovingBackgroundPanel.Width / 2, MovingBackgroundPanel.Y + (0.87f * MovingBackgroundPanel.Height));
				MovingBackground2.SetPosition(MovingBackgroundPanel.Width / 2, MovingBackgroundPanel.Y + (0.87f * MovingBackgroundPanel.Height));
				MovingBackground3.SetPosition(MovingBackgroundPanel.Width / 2, MovingBackgroundPanel.Y + (0.87f * MovingBackgroundPanel.Height));
			}
		}
		
		/// <summary>
		/// Returns false before the widgets exist or after DeinitScene, and otherwise reports
		/// whether the music slider is being held.
		/// </summary>
		public bool PlayMusicTest()
		{
			return MusicPanel != null && MusicPanel.IsPressed();
		}
		
		/// <summary>
		/// Falls back to the stored volume when the slider does not exist, so callers always get a
		/// value.
		/// </summary>
		public float MusicTestVolume()
		{
			if(MusicPanel != null)
			{
				return MusicPanel.Value;
			}
			return Game.Instance.MusicVolume;
		}
		
		public bool PlaySoundTest()
		{
			return SoundEffectsPanel != null && SoundEffectsPanel.IsPressed();
		}
		
		/// <summary>
		/// Plays a test sound at the new value each time the effects slider changes. The volume is
		/// not stored until Continue.
		/// </summary>
		private void sound_volume_changed(object sender, MySlider.MySliderValueChangedArgs e)
		{	
			SoundEffectManager.Instance.PlayTestSound(e.Value);
		}
		
		private void music_volume_changed(object sender, MySlider.MySliderValueChangedArgs e)
		{
		}
		
		/// <summary>
		/// Only hides the overlay; the save data is untouched.
		/// </summary>
		private void delete_cancelled(object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlayBackClick();
			DeletePanel.Visible = false;
		}
		
		/// <summary>
		/// Replaces the game data with a fresh GameData and writes it straight away. SetValues then
		/// reloads the sliders from Game.Instance so they show the values that follow the reset.
		/// </summary>
		private void delete_confirmed(object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlayClick();
			Game.Instance.GameData = new GameData ();
			GameDataWriter.Write(Game.Instance.GameData);
			DeletePanel.Visible = false;
			SetValues();
		}
		
		/// <summary>
		/// Shows the overlay, which also pauses the sunray animation in OnUpdate.
		/// </summary>
		private void delete_pressed(object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlayClick();
			DeletePanel.Visible = true;
		}

		private void credits_pressed(object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlayClick();
			ScreenManager.Instance.SwitchToCreditsScene();
		}
		
		/// <summary>
		/// Leaves without copying the slider values, so unsaved changes are dropped, and InitScene
		/// reloads the stored volumes next time.
		/// </summary>
		private void back_pressed(object sender, TouchEventArgs e)
		{
			UISoundEffectManager.Instance.PlayBackClick();
			ScreenManager.Instance.SwitchToMenuScreen();
		}

		/// <summary>
		/// Copies both slider values into Game.Instance before GameDataWriter.Write, so the write
		/// runs after the new settings are in place, then returns to the menu.
		/// </summary>
		private void continue_pressed(object sender, TouchEventArgs e)
		{
			Game.Instance.SoundEffectVolume = SoundEffectsPanel.Value;
			Game.Instance.MusicVolume = MusicPanel.Value;
			UISoundEffectManager.Instance.PlayClick();
			GameDataWriter.Write(Game.Instance.GameData);
			ScreenManager.Instance.SwitchToMenuScreen();
		}
		
		/// <summary>
		/// The design size matches the actual screen, and every control below is placed by
		/// fractions of the window image's width and height.
		/// </summary>
		public void SetWidgetLayout ()
		{
			DesignWidth = Game.Instance.ActualScreenSize.X;
			DesignHeight = Game.Instance.ActualScreenSize.Y;
			sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X,Game.Instance.ActualScreenSize.Y);
			sceneBackgroundPanel.SetPosition(0,0);
			
			this.SoundEffectsPanel.SetSize (0.4f * Background.Width, 0.15f * Background.Height);
			this.SoundEffectsPanel.SetPosition (Background.X + (0.13f * Background.Width), Background.Y + (0.15f * Background.Height));

			// The music slider takes the effects slider's size and x, and sits at 36% of the
			// window height against the effects slider's 15%.
			this.MusicPanel.SetSize (SoundEffectsPanel.Width, SoundEffectsPanel.Height);
			this.MusicPanel.SetPosition (SoundEffectsPanel.X, Background.Y + (0.36f * Background.Height));

			// Delete and Credits are right-aligned at 87% of the window width, at 10% and 35% of
			// its height. Each label is 80% of the button width, centred, and raised by 5% of the
			// button height.
			this.DeleteButton.SetPosition (Background.X + (0.87f * Background.Width) - DeleteButton.Width, Background.Y + (0.10f * Background.Height));
			this.DeleteLabel.SetSize(0.8f*DeleteButton.Width,DeleteButton.Height);
			this.DeleteLabel.SetPosition(DeleteButton.X + DeleteButton.Width/2f - DeleteLabel.Width/2f,DeleteButton.Y - 0.05f*DeleteButton.Height);
			this.CreditsButton.SetPosition(Background.X + (0.87f * Background.Width) - CreditsButton.Width,Background.Y + (0.35f * Background.Height));
			// This uses DeleteButton.Width for the credits label; both buttons come from the same
			// art, so the widths are equal.
			this.CreditsLabel.SetSize(0.8f*DeleteButton.Width,CreditsButton.Height);
			this.CreditsLabel.SetPosition(CreditsButton.X + CreditsButton.Width/2f - CreditsLabel.Width/2f,CreditsButton.Y - 0.05f*CreditsButton.Height);
			// Back starts at 15% of the window width and Continue is right-aligned at 85%, both at
			// 64.5% of the height.
			this.BackButton.SetPosition (Background.X + (0.15f * Background.Width), Background.Y + (0.645f * Background.Height));
			this.ContinueButton.SetPosition (Background.X + (0.85f * Background.Width) - ContinueButton.Width, Background.Y + (0.645f * Background.Height));
		}
	}
}

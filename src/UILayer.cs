/*
 * Builds and animates the in-game heads-up display as one scene node: a screen-wide glow that
 * tracks health, a score box with a centred points total, a frenzy meter and a combo meter made of
 * rotated segment sprites, a sliding streak panel, a pause button and a pulsing "tap to start"
 * prompt. Init creates every sprite, label and font once, and Deinit stops actions, disposes the
 * fonts and detaches everything. Between those two calls, Update reads the Player, Level and
 * ScreenManager singletons each frame and changes only what has moved. UpdateInput turns taps on
 * the pause button or the frenzy icon into game actions.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace SamuraiBeatdown
{
	public class UILayer : Node
	{
		/// <summary>
		/// Only marks the layer as not built; nothing is created until Init runs.
		/// </summary>
		public UILayer()
		{
			m_initialised = false;
		}


		/// <summary>
		/// Builds the whole display once; a second call while already built does nothing. The order
		/// of AddChild calls sets the draw order: later children draw over earlier ones, so the
		/// glow sits under everything and each shadow is added before its label.
		/// </summary>
		public void Init()
		{
			if (!m_initialised)
			{
				// Starting the pulse clock at 0.5 s means the prompt first appears at about 0.9
				// alpha rather than fading up from the middle.
				m_tapToStartPulse = 0.5f;

				TextureInfo generalTextureInfo = GameScreen.Instance.GeneralTexture;
				TextureCoordsDictionary generalTextureCoords = GameScreen.Instance.GeneralTextureCoords;

				// Font pixel sizes are scaled by the screen-size factor. The FontMaps are built
				// from the "backup" fonts, while the plain fonts are used only to measure text
				// widths for centring.
				m_font = Game.Instance.GetDefaultFont((int)(36*Game.Instance.ProportionalScreenSizeScaling), FontStyle.Regular);
				m_fontBackup = Game.Instance.GetDefaultFont((int)(34*Game.Instance.ProportionalScreenSizeScaling), FontStyle.Regular);
				m_fontMap = new FontMap(m_fontBackup, LocalText.m_fontmapCharset, 512);
				m_smallFont = Game.Instance.GetDefaultFont((int)(24*Game.Instance.ProportionalScreenSizeScaling), FontStyle.Regular);
				m_smallFontBackup = Game.Instance.GetDefaultFont((int)(24*Game.Instance.ProportionalScreenSizeScaling), FontStyle.Regular);
				m_smallFontMap = new FontMap(m_smallFontBackup, LocalText.m_fontmapCharset, 512);


				// Set glow defaults
				m_cornerGlow = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, generalTextureCoords.Get("HealthGlow"), false);
				// Stretched to the full screen and given FULL_HEALTH, whose alpha is zero, so the
				// glow starts out invisible.
				m_cornerGlow.Quad.S = Game.Instance.ActualScreenSize;
				m_cornerGlow.Color = FULL_HEALTH;
				this.AddChild(m_cornerGlow);


				// Create the new Combo system panel


				// Create the panel
				m_rawComboPanel = new Node();

				// Create panel background
				m_comboPanelSprite = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, generalTextureCoords.Get("Streak box"), true);

				// Panel animations
				m_comboShowAction = new MoveBy(Vector2.UnitY * -0.95f * m_comboPanelSprite.Quad.S.Y, 1.0f);
				// The hide move is the exact reverse of the show move, so one show followed by one
				// hide returns the panel to where it started.
				m_comboHideAction = new MoveBy(-m_comboShowAction.TargetValue, 1.0f);
				// Starts hidden, and it matches the panel's initial position behind the score box.
				m_rawComboPanelVisible = false;

				// Create panel raw combo number
				m_rawComboNumber = new Label();
				m_rawComboNumber.FontMap = m_smallFontMap;
				m_rawComboNumber.Text = Game.StringTable["#streak:"]+" 0";
				// Centres the text horizontally in the panel sprite and places it at 60% of the
				// panel height, minus half a character height.
				m_rawComboNumber.Position = new Vector2(m_comboPanelSprite.Position.X + 0.5f*m_comboPanelSprite.Quad.S.X-m_smallFont.GetTextWidth(m_rawComboNumber.Text)/2, 0.60f*m_comboPanelSprite.Quad.S.Y-m_rawComboNumber.FontMap.CharPixelHeight/2);

				// Create a shadow
				m_rawComboNumberShadow = new Label();
				m_rawComboNumberShadow.FontMap = m_rawComboNumber.FontMap;
				m_rawComboNumberShadow.Text = m_rawComboNumber.Text;
				m_rawComboNumberShadow.Position = m_rawComboNumber.Position + TEXT_SHADOW_OFFSET;
				m_rawComboNumberShadow.Color = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);

				// The shadow is added before the number so that the number draws on top of it.
				m_rawComboPanel.AddChild(m_comboPanelSprite);
				m_rawComboPanel.AddChild(m_rawComboNumberShadow);
				m_rawComboPanel.AddChild(m_rawComboNumber);
				// Added before the score panel list, so the score box draws over this panel and
				// covers it while it rests at the same height.
				this.AddChild(m_rawComboPanel);
				// -1 never matches a real streak, so the first Update always writes the streak
				// text.
				m_currRawComboNum = -1;

				// Create the score panel
				SpriteList scorePanelList = new SpriteList(generalTextureInfo);
				this.AddChild(scorePanelList);
				SpriteUV scorePanel = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, generalTextureCoords.Get("Score box"), true);
				// Centred horizontally, with its top edge at 97% of the screen height.
				scorePanel.Position = new Vector2(Game.Instance.ActualScreenSize.X/2 - scorePanel.Quad.S.X/2, 0.97f*Game.Instance.ActualScreenSize.Y - scorePanel.Quad.S.Y);
				scorePanelList.AddChild(scorePanel);
				// Placed at the score box's height, so it starts fully hidden behind the score
				// box.
				m_rawComboPanel.Position = new Vector2(Game.Instance.ActualScreenSize.X/2 - m_comboPanelSprite.Quad.S.X/2, scorePanel.Position.Y);

				// Create the frenzy meter
				Vector2 frenzyCentre = new Vector2(0.07f*Game.Instance.ActualScreenSize.X, 0.89f*Game.Instance.ActualScreenSize.Y);


				// Create background for the meter
				SpriteUV frenzyMeterBg = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, generalTextureCoords.Get("Frenzy circle BG"), true);
				frenzyMeterBg.Position = frenzyCentre - frenzyMeterBg.Quad.S / 2;
				scorePanelList.AddChild(frenzyMeterBg);

				// Initialise storage for the 30 segments
				m_frenzySegments = new SpriteUV[NUM_SEGMENTS+1];
				TextureCoords segmentCoords = generalTextureCoords.Get("1Segment");
				Vector2 frenzySegmentPos = frenzyCentre;
				float radianInc = -Math.TwicePi/NUM_SEGMENTS;
				for (int i = 0; i <= NUM_SEGMENTS; ++i)
				{
					// Segment sprite creation
					m_frenzySegments[i] = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, segmentCoords, true);
					m_frenzySegments[i].Position = frenzySegmentPos;
					m_frenzySegments[i].Rotate(i * radianInc);
				}
				// Zero matches an empty list, so no rebuild is needed until the frenzy count
				// rises.
				m_currentFrenzySegmentsNum = 0;

				// Frenzy meter initialisation (full by default)
				m_frenzySegmentList = new SpriteList(generalTextureInfo);
				// This colour gets overwritten every frame in Update with the colour of
				// m_frenzySegmentSprite.
				m_frenzySegmentList.Color = FRENZY_FILL_COLOUR;
				// This sprite is never added to the scene. It only holds tint actions and a Color
				// that Update copies onto the segment list.
				m_frenzySegmentSprite = new SpriteUV();
				// Added before the border, so the outline and centre graphic draw over the
				// segments.
				this.AddChild(m_frenzySegmentList);

				// Create the frenzy meter border and centre sprites
				SpriteUV frenzyMeterBorder = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, generalTextureCoords.Get("Frenzy OUTLINE + CENTRE"), true);
				frenzyMeterBorder.Position = frenzyCentre - frenzyMeterBorder.Quad.S / 2;
				this.AddChild(frenzyMeterBorder);

				// Create the frenzy icon
				m_frenzyBounds = default (Bounds2);
				frenzyMeterBorder.GetContentWorldBounds(ref m_frenzyBounds);
				// Grows the tap area to 1.5 times the border's size around its centre, which makes
				// the icon easier to hit.
				m_frenzyBounds = m_frenzyBounds.Scale(1.5f*Vector2.One, m_frenzyBounds.Center);

				m_frenzyIcon = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, generalTextureCoords.Get("Frenzy icon NEW"), true);
				m_frenzyIcon.CenterSprite();
				m_frenzyIcon.Position = frenzyCentre;
				// Hidden until Update sees that the player has frenzy available.
				m_frenzyIcon.Visible = false;
				this.AddChild(m_frenzyIcon);

				// Create combo meter
				m_comboCentre = new Vector2(0.93f*Game.Instance.ActualScreenSize.X, frenzyCentre.Y);

				// Create background for the meter
				SpriteUV comboMeterBg = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, generalTextureCoords.Get("Combo circle BG"), true);
				comboMeterBg.Position = m_comboCentre - comboMeterBg.Quad.S / 2;
				scorePanelList.AddChild(comboMeterBg);


				// Initialise storage for the 30 segments
				m_comboSegments = new SpriteUV[NUM_SEGMENTS+1];
				Vector2 comboSegmentPos = m_comboCentre;
				for (int i = 0; i <= NUM_SEGMENTS; ++i)
				{
					// Segment sprite creation
					m_comboSegments[i] = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, segmentCoords, true);
					m_comboSegments[i].Position = comboSegmentPos;
					m_comboSegments[i].Rotate(i * radianInc);
				}
				// -1 forces the first Update to split the segments between the filled list and the
				// empty list.
				m_currentComboSegmentsNum = -1;

				// Combo meter initialisation (full by default)
				m_comboSegmentList = new SpriteList(generalTextureInfo);
				// The filled list and the empty list are separate so that each can take its own
				// tier colour. Every combo segment sits in exactly one of the two lists after each
				// rebuild.
				m_comboSegmentList.Color = m_comboSegmentColours[1];
				this.AddChild(m_comboSegmentList);
				m_comboEmptySegmentList = new SpriteList(generalTextureInfo);
				m_comboEmptySegmentList.Color = m_comboSegmentColours[0];
				this.AddChild(m_comboEmptySegmentList);

				// Create the combo meter border
				SpriteUV comboMeterBorder = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, generalTextureCoords.Get("Combo OUTLINE + CENTRE"), true);
				comboMeterBorder.Position = m_comboCentre - comboMeterBorder.Quad.S / 2;
				this.AddChild(comboMeterBorder);

				
				// Create combo number and little multiple symbol
				m_comboX = new Label();
				m_comboX.Text = "x";
				m_comboX.FontMap = m_smallFontMap;
				// The "x" is nudged up by 2 scaled pixels, which lines it up with the larger
				// digits beside it.
				m_comboX.Position = new Vector2(0.0f , 2.0f*Game.Instance.ProportionalScreenSizeScaling);

				// Starts at 1 to match the text written below, so Update skips the rewrite until
				// the multiplier changes.
				m_currentComboNum = 1;
				m_comboNumber = new Label();
				m_comboNumber.Text = m_currentComboNum.ToString();
				m_comboNumber.FontMap = m_fontMap;
				// The number starts just to the right of the "x", measured with the small font.
				m_comboNumber.Position = new Vector2(m_smallFont.GetTextWidth(m_comboX.Text), 0.0f);

				// Create the combo label as a central anchor point
				m_comboLabel = new Node();
				// Centres the "x"+number group on the meter. It subtracts half the group width (x
				// offset plus number width) and half of the character height minus 5 scaled
				// pixels; for example, a 12-wide "x" plus a 20-wide number moves the group 16
				// left.
				m_comboLabel.Position = m_comboCentre - new Vector2(m_comboNumber.Position.X + m_font.GetTextWidth(m_comboNumber.Text), m_comboNumber.FontMap.CharPixelHeight - 5.0f*Game.Instance.ProportionalScreenSizeScaling)/2;

				m_comboLabel.AddChild(m_comboX);
				m_comboLabel.AddChild(m_comboNumber);

				// Create some shadows for the combo text too
				m_comboXShadow = new Label();
				m_comboXShadow.Text = m_comboX.Text;
				m_comboXShadow.FontMap = m_comboX.FontMap;
				m_comboXShadow.Position = m_comboX.Position;
				m_comboXShadow.Color = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);

				m_comboNumberShadow = new Label();
				m_comboNumberShadow.Text = m_comboNumber.Text;
				m_comboNumberShadow.FontMap = m_comboNumber.FontMap;
				m_comboNumberShadow.Position = m_comboNumber.Position;
				m_comboNumberShadow.Color = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);

				m_comboLabelShadow = new Node();
				// The shadow group tracks the label group at a fixed offset, so its children keep
				// the same local positions as the label's children.
				m_comboLabelShadow.Position = m_comboLabel.Position + TEXT_SHADOW_OFFSET;
				m_comboLabelShadow.AddChild(m_comboXShadow);
				m_comboLabelShadow.AddChild(m_comboNumberShadow);

				this.AddChild(m_comboLabelShadow);
				this.AddChild(m_comboLabel);

				// Create the pause button
				SpriteUV pauseSpr = SpriteCreator.SpriteUVFromTextureCoords(generalTextureInfo, generalTextureCoords.Get("PauseButton"), true);
				pauseSpr.Position = new Vector2(0.8f*Game.Instance.ActualScreenSize.X, 0.97f*Game.Instance.ActualScreenSize.Y - pauseSpr.Quad.S.Y);
				// The tutorial builds the sprite but never adds it, and UpdateInput skips the
				// pause check there too.
				if (!ScreenManager.Instance.m_tutorial)
				{
					// Hide the pause button in the tutorial
					scorePanelList.AddChild(pauseSpr);
				}

				m_pauseBounds = default (Bounds2);
				pauseSpr.GetContentWorldBounds(ref m_pauseBounds);
				// The pause bounds are computed even in the tutorial, and the tap target is twice
				// the button's size around its centre.
				m_pauseBounds = m_pauseBounds.Scale(2.0f*Vector2.One, m_pauseBounds.Center);

				// Create the points label
				m_pointsLabel = new Label();
				m_pointsLabel.FontMap =  m_fontMap;
				m_pointsLabel.Text = "0";
				// Centred horizontally and placed at 55% of the score box height, minus half the
				// font size.
				m_pointsLabel.Position = new Vector2(Game.Instance.ActualScreenSize.X/2f - m_font.GetTextWidth(m_pointsLabel.Text)/2, scorePanel.Position.Y+0.55f*scorePanel.Quad.S.Y-m_font.Size/2);
				m_pointsLabelShadow = new Label();
				m_pointsLabelShadow.Color = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
				m_pointsLabelShadow.Position = m_pointsLabel.Position + TEXT_SHADOW_OFFSET;
				m_pointsLabelShadow.FontMap = m_pointsLabel.FontMap;
				m_pointsLabelShadow.Text = m_pointsLabel.Text;
				this.AddChild(m_pointsLabelShadow);
				this.AddChild(m_pointsLabel);

				// Create the "Tap to Start" label
				m_tapToStartLabel = new Label();
				m_tapToStartLabel.FontMap = m_fontMap;
				m_tapToStartLabel.Text = Game.StringTable["#taptostart"];
				m_tapToStartLabel.Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
				m_tapToStartLabel.Position = new Vector2(Game.Instance.ActualScreenSize.X/2f - m_font.GetTextWidth(m_tapToStartLabel.Text)/2, 0.5f*Game.Instance.ActualScreenSize.Y);
				// Shown only before the level starts and outside the tutorial; Update reapplies
				// this rule every frame.
				m_tapToStartLabel.Visible = !Level.Instance.Started && !ScreenManager.Instance.m_tutorial;

				// Create the shadow for the "Tap to Start" label
				m_tapToStartLabelShadow = new Label();
				m_tapToStartLabelShadow.FontMap = m_fontMap;
				m_tapToStartLabelShadow.Text = Game.StringTable["#taptostart"];
				m_tapToStartLabelShadow.Color = new Vector4(0.0f, 0.0f, 0.0f, 255.0f);
				// This shadow uses its own offset of (2, -2), unlike the others, which use
				// TEXT_SHADOW_OFFSET.
				m_tapToStartLabelShadow.Position = m_tapToStartLabel.Position + new Vector2(2.0f, -2.0f);
				m_tapToStartLabelShadow.Visible = !Level.Instance.Started && !ScreenManager.Instance.m_tutorial;
				this.AddChild(m_tapToStartLabelShadow);
				this.AddChild(m_tapToStartLabel);
				
			}

			// Set outside the guard, so calling Init again leaves the flag true.
			m_initialised = true;
		}


		/// <summary>
		/// Tears down what Init built. Update and UpdateInput must not run after this until Init is
		/// called again, because they dereference the fields that are set to null here.
		/// </summary>
		public void Deinit()
		{
			if (m_initialised)
			{
				// Remove actions from sprites
				m_frenzySegmentSprite.StopAllActions();
				m_frenzyIcon.StopAllActions();

				// Clear sprites
				m_frenzySegmentSprite = null;
				m_frenzySegmentList.RemoveAllChildren(true);
				m_frenzySegmentList = null;
				m_frenzySegments = null;
				m_frenzyIcon = null;
				m_frenzySegmentSprite = null;

				// Clear sprites
				m_comboSegmentList.RemoveAllChildren(true);
				m_comboSegmentList = null;
				m_comboEmptySegmentList.RemoveAllChildren(true);
				m_comboEmptySegmentList = null;
				m_comboSegments = null;
				m_comboX = null;
				m_comboNumber = null;
				m_comboXShadow = null;
				m_comboNumberShadow = null;
				m_comboLabel = null;
				m_comboLabelShadow = null;

				m_rawComboNumber = null;
				m_rawComboNumberShadow = null;
				m_comboPanelSprite = null;
				m_rawComboPanel.RemoveAllChildren(true);
				m_rawComboPanel = null;

				m_comboShowAction = null;

				m_pointsLabel = null;
				m_pointsLabelShadow = null;
				m_cornerGlow = null;
				m_tapToStartLabel = null;
				m_tapToStartLabelShadow = null;
				
				// Dispose of fonts
				m_font.Dispose();
				m_font = null;
				m_fontBackup.Dispose();
				m_fontBackup = null;
				m_fontMap.Dispose();
				m_fontMap = null;

				m_smallFont.Dispose();
				m_smallFont = null;
				m_smallFontBackup.Dispose();
				m_smallFontBackup = null;
				m_smallFontMap.Dispose();
				m_smallFontMap = null;
			}
			// Runs even if the layer was never built, and detaches every child added in Init.
			this.RemoveAllChildren(true);

			m_initialised = false;
		}
		
		
		/// <summary>
		/// Only the first tap that lands on a control is acted on in each call: it is marked as
		/// used so other input handlers skip it, and the method returns at once. For each touch,
		/// pause is checked before frenzy.
		/// </summary>
		public void UpdateInput()
		{
			Dictionary<int, Vector2> touches = PlayerInput.Instance.GetTapPositions();

			foreach (int touchId in touches.Keys)
			{
				Vector2 touch = touches[touchId];

				// Check if player tapped on pause button
				if (!ScreenManager.Instance.m_tutorial && m_pauseBounds.IsInside(touch))
				{
					PlayerInput.Instance.SetTouchAsAlreadyUsed(touchId);
					GameScreen.Instance.PauseGame();
					return;
				}

				// Check if player pressed on frenzy icon
				if (m_frenzyIcon.Visible && m_frenzyBounds.IsInside(touch))
				{
					PlayerInput.Instance.SetTouchAsAlreadyUsed(touchId);
					Player.Instance.StartFrenzy();
					return;
				}
			}
		}


		/// <summary>
		/// Turns elapsed seconds into a value between 0 and 1 on a sine wave at 0.7 Hz, which
		/// repeats about every 1.43 s. For example, t = 0.5 gives sin(2.198) ≈ 0.81, and so about
		/// 0.9.
		/// </summary>
		private float Pulse(float time)
		{
			// Utility func: 0 to 1 regular pulsation in time

			float radianVal = 2*3.14f*0.7f*time;
			return 0.5f*(1 + FMath.Sin(radianVal));
		}


		/// <summary>
		/// Syncs every display element with game state each frame. Most parts compare against a
		/// cached value and rebuild only on change, which keeps label and list churn out of steady
		/// frames.
		/// </summary>
		public override void Update(float dt)
		{
			base.Update(dt);

			// Update tap to start text
			m_tapToStartLabel.Visible = !Level.Instance.Started && !ScreenManager.Instance.m_tutorial;
			m_tapToStartLabelShadow.Visible = !Level.Instance.Started && !ScreenManager.Instance.m_tutorial;

			if (m_tapToStartLabel.Visible)
			{
				// The clock only advances while the prompt is visible, so the pulse resumes where
				// it left off.
				m_tapToStartPulse += dt;
				float pulseVal = Pulse(m_tapToStartPulse);
				if (pulseVal > 1)
				{
					pulseVal = 1;
				}

				// Update colour alpha
				Vector4 c = m_tapToStartLabelShadow.Color;
				// Only alpha is changed, so the label and its shadow fade together and keep their
				// own RGB.
				c.W = pulseVal;
				m_tapToStartLabelShadow.Color = c;
				c = m_tapToStartLabel.Color;
				c.W = pulseVal;
				m_tapToStartLabel.Color = c;
			}


			// Update points
			m_pointsLabel.Text = Player.Instance.Points.ToString();
			// Re-centred every frame because the width of the points text changes with its digit
			// count.
			m_pointsLabel.Position = new Vector2(Game.Instance.ActualScreenSize.X/2f - m_font.GetTextWidth(m_pointsLabel.Text)/2, m_pointsLabel.Position.Y);
			m_pointsLabelShadow.Text = m_pointsLabel.Text;
			m_pointsLabelShadow.Position = m_pointsLabel.Position + TEXT_SHADOW_OFFSET;


			// Update Health
			int playerHealth = Player.Instance.Health;
			// m_prevHealth caches the last health value, so the colour is recomputed only when
			// health changes.
			if (playerHealth != m_prevHealth)
			{
				float t = (float)(playerHealth)/Player.MAX_HEALTH;
				// Linear blend between the two colours, which differ only in alpha. At full health
				// t = 1 gives alpha 0 (no glow), half health gives alpha 0.5, and zero health
				// gives alpha 1.
				Vector4 glowColour = t*(FULL_HEALTH - LOW_HEALTH) + LOW_HEALTH;
				m_cornerGlow.Color = glowColour;
				m_prevHealth = playerHealth;
			}


			// Update frenzy meter
			m_frenzyIcon.Visible = Player.Instance.GotFrenzy;

			int frenzySegments = 0;
			if (Player.Instance.InFrenzy)
			{
				// Rounds to nearest integer at about half
				frenzySegments = (int)System.Math.Round(Player.Instance.FrenzyTimePercent*NUM_SEGMENTS);
			}
			else
			{
				// Rounds to nearest integer at about half
				frenzySegments = (int)System.Math.Round(Player.Instance.FrenzyPercent*NUM_SEGMENTS);
			}
			if (frenzySegments != m_currentFrenzySegmentsNum)
			{
				// Update the visible sprites in the meter
				m_frenzySegmentList.RemoveAllChildren(false);
				for (int i = 0; i < frenzySegments; ++i)
				{
					m_frenzySegmentList.AddChild(m_frenzySegments[i]);
				}
				m_currentFrenzySegmentsNum = frenzySegments;
			}
			if (Player.Instance.GotFrenzy)
			{
				// The running-action check starts the repeating tint only once; without it a new
				// repeater would be stacked every frame.
				if (m_frenzySegmentSprite.NumRunningActions() == 0)
				{
					// Start the pulsing visual on the bar
					RepeatForever frenzyContainerRepeater = new RepeatForever();
					Sequence seq = new Sequence();
					TintTo firstTint = new TintTo(FRENZY_FILL_COLOUR, 0.4f);
					TintTo secondTint = new TintTo(FRENZY_PULSE_COLOUR, 0.4f);

					// Set transition
					firstTint.Tween = secondTint.Tween = delegate(float t)
					{
						return Math.Linear(t);
					};

					seq.Add(firstTint);
					seq.Add(secondTint);
					frenzyContainerRepeater.InnerAction = seq;
					m_frenzySegmentSprite.RunAction(frenzyContainerRepeater);
				}
				if (m_frenzyIcon.NumRunningActions() == 0)
				{
					// Start the rotation visual of icon
					RepeatForever frenzyIconRepeater = new RepeatForever();
					// Runs a 1 s RotateBy on the icon, repeated forever with linear easing, for as
					// long as frenzy is available.
					RotateBy firstRotate = new RotateBy(Vector2.UnitY * -180.0f, 1.0f);

					// Set transition
					firstRotate.Tween = delegate(float t)
					{
						return Math.Linear(t);
					};

					frenzyIconRepeater.InnerAction = firstRotate;
					m_frenzyIcon.RunAction(frenzyIconRepeater);
				}
			}
			else
			{
				m_frenzyIcon.StopAllActions();
				m_frenzySegmentSprite.StopAllActions();
				// With no frenzy to use, the pulse stops and the meter takes a fixed colour: the
				// empty colour while frenzy is running, and the fill colour otherwise.
				m_frenzySegmentSprite.Color = Player.Instance.InFrenzy ? FRENZY_EMPTY_COLOUR : FRENZY_FILL_COLOUR;
			}
			// Copying the carrier sprite's colour here is what makes its tint actions appear on
			// the meter.
			m_frenzySegmentList.Color = m_frenzySegmentSprite.Color;


			// Update combo meter
			int comboSegments = (int)System.Math.Round(Player.Instance.ComboPercent*NUM_SEGMENTS);
			if (comboSegments != m_currentComboSegmentsNum)
			{
				// Update the visible sprites in the meter
				m_comboSegmentList.RemoveAllChildren(false);
				m_comboEmptySegmentList.RemoveAllChildren(false);
				for (int i = 0; i < comboSegments; ++i)
				{
					m_comboSegmentList.AddChild(m_comboSegments[i]);
				}
				// Segments from comboSegments up to 29 go into the empty list. This splits the
				// full ring between the two lists, so the unfilled part is drawn in the previous
				// tier's colour.
				for (int j = comboSegments; j < NUM_SEGMENTS; ++j)
				{
					m_comboEmptySegmentList.AddChild(m_comboSegments[j]);
				}
				m_currentComboSegmentsNum = comboSegments;
			}

			int comboNum = Player.Instance.TotalMultiplier;
			if (comboNum != m_currentComboNum)
			{
				m_currentComboNum = comboNum;
				m_comboNumber.Text = m_currentComboNum.ToString();
				// Re-centres the group with the same formula as Init, because the number's width
				// changes with its digit count.
				m_comboLabel.Position = m_comboCentre - new Vector2(m_comboNumber.Position.X + m_font.GetTextWidth(m_comboNumber.Text), m_comboNumber.FontMap.CharPixelHeight - 5.0f*Game.Instance.ProportionalScreenSizeScaling)/2;
				m_comboNumberShadow.Text = m_comboNumber.Text;
				m_comboLabelShadow.Position = m_comboLabel.Position + TEXT_SHADOW_OFFSET;
			}
			// The filled colour takes index ComboMultiplier and the empty colour takes
			// ComboMultiplier-1, so ComboMultiplier must be between 1 and 6. At multiplier 1 the
			// empty part uses index 0, which is transparent.
			m_comboSegmentList.Color = m_comboSegmentColours[Player.Instance.ComboMultiplier];
			m_comboEmptySegmentList.Color = m_comboSegmentColours[Player.Instance.ComboMultiplier-1];


			// Update new Combo System
			if (m_currRawComboNum != Player.Instance.RawCombo)
			{
				m_currRawComboNum = Player.Instance.RawCombo;

				// Update combo number
				m_rawComboNumber.Text = Game.StringTable["#streak:"] + " " + m_currRawComboNum.ToString();
				// Centres the streak text in the panel like Init does, but shifted 12 scaled
				// pixels further left.
				m_rawComboNumber.Position = new Vector2(m_comboPanelSprite.Position.X + m_comboPanelSprite.Quad.S.X/2 - m_smallFont.GetTextWidth(m_rawComboNumber.Text)/2 - 12.0f*Game.Instance.ProportionalScreenSizeScaling, m_rawComboNumber.Position.Y);
				
				// Update the shadow
				m_rawComboNumberShadow.Text = m_rawComboNumber.Text;
				m_rawComboNumberShadow.Position = m_rawComboNumber.Position + TEXT_SHADOW_OFFSET;
			}

			// Update visibility of panel
			if (m_rawComboPanelVisible && m_currRawComboNum < 45)
			{
				m_rawComboPanelVisible = false;
				m_rawComboPanel.RunAction(m_comboHideAction);
			}
			else if (!m_rawComboPanelVisible && m_currRawComboNum > 45)
			{
				m_rawComboPanelVisible = true;
				m_rawComboPanel.RunAction(m_comboShowAction);
			}


			// Update panel position
			if (m_rawComboPanel.Position.Y > 0.97f*Game.Instance.ActualScreenSize.Y - m_comboPanelSprite.Quad.S.Y)
			{
				// Set position to safe default
				m_rawComboPanel.Position = new Vector2(m_rawComboPanel.Position.X,  0.97f*Game.Instance.ActualScreenSize.Y - m_comboPanelSprite.Quad.S.Y);
			}
		}
		

		public static UILayer Instance;
		private const int NUM_SEGMENTS = 30;

		/// <summary>
		/// Indexed by combo multiplier tier. The first and last entries are white with zero alpha,
		/// so segments using them are not seen.
		/// </summary>
		private static Vector4[] m_comboSegmentColours = new Vector4[]{
			new Vector4(1.0f,1.0f,1.0f,0.0f), // invisible
			new Vector4(1.0f, 0.596078431f, 0.160784314f, 1.0f), // FF 98 29 FF
			new Vector4(1.0f, 0.352941176f, 0.0f, 1.0f), // FF 5A 00 FF
			new Vector4(0.847058824f, 0.043137255f, 0.0f, 1.0f), // D8 0B 00 FF
			new Vector4(0.698039216f, 0.133333333f, 0.133333333f, 1.0f), // B2 22 22 FF
			new Vector4(0.64705882f, 0.16470588f, 0.16470588f, 1.0f), // A5 2A 2A FF
			new Vector4(1.0f, 1.0f, 1.0f, 0.0f) // invisible
		};

		private static Vector4 FRENZY_FILL_COLOUR = new Vector4(0.35294118f, 0.82352941f, 1.0f, 1.0f);
		private static Vector4 FRENZY_EMPTY_COLOUR = new Vector4(0.0f, 0.52941176f, 1.0f, 1.0f);
		private static Vector4 FRENZY_PULSE_COLOUR = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		/// <summary>
		/// The two health colours share their RGB and differ only in alpha. That lets the health
		/// blend act as a pure fade.
		/// </summary>
		private static Vector4 FULL_HEALTH = new Vector4(0.6875f, 0.08984375f, 0.12109375f, 0.0f);
		private static Vector4 LOW_HEALTH = new Vector4(0.6875f, 0.08984375f, 0.12109375f, 1.0f);
		/// <summary>
		/// Every shadow label is drawn 2 units below its text, except the "tap to start" shadow.
		/// </summary>
		private static Vector2 TEXT_SHADOW_OFFSET = new Vector2(0.0f, -2.0f);
		
		private bool m_initialised;

		
		// Frenzy meter sprites
		private SpriteUV m_frenzySegmentSprite;
		private SpriteList m_frenzySegmentList;
		private SpriteUV[] m_frenzySegments;
		/// <summary>
		/// The number of frenzy segments now in the list, which Update compares against to skip
		/// rebuilds.
		/// </summary>
		private int m_currentFrenzySegmentsNum;
		private SpriteUV m_frenzyIcon;
		/// <summary>
		/// World-space tap area for the frenzy icon, fixed in Init from the meter border's bounds.
		/// </summary>
		private Bounds2 m_frenzyBounds;

		// Combo meter sprites
		private SpriteList m_comboSegmentList;
		private SpriteList m_comboEmptySegmentList;
		private SpriteUV[] m_comboSegments;
		/// <summary>
		/// The number of filled combo segments at the last rebuild.
		/// </summary>
		private int m_currentComboSegmentsNum;
		
		// "Tap to start" label
		private Label m_tapToStartLabel;
		private Label m_tapToStartLabelShadow;

		// Combo number labels
		private int m_currentComboNum;
		/// <summary>
		/// Screen position of the combo meter's centre, used to re-centre the combo number group
		/// whenever its text changes.
		/// </summary>
		private Vector2 m_comboCentre;
		private Label m_comboX;
		private Label m_comboNumber;
		private Label m_comboXShadow;
		private Label m_comboNumberShadow;
		private Node m_comboLabel;
		private Node m_comboLabelShadow;

		// Raw Combo labels and panel
		private bool m_rawComboPanelVisible;
		private int m_currRawComboNum;

		private SpriteUV m_comboPanelSprite;
		private Label m_rawComboNumber;
		private Label m_rawComboNumberShadow;
		private Node m_rawComboPanel;
		/// <summary>
		/// The show and hide moves are built once in Init and run again each time the panel changes
		/// state.
		/// </summary>
		private MoveBy m_comboShowAction;
		private MoveBy m_comboHideAction;

		
		// Points label
		private Bounds2 m_pauseBounds;
		private Label m_pointsLabel;
		private Label m_pointsLabelShadow;

		// Health glow
		private int m_prevHealth;
		private SpriteUV m_cornerGlow;

		// Fonts and FontMaps
		private Font m_font;
		private Font m_fontBackup;
		private FontMap m_fontMap;
		private Font m_smallFont;
		private Font m_smallFontBackup;
		private FontMap m_smallFontMap;

		/// <summary>
		/// Seconds of visible time fed to Pulse, which drives the prompt's alpha.
		/// </summary>
		float m_tapToStartPulse;
	}
}

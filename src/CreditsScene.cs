/*
 * Shows a scrolling credits roll: CreateWidgets builds heading and name labels on one black panel
 * plus a back button, and SetWidgetLayout stacks them top to bottom and starts the panel halfway
 * down the screen. Each OnUpdate moves the panel up in proportion to elapsed time. Once the panel
 * has fully passed the top edge, the scene switches to the options scene, which the back button
 * also does after playing a sound. InitScene must run before OnUpdate, since OnUpdate reads the
 * panel. DeinitScene detaches the labels and drops all widget references.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
    public class CreditsScene : BaseScene
    {
        public static CreditsScene Instance;
        
        Panel sceneBackgroundPanel;
        
        /// <summary>
        /// Each section is a heading label followed by a label holding its names, and
        /// SetWidgetLayout stacks the pairs in this order.
        /// </summary>
        Label BeatnikLabel;
        Label BeatnikNames;

        Label MusicLabel;
        Label MusicNames;
        
        Label SoundLabel;
        Label SoundNames;

        Label ArtLabel;
        Label ArtNames;

        Label LanguageLabel;
        Label LanguageNames;
        
        Label SpecialLabel;
        Label SpecialNames;

        Button BackButton;
        
        public CreditsScene () : base ()
        {
        }

        /// <summary>
        /// The Initialised guard keeps a repeated call from building a second set of widgets or
        /// attaching back_pressed to the button twice.
        /// </summary>
        public override void InitScene()
        {
            if (!Initialised) { 
                base.InitScene ();
                CreateWidgets ();

                // Subscribed only after CreateWidgets, because that is where BackButton is
                // created.
                this.BackButton.ButtonAction += back_pressed;
            }
        }

        /// <summary>
        /// Plays the back sound and returns to the options scene, the same destination the roll
        /// reaches on its own when it finishes scrolling.
        /// </summary>
        void back_pressed (object sender, TouchEventArgs e)
        {
            UISoundEffectManager.Instance.PlaySound("BackButton.wav");
            ScreenManager.Instance.SwitchToOptionsScene();
        }

        
        /// <summary>
        /// Detaches the labels from the panel before dropping the references, and lets the base
        /// scene finish its own teardown last. The panel check covers a call made before
        /// CreateWidgets ever ran.
        /// </summary>
        public override void DeinitScene()
        {   
            if (sceneBackgroundPanel != null) {
                sceneBackgroundPanel.RemoveChild(BeatnikLabel);
                sceneBackgroundPanel.RemoveChild(BeatnikNames);
                
                sceneBackgroundPanel.RemoveChild(MusicLabel);
                sceneBackgroundPanel.RemoveChild(MusicNames);
                
                sceneBackgroundPanel.RemoveChild(SoundLabel);
                sceneBackgroundPanel.RemoveChild(SoundNames);
                
                sceneBackgroundPanel.RemoveChild(ArtLabel);
                sceneBackgroundPanel.RemoveChild(ArtNames);
                
                sceneBackgroundPanel.RemoveChild(LanguageLabel);
                sceneBackgroundPanel.RemoveChild(LanguageNames);

                sceneBackgroundPanel.RemoveChild(SpecialLabel);
                sceneBackgroundPanel.RemoveChild(SpecialNames);
            }
            
            BeatnikLabel = null;
            BeatnikNames = null;

            MusicLabel = null;
            MusicNames = null;

            SoundLabel = null;
            SoundNames = null;

            ArtLabel = null;
            ArtNames = null;

            LanguageLabel = null;
            LanguageNames = null;

            SpecialLabel = null;
            SpecialNames = null;
            
            BackButton = null;
            
            sceneBackgroundPanel = null;
            
            base.DeinitScene();
        }
        
        /// <summary>
        /// Builds the widgets, adds the labels to the panel in display order, attaches the panel
        /// and button to the scene, and only then lays them out, because SetWidgetLayout reads each
        /// label's font size and the position of the label above it.
        /// </summary>
        void CreateWidgets()
        {
            UIColor bgColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
            UIColor FontColor = new UIColor(1.0f,1.0f,1.0f,1.0f);
            
            // Only the first heading uses the larger LabelFontSize. The other headings use
            // TitleFontSize, and all name lists use NameFontSize.
            int LabelFontSize = 50;
            int TitleFontSize = 40;
            int NameFontSize = 30;
            
            BeatnikLabel = GetLabel(LabelFontSize);
            BeatnikLabel.Text = "Example Studio";
            BeatnikLabel.TextColor = FontColor;
            
            BeatnikNames = GetLabel(NameFontSize);
            // One label carries the whole multi-line list, and SetWidgetLayout gives it 13
            // font-size rows of height so it fits.
            BeatnikNames.Text = "Aiden Rowe" + "\n" + 
                "Bella Frost" + "\n" +
                    "Carter Lane" + "\n" +
                        "Dana Whitfield" + "\n" +
                            "Elias Grant" + "\n" +
                                "Fiona Marsh" + "\n" +
                                    "Gavin Hale" + "\n" +
                                        "Hannah Price" + "\n" +
                                            "Ivan Stroud" + "\n" +
                                                "Julia Penn" + "\n" +
                                                    "Kieran Doyle" + "\n" + 
                                                        "Lena Voss";
            
            BeatnikNames.TextColor = FontColor;
            
            MusicLabel = GetLabel(TitleFontSize);
            MusicLabel.Text = "Music";
            // Headings and name lists copy their colour from the first pair, so all text ends up
            // in FontColor.
            MusicLabel.TextColor = BeatnikLabel.TextColor;
            
            MusicNames = GetLabel(NameFontSize);
            MusicNames.Text = "Marcus Veld";
            MusicNames.TextColor = BeatnikNames.TextColor;

            SoundLabel = GetLabel(TitleFontSize);
            SoundLabel.Text = "Sound design";
            SoundLabel.TextColor = BeatnikLabel.TextColor;
            
            SoundNames = GetLabel(NameFontSize);
            SoundNames.Text = "Echo Foundry";
            SoundNames.TextColor = BeatnikNames.TextColor;
            
            ArtLabel = GetLabel(TitleFontSize);
            ArtLabel.Text = "Additional art/animation";
            ArtLabel.TextColor = BeatnikLabel.TextColor;
            
            ArtNames = GetLabel(NameFontSize);
            ArtNames.Text = "Pixel Forge";
            ArtNames.TextColor = BeatnikNames.TextColor;
            
            LanguageLabel = GetLabel(TitleFontSize);
            LanguageLabel.Text = "Localisation services";
            LanguageLabel.TextColor = BeatnikLabel.TextColor;
            
            LanguageNames = GetLabel(NameFontSize);
            LanguageNames.Text = "Lingua Works";
            LanguageNames.TextColor = BeatnikNames.TextColor;
            
            SpecialLabel = GetLabel(TitleFontSize);
            SpecialLabel.Text = "With special thanks to";
            SpecialLabel.TextColor = BeatnikLabel.TextColor;
            
            SpecialNames = GetLabel(NameFontSize);
            SpecialNames.Text = "Nadia Fox" + "\n" +
                                    "Oscar Reed";
            SpecialNames.TextColor = BeatnikNames.TextColor;


            // All credits text lives on this single panel so that OnUpdate can scroll it as one
            // block.
            sceneBackgroundPanel = new Panel ();
            sceneBackgroundPanel.BackgroundColor = bgColor;
            disposables.Add (sceneBackgroundPanel);

            sceneBackgroundPanel.AddChildLast(BeatnikLabel);
            sceneBackgroundPanel.AddChildLast(BeatnikNames);
            
            sceneBackgroundPanel.AddChildLast(MusicLabel);
            sceneBackgroundPanel.AddChildLast(MusicNames);
            
            sceneBackgroundPanel.AddChildLast(SoundLabel);
            sceneBackgroundPanel.AddChildLast(SoundNames);
            
            sceneBackgroundPanel.AddChildLast(ArtLabel);
            sceneBackgroundPanel.AddChildLast(ArtNames);
            
            sceneBackgroundPanel.AddChildLast(LanguageLabel);
            sceneBackgroundPanel.AddChildLast(LanguageNames);
            
            sceneBackgroundPanel.AddChildLast(SpecialLabel);
            sceneBackgroundPanel.AddChildLast(SpecialNames);
            
            // The button is added to the scene directly rather than to the panel, so it stays in
            // place while the credits scroll.
            BackButton = GetButton("/Application/assets/Buttons/Back.png","/Application/assets/Buttons/Back Pressed.png",null);
            
            AddChild (sceneBackgroundPanel);
            AddChild (BackButton);
            
            SetWidgetLayout();
        }
        
        /// <summary>
        /// Runs the base update first, then either scrolls the panel or ends the roll.
        /// </summary>
        protected override void OnUpdate (float elapsedTime)
        {
            base.OnUpdate (elapsedTime);
            
            // The roll ends when Y is no longer above -Height, meaning the panel's bottom edge has
            // passed the top of the screen. The step is 0.05 per unit of elapsedTime, so an
            // elapsedTime of 20 moves it 1 unit. A panel starting at Y 272 with a height of 1000
            // travels 1272 units before the switch.
            if (sceneBackgroundPanel.Y > -sceneBackgroundPanel.Height) {
                sceneBackgroundPanel.SetPosition (sceneBackgroundPanel.X, sceneBackgroundPanel.Y - 0.05f*elapsedTime);
            } else {
                ScreenManager.Instance.SwitchToOptionsScene();
            }
        }
        
        /// <summary>
        /// Places each label at the left edge, at full screen width, directly below the one before
        /// it, with yGap separating one section's names from the next heading. Positions are
        /// relative to the panel, so the last label's bottom gives the panel's height.
        /// </summary>
        void SetWidgetLayout()
        {            
            // The gap scales with the screen: a ScreenSizeScaling.Y of 0.5 gives 20.
            float yGap = 40.0f*Game.Instance.ScreenSizeScaling.Y;
            
            DesignWidth = Game.Instance.ActualScreenSize.X;
            DesignHeight = Game.Instance.ActualScreenSize.Y;
            
            BeatnikLabel.SetSize (Game.Instance.ActualScreenSize.X, BeatnikLabel.Font.Size);
            BeatnikLabel.SetPosition (0.0f, 0.0f);
            
            // The name list is 13 rows of its font size tall, so the multi-line list fits inside
            // the label.
            BeatnikNames.SetSize (Game.Instance.ActualScreenSize.X, 13*BeatnikNames.Font.Size);
            BeatnikNames.SetPosition (0.0f, BeatnikLabel.Y + BeatnikLabel.Height);
            
            MusicLabel.SetSize (Game.Instance.ActualScreenSize.X, MusicLabel.Font.Size);
            MusicLabel.SetPosition (0.0f, BeatnikNames.Y + BeatnikNames.Height + yGap);
            
            MusicNames.SetSize (Game.Instance.ActualScreenSize.X, MusicNames.Font.Size);
            MusicNames.SetPosition (0.0f, MusicLabel.Y + MusicLabel.Height);
            
            SoundLabel.SetSize (Game.Instance.ActualScreenSize.X, SoundLabel.Font.Size);
            SoundLabel.SetPosition (0.0f, MusicNames.Y + MusicNames.Height + yGap);
            
            SoundNames.SetSize (Game.Instance.ActualScreenSize.X, SoundNames.Font.Size);
            SoundNames.SetPosition (0.0f, SoundLabel.Y + SoundLabel.Height);
            
            ArtLabel.SetSize (Game.Instance.ActualScreenSize.X, ArtLabel.Font.Size);
            ArtLabel.SetPosition (0.0f, SoundNames.Y + SoundNames.Height + yGap);
            
            ArtNames.SetSize (Game.Instance.ActualScreenSize.X, ArtNames.Font.Size);
            ArtNames.SetPosition (0.0f, ArtLabel.Y + ArtLabel.Height);
            
            LanguageLabel.SetSize (Game.Instance.ActualScreenSize.X, LanguageLabel.Font.Size);
            LanguageLabel.SetPosition (0.0f, ArtNames.Y + ArtNames.Height + yGap);
            
            LanguageNames.SetSize (Game.Instance.ActualScreenSize.X, LanguageNames.Font.Size);
            LanguageNames.SetPosition (0.0f, LanguageLabel.Y + LanguageLabel.Height);
            
            SpecialLabel.SetSize (Game.Instance.ActualScreenSize.X, SpecialLabel.Font.Size);
            SpecialLabel.SetPosition (0.0f, LanguageNames.Y + LanguageNames.Height + yGap);
            
            // Three rows of font size cover the two-line list.
            SpecialNames.SetSize (Game.Instance.ActualScreenSize.X, 3*SpecialNames.Font.Size);
            SpecialNames.SetPosition (0.0f, SpecialLabel.Y + SpecialLabel.Height);
            
            //The Panel
            sceneBackgroundPanel.SetPosition (0, Game.Instance.ActualScreenSize.Y / 2);
            // The panel starts with its top at mid-screen and is exactly as tall as the stacked
            // labels. OnUpdate waits for it to scroll past that height.
            sceneBackgroundPanel.SetSize (Game.Instance.ActualScreenSize.X, SpecialNames.Y + SpecialNames.Height);
            
            //The buttons
            BackButton.SetPosition (0.01f * Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y - (0.01f * Game.Instance.ActualScreenSize.X) - BackButton.Height);
            
            
        }
    }
}

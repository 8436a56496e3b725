/*
 * Builds three prompt panels on the first InitScene: a right and a left tap prompt, plus a smaller
 * early-tap notice centred between them. ShowTapOnRight and ShowTapOnLeft show one side prompt at
 * a time, and TappedEarly flashes the notice, which then fades out through EarlyTapEffect.
 * HideTaps is the common reset and leaves everything hidden.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	public class TutorialTapScreenPromptScene : BaseScene
	{
		public static TutorialTapScreenPromptScene Instance = null;
		
		Panel LeftTap, RightTap, EarlyTap;
		
		Effect EarlyTapEffect;
		
		public TutorialTapScreenPromptScene ()
		{
		}
		
		public override void InitScene()
		{
			if (!Initialised)
			{
				base.InitScene();
				
				UIColor whiteColorZeroAlpha = new UIColor(1.0f, 1.0f, 1.0f, 0.0f);
				UIColor whiteColor = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
				UIColor blackColor = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
				TextShadowSettings darkShadow = new TextShadowSettings{Color = blackColor, HorizontalOffset = 0.0f, VerticalOffset = 2.0f};
		
				
				DesignWidth = Game.Instance.ActualScreenSize.X;
				DesignHeight = Game.Instance.ActualScreenSize.Y;
				
				RightTap = new Panel();
				disposables.Add (RightTap);
				// The size scales with ProportionalScreenSizeScaling. The right panel is centred
				// 80% across and 45% down, the left one mirrors it at 20%, and the early panel is
				// centred with the same top edge, 80% as wide and half as tall.
				RightTap.SetSize(300.0f*Game.Instance.ProportionalScreenSizeScaling, 130.0f*Game.Instance.ProportionalScreenSizeScaling);
				RightTap.SetPosition(0.8f*Game.Instance.ActualScreenSize.X - RightTap.Width/2, 
					0.45f*Game.Instance.ActualScreenSize.Y - RightTap.Height/2);
				
				ImageBox rightTapBackground = GetImageBox("/Application/assets/Panel.png");
				rightTapBackground.SetSize(RightTap.Width, RightTap.Height);
				RightTap.AddChildLast(rightTapBackground);
				Label rightTapText = GetLabel(25);
				rightTapText.Text = Game.StringTable["#tutorialtaprighttext"];
				rightTapText.SetSize(0.95f*rightTapBackground.Width, rightTapBackground.Height);
				rightTapText.SetPosition(rightTapBackground.X + rightTapBackground.Width/2 - rightTapText.Width/2, rightTapBackground.Y);
				RightTap.AddChildLast(rightTapText);
				
				LeftTap = new Panel();
				disposables.Add (LeftTap);
				LeftTap.SetSize(RightTap.Width, RightTap.Height);
				LeftTap.SetPosition(0.2f*Game.Instance.ActualScreenSize.X - LeftTap.Width/2,
					RightTap.Y);
				ImageBox leftTapBackground = GetImageBox("/Application/assets/Panel.png");
				leftTapBackground.SetSize(rightTapBackground.Width, rightTapBackground.Height);
				LeftTap.AddChildLast(leftTapBackground);
				Label leftTapText = GetLabel(25);
				leftTapText.Text = Game.StringTable["#tutorialtaplefttext"];
				leftTapText.SetSize(0.95f*leftTapBackground.Width, leftTapBackground.Height);
				leftTapText.SetPosition(leftTapBackground.X + leftTapBackground.Width/2 - leftTapText.Width/2, leftTapBackground.Y);
				LeftTap.AddChildLast(leftTapText);
				
				EarlyTap = new Panel();
				disposables.Add (EarlyTap);
				EarlyTap.SetSize(0.8f*RightTap.Width, RightTap.Height/2);
				EarlyTap.SetPosition(Game.Instance.ActualScreenSize.X/2 - EarlyTap.Width/2,
					RightTap.Y);
				ImageBox earlyTapBackground = GetImageBox("/Application/assets/Panel.png");
				earlyTapBackground.SetSize(EarlyTap.Width, EarlyTap.Height);
				EarlyTap.AddChildLast(earlyTapBackground);
				// The early-tap text uses size 25 when Language is "E" and 20 otherwise.
				Label earlyTapText = GetLabel(Game.Instance.Language == "E" ? 25 : 20);
				earlyTapText.Text = Game.StringTable["#tutorialtapearly"];
				earlyTapText.TextColor = whiteColor;
				earlyTapText.SetSize(0.95f*earlyTapBackground.Width, earlyTapBackground.Height);
				earlyTapText.SetPosition(earlyTapBackground.X + earlyTapBackground.Width/2 - earlyTapText.Width/2, 
					earlyTapBackground.Y + 0.05f);
				EarlyTap.AddChildLast(earlyTapText);
				
				// The effect must exist before HideTaps runs, because HideTaps calls Stop on it.
				EarlyTapEffect = new FadeOutEffect(EarlyTap, 1000.0f, FadeOutEffectInterpolator.Linear);
				
				// All prompts start hidden until a Show or TappedEarly call.
				HideTaps();
				
				AddChild(RightTap);
				AddChild(LeftTap);
				AddChild(EarlyTap);
			}
		}
		
		public void TappedEarly()
		{
			// Stopping, restoring full opacity and starting again restarts the fade from the top,
			// even when a fade is already running.
			EarlyTapEffect.Stop();
			EarlyTap.Alpha = 1.0f;
			EarlyTapEffect.Start();
		}
		
		public void ShowTapOnRight()
		{
			// Hiding first ensures only one side prompt shows, and it also cancels any early-tap
			// fade.
			HideTaps();
			RightTap.Visible = true;
		}
		
		public void ShowTapOnLeft()
		{
			HideTaps();
			LeftTap.Visible = true;
		}
		
		public void HideTaps()
		{
			RightTap.Visible = false;
			LeftTap.Visible = false;
			EarlyTapEffect.Stop();
			// The early panel is hidden through Alpha 0 rather than Visible, which the fade effect
			// then raises again through TappedEarly.
			EarlyTap.Alpha = 0.0f;
		}
		
		public override void DeinitScene()
		{
			LeftTap = null;
			RightTap = null;
			EarlyTap = null;
			// The effect is stopped before being dropped so it no longer changes the panel.
			if (EarlyTapEffect != null)
			{
				EarlyTapEffect.Stop();
				EarlyTapEffect = null;
			}
			
			base.DeinitScene();
		}
	}
}

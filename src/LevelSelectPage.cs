/*
 * Builds one page of a level picker showing a preview image, a name box and a name label for one
 * level. Each of the three appears in an unlocked and a locked look, stacked at the same place,
 * and SetDifficulty shows one set and hides the other based on the level's unlock state. Every
 * texture, image asset, widget and child created through the helper methods is recorded in a list,
 * so Deinit can free and detach all of them in one pass. Sizes are given in base pixels multiplied
 * by Game.Instance.ProportionalScreenSizeScaling.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

namespace SamuraiBeatdown
{
	public class LevelSelectPage : Panel
	{
		ImageBox NormalImage;
		ImageBox LockedImage;
		ImageBox NormalBox;
		ImageBox LockedBox;
		Label NormalLabel;
		Label LockedLabel;

		/// <summary>
		/// Level index used for the image file names, the name lookup and the unlock check.
		/// </summary>
		int m_level;

		/// <summary>
		/// Filled by GetTexture and GetImageAsset; emptied by Deinit.
		/// </summary>
		protected List<Texture2D> textures = new List<Texture2D>();
		protected List<ImageAsset> assets = new List<ImageAsset>();

		/// <summary>
		/// Widgets from GetImageBox, GetButton and GetLabel, disposed in Deinit.
		/// </summary>
		protected List<IDisposable> disposables = new List<IDisposable>();
		/// <summary>
		/// Widgets attached through this class's AddChild, detached in Deinit.
		/// </summary>
		protected List<Widget> children = new List<Widget>();

		public LevelSelectPage(int level, int width, int height)
		{
			this.Width = width;
			this.Height = height;
			m_level = level;

			UIColor black = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
			UIColor white = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
			UIColor grey = new UIColor(0.5f, 0.5f, 0.5f, 1.0f);

			TextShadowSettings lightshadow = new TextShadowSettings()
			{
				Color = black,
				HorizontalOffset = 0.0f,
				VerticalOffset = 2.0f
			};

			string normalPath = "/Application/assets/LevelPreviews/";
			string lockedPath = "/Application/assets/LockedLevelPreviews/";
			// The preview is sized to 447x235 base pixels and centred in the page.
			NormalImage = GetImageBox(normalPath + "Level " + level + ".png");
			NormalImage.SetSize(447 * Game.Instance.ProportionalScreenSizeScaling,
				235 * Game.Instance.ProportionalScreenSizeScaling);
			NormalImage.SetPosition(Width / 2 - NormalImage.Width / 2, Height / 2 - NormalImage.Height / 2);
			AddChild(NormalImage);

			NormalBox = GetImageBox(normalPath + "Level Name Box.png");
			NormalBox.SetSize(211 * Game.Instance.ProportionalScreenSizeScaling,
				66 * Game.Instance.ProportionalScreenSizeScaling);
			// Centres the box horizontally and puts its vertical middle at 97% of the preview's
			// height: at scaling 1, 0.97*235 = 227.95, minus 66/2, puts its top 194.95 below the
			// preview's top.
			NormalBox.SetPosition(Width / 2 - NormalBox.Width / 2,
				NormalImage.Y + 0.97f * NormalImage.Height - NormalBox.Height / 2);
			AddChild(NormalBox);

			NormalLabel = GetLabel(30);
			NormalLabel.TextColor = white;
			NormalLabel.TextShadow = lightshadow;
			NormalLabel.SetSize(NormalBox.Width, NormalBox.Height);
			// The label fills the box but is raised by 8% of the box height, 5.28 at scaling 1.
			NormalLabel.SetPosition(NormalBox.X, NormalBox.Y - 0.08f * NormalBox.Height);
			// The level name is looked up in the string table under a key built as '#' plus
			// LevelName.
			NormalLabel.Text = Game.StringTable["#" + Game.Instance.GameData.LevelsData[level].LevelName];
			AddChild(NormalLabel);

			LockedImage = GetImageBox(lockedPath + "Level " + level + ".png");
			// The locked widgets copy the normal ones' sizes and positions, so the two sets
			// overlap exactly and only visibility tells them apart.
			LockedImage.SetSize(NormalImage.Width, NormalImage.Height);
			LockedImage.SetPosition(NormalImage.X, NormalImage.Y);
			AddChild(LockedImage);

			LockedBox = GetImageBox(lockedPath + "Level Name Box.png");
			LockedBox.SetSize(NormalBox.Width, NormalBox.Height);
			LockedBox.SetPosition(NormalBox.X, NormalBox.Y);
			AddChild(LockedBox);

			LockedLabel = GetLabel(30);
			LockedLabel.TextColor = grey;
			LockedLabel.TextShadow = NormalLabel.TextShadow;
			LockedLabel.SetSize(NormalLabel.Width, NormalLabel.Height);
			LockedLabel.SetPosition(NormalLabel.X, NormalLabel.Y);
			LockedLabel.Text = Game.StringTable["#locked"];
			AddChild(LockedLabel);
		}

		/// <summary>
		/// Shows the normal set when m_level is unlocked and the locked set otherwise; the two sets
		/// always have opposite visibility.
		/// </summary>
		public void SetDifficulty(int difficulty)
		{
			bool unlocked = Game.Instance.GameData.LevelIsUnlocked(m_level);
			NormalImage.Visible = unlocked;
			NormalBox.Visible = unlocked;
			NormalLabel.Visible = unlocked;

			LockedImage.Visible = !unlocked;
			LockedBox.Visible = !unlocked;
			LockedLabel.Visible = !unlocked;
		}

		/// <summary>
		/// Textures are disposed first, then assets are dropped from the image cache and disposed,
		/// then widgets, and last the tracked children are detached. The fields are then nulled and
		/// the font cache cleared, so SetDifficulty must not be called afterwards.
		/// </summary>
		public void Deinit()
		{
			foreach (Texture2D tex in textures)
				tex.Dispose();
			textures.Clear();

			foreach (ImageAsset asset in assets)
			{
				asset.UnloadFromCache();
				asset.Dispose();
			}
			assets.Clear();

			foreach (IDisposable disposable in disposables)
				disposable.Dispose();
			disposables.Clear();

			foreach (Widget child in children)
				RemoveChild(child);
			children.Clear();

			NormalImage = null;
			LockedImage = null;
			NormalBox = null;
			LockedBox = null;
			NormalLabel = null;
			LockedLabel = null;

			Sce.PlayStation.HighLevel.UI.UIFont.ClearCache();
		}

		/// <summary>
		/// Each call loads a fresh texture from the path, so nothing is shared between calls. The
		/// box starts at the image's pixel size times the scaling, and callers may resize it
		/// afterwards, as the constructor does.
		/// </summary>
		protected ImageBox GetImageBox(string imagename)
		{
			ImageBox imageBox = new ImageBox();
			imageBox.ImageScaleType = ImageScaleType.Fit;
			disposables.Add(imageBox);
			imageBox.Image = GetImageAsset(imagename);
			imageBox.SetSize(imageBox.Image.Width * Game.Instance.ProportionalScreenSizeScaling,
				imageBox.Image.Height * Game.Instance.ProportionalScreenSizeScaling);
			return imageBox;
		}

		protected Button GetButton(string normalImageLoc, string pressedImageLoc, string disabledImageLoc = null)
		{
			ImageAsset normImageAsset = GetImageAsset(normalImageLoc);
			ImageAsset pressedImageAsset = GetImageAsset(pressedImageLoc);

			// Without a disabled image, the normal image is reused for the disabled state.
			ImageAsset disabledImageAsset = disabledImageLoc == null ? normImageAsset : GetImageAsset(disabledImageLoc);

			CustomButtonImageSettings buttonImageSettings = new CustomButtonImageSettings();
			buttonImageSettings.BackgroundNormalImage = normImageAsset;
			buttonImageSettings.BackgroundPressedImage = pressedImageAsset;
			buttonImageSettings.BackgroundDisabledImage = disabledImageAsset;

			// Zero nine-patch margins make the whole image stretch as one piece.
			buttonImageSettings.BackgroundNinePatchMargin = new NinePatchMargin(0, 0, 0, 0);

			Button button = new Button();
			disposables.Add(button);
			button.Style = ButtonStyle.Custom;
			button.CustomImage = buttonImageSettings;
			// The button size comes from the normal image only.
			button.SetSize(normImageAsset.Width * Game.Instance.ProportionalScreenSizeScaling,
				normImageAsset.Height * Game.Instance.ProportionalScreenSizeScaling);

			return button;
		}

		protected Label GetLabel(int fontsize)
		{
			Label lab = new Label();
			// The scaled font size is truncated by the int cast: 30 at scaling 0.95 gives 28.5, so
			// 28.
			lab.Font = Game.Instance.GetDefaultUIFont((int)(fontsize * Game.Instance.ProportionalScreenSizeScaling),
				FontStyle.Regular);

			lab.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
			lab.VerticalAlignment = Sce.PlayStation.HighLevel.UI.VerticalAlignment.Center;
			lab.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Word;

			disposables.Add(lab);
			return lab;
		}

		protected ImageAsset GetImageAsset(string name)
		{
			ImageAsset a = new ImageAsset(GetTexture(name));
			assets.Add(a);
			return a;
		}

		protected Texture2D GetTexture(string name)
		{
			// Loads the texture without mipmaps and records it for disposal in Deinit.
			var t = new Texture2D(name, false);
			textures.Add(t);
			return t;
		}

		/// <summary>
		/// Records the widget so Deinit can detach it, then appends it after the existing children.
		/// </summary>
		protected void AddChild(Widget widget)
		{
			children.Add(widget);
			AddChildLast(widget);
		}
	}
}

/*
 * Serves as a base for UI scenes that create textures, image assets, widgets and fonts and must
 * free them when the scene is left. Each Get helper loads or builds an item, records it in one of
 * the protected lists and sizes it by Game.Instance.ProportionalScreenSizeScaling. AddChild
 * records each widget it places on RootWidget. DeinitScene walks those lists to dispose, unload
 * and detach what they hold, so subclasses should create resources through these helpers between
 * InitScene and DeinitScene.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace SamuraiBeatdown
{
    public class BaseScene : Scene, InitableSceneOrScreen
    {
        protected bool Initialised { get; private set; }

        // Helper lists for when you need to track a bunch of data only used in this scene
        protected List<Texture2D> textures = new List<Texture2D>();
        protected List<ImageAsset> assets = new List<ImageAsset>();
        protected List<IDisposable> disposables = new List<IDisposable>();
        protected List<Widget> children = new List<Widget>();
        protected List<UIFont> fonts = new List<UIFont>();

        public BaseScene()
        {
            // Matches the design resolution to the real screen size, so layout coordinates are in
            // screen pixels.
            this.DesignWidth = Game.Instance.ActualScreenSize.X;
            this.DesignHeight = Game.Instance.ActualScreenSize.Y;

            Initialised = false;
        }

        public virtual void InitScene()
        {
            Initialised = true;
        }
        
        /// <summary>
        /// Frees in a fixed order: textures, then image assets (each unloaded from the cache before
        /// disposal), then other disposables, then tracked widgets detached from RootWidget before
        /// RootWidget itself is disposed. Each list is cleared, so a later InitScene starts with
        /// empty lists.
        /// </summary>
        public virtual void DeinitScene()
        {
            // Get rid of all textures, assets, and disposables
            foreach (var t in textures)
            {
                t.Dispose();
            }
            textures.Clear();
            foreach (var a in assets)
            {
                a.UnloadFromCache();
                a.Dispose();
            }
            assets.Clear();
            foreach (var d in disposables)
            {
                d.Dispose();
            }
            disposables.Clear();

            // Remove all children
            foreach (var c in children)
            {
                RootWidget.RemoveChild(c);
            }
            children.Clear();
            RootWidget.Dispose();
            
            UIFont.ClearCache();

            Initialised = false;
        }

        protected ImageBox GetImageBox(ImageAsset asset)
        {
            ImageBox imgbox = new ImageBox();
            imgbox.ImageScaleType = ImageScaleType.Center;
            disposables.Add(imgbox);
            imgbox.Image = asset;
            // The box takes the image's pixel size times the scaling factor, e.g. a 100 by 50
            // image at scaling 1.5 becomes 150 by 75.
            imgbox.SetSize(imgbox.Image.Width * Game.Instance.ProportionalScreenSizeScaling,
                imgbox.Image.Height * Game.Instance.ProportionalScreenSizeScaling);
            return imgbox;
        }

        protected ImageBox GetImageBox(string imagename)
        {
            return GetImageBox(GetImageAsset(imagename));
        }

        /// <summary>
        /// Loads a separate asset and texture for each state, even when two paths are the same.
        /// With no disabled path, the normal image is reused for the disabled state.
        /// </summary>
        protected Button GetButton(string normalImageLoc, string pressedImageLoc, string disabledImageLoc = null)
        {
            ImageAsset imgNormal = GetImageAsset(normalImageLoc);
            ImageAsset imgPressed = GetImageAsset(pressedImageLoc);
            ImageAsset imgDisabled = (disabledImageLoc == null) ? imgNormal : GetImageAsset(disabledImageLoc);

            CustomButtonImageSettings customButtonImageSettings = new CustomButtonImageSettings();
            customButtonImageSettings.BackgroundNormalImage = imgNormal;
            customButtonImageSettings.BackgroundPressedImage = imgPressed;
            customButtonImageSettings.BackgroundDisabledImage = imgDisabled;
            // Zero margins leave no border of the image exempt from stretching.
            customButtonImageSettings.BackgroundNinePatchMargin = new NinePatchMargin(0, 0, 0, 0);

            Button button = new Button();
            disposables.Add(button);
            button.Style = ButtonStyle.Custom;
            button.CustomImage = customButtonImageSettings;
            // Size follows the normal image only, scaled the same way as in GetImageBox.
            button.SetSize(imgNormal.Width * Game.Instance.ProportionalScreenSizeScaling,
                imgNormal.Height * Game.Instance.ProportionalScreenSizeScaling);
            return button;
        }

        protected Label GetLabel(UIFont font)
        {
            Label label = new Label();
            label.Font = font;
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.VerticalAlignment = VerticalAlignment.Center;
            label.LineBreak = LineBreak.Word;
            disposables.Add(label);

            return label;
        }
        
        protected Label GetLabel(int fontsize)
        {
            // The scaled size is truncated, e.g. size 25 at scaling 1.3 gives 32.5 and a 32-point
            // font.
            return GetLabel(Game.Instance.GetDefaultUIFont((int)(fontsize * Game.Instance.ProportionalScreenSizeScaling), FontStyle.Regular));
        }

        protected ImageAsset GetImageAsset(string name)
        {
            // Every call builds a new texture through GetTexture, so both the texture and the
            // asset are tracked for DeinitScene.
            ImageAsset asset = new ImageAsset(GetTexture(name));
            assets.Add(asset);
            return asset;
        }

        protected Texture2D GetTexture(string name)
        {
            // The false argument loads the texture without mipmaps.
            Texture2D texture = new Texture2D(name, false);
            textures.Add(texture); // This allows us to easily clean up after ourselves when we deinit the scene
            return texture;
        }

        protected void AddChild(Widget widget)
        {
            // Recording the widget lets DeinitScene remove it from RootWidget.
            children.Add(widget);
            RootWidget.AddChildLast(widget);
        }
    }
    
}

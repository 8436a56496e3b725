/*
 * Shows a full-screen black panel with a white, shadowed "#loading" string-table label laid over
 * it, both sized from Game.Instance.ActualScreenSize. InitScene builds the widgets once, and
 * DeinitScene drops the references before the base teardown runs.
 */
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core;


namespace SamuraiBeatdown
{
	public class LoadingScene
		: BaseScene
	{
		
		
		public static LoadingScene Instance;
		
		private Panel sceneBackgroundPanel;
		private Label LoadingLabel;
		
		public LoadingScene()
		{
		}

		public override void InitScene(){
			// The Initialised guard means a repeated InitScene call does not build and add a
			// second set of widgets.
			if(!Initialised){
				base.InitScene();
				InitializeWidget();
			}
		}
		
		public override void DeinitScene(){
			
			sceneBackgroundPanel = null;
			LoadingLabel = null;
			
			base.DeinitScene();
		}
		
		#region Methods
		
		private void InitializeWidget()
		{

			UIColor colorBlack = new UIColor(0.0f, 0.0f, 0.0f, 1.0f);
			UIColor colorWhite = new UIColor(1.0f, 1.0f, 1.0f, 1.0f);
			UIColor colorRed = new UIColor(59.0f/255.0f,0.0f/255.0f,0.0f/255.0f,1.0f);
			TextShadowSettings shadowStuff = new TextShadowSettings(){Color = colorBlack, HorizontalOffset = 0.0f, VerticalOffset = 2.0f};

			sceneBackgroundPanel = new Panel();
			sceneBackgroundPanel.BackgroundColor = colorBlack;
			// Registering the panel in the base scene's disposables list ties its cleanup to the
			// base teardown.
			disposables.Add(sceneBackgroundPanel);
			
			LoadingLabel = GetLabel(45);
			LoadingLabel.Text = Game.StringTable["#loading"];
			LoadingLabel.TextColor = colorWhite;
			LoadingLabel.TextShadow = shadowStuff;
			
			// The panel is added before the label, so the label comes after it in child order and
			// sits above it.
			AddChild(sceneBackgroundPanel);	
			AddChild(LoadingLabel);		
			
			// Layout runs last because it dereferences both fields, which are null until the lines
			// above assign them.
			SetWidgetLayout();
		}
		
		public void SetWidgetLayout()
		{
			DesignWidth = Game.Instance.ActualScreenSize.X;
			DesignHeight = Game.Instance.ActualScreenSize.Y;

			sceneBackgroundPanel.SetSize(Game.Instance.ActualScreenSize.X, Game.Instance.ActualScreenSize.Y);
			sceneBackgroundPanel.SetPosition(0.0f, 0.0f);
			
			// The label takes the panel's full bounds and origin, so it spans the whole screen.
			LoadingLabel.SetSize(sceneBackgroundPanel.Width,sceneBackgroundPanel.Height);
			LoadingLabel.SetPosition(sceneBackgroundPanel.X,sceneBackgroundPanel.Y);
		}

		#endregion		
		
	}
}

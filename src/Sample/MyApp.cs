/*
 * Builds a start screen with a background image, a "Store" label and a "Start" button, and opens
 * the in-app store when the button is tapped. The constructor builds the widgets, hooks up the
 * button, sets global scene transitions and picks the UI language. The store scene is made once
 * and pushed on each tap. Its purchase callback turns on the full version in Game.data and saves
 * at once, while both callbacks report the product by name. The layout follows the orientation,
 * and the image is hidden while the scene is showing and faded in once it is shown.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Services;

using Sce.PlayStation.HighLevel.UI;


using Sample;
using PuzzleGameDemo;

namespace Sample
{
	public class MyApp : Scene
	{
		// Store
		MyStore store;
		ImageBox ImageBox_1;
		Label Label_1;
		Button Button_1;
		/// <summary>
		/// Set by SetWidgetLayout; onShowing and onShown branch on it.
		/// </summary>
		LayoutOrientation _currentLayoutOrientation = LayoutOrientation.Landscape;
		public MyApp ()
		{
			// Must run before the handler is attached, because Button_1 is only created inside
			// InitializeWidget.
			InitializeWidget();
			this.Button_1.ButtonAction += new System.EventHandler<Sce.PlayStation.HighLevel.UI.TouchEventArgs>(this.OnStart);
			// Set on UISystem rather than on this scene, so every later push and pop uses these
			// 300 ms slides.
			UISystem.ScenePushTransition = new PushTransition(300, FourWayDirection.Left, PushTransitionInterpolator.Decelerate);
        	UISystem.ScenePopTransition  = new PushTransition(300, FourWayDirection.Right, PushTransitionInterpolator.Decelerate);
        	
			// Only an exact "ja-JP" selects Japanese; every other language falls back to English.
			if (SystemParameters.Language == "ja-JP") {
				UIStringTable.UILanguage = UILanguage.Japanese;
			} else {
				UIStringTable.UILanguage = UILanguage.English;
			}

		}
		
		public void OnStart (object sender, TouchEventArgs e)
		{
			if (store == null) {
				// Create Store
				store = new MyStore(OnPurchased, OnConsumed);
			}
			
			// Show Store
			UISystem.PushScene(store);
			
		}
		
		public void OnPurchased(InAppPurchaseProduct product)
		{
			// Set for whatever product is passed in, then saved through Game.Save before the
			// message is built.
			Game.data.fullVersion = true;
			Game.Save();
			new MyStoreMessage("You purchased \"" + product.Name + "\"", null);
		}
		
		public void OnConsumed(InAppPurchaseProduct product, int count)
		{
			new MyStoreMessage("You consumed \"" + product.Name + "\"", null);
		}
		private void InitializeWidget()
		{
			// Always starts in landscape.
			this.InitializeWidget( LayoutOrientation.Landscape );
		}
		
		private void InitializeWidget(LayoutOrientation orientation)
		{
			this.ImageBox_1 = new ImageBox();
			this.ImageBox_1.Name = "ImageBox_1";
			this.Label_1 = new Label();
			this.Label_1.Name = "Label_1";
			this.Button_1 = new Button();
			this.Button_1.Name = "Button_1";
			this.ImageBox_1.Image = new ImageAsset ("/Application/assets/back.jpg");
			this.Label_1.TextColor = new UIColor(0.72156864f, 0.7137255f, 1f, 1f);
			this.Label_1.Font = new UIFont(FontAlias.System, 25, FontStyle.Regular);
			this.Label_1.LineBreak = LineBreak.Character;
			this.Button_1.TextColor = new UIColor(1f, 1f, 1f, 1f);
			this.Button_1.TextFont = new UIFont(FontAlias.System, 25, FontStyle.Regular);
			this.RootWidget.AddChildLast(this.ImageBox_1);
			this.RootWidget.AddChildLast(this.Label_1);
			this.RootWidget.AddChildLast(this.Button_1);
			// These handlers hide the image before display and fade it in afterwards.
			this.Showing += new System.EventHandler(this.onShowing);
			this.Shown += new System.EventHandler(this.onShown);
			// Layout has to follow widget creation because it sizes the widgets; UpdateLanguage
			// then fills in their text.
			this.SetWidgetLayout(orientation);
			UpdateLanguage();
		}
		
		/// <summary>
		/// Portrait uses a 480x854 design size, while landscape and any other value use 854x480;
		/// the chosen orientation is recorded at the end.
		/// </summary>
		public void SetWidgetLayout(LayoutOrientation orientation)
		{
			switch( orientation )
			{
			case  LayoutOrientation.Portrait:
				{
					this.DesignWidth = 480f;
					this.DesignHeight = 854f;
					this.ImageBox_1.SetPosition(81f, 73f);
					this.ImageBox_1.SetSize(200f, 200f);
					this.ImageBox_1.Anchors = Anchors.None;
					this.ImageBox_1.Visible = true;
					this.Label_1.SetPosition(77f, 58f);
					this.Label_1.SetSize(214f, 36f);
					this.Label_1.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.Label_1.Visible = true;
					this.Button_1.SetPosition(304f, 365f);
					this.Button_1.SetSize(214f, 56f);
					this.Button_1.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.Button_1.Visible = true;
					break ;
				}
			case  LayoutOrientation.Landscape:
			default:
				{
					this.DesignWidth = 854f;
					this.DesignHeight = 480f;
					this.ImageBox_1.SetPosition(113f, 41f);
					this.ImageBox_1.SetSize(640f, 400f);
					this.ImageBox_1.Anchors = Anchors.None;
					this.ImageBox_1.Visible = true;
					this.Label_1.SetPosition(20f, 20f);
					this.Label_1.SetSize(320f, 36f);
					this.Label_1.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.Label_1.Visible = true;
					// The button spans x 320 to 534, which centres it on the 854-wide design.
					this.Button_1.SetPosition(320f, 360f);
					this.Button_1.SetSize(214f, 56f);
					this.Button_1.Anchors = Anchors.Bottom | Anchors.Height;
					this.Button_1.Visible = true;
					break ;
				}
			}
			this._currentLayoutOrientation = orientation;
		}
		
		public void UpdateLanguage()
		{
			// Fixed literals that are not looked up through UIStringTable, so both language
			// settings show these words.
			this.Label_1.Text = "Store";
			this.Button_1.Text = "Start";
		}
		private void onShowing(object sender, System.EventArgs e)
		{
			// Both branches hide the image, so the fade in onShown starts from hidden.
			switch( this._currentLayoutOrientation )
			{
			case  LayoutOrientation.Portrait:
				{
					this.ImageBox_1.Visible = false;
					break ;
				}
			case  LayoutOrientation.Landscape:
			default:
				{
					this.ImageBox_1.Visible = false;
					break ;
				}
			}
		}
		
		private void onShown(object sender, System.EventArgs e)
		{
			// Both orientations build a fresh FadeInEffect on the image each time the scene is
			// shown.
			switch( this._currentLayoutOrientation )
			{
			case  LayoutOrientation.Portrait:
				{
					FadeInEffect fadeinEffectEf1 = new Sce.PlayStation.HighLevel.UI.FadeInEffect();
					fadeinEffectEf1.Widget = this.ImageBox_1;
					fadeinEffectEf1.Start();
					break ;
				}
			case  LayoutOrientation.Landscape:
			default:
				{
					FadeInEffect fadeinEffectEf2 = new Sce.PlayStation.HighLevel.UI.FadeInEffect();
					fadeinEffectEf2.Widget = this.ImageBox_1;
					fadeinEffectEf2.Start();
					break ;
				}
			}
		}
			

		
		
	}
}

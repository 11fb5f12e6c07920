/*
 * A message box that shows one text with an OK button and displays itself as soon as it is
 * constructed. Pressing OK hides it, and an optional handler subscribed to Hiding tells the caller
 * when it closes. A second constructor turns an exception into its type name and message. Layout
 * is built for horizontal orientation, with SetWidgetLayout able to switch to a vertical variant.
 */
using System;
using Sce.PlayStation.HighLevel.UI;
using Sample;

namespace Sample
{
	public class MyStoreMessage : Dialog
	{	
		/// <summary>
		/// Label_1 holds the message text; Button_1 is the OK button that dismisses the dialog.
		/// </summary>
		private Sce.PlayStation.HighLevel.UI.Label Label_1;
		private Sce.PlayStation.HighLevel.UI.Button Button_1;
		
		/// <summary>
		/// Set by SetWidgetLayout and read by the two show handlers, which do nothing with it.
		/// </summary>
		private Sce.PlayStation.HighLevel.UI.LayoutOrientation _currentLayoutOrientation;
		
		private void InitializeWidget()
		{
			InitializeWidget(Sce.PlayStation.HighLevel.UI.LayoutOrientation.Horizontal);
		}
		
		private void InitializeWidget(Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation)
		{
			Label_1 = new Sce.PlayStation.HighLevel.UI.Label();
			Label_1.Name = "Label_1";

			Button_1 = new Sce.PlayStation.HighLevel.UI.Button();
			Button_1.Name = "Button_1";

			Label_1.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			Label_1.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			Label_1.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			Label_1.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
			
			Button_1.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			Button_1.TextFont = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			// The button background is white at about half alpha, drawn over the dialog's
			// translucent blue filter.
			Button_1.BackgroundFilterColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 0.49803922f);

			this.BackgroundFilterColor = new Sce.PlayStation.HighLevel.UI.UIColor(0.29411766f, 0.5019608f, 1f, 0.7490196f);
			this.AddChildLast(Label_1);
			this.AddChildLast(Button_1);
			
			// BunjeeJumpEffect plays when Show runs and TiltDropEffect when Hide runs.
			this.ShowEffect = new Sce.PlayStation.HighLevel.UI.BunjeeJumpEffect();
			this.HideEffect = new Sce.PlayStation.HighLevel.UI.TiltDropEffect();
			SetWidgetLayout(orientation);
			UpdateLanguage();
		}
		
		public void SetWidgetLayout(Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation)
		{
			// Vertical gives a 320 by 640 box; any other value gives the 640 by 320 box, where the
			// label fills most of the area and the 214-wide button sits near the bottom centre
			// ((640-214)/2 = 213, placed at 212).
			switch (orientation) {
			case Sce.PlayStation.HighLevel.UI.LayoutOrientation.Vertical:
				this.SetPosition(0f, 0f);
				this.SetSize(320f, 640f);
				this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				
				Label_1.SetPosition(101f, 78f);
				Label_1.SetSize(214f, 36f);
				Label_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Top|Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				Label_1.Visible = true;
				
				Button_1.SetPosition(53f, 360f);
				Button_1.SetSize(214f, 56f);
				Button_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Top|Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				Button_1.Visible = true;
				break;
			default:
				this.SetPosition(0f, 0f);
				this.SetSize(640f, 320f);
				this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				
				Label_1.SetPosition(38f, 29f);
				Label_1.SetSize(562f, 202f);
				// Anchored on all four edges so the message area grows and shrinks with the
				// dialog.
				Label_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Top|Sce.PlayStation.HighLevel.UI.Anchors.Bottom|Sce.PlayStation.HighLevel.UI.Anchors.Right;
				Label_1.Visible = true;
				
				Button_1.SetPosition(212f, 233f);
				Button_1.SetSize(214f, 56f);
				Button_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Bottom|Sce.PlayStation.HighLevel.UI.Anchors.Height;
				Button_1.Visible = true;
				break;
			}
			_currentLayoutOrientation = orientation;
		}
		
		public void UpdateLanguage()
		{
			// The caption is fixed English text, not taken from UIStringTable, so it stays "OK"
			// whatever UILanguage is set to.
			Button_1.Text = "OK";
		}
		
		/// <summary>
		/// Neither show handler is subscribed here, and each body does nothing in any case.
		/// </summary>
		private void onShowing (object sender, EventArgs e)
		{
			switch (_currentLayoutOrientation) {
			default:
				break;
			}
		}
		
		private void onShown (object sender, EventArgs e)
		{
			switch (_currentLayoutOrientation) {
			default:
				break;
			}
		}

		/// <summary>
		/// Order matters: widgets are built before the button and handler are wired, and the text
		/// is set before Show, so the dialog appears already filled in; callers need not call Show
		/// themselves.
		/// </summary>
		public MyStoreMessage(string text , EventHandler<DialogEventArgs> onClose = null)
			: base(null, null)
		{
			
			InitializeWidget();
			// Pressing OK calls Hide, which raises Hiding and with it the optional onClose
			// handler.
			Button_1.ButtonAction += (sender, e) => { Hide(); };
			if(onClose != null)
				Hiding += onClose;
			Label_1.Text = text;
			Show();
		}
		
		/// <summary>
		/// Formats an exception as its full type name, a blank line, then its message; e must not
		/// be null, since e.GetType() runs before the other constructor.
		/// </summary>
		public MyStoreMessage(Exception e , EventHandler<DialogEventArgs> onClose = null)
			:this(e.GetType().ToString() + "\n\n" + e.Message , onClose)
		{}
	}
}

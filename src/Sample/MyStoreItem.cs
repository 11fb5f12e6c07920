/*
 * A store list-panel row: a radio-style check box and four labels that show an index, a name, a
 * price and a ticket state through the Item properties. The constructor builds the widgets, lays
 * them out horizontally and optionally wires a handler to the check box. SetWidgetLayout can be
 * called again to switch between vertical and horizontal geometry. The static Creator returns a
 * new row with no handler attached.
 */
using System;
using Sce.PlayStation.HighLevel.UI;

namespace Sample
{
	public class MyStoreItem : ListPanelItem
	{	
		/// <summary>
		/// Label_1 to Label_4 back ItemIndex, ItemName, ItemPrice and ItemTicket in that order.
		/// </summary>
		private Sce.PlayStation.HighLevel.UI.CheckBox CheckBox_1;
		private Sce.PlayStation.HighLevel.UI.Label Label_1;
		private Sce.PlayStation.HighLevel.UI.Label Label_2;
		private Sce.PlayStation.HighLevel.UI.Label Label_3;
		private Sce.PlayStation.HighLevel.UI.Label Label_4;
		
		/// <summary>
		/// Last orientation passed to SetWidgetLayout; the two effect methods switch on it.
		/// </summary>
		private Sce.PlayStation.HighLevel.UI.LayoutOrientation _currentLayoutOrientation;
		
		private void InitializeWidget()
		{
			// Rows always start in horizontal layout.
			InitializeWidget(Sce.PlayStation.HighLevel.UI.LayoutOrientation.Horizontal);
		}
		
		private void InitializeWidget(Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation)
		{
			CheckBox_1 = new Sce.PlayStation.HighLevel.UI.CheckBox();
			CheckBox_1.Name = "CheckBox_1";

			Label_1 = new Sce.PlayStation.HighLevel.UI.Label();
			Label_1.Name = "Label_1";

			Label_2 = new Sce.PlayStation.HighLevel.UI.Label();
			Label_2.Name = "Label_2";

			Label_3 = new Sce.PlayStation.HighLevel.UI.Label();
			Label_3.Name = "Label_3";

			Label_4 = new Sce.PlayStation.HighLevel.UI.Label();
			Label_4.Name = "Label_4";

			// The check box is drawn as a radio button; its state still goes through Checked and
			// CheckedChanged.
			CheckBox_1.Style = Sce.PlayStation.HighLevel.UI.CheckBoxStyle.RadioButton;
			
			// All four labels use white 25-point system text with character-level line breaks;
			// Label_1 is centred, Label_3 and Label_4 right-aligned, and only Label_3 is also
			// trimmed by character when its text is too long.
			Label_1.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			Label_1.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			Label_1.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			Label_1.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Center;
			
			Label_2.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			Label_2.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			Label_2.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			
			Label_3.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			Label_3.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			Label_3.TextTrimming = Sce.PlayStation.HighLevel.UI.TextTrimming.Character;
			Label_3.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			Label_3.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Right;
			
			Label_4.TextColor = new Sce.PlayStation.HighLevel.UI.UIColor(1f, 1f, 1f, 1f);
			Label_4.Font = new Sce.PlayStation.HighLevel.UI.UIFont(Sce.PlayStation.Core.Imaging.FontAlias.System, 25, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			Label_4.LineBreak = Sce.PlayStation.HighLevel.UI.LineBreak.Character;
			Label_4.HorizontalAlignment = Sce.PlayStation.HighLevel.UI.HorizontalAlignment.Right;
			
			// Alpha of about 0.047 gives a barely visible dark background behind the row.
			this.BackgroundColor = new Sce.PlayStation.HighLevel.UI.UIColor(0f, 0f, 0f, 0.047058824f);
			this.AddChildLast(CheckBox_1);
			this.AddChildLast(Label_1);
			this.AddChildLast(Label_2);
			this.AddChildLast(Label_3);
			this.AddChildLast(Label_4);
			
			// Layout must come after the widgets are created, because SetWidgetLayout dereferences
			// every widget field.
			SetWidgetLayout(orientation);
			UpdateLanguage();
		}
		
		public void SetWidgetLayout(Sce.PlayStation.HighLevel.UI.LayoutOrientation orientation)
		{
			// Only Vertical has its own geometry; every other orientation value falls through to
			// the 780 by 88 horizontal row.
			switch (orientation) {
			case Sce.PlayStation.HighLevel.UI.LayoutOrientation.Vertical:
				this.SetSize(88f, 780f);
				this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				
				CheckBox_1.SetPosition(17f, 18f);
				CheckBox_1.SetSize(56f, 56f);
				CheckBox_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Top|Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				CheckBox_1.Visible = true;
				
				Label_1.SetPosition(17f, 18f);
				Label_1.SetSize(214f, 36f);
				Label_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Top|Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				Label_1.Visible = true;
				
				Label_2.SetPosition(277f, 78f);
				Label_2.SetSize(214f, 36f);
				Label_2.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Top|Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				Label_2.Visible = true;
				
				Label_3.SetPosition(500f, 78f);
				Label_3.SetSize(214f, 36f);
				Label_3.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Top|Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				Label_3.Visible = true;
				
				Label_4.SetPosition(500f, 78f);
				Label_4.SetSize(214f, 36f);
				Label_4.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Top|Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				Label_4.Visible = true;
				break;
			default:
				this.SetSize(780f, 88f);
				this.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.None;
				
				// Horizontally the widgets run left to right: check box at x 12, index 48, name
				// 94, price 516, ticket 639. The name label is anchored Left and Right so it
				// stretches with the row, while price and ticket keep their width and stay tied to
				// the right edge.
				CheckBox_1.SetPosition(12f, 26f);
				CheckBox_1.SetSize(39f, 39f);
				CheckBox_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				CheckBox_1.Visible = true;
				
				Label_1.SetPosition(48f, 28f);
				Label_1.SetSize(44f, 36f);
				Label_1.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				Label_1.Visible = true;
				
				Label_2.SetPosition(94f, 28f);
				Label_2.SetSize(420f, 36f);
				Label_2.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Left|Sce.PlayStation.HighLevel.UI.Anchors.Right;
				Label_2.Visible = true;
				
				Label_3.SetPosition(516f, 28f);
				Label_3.SetSize(121f, 36f);
				Label_3.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Right|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				Label_3.Visible = true;
				
				Label_4.SetPosition(639f, 28f);
				Label_4.SetSize(101f, 36f);
				Label_4.Anchors = Sce.PlayStation.HighLevel.UI.Anchors.Height|Sce.PlayStation.HighLevel.UI.Anchors.Right|Sce.PlayStation.HighLevel.UI.Anchors.Width;
				Label_4.Visible = true;
				break;
			}
			// Stored after the switch so later effect calls see the orientation just applied.
			_currentLayoutOrientation = orientation;
		}
		
		/// <summary>
		/// Empty: the row has no fixed caption to translate, and its labels are filled through the
		/// properties.
		/// </summary>
		public void UpdateLanguage()
		{
		}
		
		/// <summary>
		/// Both effect methods only switch on the stored orientation and do nothing in any case.
		/// </summary>
		public void InitializeDefaultEffect()
		{
			switch (_currentLayoutOrientation) {
			default:
				break;
			}        
		}
		
		public void StartDefaultEffect()
		{
			switch (_currentLayoutOrientation) {
			default:
				break;
			}        
		}
		
		/// <summary>
		/// Static factory with no parameters; rows made this way have no check handler attached.
		/// </summary>
		public static ListPanelItem Creator() 
		{
			return new MyStoreItem();
		}

		/// <summary>
		/// onCheck, when given, is added to CheckedChanged after the widgets exist; with null the
		/// check box still toggles but no handler runs.
		/// </summary>
		public MyStoreItem(EventHandler<TouchEventArgs> onCheck = null)
		{
			InitializeWidget();
			if(onCheck != null)
				CheckBox_1.CheckedChanged += onCheck;
		}

		/// <summary>
		/// No copy is kept in the row: get and set go straight to CheckBox_1.Checked.
		/// </summary>
		public bool ItemCheck {
			set {
				CheckBox_1.Checked = value;
			}

			get {
				return CheckBox_1.Checked;
			}
		}

		/// <summary>
		/// Each string property stores nothing of its own; the text lives in its label, so get
		/// returns whatever the label currently holds.
		/// </summary>
		public string ItemIndex {
			set {
				Label_1.Text = value;
			}

			get {
				return Label_1.Text;
			}
		}

		public string ItemName {
			set {
				Label_2.Text = value;
			}

			get {
				return Label_2.Text;
			}
		}

		/// <summary>
		/// In the horizontal layout the price sits in a 121-pixel right-aligned slot and is cut by
		/// character when it does not fit.
		/// </summary>
		public string ItemPrice {
			set {
				Label_3.Text = value;
			}

			get {
				return Label_3.Text;
			}
		}

		public string ItemTicket {
			set {
				Label_4.Text = value;
			}

			get {
				return Label_4.Text;
			}
		}
	}
}

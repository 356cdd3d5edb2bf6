// Stands in for DevExpress.XtraEditors (forms, panels, labels, buttons and editors) with its Controls, Mask
// and Repository namespaces, each editor doing its work on the matching System.Windows.Forms control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None }

    public enum ImageAlignToText { LeftCenter }

    public class XtraForm : Form
    {
    }

    public class XtraUserControl : UserControl
    {
        /// <summary>
        /// Here the appearance has no owner, so colours and fonts set on it are only kept and never
        /// reach the user control, unlike DevExpress, which paints the control with them.
        /// </summary>
        public AppearanceObject Appearance { get; } = new AppearanceObject(null);
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }

    public class XtraScrollableControl : Panel
    {
        public XtraScrollableControl()
        {
            AutoScroll = true;
        }
    }

    public class SplitContainerControl : SplitContainer
    {
        /// <summary>
        /// True places the panels side by side, false one above the other.
        /// </summary>
        public bool Horizontal
        {
            get { return Orientation == Orientation.Vertical; }
            set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
        }

        public int SplitterPosition
        {
            get { return SplitterDistance; }
            set { SplitterDistance = value; }
        }
    }

    /// <summary>
    /// A panel that draws its content image at the content image alignment.
    /// </summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        private Image mContentImage;

        public ContentAlignment ContentImageAlignment { get; set; } = ContentAlignment.MiddleCenter;

        public Image ContentImage
        {
            get { return mContentImage; }
            set { mContentImage = value; Invalidate(); }
        }

        public void BeginInit() { }

        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mContentImage != null)
            {
                e.Graphics.DrawImage(mContentImage, ImageAlignment.Place(ClientSize, mContentImage.Size, ContentImageAlignment));
            }
        }
    }

    internal static class ToolTips
    {
        internal static readonly ToolTip Shared = new ToolTip();
    }

    /// <summary>
    /// A label; it sizes itself to its text unless AutoSizeMode is None.
    /// </summary>
    public class LabelControl : Label
    {
        private LabelAutoSizeMode mAutoSizeMode;

        public LabelControl()
        {
            Appearance = new AppearanceObject(this);
            AutoSize = true;
        }

        public AppearanceObject Appearance { get; }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public ImageAlignToText ImageAlignToText { get; set; }

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return mAutoSizeMode; }
            set { mAutoSizeMode = value; AutoSize = value != LabelAutoSizeMode.None; }
        }

        public string ToolTip
        {
            get { return ToolTips.Shared.GetToolTip(this); }
            set { ToolTips.Shared.SetToolTip(this, value); }
        }

        /// <summary>
        /// Draws the text itself, since Mono's label leaves out a line taller than the label; here it
        /// shows clipped.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            StringAlignment horizontal, vertical;
            ImageAlignment.Split(TextAlign, out horizontal, out vertical);
            var flags = Appearance.TextOptions.WordWrap == WordWrap.NoWrap ? StringFormatFlags.NoWrap : 0;
            using (var brush = new SolidBrush(ForeColor))
            using (var format = new StringFormat(flags) { Alignment = horizontal, LineAlignment = vertical })
            {
                e.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
            }
        }
    }

    public class SimpleButton : Button
    {
    }

    /// <summary>
    /// A button that stays pressed while checked.
    /// </summary>
    public class CheckButton : CheckBox
    {
        public CheckButton()
        {
            base.Appearance = System.Windows.Forms.Appearance.Button;
            TextAlign = ContentAlignment.MiddleCenter;
        }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            Properties = new RepositoryItemCheckEdit(this);
        }

        public RepositoryItemCheckEdit Properties { get; }
    }

    /// <summary>
    /// A text box. EditValue sets the shown text without going through an override of Text; an error text
    /// shows as an error icon beside the box until the text changes.
    /// </summary>
    public class TextEdit : TextBox
    {
        private static readonly ErrorProvider sErrors = new ErrorProvider();

        public TextEdit()
        {
            Properties = new RepositoryItemTextEdit(this);
        }

        public RepositoryItemTextEdit Properties { get; }

        public bool EnterMoveNextControl { get; set; }

        public object EditValue
        {
            get { return Text; }
            set { base.Text = Convert.ToString(value); }
        }

        public string ErrorText
        {
            get { return sErrors.GetError(this); }
            set { sErrors.SetError(this, value); }
        }

        public string ToolTip
        {
            get { return ToolTips.Shared.GetToolTip(this); }
            set { ToolTips.Shared.SetToolTip(this, value); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            ErrorText = string.Empty;
            base.OnTextChanged(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (EnterMoveNextControl && e.KeyCode == Keys.Enter && Parent != null)
            {
                Parent.SelectNextControl(this, true, true, true, true);
            }
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
        }

        public bool UseOptimizedRendering { get; set; }
    }

    /// <summary>
    /// A combo box; EditValue is the selected item, kept apart from the list as in DevExpress, so that a
    /// value set before the list is filled is selected once it is.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        private object mEditValue;
        private bool mSelectingEditValue;

        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(this);
        }

        public RepositoryItemComboBox Properties { get; }

        public object EditValue
        {
            get { return mEditValue; }
            set { mEditValue = value; SelectedItem = value; }
        }

        /// <summary>
        /// Selects the edit value in the list without raising SelectedIndexChanged, as the value is unchanged.
        /// </summary>
        internal void SelectEditValue()
        {
            mSelectingEditValue = true;
            SelectedItem = mEditValue;
            mSelectingEditValue = false;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Clearing the list leaves the edit value as it is.
            if (SelectedIndex >= 0)
            {
                mEditValue = SelectedItem;
            }
            if (!mSelectingEditValue)
            {
                base.OnSelectedIndexChanged(e);
            }
        }
    }

    /// <summary>
    /// A progress bar; EditValue is its position, held within its range.
    /// </summary>
    public class ProgressBarControl : ProgressBar
    {
        public RepositoryItemProgressBar Properties { get; } = new RepositoryItemProgressBar();

        /// <summary>
        /// This flag is only kept here; DevExpress also shows the progress on the application's
        /// taskbar button when it is set.
        /// </summary>
        public bool ShowProgressInTaskBar { get; set; }

        public object EditValue
        {
            get { return Value; }
            set { Value = Math.Max(Minimum, Math.Min(Maximum, Convert.ToInt32(value))); }
        }
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// This shows the plain Windows Forms message box with the same text, caption, buttons and
        /// icon, not DevExpress's own skinned dialog.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo }

    public enum TextEditStyles { DisableTextEditor, HideTextEditor }

    public enum ProgressViewStyle { Broken }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum AutoCompleteType { }

    public enum MaskType { }

    /// <summary>
    /// These mask settings are only kept: no editor in this stub applies them, whereas DevExpress
    /// editors restrict and format the typed text by the mask.
    /// </summary>
    public class MaskProperties
    {
        public AutoCompleteType AutoComplete { get; set; }
        public bool BeepOnError { get; set; }
        public string EditMask { get; set; }
        public bool IgnoreMaskBlank { get; set; }
        public MaskType MaskType { get; set; }
        public char PlaceHolder { get; set; }
        public bool SaveLiteral { get; set; }
        public bool ShowPlaceHolders { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// The settings of an editor.
    /// </summary>
    public class RepositoryItem : ISupportInitialize
    {
        public string AccessibleDescription { get; set; }
        public string AccessibleName { get; set; }
        public bool AutoHeight { get; set; }
        public MaskProperties Mask { get; } = new MaskProperties();

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private readonly TextBoxBase mOwner;

        public RepositoryItemTextEdit(TextBoxBase owner)
        {
            mOwner = owner;
        }

        public bool ReadOnly
        {
            get { return mOwner.ReadOnly; }
            set { mOwner.ReadOnly = value; }
        }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        private readonly ComboBox mOwner;
        private TextEditStyles mTextEditStyle;

        public RepositoryItemComboBox(ComboBox owner)
        {
            mOwner = owner;
            Items = new ComboBoxItemCollection(owner);
        }

        public ComboBoxItemCollection Items { get; }

        public List<EditorButton> Buttons { get; } = new List<EditorButton>();

        /// <summary>
        /// Both styles used keep the text from being typed, so the box becomes a drop-down list.
        /// </summary>
        public TextEditStyles TextEditStyle
        {
            get { return mTextEditStyle; }
            set { mTextEditStyle = value; mOwner.DropDownStyle = ComboBoxStyle.DropDownList; }
        }
    }

    public class ComboBoxItemCollection
    {
        private readonly ComboBox mOwner;
        private readonly ComboBox.ObjectCollection mItems;

        public ComboBoxItemCollection(ComboBox owner)
        {
            mOwner = owner;
            mItems = owner.Items;
        }

        public int Count
        {
            get { return mItems.Count; }
        }

        public void Clear()
        {
            mItems.Clear();
        }

        public int Add(object item)
        {
            int index = mItems.Add(item);
            (mOwner as ComboBoxEdit)?.SelectEditValue();
            return index;
        }

        public void AddRange(ICollection items)
        {
            foreach (object item in items)
            {
                mItems.Add(item);
            }
            (mOwner as ComboBoxEdit)?.SelectEditValue();
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private readonly CheckBox mOwner;

        public RepositoryItemCheckEdit(CheckBox owner)
        {
            mOwner = owner;
        }

        public string Caption
        {
            get { return mOwner.Text; }
            set { mOwner.Text = value; }
        }
    }

    /// <summary>
    /// The colours, the view style and ShowTitle are only kept here, because the plain ProgressBar
    /// draws the bar; DevExpress draws its bar with these colours and style and, with ShowTitle, a
    /// title over it.
    /// </summary>
    public class RepositoryItemProgressBar : RepositoryItem
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject(null);
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public ProgressViewStyle ProgressViewStyle { get; set; }
        public bool ShowTitle { get; set; }
    }
}

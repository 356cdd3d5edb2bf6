// Stands in for DevExpress.Utils (appearances, text options, super tool tips), DevExpress.Utils.Drawing and
// DevExpress.LookAndFeel, as the suite's controls and designers use them.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Center = (int)ContentAlignment.MiddleCenter }

    public enum WordWrap { Default, NoWrap }

    /// <summary>
    /// Colours and font of a control. Values given to an appearance with an owner go onto that control;
    /// without an owner they are only kept.
    /// </summary>
    public class AppearanceObject
    {
        private readonly Control mOwner;
        private Color mBackColor;
        private Color mForeColor;
        private Font mFont;

        public AppearanceObject(Control owner)
        {
            mOwner = owner;
            TextOptions = new TextOptions(owner);
        }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public TextOptions TextOptions { get; }

        public Image Image { get; set; }

        public Color BackColor
        {
            get { return mBackColor; }
            set { mBackColor = value; if (mOwner != null) mOwner.BackColor = value; }
        }

        public Color ForeColor
        {
            get { return mForeColor; }
            set { mForeColor = value; if (mOwner != null) mOwner.ForeColor = value; }
        }

        public Font Font
        {
            get { return mFont; }
            set { mFont = value; if (mOwner != null) mOwner.Font = value; }
        }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        private readonly Control mOwner;
        private HorzAlignment mHAlignment;

        public TextOptions(Control owner)
        {
            mOwner = owner;
        }

        /// <summary>
        /// Aligns the text of a label owner.
        /// </summary>
        public HorzAlignment HAlignment
        {
            get { return mHAlignment; }
            set
            {
                mHAlignment = value;
                var label = mOwner as Label;
                if (label != null)
                {
                    label.TextAlign = (ContentAlignment)value;
                }
            }
        }

        public WordWrap WordWrap { get; set; }
    }

    /// <summary>
    /// A tool tip of several items; shown as their texts, one a line.
    /// </summary>
    public class SuperToolTip
    {
        public List<BaseToolTipItem> Items { get; } = new List<BaseToolTipItem>();

        public override string ToString()
        {
            return string.Join("\n", Items.Select(x => x.Text));
        }
    }

    public class BaseToolTipItem
    {
        public string Text { get; set; }
    }

    public class ToolTipTitleItem : BaseToolTipItem
    {
    }

    public class ToolTipItem : BaseToolTipItem
    {
        public int LeftIndent { get; set; }
    }
}

namespace DevExpress.Utils.Drawing
{
    public static class ImageAlignment
    {
        /// <summary>
        /// The horizontal and vertical parts of a content alignment.
        /// </summary>
        public static void Split(ContentAlignment alignment, out StringAlignment horizontal, out StringAlignment vertical)
        {
            // Left, centre and right alignments are the bits 0x111, 0x222 and 0x444; top, middle and
            // bottom ones lie below 0x10, below 0x100 and above.
            int a = (int)alignment;
            horizontal = (a & 0x111) != 0 ? StringAlignment.Near : (a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
            vertical = a < 0x10 ? StringAlignment.Near : a < 0x100 ? StringAlignment.Center : StringAlignment.Far;
        }

        /// <summary>
        /// Where an image of the given size lies in an area for a content alignment.
        /// </summary>
        public static Rectangle Place(Size area, Size image, ContentAlignment alignment)
        {
            StringAlignment horizontal, vertical;
            Split(alignment, out horizontal, out vertical);
            return new Rectangle((area.Width - image.Width) * (int)horizontal / 2, (area.Height - image.Height) * (int)vertical / 2, image.Width, image.Height);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, Style3D }

    public class UserLookAndFeel
    {
        public LookAndFeelStyle Style { get; set; }
        public bool UseDefaultLookAndFeel { get; set; }
        public string SkinName { get; set; }
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel(IContainer container)
        {
            container.Add(this);
        }

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }
}

// Stands in for DevExpress.XtraBars: a bar manager whose bars are status strips in the dock controls of
// their side, holding static items with glyphs and super tips.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public enum BarCanDockStyle { Bottom }

    public enum BarDockStyle { Bottom = (int)DockStyle.Bottom }

    public enum BarLinkUserDefines { PaintStyle }

    public enum BarItemPaintStyle { CaptionGlyph }

    public class FormAssistant : Component
    {
    }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager(IContainer container)
        {
            container.Add(this);
        }

        public List<Bar> Bars { get; } = new List<Bar>();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public Control Form { get; set; }
        public int MaxItemId { get; set; }
        public Bar StatusBar { get; set; }

        public void BeginInit() { }

        /// <summary>
        /// Fills each bar with the items of its links and puts it into the dock control of its side.
        /// </summary>
        public void EndInit()
        {
            foreach (var bar in Bars)
            {
                bar.mStrip.Items.AddRange(bar.LinksPersistInfo.Select(x => (ToolStripItem)x.mItem.mLabel).ToArray());
                var dockControl = DockControls.Find(x => x.Dock == (DockStyle)bar.DockStyle);
                if (dockControl != null)
                {
                    dockControl.Controls.Add(bar.mStrip);
                }
            }
        }
    }

    public class BarDockControl : Control
    {
    }

    public class Bar
    {
        internal readonly StatusStrip mStrip = new StatusStrip { Dock = System.Windows.Forms.DockStyle.Fill, SizingGrip = false, ShowItemToolTips = true };

        public string BarName { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();
        public OptionsBar OptionsBar { get; } = new OptionsBar();

        public string Text
        {
            get { return mStrip.Text; }
            set { mStrip.Text = value; }
        }
    }

    public class OptionsBar
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool UseWholeRow { get; set; }
    }

    public class LinkPersistInfo
    {
        internal readonly BarItem mItem;

        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, BarItemPaintStyle paintStyle)
        {
            mItem = item;
        }
    }

    /// <summary>
    /// An item shown as a label with caption and glyph; its super tip is its tool tip.
    /// </summary>
    public class BarItem
    {
        internal readonly ToolStripStatusLabel mLabel = new ToolStripStatusLabel();

        public BarItem()
        {
            // The tip is read when the mouse comes, so later changes to its items show.
            mLabel.MouseEnter += (sender, e) => mLabel.ToolTipText = SuperTip?.ToString();
        }

        public string Caption
        {
            get { return mLabel.Text; }
            set { mLabel.Text = value; }
        }

        public Image Glyph
        {
            get { return mLabel.Image; }
            set { mLabel.Image = value; }
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public SuperToolTip SuperTip { get; set; }
    }

    public class BarStaticItem : BarItem
    {
        public StringAlignment TextAlignment { get; set; }
    }
}

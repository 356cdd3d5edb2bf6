/*
 * Keeps one line of text in a child label as large as the control allows and centres it
 * vertically. Size changes and the Text, Font and TextPadding setters all run UpdateLabelControl.
 * That method first lets UpdateFont pick a font size by measuring the text with a Graphics from
 * this control, then stretches the label to the control's width and places it. UpdateFont starts
 * from MaxFont when it is set, otherwise from the label's current font, so each fit builds on the
 * last one. Resize and SizeChanged are both wired to UpdateLabelControl, so one size change may
 * run the fit twice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraEditors;

namespace Bravorio.Utilities.Controls
{
    public partial class AutoSizeableLabelControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Null means the font is widened to fill the width. When set, it is the starting font and,
        /// in the shrinking loop, a ceiling that sizes must fall to.
        /// </summary>
        private Font mMaxFont = null;
        /// <summary>
        /// Taken off each side of the width, so 10 leaves 20 pixels less for text. The second
        /// shrinking loop also takes it once off the height.
        /// </summary>
        private float mTextPadding = 10f;

        public AutoSizeableLabelControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        private void AutoSizeableLabelControl_SizeChanged(object sender, System.EventArgs e)
        {
            this.UpdateLabelControl();
        }

        private void UpdateFont()
        {
            Font font = this.mMaxFont ?? mLabelControl.Font;
            string strText = this.mLabelControl.Text;

            // Empty text or a disposed control leaves the label's font unchanged.
            if (!String.IsNullOrEmpty(strText) && !this.IsDisposed)
            {
                using (Graphics gfx = this.CreateGraphics())
                {
                    SizeF textSize = gfx.MeasureString(strText, font);

                    // Text at least as tall as the client area is shrunk; otherwise it is only
                    // widened or left as it is.
                    if (textSize.Height >= this.ClientSize.Height)
                    {
                        // Make sure font height is smaller than label client height.
                        int step = 0;
                        bool maxFontReached = false;
                        do
                        {
                            // Sizes are tried from two thirds of the client height in points,
                            // dropping one point per pass; for a client height of 60 that is 40,
                            // 39, 38 and so on, never below 1. The size tried before is
                            // disposed; the starting font is not this loop's own.
                            Font previous = font;
                            font = new Font(font.FontFamily.Name, Math.Max(this.ClientSize.Height * 2f / 3f - step, 1f), font.Style);
                            if (step > 0) previous.Dispose();
                            // Size 1 is the floor, so the loop stops here without measuring again.
                            if (font.Size == 1.0f)
                            {
                                break;
                            }

                            step++;
                            textSize = gfx.MeasureString(strText, font);
                            // Without MaxFont this stays false, so the loop ends once the width fits.
                            maxFontReached = (this.mMaxFont != null && font.Size > this.mMaxFont.Size);
                        }
                        while ((textSize.Width > this.ClientSize.Width - 2 * this.mTextPadding || maxFontReached) && step < 100);

                        mLabelControl.Font = font;
                    }
                    else
                    {
                        // Set to max size if it is set and font hight alreadr smaller than client height.
                        if (this.mMaxFont == null)
                        {
                            // The size is scaled by available width over measured width. A
                            // 20-point font measuring 240 wide in a 500-wide control with padding
                            // 10 becomes 20 * 480 / 240 = 40 points, and never goes below 1.
                            font = new Font(font.FontFamily.Name, Math.Max(font.Size * (this.ClientSize.Width - this.mTextPadding * 2f) / textSize.Width, 1.0f), font.Style);
                            textSize = gfx.MeasureString(strText, font);

                            // Widening can make the text too tall. Sizes are then tried downward
                            // from two thirds of the client height until the text fits inside the
                            // height minus the padding, for at most 100 passes.
                            if (textSize.Height >= this.ClientSize.Height)
                            {
                                int step = 0;
                                do
                                {
                                    // The font before, widened or tried, is this method's own.
                                    Font previous = font;
                                    font = new Font(font.FontFamily.Name, Math.Max(1.0f, Math.Abs(this.ClientSize.Height * 2f / 3f - step)), font.Style);
                                    previous.Dispose();
                                    step++;
                                    textSize = gfx.MeasureString(strText, font);
                                }
                                while (textSize.Height > this.ClientSize.Height - this.mTextPadding && step < 100);
                            }
                        }

                        // With MaxFont set and the text short enough, the label gets MaxFont
                        // itself, and its width is not checked.
                        mLabelControl.Font = font;
                    }
                }
            }
        }

        private void AutoSizeableLabelControl_Resize(object sender, System.EventArgs e)
        {
            this.UpdateLabelControl();
        }

        private void UpdateLabelControl()
        {
            this.UpdateFont();
            // The label spans the whole control; the designer settings centre its text
            // horizontally.
            this.mLabelControl.Width = this.Width;

            // Centres the label: with a client height of 60 and a label 32 high, the top is (60 -
            // 32) / 2 = 14. A label as tall as the client area or taller is pinned to the top.
            if (this.mLabelControl.Height < this.ClientSize.Height)
                this.mLabelControl.Location = new System.Drawing.Point(0, (this.ClientSize.Height - this.mLabelControl.Height) / 2);
            else
                this.mLabelControl.Location = new System.Drawing.Point(0, 0);
        }

        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public override string Text
        {
            get 
            { 
                return this.mLabelControl.Text;
            }
            set 
            {
                // Setting the same text skips the refit.
                if(this.mLabelControl.Text != value)
                {
                    this.mLabelControl.Text = value;
                    this.UpdateLabelControl();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public override System.Drawing.Font Font
        {
            get { return base.Font; }
            set
            {
                // Both fonts change, so without MaxFont the next fit starts from this font.
                base.Font = value;
                this.mLabelControl.Font = value;
                this.UpdateLabelControl();
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float TextPadding
        {
            get { return mTextPadding; }
            set 
            {
                if(this.mTextPadding != value)
                {
                    this.mTextPadding = value;
                    this.UpdateLabelControl();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public Color TextColor
        {
            get { return this.mLabelControl.ForeColor; }
            set 
            {
                // Changes the colour only; no refit follows.
                this.mLabelControl.ForeColor = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public string ToolTip
        {
            get { return this.mLabelControl.ToolTip; }
            set { this.mLabelControl.ToolTip = value; }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Font MaxFont
        {
            get { return mMaxFont; }
            set 
            {
                this.mMaxFont = value;
                // Only the font is refitted here; the label's width and position stay as they are
                // until the next UpdateLabelControl.
                this.UpdateFont();
            }
        }

        #endregion
    }
}

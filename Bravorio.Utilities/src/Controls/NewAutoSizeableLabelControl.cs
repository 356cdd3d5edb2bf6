using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Bravorio.Utilities.Controls
{
    /// <summary>
    /// Extend the label control to adjust the font size so that the text fits the control.
    /// </summary>
    public class NewAutoSizeableLabelControl : LabelControl
    {
        private float mFontSizeMaximum = 256.0f;
        private System.Drawing.Font mFittedFont;

        public NewAutoSizeableLabelControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            this.Appearance.Options.UseTextOptions = true;
            this.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            this.AutoSizeMode = LabelAutoSizeMode.None;
            this.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;

            ResumeLayout(false);
        }

        public void UpdateFont()
        {
            if (!string.IsNullOrEmpty(this.Text))
            {
                SuspendLayout();

                // The maximum is clamped to between 4 and 1024 points before it is used.
                mFontSizeMaximum = Math.Min(mFontSizeMaximum, 1024.0f);
                mFontSizeMaximum = Math.Max(mFontSizeMaximum, 4.0f);

                // The search starts at the next power of two above the maximum. For example, a
                // maximum of 256 gives log2 8, so the start is 2^9 = 512 points.
                var startFont = (float)Math.Pow(2, ((int)(Math.Log(mFontSizeMaximum) / Math.Log(2)) + 1));
                var adjustFont = startFont;
                float fontSize = startFont;

                // Save the frequently used variables.
                var ctrlSize = ClientSize;

                // Determine the portion of the control size to use - (this would normally just be the full control area, but
                // since we want the text to be legible I'm restricting this to a percentage about the control center
                // Get the width available with a bit of room away from where the image is (if any)
                var rectWidth = ctrlSize.Width + 0.0f;
                if (Appearance.Image != null)
                {
                    rectWidth -= Appearance.Image.Width;
                }
                // Only 85% of the width left after the image is used, so the text keeps a margin.
                rectWidth *= 0.85f;
                var rectHeight = ClientSize.Height * 0.85f;

                // Create a size to pass to the api function for it to return the number of lines that would 
                // fit within the area    - 2x about this to make it fit vertically single spaced
                var size = new System.Drawing.SizeF(rectWidth, rectHeight * 2);

                // get fonts height based on its point size (adjusted for screen resolution)
                System.Drawing.SizeF stringSize = System.Drawing.SizeF.Empty;

                var lastTry = true;
                using (System.Drawing.Graphics g = this.CreateGraphics())
                {
                    while (true)
                    {
                        var charactersFitted = 0;
                        var linesFilled = 0;
                        float lineHeight = 0;
                        using (var font = new System.Drawing.Font(base.Font.FontFamily, fontSize, base.Font.Style))
                        {
                            stringSize = g.MeasureString(Text, font, size, System.Drawing.StringFormat.GenericTypographic,
                                                                              out charactersFitted, out linesFilled);
                            lineHeight = linesFilled * font.Height;
                        }

                        // The measured height can be smaller than the number of lines times the
                        // font's line height, so the larger of the two is used.
                        if (lineHeight > stringSize.Height)
                        {
                            stringSize = new System.Drawing.SizeF(stringSize.Width, lineHeight);
                        }

                        // A binary search on the font size. When the text is too big, the step
                        // halves and the size drops. When it fits, the search tries higher until
                        // the step is below 0.5.
                        if ((stringSize.Height > rectHeight) || charactersFitted == 0)
                        {
                            // no good, too big.
                            startFont = fontSize;
                            adjustFont /= 2;
                            fontSize = startFont - adjustFont;
                            // can't make any smaller, throw in the towel.
                            if (fontSize < 1)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // good, or too small.
                            if (lastTry || adjustFont < 0.5)
                            {
                                break;
                            }
                            fontSize = startFont;
                        }

                        // next try is the last try.
                        lastTry = false;
                    }
                }

                // The size the search settles on can still be above the maximum, which was only
                // used to pick the start point, so it is capped here.
                fontSize = Math.Min(fontSize, mFontSizeMaximum);
                var previousFont = base.Font;
                base.Font = new System.Drawing.Font(base.Font.FontFamily, fontSize, base.Font.Style);
                // The font fitted before is disposed once replaced; a font set by the caller is left.
                if (previousFont == mFittedFont && previousFont != base.Font) previousFont.Dispose();
                mFittedFont = base.Font;
                ResumeLayout(false);
            }
        }

        #region Overrides

        public override System.Drawing.Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                // Setting a font runs the fit again, so the size given by the caller is replaced
                // by the fitted size.
                UpdateFont();
            }
        }

        [DefaultValue(256.0f)]
        public float FontSizeMaximum
        {
            get { return mFontSizeMaximum; }
            set
            {
                if (mFontSizeMaximum != value)
                {
                    mFontSizeMaximum = value;
                    UpdateFont();
                }
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    UpdateFont();
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateFont();
        }

        #endregion
    }
}

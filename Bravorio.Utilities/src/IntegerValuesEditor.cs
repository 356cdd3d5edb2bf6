/*
 * A text editor that stores its text in an IntegerValues object, so the text is checked as integer
 * list syntax both when it is set in code and when the control validates.
 */
using System;
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace Bravorio.Utilities
{
    public class IntegerValuesEditor : TextEdit
    {
        private IntegerValues mIntegerValues;

        public IntegerValuesEditor()
        {
            // The tooltip shows the accepted syntax.
            this.ToolTip = "1-10;12;20";

            if (!base.DesignMode && !string.IsNullOrEmpty(this.Text))
            {
                // Outside design mode, any text already present at construction is loaded into
                // IntegerValues.
                this.IntegerValues.Values = this.Text;
            }
        }

        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                this.IntegerValues.Values = this.Text;
            }
            catch (Exception ex)
            {
                // Invalid text cancels validation and shows the parse message as the editor's
                // error text instead of throwing.
                e.Cancel = true;
                this.ErrorText = ex.Message;
            }
            base.OnValidating(e);
        }

        #region Properties

        public IntegerValues IntegerValues
        {
            get
            {
                // Created on first access, so EnableZero and Values can be used before any text is
                // set.
                if (mIntegerValues == null)
                {
                    mIntegerValues = new IntegerValues();
                }
                return mIntegerValues;
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (base.Text != value)
                {
                    if (!base.DesignMode)
                    {
                        // Set before base.Text, so text that fails IntegerValues validation throws
                        // and the editor keeps its old text.
                        this.IntegerValues.Values = value;
                    }
                    base.Text = value;
                }
            }
        }

        public Boolean EnableZero
        {
          get { return IntegerValues.EnableZeroValues; }
          set { IntegerValues.EnableZeroValues = value; }
        }

        #endregion
    }
}

/*
 * Hosts one swappable child control: setting InnerControl takes the previous child out of Controls
 * and adds the new one, while assigning null just empties the slot.
 */
using System.Windows.Forms;

namespace Bravorio.Communication.CommServiceManager
{
  internal partial class InformationContainerControl : DevExpress.XtraEditors.XtraUserControl
  {
    private Control mInnerControl;

    public InformationContainerControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The control which should be displayed
    /// </summary>
    public Control InnerControl
    {
      get { return mInnerControl; }
      set
      {
        // Reassigning the same instance does nothing, so the child is not removed and added again.
        if (mInnerControl != value)
        {
          if (mInnerControl != null)
          {
            this.Controls.Remove(mInnerControl);
          }
          mInnerControl = value;
          if (mInnerControl != null)
          {
            this.Controls.Add(mInnerControl);
          }
        }
      }
    }
  }
}

using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Bravorio.Utilities.Controls
{
	/// <summary>
	/// Same as a standard TableLayoutPanel except this includes double buffering to
	/// avoid flicker when redrawing is necessary.
	/// </summary>

	public class MyTableLayoutPanel : System.Windows.Forms.TableLayoutPanel
	{
		public MyTableLayoutPanel() : base()
		{
			// From http://msdn.microsoft.com/en-us/library/system.windows.forms.controlstyles(VS.80).aspx
			// Double buffering can make WM_PAINT calls significantly faster
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public MyTableLayoutPanel(System.ComponentModel.IContainer container)
		{
			// From http://msdn.microsoft.com/en-us/library/system.windows.forms.controlstyles(VS.80).aspx
			// Double buffering can make WM_PAINT calls significantly faster
			container.Add(this);
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

	}

}

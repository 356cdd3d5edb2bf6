namespace Bravorio.Utilities.Controls
{
	partial class AutoSizeableLabelControl
	{
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraEditors.LabelControl mLabelControl;

		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.mLabelControl = new DevExpress.XtraEditors.LabelControl();
			this.SuspendLayout();
			// 
			// mLabelControl
			// 
			this.mLabelControl.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.mLabelControl.Appearance.Font = new System.Drawing.Font("Arial", 20.25F, System.Drawing.FontStyle.Bold);
			this.mLabelControl.Appearance.ForeColor = System.Drawing.Color.Yellow;
			this.mLabelControl.Appearance.Options.UseBackColor = true;
			this.mLabelControl.Appearance.Options.UseFont = true;
			this.mLabelControl.Appearance.Options.UseForeColor = true;
			this.mLabelControl.Appearance.Options.UseTextOptions = true;
			this.mLabelControl.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.mLabelControl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.mLabelControl.Location = new System.Drawing.Point(1, 14);
			this.mLabelControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.mLabelControl.LookAndFeel.UseDefaultLookAndFeel = false;
			this.mLabelControl.Name = "mLabelControl";
			this.mLabelControl.Size = new System.Drawing.Size(500, 32);
			this.mLabelControl.TabIndex = 0;
			this.mLabelControl.Text = "1099: Muster Hans, SUI";
			// 
			// AutoSizeableLabelControl
			// 
			this.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Appearance.Options.UseBackColor = true;
			this.Appearance.Options.UseFont = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mLabelControl);
			this.DoubleBuffered = true;
			this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.LookAndFeel.UseDefaultLookAndFeel = false;
			this.Name = "AutoSizeableLabelControl";
			this.Size = new System.Drawing.Size(500, 60);
			this.Resize += new System.EventHandler(this.AutoSizeableLabelControl_Resize);
			this.SizeChanged += new System.EventHandler(this.AutoSizeableLabelControl_SizeChanged);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}

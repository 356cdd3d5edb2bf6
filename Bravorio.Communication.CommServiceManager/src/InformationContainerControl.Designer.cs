namespace Bravorio.Communication.CommServiceManager
{
  partial class InformationContainerControl
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // InformationContainerControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "InformationContainerControl";
      this.Size = new System.Drawing.Size(376, 194);
      this.ResumeLayout(false);
    }
  }
}

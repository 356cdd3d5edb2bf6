namespace Bravorio.Communication.CommServiceManager
{
  partial class RciLonConfigDataControl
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RciLonConfigDataControl));
      this.mLabelControlLonInterfaceText = new DevExpress.XtraEditors.LabelControl();
      this.mTextEditLicenseKey = new DevExpress.XtraEditors.TextEdit();
      this.mLabelControlNeuronIdText = new DevExpress.XtraEditors.LabelControl();
      this.mLabelControlLicenseKeyText = new DevExpress.XtraEditors.LabelControl();
      this.mLabelControlNeuronId = new DevExpress.XtraEditors.LabelControl();
      this.mPictureBoxLicenseState = new System.Windows.Forms.PictureBox();
      this.mComboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
      ((System.ComponentModel.ISupportInitialize)(this.mTextEditLicenseKey.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.mPictureBoxLicenseState)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.mComboBoxEdit.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // mLabelControlLonInterfaceText
      // 
      this.mLabelControlLonInterfaceText.AccessibleDescription = null;
      this.mLabelControlLonInterfaceText.AccessibleName = null;
      resources.ApplyResources(this.mLabelControlLonInterfaceText, "mLabelControlLonInterfaceText");
      this.mLabelControlLonInterfaceText.Name = "mLabelControlLonInterfaceText";
      // 
      // mTextEditLicenseKey
      // 
      resources.ApplyResources(this.mTextEditLicenseKey, "mTextEditLicenseKey");
      this.mTextEditLicenseKey.BackgroundImage = null;
      this.mTextEditLicenseKey.EditValue = null;
      this.mTextEditLicenseKey.EnterMoveNextControl = true;
      this.mTextEditLicenseKey.Name = "mTextEditLicenseKey";
      this.mTextEditLicenseKey.Properties.AccessibleDescription = null;
      this.mTextEditLicenseKey.Properties.AccessibleName = null;
      this.mTextEditLicenseKey.Properties.AutoHeight = ((bool)(resources.GetObject("mTextEditLicenseKey.Properties.AutoHeight")));
      this.mTextEditLicenseKey.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("mTextEditLicenseKey.Properties.Mask.AutoComplete")));
      this.mTextEditLicenseKey.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("mTextEditLicenseKey.Properties.Mask.BeepOnError")));
      this.mTextEditLicenseKey.Properties.Mask.EditMask = resources.GetString("mTextEditLicenseKey.Properties.Mask.EditMask");
      this.mTextEditLicenseKey.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("mTextEditLicenseKey.Properties.Mask.IgnoreMaskBlank")));
      this.mTextEditLicenseKey.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("mTextEditLicenseKey.Properties.Mask.MaskType")));
      this.mTextEditLicenseKey.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("mTextEditLicenseKey.Properties.Mask.PlaceHolder")));
      this.mTextEditLicenseKey.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("mTextEditLicenseKey.Properties.Mask.SaveLiteral")));
      this.mTextEditLicenseKey.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("mTextEditLicenseKey.Properties.Mask.ShowPlaceHolders")));
      this.mTextEditLicenseKey.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("mTextEditLicenseKey.Properties.Mask.UseMaskAsDisplayFormat")));
      this.mTextEditLicenseKey.Validated += new System.EventHandler(this.TextEditLicenseKey_Validated);
      // 
      // mLabelControlNeuronIdText
      // 
      this.mLabelControlNeuronIdText.AccessibleDescription = null;
      this.mLabelControlNeuronIdText.AccessibleName = null;
      resources.ApplyResources(this.mLabelControlNeuronIdText, "mLabelControlNeuronIdText");
      this.mLabelControlNeuronIdText.Name = "mLabelControlNeuronIdText";
      // 
      // mLabelControlLicenseKeyText
      // 
      this.mLabelControlLicenseKeyText.AccessibleDescription = null;
      this.mLabelControlLicenseKeyText.AccessibleName = null;
      resources.ApplyResources(this.mLabelControlLicenseKeyText, "mLabelControlLicenseKeyText");
      this.mLabelControlLicenseKeyText.Name = "mLabelControlLicenseKeyText";
      // 
      // mLabelControlNeuronId
      // 
      this.mLabelControlNeuronId.AccessibleDescription = null;
      this.mLabelControlNeuronId.AccessibleName = null;
      resources.ApplyResources(this.mLabelControlNeuronId, "mLabelControlNeuronId");
      this.mLabelControlNeuronId.Name = "mLabelControlNeuronId";
      // 
      // mPictureBoxLicenseState
      // 
      this.mPictureBoxLicenseState.AccessibleDescription = null;
      this.mPictureBoxLicenseState.AccessibleName = null;
      resources.ApplyResources(this.mPictureBoxLicenseState, "mPictureBoxLicenseState");
      this.mPictureBoxLicenseState.BackgroundImage = null;
      this.mPictureBoxLicenseState.Font = null;
      this.mPictureBoxLicenseState.ImageLocation = null;
      this.mPictureBoxLicenseState.InitialImage = global::Bravorio.Communication.CommServiceManager.Properties.Resources.licenseNotOk;
      this.mPictureBoxLicenseState.Name = "mPictureBoxLicenseState";
      this.mPictureBoxLicenseState.TabStop = false;
      // 
      // mComboBoxEdit
      // 
      resources.ApplyResources(this.mComboBoxEdit, "mComboBoxEdit");
      this.mComboBoxEdit.BackgroundImage = null;
      this.mComboBoxEdit.EditValue = null;
      this.mComboBoxEdit.Name = "mComboBoxEdit";
      this.mComboBoxEdit.Properties.AccessibleDescription = null;
      this.mComboBoxEdit.Properties.AccessibleName = null;
      this.mComboBoxEdit.Properties.AutoHeight = ((bool)(resources.GetObject("mComboBoxEdit.Properties.AutoHeight")));
      this.mComboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("mComboBoxEdit.Properties.Buttons"))))});
      this.mComboBoxEdit.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("mComboBoxEdit.Properties.Mask.AutoComplete")));
      this.mComboBoxEdit.Properties.Mask.BeepOnError = ((bool)(resources.GetObject("mComboBoxEdit.Properties.Mask.BeepOnError")));
      this.mComboBoxEdit.Properties.Mask.EditMask = resources.GetString("mComboBoxEdit.Properties.Mask.EditMask");
      this.mComboBoxEdit.Properties.Mask.IgnoreMaskBlank = ((bool)(resources.GetObject("mComboBoxEdit.Properties.Mask.IgnoreMaskBlank")));
      this.mComboBoxEdit.Properties.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("mComboBoxEdit.Properties.Mask.MaskType")));
      this.mComboBoxEdit.Properties.Mask.PlaceHolder = ((char)(resources.GetObject("mComboBoxEdit.Properties.Mask.PlaceHolder")));
      this.mComboBoxEdit.Properties.Mask.SaveLiteral = ((bool)(resources.GetObject("mComboBoxEdit.Properties.Mask.SaveLiteral")));
      this.mComboBoxEdit.Properties.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("mComboBoxEdit.Properties.Mask.ShowPlaceHolders")));
      this.mComboBoxEdit.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("mComboBoxEdit.Properties.Mask.UseMaskAsDisplayFormat")));
      this.mComboBoxEdit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
      this.mComboBoxEdit.SelectedIndexChanged += new System.EventHandler(this.ComboBoxEdit_SelectedIndexChanged);
      // 
      // RciLonConfigDataControl
      // 
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackgroundImage = null;
      this.Controls.Add(this.mComboBoxEdit);
      this.Controls.Add(this.mPictureBoxLicenseState);
      this.Controls.Add(this.mLabelControlLicenseKeyText);
      this.Controls.Add(this.mLabelControlNeuronId);
      this.Controls.Add(this.mLabelControlNeuronIdText);
      this.Controls.Add(this.mTextEditLicenseKey);
      this.Controls.Add(this.mLabelControlLonInterfaceText);
      this.Name = "RciLonConfigDataControl";
      ((System.ComponentModel.ISupportInitialize)(this.mTextEditLicenseKey.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.mPictureBoxLicenseState)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.mComboBoxEdit.Properties)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private DevExpress.XtraEditors.LabelControl mLabelControlLonInterfaceText;
    private DevExpress.XtraEditors.TextEdit mTextEditLicenseKey;
    private DevExpress.XtraEditors.LabelControl mLabelControlNeuronIdText;
    private DevExpress.XtraEditors.LabelControl mLabelControlLicenseKeyText;
    private DevExpress.XtraEditors.LabelControl mLabelControlNeuronId;
    private System.Windows.Forms.PictureBox mPictureBoxLicenseState;
    private DevExpress.XtraEditors.ComboBoxEdit mComboBoxEdit;
  }
}

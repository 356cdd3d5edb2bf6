/*
 * Shows and edits a LON interface configuration. Setting Data stores a RciLonConfigData and
 * redraws the combo box, neuron id label, license key box and license image through UpdateData.
 * User actions leave the control as events: choosing a combo entry raises LonInterfaceChanged with
 * the chosen type, and validating an editable license key box raises CheckLicense, whose handlers
 * can read the typed key from GetEditedLicenseKey. mIsInitialising keeps the combo event quiet
 * while the control fills itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Bravorio.Communication.CommService.Contracts;

namespace Bravorio.Communication.CommServiceManager
{
  public partial class RciLonConfigDataControl : DevExpress.XtraEditors.XtraUserControl
  {
    private RciLonConfigData mData;
    /// <summary>
    /// True only while UpdateData writes the editors, so the SelectedIndexChanged caused by setting
    /// EditValue is not reported as a user choice.
    /// </summary>
    private bool mIsInitialising;
    private EventHandler mCheckLicense;
    private EventHandler<LonInterfaceChangedEventArgs> mLonInterfaceChanged;

    public RciLonConfigDataControl()
    {
      InitializeComponent();

      // make sure the control is filled correctly
      UpdateData();
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      // add the possible interface types
      mComboBoxEdit.Properties.Items.Clear();
      // The items are the boxed enum values, which lets OnLonInterfaceChanged cast SelectedItem
      // straight to LonInterfaceType; clearing first avoids duplicate entries if this runs again.
      mComboBoxEdit.Properties.Items.AddRange(Enum.GetValues(typeof(LonInterfaceType)));
    }

    public RciLonConfigData Data
    {
      get { return mData; }

      set
      {
        if ((mData == null && mData != value) ||  //takes care of the situation where only the old value is null
            (mData != null && !mData.Equals(value)))  // in remaining cases the old value isn't null
        {
          // Only a value that differs by Equals causes a redraw, so assigning an equal object
          // keeps any unsaved text in the license key box.
          mData  = value;
          UpdateData();
        }
      }
    }

    /// <summary>
    /// Displays the data of the configuration
    /// </summary>
    private void UpdateData()
    {
      mIsInitialising = true;

      bool tmpIsEnabled = true;

      if (mData != null)
      {
        mComboBoxEdit.EditValue = mData.LonInterface;

        // Without a neuron id a red wrong-interface message is shown and the key box is emptied
        // and made read-only, so no key can be entered.
        if (string.IsNullOrEmpty(mData.NeuronId))
        {
          mLabelControlNeuronId.Appearance.ForeColor = Color.Red;
          mLabelControlNeuronId.Text = Properties.Resources.Text_WrongInterface;
          mTextEditLicenseKey.Text = string.Empty;
          mTextEditLicenseKey.Properties.ReadOnly = true;
          mPictureBoxLicenseState.Image = null;
        }
        else
        {
          mLabelControlNeuronId.Appearance.ForeColor = Color.Black;
          mLabelControlNeuronId.Text = mData.NeuronId;
          mTextEditLicenseKey.Text = mData.LicenseKey;

          // A valid license locks the key box; otherwise the user may type a key, which leads to
          // CheckLicense on validation.
          if (mData.IsLicenseOk)
          {
            mTextEditLicenseKey.Properties.ReadOnly = true;
            mPictureBoxLicenseState.Image = Properties.Resources.licenseOk;
          }
          else
          {
            mTextEditLicenseKey.Properties.ReadOnly = false;
            mPictureBoxLicenseState.Image = Properties.Resources.licenseNotOk;
          }
        }

        //for mode without external module
        if (mData.LonInterface == LonInterfaceType.DirectSelectNoneIfModule)
        {
          tmpIsEnabled = false;
        }
      }
      else
      {
        // With no data every field is blanked, but the key box stays editable and enabled.
        mComboBoxEdit.EditValue = null;
        mLabelControlNeuronId.Text = string.Empty;
        mTextEditLicenseKey.Text = string.Empty;
        mPictureBoxLicenseState.Image = null;
        mTextEditLicenseKey.Properties.ReadOnly = false;
      }

      mTextEditLicenseKey.Enabled = tmpIsEnabled;
      mIsInitialising = false;
    }

    private void TextEditLicenseKey_Validated(object sender, System.EventArgs e)
    {
      // Read-only states, the missing id and the valid license, never raise CheckLicense.
      if (!mTextEditLicenseKey.Properties.ReadOnly)
      {
        OnCheckLicense();
      }
    }

    private void OnCheckLicense()
    {
      if (mCheckLicense != null)
      {
        mCheckLicense(this, EventArgs.Empty);
      }
    }

    public string GetEditedLicenseKey
    {
      get
      {
        return mTextEditLicenseKey.Text;
      }
    }

    public event EventHandler CheckLicense
    {
      add { mCheckLicense += value; }
      remove { mCheckLicense -= value; }
    }

    private void ComboBoxEdit_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (!mIsInitialising)
      {
        OnLonInterfaceChanged();
      }
    }

    public event EventHandler<LonInterfaceChangedEventArgs> LonInterfaceChanged
    {
      add { mLonInterfaceChanged += value; }
      remove { mLonInterfaceChanged -= value; }
    }

    private void OnLonInterfaceChanged()
    {
      if (mLonInterfaceChanged != null)
      {
        // The cast works because every item was added from Enum.GetValues of LonInterfaceType.
        mLonInterfaceChanged(this, new LonInterfaceChangedEventArgs((LonInterfaceType)mComboBoxEdit.SelectedItem));
      }
    }
  }

  /// <summary>
  /// Carries the interface type picked in the combo box to LonInterfaceChanged handlers.
  /// </summary>
  public class LonInterfaceChangedEventArgs : EventArgs
  {
    public LonInterfaceChangedEventArgs(LonInterfaceType value)
    {
      mValue = value;
    }

    public LonInterfaceType LonInterface
    {
      get
      {
        return mValue;
      }
    }
    private LonInterfaceType mValue;
  }
}

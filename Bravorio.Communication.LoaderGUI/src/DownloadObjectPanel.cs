/*
 * Shows one DownloadObject and lets the user pick a variant, an optional sub-variant and a
 * version, then start or abort its download. SetDownloadObject fills the three combo boxes from
 * the object's descriptors and records the choices in AppDescriptorQueue (index 0 the variant,
 * index 1 the sub-variant when there is one) and in CurrentVersion. The combo handlers keep the
 * queue and version list in step when the user changes a selection, and the isInitializing flag
 * stops them from reacting while SetDownloadObject fills the boxes. UpdateStatus copies
 * LoaderStatus, Progress and DownloadRunning into the label, progress bar and toggle button on the
 * UI thread. The toggle button raises OnStartDownload or OnAbortDownload only on user clicks,
 * because FireButtonEvent is cleared while UpdateStatus sets it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

using Bravorio.Communication.Common;

namespace Bravorio.Communication.LoaderGUI
{
    public partial class DownloadObjectPanel : XtraUserControl
    {
        /// <summary>
        /// Cleared only while UpdateStatus sets the toggle button's Checked state, so that copying
        /// the download state into the button does not raise a start or abort event.
        /// </summary>
        private bool FireButtonEvent = true;

        /// <summary>
        /// Both events pass the panel's CurrentDownloadObject as their argument.
        /// </summary>
        public event EventHandler<DownloadObject> OnStartDownload;
        public event EventHandler<DownloadObject> OnAbortDownload;

        /// <summary>
        /// Used to run UpdateStatus again on the thread that owns the control.
        /// </summary>
        private delegate void UpdateStatusCallBack();

        public DownloadObjectPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null object is stored, but the controls keep their previous contents. When the queue
        /// is empty, ApplicationDescriptors needs at least one entry. The beta checkbox also calls
        /// this to rebuild the lists.
        /// </summary>
        public void SetDownloadObject(DownloadObject newObject)
        {
            CurrentDownloadObject = newObject;

            if (CurrentDownloadObject != null)
            {
                UpdateStatus();

                // Every SelectedIndex and SelectedItem change below raises a combo handler. With
                // this flag set, those handlers skip their work and leave the queue untouched.
                isInitializing = true;

                mComboBoxVariant.Properties.Items.Clear();
                // Resets the selection after clearing, so the new items start with nothing chosen.
                mComboBoxVariant.SelectedIndex = -1;

                foreach (AppDescriptor appDescriptor in CurrentDownloadObject.ApplicationDescriptors)
                {
                    mComboBoxVariant.Properties.Items.Add(appDescriptor.ApplicationIdent);
                }

                // With a single descriptor there is nothing to choose, so the variant row is
                // hidden.
                if (CurrentDownloadObject.ApplicationDescriptors.Count > 1)
                {
                    mLabelVariant.Visible = true;
                    mComboBoxVariant.Visible = true;
                }
                else
                {
                    mLabelVariant.Visible = false;
                    mComboBoxVariant.Visible = false;
                }

                // An empty queue marks a first fill and defaults to the first descriptor. A filled
                // queue keeps the earlier choice, so calling this again keeps the selected
                // variant.
                if (CurrentDownloadObject.AppDescriptorQueue.Count == 0)
                {
                    CurrentDownloadObject.AppDescriptorQueue.Add(CurrentDownloadObject.ApplicationDescriptors[0]);
                }

                AppDescriptor tmpAppDesc = CurrentDownloadObject.AppDescriptorQueue[0];
                mComboBoxVariant.SelectedItem = tmpAppDesc.ApplicationIdent;

                // Inner descriptors make a two-level choice. The label shows the filter type's
                // name followed by a colon.
                if (tmpAppDesc.InnerAppDescriptors.Count > 0)
                {
                    mLabelAdditionalFilter.Text = tmpAppDesc.AdditionalFilter + ":";

                    mComboBoxAdditionalFilter.Properties.Items.Clear();
                    mComboBoxAdditionalFilter.SelectedIndex = -1;

                    foreach (AppDescriptor appDescriptor in tmpAppDesc.InnerAppDescriptors)
                    {
                        mComboBoxAdditionalFilter.Properties.Items.Add(appDescriptor.ApplicationIdent);
                    }

                    mLabelAdditionalFilter.Visible = true;
                    mComboBoxAdditionalFilter.Visible = true;

                    // A queue of length one means no sub-variant has been chosen yet, so the first
                    // inner descriptor is taken. From here on tmpAppDesc is the sub-variant, and
                    // the versions below come from it.
                    if (CurrentDownloadObject.AppDescriptorQueue.Count == 1)
                    {
                        CurrentDownloadObject.AppDescriptorQueue.Add(tmpAppDesc.InnerAppDescriptors[0]);
                    }

                    tmpAppDesc = CurrentDownloadObject.AppDescriptorQueue[1];
                    mComboBoxAdditionalFilter.SelectedItem = tmpAppDesc.ApplicationIdent;
                }
                else
                {
                    mLabelAdditionalFilter.Visible = false;
                    mComboBoxAdditionalFilter.Visible = false;
                }

                mComboBoxVersion.Properties.Items.Clear();
                mComboBoxVersion.SelectedIndex = -1;

                // Releases are listed by plain ID. Betas are listed only while the checkbox is
                // checked, wrapped in asterisks so the version handler can tell the two kinds
                // apart; for example, beta "2.1" is listed as "*2.1*".
                foreach (VersionDescriptor versionDescriptor in tmpAppDesc.CompatibleVersionHistory)
                {
                    if (versionDescriptor.ReleaseKind == VersionDescriptor.ReleaseTypeEnum.Release)
                    {
                        mComboBoxVersion.Properties.Items.Add(versionDescriptor.VersionID);
                    }
                    else if (versionDescriptor.ReleaseKind == VersionDescriptor.ReleaseTypeEnum.Beta && mCheckEditBetaVersions.Checked)
                    {
                        mComboBoxVersion.Properties.Items.Add("*" + versionDescriptor.VersionID + "*");
                    }
                }

                CurrentDownloadObject.CurrentVersion = tmpAppDesc.NewestCompatibleVersion;
                // If the newest compatible version is a beta and betas are hidden, its plain ID is
                // not in the list and nothing is selected, though CurrentVersion is already set.
                // With no newest compatible version nothing is selected and CurrentVersion is null.
                if (CurrentDownloadObject.CurrentVersion != null)
                {
                    mComboBoxVersion.SelectedItem = CurrentDownloadObject.CurrentVersion.VersionID;
                    // Set directly because the version handler, which normally fills the
                    // description, is suppressed during initialization.
                    mMemoDescription.Text = CurrentDownloadObject.CurrentVersion.GetVersionDescription();
                }

                isInitializing = false;
            }
        }

        /// <summary>
        /// Finds the chosen descriptor by its ident and compares it by reference with queue[0].
        /// Reselecting the current variant does nothing.
        /// </summary>
        private void mComboBoxVariant_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isInitializing)
            {
                if (mComboBoxVariant.SelectedItem != null)
                {
                    AppDescriptor newAppDescriptor = CurrentDownloadObject.ApplicationDescriptors.First(x => x.ApplicationIdent.Equals(mComboBoxVariant.SelectedItem));

                    if (newAppDescriptor != CurrentDownloadObject.AppDescriptorQueue[0])
                    {
                        CurrentDownloadObject.AppDescriptorQueue.Clear();
                        CurrentDownloadObject.AppDescriptorQueue.Add(newAppDescriptor);

                        if (newAppDescriptor.AdditionalFilter != ApplicationFilterType.None)
                        {
                            // A null placeholder keeps the queue at two entries. Setting
                            // SelectedIndex to 0 below changes the index from -1, so it raises the
                            // filter handler. That handler finds the placeholder differs from the
                            // first inner descriptor, stores the descriptor in its place and
                            // rebuilds the version list.
                            CurrentDownloadObject.AppDescriptorQueue.Add(null);

                            mLabelAdditionalFilter.Text = newAppDescriptor.AdditionalFilter + ":";

                            mComboBoxAdditionalFilter.Properties.Items.Clear();
                            mComboBoxAdditionalFilter.SelectedIndex = -1;

                            foreach (AppDescriptor appDescriptor in newAppDescriptor.InnerAppDescriptors)
                            {
                                mComboBoxAdditionalFilter.Properties.Items.Add(appDescriptor.ApplicationIdent);
                            }

                            mLabelAdditionalFilter.Visible = true;
                            mComboBoxAdditionalFilter.Visible = true;

                            mComboBoxAdditionalFilter.SelectedIndex = 0;
                        }
                        else
                        {
                            // Without a filter, the queue holds only the variant, so the version
                            // handler resolves versions against it.
                            mLabelAdditionalFilter.Visible = false;
                            mComboBoxAdditionalFilter.Visible = false;

                            mComboBoxVersion.Properties.Items.Clear();
                            mComboBoxVersion.SelectedIndex = -1;

                            foreach (VersionDescriptor versionDescriptor in newAppDescriptor.CompatibleVersionHistory)
                            {
                                if (versionDescriptor.ReleaseKind == VersionDescriptor.ReleaseTypeEnum.Release)
                                {
                                    mComboBoxVersion.Properties.Items.Add(versionDescriptor.VersionID);
                                }
                                else if (versionDescriptor.ReleaseKind == VersionDescriptor.ReleaseTypeEnum.Beta && mCheckEditBetaVersions.Checked)
                                {
                                    mComboBoxVersion.Properties.Items.Add("*" + versionDescriptor.VersionID + "*");
                                }
                            }

                            // Set here too, so that no other variant's version stays chosen when
                            // this one has no newest compatible version.
                            CurrentDownloadObject.CurrentVersion = newAppDescriptor.NewestCompatibleVersion;
                            if (newAppDescriptor.NewestCompatibleVersion != null)
                            {
                                // Setting SelectedItem raises the version handler, which resolves
                                // CurrentVersion from the list entry and updates the description.
                                mComboBoxVersion.SelectedItem = newAppDescriptor.NewestCompatibleVersion.VersionID;
                            }
                            else if (mComboBoxVersion.Properties.Items.Count > 0)
                            {
                                // The first version that passed the release and beta filter; with
                                // none, no version is chosen.
                                mComboBoxVersion.SelectedIndex = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs queue[0] to be a variant with inner descriptors and the queue to have a second
        /// entry. The chosen sub-variant is looked up among queue[0]'s inner descriptors.
        /// </summary>
        private void mComboBoxAdditionalFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isInitializing)
            {
                if (mComboBoxAdditionalFilter.SelectedItem != null)
                {
                    AppDescriptor newAppDescriptor = CurrentDownloadObject.AppDescriptorQueue[0].InnerAppDescriptors.First(x => x.ApplicationIdent.Equals(mComboBoxAdditionalFilter.SelectedItem));

                    if (newAppDescriptor != CurrentDownloadObject.AppDescriptorQueue[1])
                    {
                        // Replaces only the sub-variant and keeps the variant at index 0.
                        CurrentDownloadObject.AppDescriptorQueue[1] = newAppDescriptor;

                        mComboBoxVersion.Properties.Items.Clear();
                        mComboBoxVersion.SelectedIndex = -1;

                        foreach (VersionDescriptor versionDescriptor in newAppDescriptor.CompatibleVersionHistory)
                        {
                            if (versionDescriptor.ReleaseKind == VersionDescriptor.ReleaseTypeEnum.Release)
                            {
                                mComboBoxVersion.Properties.Items.Add(versionDescriptor.VersionID);
                            }
                            else if (versionDescriptor.ReleaseKind == VersionDescriptor.ReleaseTypeEnum.Beta && mCheckEditBetaVersions.Checked)
                            {
                                mComboBoxVersion.Properties.Items.Add("*" + versionDescriptor.VersionID + "*");
                            }
                        }

                        // Set here too, so that no other sub-variant's version stays chosen when
                        // this one has no newest compatible version.
                        CurrentDownloadObject.CurrentVersion = newAppDescriptor.NewestCompatibleVersion;
                        if (newAppDescriptor.NewestCompatibleVersion != null)
                        {
                            mComboBoxVersion.SelectedItem = newAppDescriptor.NewestCompatibleVersion.VersionID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the chosen list entry against the last queue entry, which is the sub-variant
        /// when there is one and otherwise the variant. Matching both the ID and the release kind
        /// lets a release and a beta with the same ID resolve separately.
        /// </summary>
        private void mComboBoxVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!isInitializing)
            {
                if (mComboBoxVersion.SelectedItem != null)
                {
                    string versionName = mComboBoxVersion.SelectedItem.ToString();

                    if (!versionName.StartsWith("*"))
                    {
                        CurrentDownloadObject.CurrentVersion = CurrentDownloadObject.AppDescriptorQueue[CurrentDownloadObject.AppDescriptorQueue.Count - 1].CompatibleVersionHistory.First(x => x.VersionID.Equals(versionName) && x.ReleaseKind == VersionDescriptor.ReleaseTypeEnum.Release);
                    }
                    else
                    {
                        // Strips the beta marker, so "*3.0*" becomes "3.0" and is then matched
                        // only against beta entries.
                        versionName = versionName.Trim('*');
                        CurrentDownloadObject.CurrentVersion = CurrentDownloadObject.AppDescriptorQueue[CurrentDownloadObject.AppDescriptorQueue.Count - 1].CompatibleVersionHistory.First(x => x.VersionID.Equals(versionName) && x.ReleaseKind == VersionDescriptor.ReleaseTypeEnum.Beta);
                    }

                    mMemoDescription.Text = CurrentDownloadObject.CurrentVersion.GetVersionDescription();
                }
            }
        }

        /// <summary>
        /// Needs CurrentDownloadObject to be set.
        /// </summary>
        public void UpdateStatus()
        {
            if (InvokeRequired)
            {
                // Invoke blocks until the update has run on the UI thread. The return keeps the
                // body from running a second time on the calling thread.
                Invoke(new UpdateStatusCallBack(UpdateStatus));
                return;
            }

            // A status with no case here leaves the label text as it was.
            switch (CurrentDownloadObject.LoaderStatus)
            {
                case LoaderStatusType.AbortedDownload:
                    mLabelDownloadStatus.Text = "Download aborted";
                    break;
                case LoaderStatusType.ApplicationFlashing:
                    mLabelDownloadStatus.Text = "Programming Application Flash";
                    break;
                case LoaderStatusType.DownloadFailure:
                    mLabelDownloadStatus.Text = "Download failed";
                    break;
                case LoaderStatusType.DownloadSucceededForDevice:
                    mLabelDownloadStatus.Text = "Download for device finished";
                    break;
                // Idle clears the label, which replaces its initial "Idle" text.
                case LoaderStatusType.Idle:
                    mLabelDownloadStatus.Text = String.Empty;
                    break;
                case LoaderStatusType.Initializing:
                    mLabelDownloadStatus.Text = "Initializing Loader";
                    break;
                case LoaderStatusType.LoadingInProgress:
                    mLabelDownloadStatus.Text = "Downloading Data";
                    break;
                case LoaderStatusType.RepeatingFailedBlocks:
                    mLabelDownloadStatus.Text = "Repeating failed blocks";
                    break;
                case LoaderStatusType.SettingUpForDownload:
                    mLabelDownloadStatus.Text = "Setting up the Devices for the Download";
                    break;
                case LoaderStatusType.Success:
                    mLabelDownloadStatus.Text = "Download succeeded";
                    break;
                case LoaderStatusType.UnsupportedDownloadType:
                    mLabelDownloadStatus.Text = "Unsupported Downloadtype";
                    break;
                case LoaderStatusType.WaitingForMainLoader:
                    mLabelDownloadStatus.Text = "Waiting for other devices to finish";
                    break;
            }

            mProgressBarDownload.EditValue = CurrentDownloadObject.Progress;

            // The CheckedChanged handler still runs and switches the caption, but it raises no
            // event.
            FireButtonEvent = false;
            mButtonStartStopDownload.Checked = CurrentDownloadObject.DownloadRunning;

            // The selections are locked while a download runs, so the queue and CurrentVersion
            // stay fixed during it.
            mComboBoxVariant.Enabled = !CurrentDownloadObject.DownloadRunning;
            mComboBoxAdditionalFilter.Enabled = !CurrentDownloadObject.DownloadRunning;
            mComboBoxVersion.Enabled = !CurrentDownloadObject.DownloadRunning;

            // An abort click disables the button, and the button stays disabled until the loader
            // reports AbortedDownload.
            if (CurrentDownloadObject.LoaderStatus == LoaderStatusType.AbortedDownload)
            {
                mButtonStartStopDownload.Enabled = true;
            }
            FireButtonEvent = true;
        }

        /// <summary>
        /// Ignores reports for any download object other than the one shown. UpdateStatus handles a
        /// call from a non-UI thread.
        /// </summary>
        public void OnLoaderProgressChanged(object sender, DownloadObject e)
        {
            if (e.Equals(CurrentDownloadObject))
            {
                UpdateStatus();
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void FireDownloadStartEvent()
        {
            if (OnStartDownload != null)
            {
                OnStartDownload(this, CurrentDownloadObject);
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void FireAbortDownloadEvent()
        {
            if (OnAbortDownload != null)
            {
                OnAbortDownload(this, CurrentDownloadObject);
            }
        }

        /// <summary>
        /// Runs on user clicks and also when UpdateStatus sets Checked. The caption always follows
        /// the state, but events are raised only while FireButtonEvent is set.
        /// </summary>
        private void mButtonStartStopDownload_CheckedChanged(object sender, EventArgs e)
        {
            if (mButtonStartStopDownload.Checked)
            {
                mButtonStartStopDownload.Text = "Abort Download";
                if (FireButtonEvent)
                {
                    FireDownloadStartEvent();
                }
            }
            else
            {
                mButtonStartStopDownload.Text = "Start Download";
                if (FireButtonEvent)
                {
                    // Disabled until UpdateStatus sees AbortedDownload.
                    mButtonStartStopDownload.Enabled = false;
                    FireAbortDownloadEvent();
                }
            }
        }

        /// <summary>
        /// Checking the box asks for confirmation, and any answer but Yes unchecks it. Unchecking
        /// raises this handler again with Checked false, so no dialog appears the second time, and
        /// SetDownloadObject then runs once per call.
        /// </summary>
        private void mCheckEditBetaVersions_CheckedChanged(object sender, EventArgs e)
        {
            if (mCheckEditBetaVersions.Checked &&
                DialogResult.Yes != MessageBox.Show(
                "Are you sure? The use of Beta Versions is at your own risk. There is no support and we assume no liability for any problems or bugs, that occure using Beta Versions!",
                "Enable BetaVersions?", MessageBoxButtons.YesNo))
            {
                mCheckEditBetaVersions.Checked = false;
            }

            // Rebuilds the version list with betas shown or hidden. The queue keeps the variant
            // choices, but CurrentVersion is reset to the newest compatible version. A null object
            // leaves everything unchanged.
            SetDownloadObject(CurrentDownloadObject);
        }
    }
}

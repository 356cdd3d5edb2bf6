using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Bravorio.Communication.Common;

namespace Bravorio.Communication.LoaderGUI
{
    partial class DownloadObjectPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            panelControl1 = new DevExpress.XtraEditors.PanelControl();
            mCheckEditBetaVersions = new DevExpress.XtraEditors.CheckEdit();
            mButtonStartStopDownload = new DevExpress.XtraEditors.CheckButton();
            labelControl2 = new DevExpress.XtraEditors.LabelControl();
            mComboBoxVersion = new DevExpress.XtraEditors.ComboBoxEdit();
            mLabelAdditionalFilter = new DevExpress.XtraEditors.LabelControl();
            mLabelVariant = new DevExpress.XtraEditors.LabelControl();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            mLabelDownloadStatus = new DevExpress.XtraEditors.LabelControl();
            mProgressBarDownload = new DevExpress.XtraEditors.ProgressBarControl();
            mComboBoxAdditionalFilter = new DevExpress.XtraEditors.ComboBoxEdit();
            mComboBoxVariant = new DevExpress.XtraEditors.ComboBoxEdit();
            xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
            mMemoDescription = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(splitContainerControl1)).BeginInit();
            splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(panelControl1)).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(mCheckEditBetaVersions.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(mComboBoxVersion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(mProgressBarDownload.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(mComboBoxAdditionalFilter.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(mComboBoxVariant.Properties)).BeginInit();
            xtraScrollableControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(mMemoDescription.Properties)).BeginInit();
            SuspendLayout();
            // 
            // splitContainerControl1
            // 
            splitContainerControl1.Dock = DockStyle.Fill;
            splitContainerControl1.Horizontal = false;
            splitContainerControl1.Location = new Point(0, 0);
            splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            splitContainerControl1.Panel1.Controls.Add(panelControl1);
            splitContainerControl1.Panel1.Text = "Panel1";
            // 
            // splitContainerControl1.Panel2
            // 
            splitContainerControl1.Panel2.Controls.Add(xtraScrollableControl1);
            splitContainerControl1.Panel2.Text = "Panel2";
            splitContainerControl1.Size = new Size(474, 571);
            splitContainerControl1.SplitterPosition = 153;
            splitContainerControl1.TabIndex = 5;
            splitContainerControl1.Text = "splitContainerControl1";
            // 
            // panelControl1
            // 
            panelControl1.Controls.Add(mCheckEditBetaVersions);
            panelControl1.Controls.Add(mButtonStartStopDownload);
            panelControl1.Controls.Add(labelControl2);
            panelControl1.Controls.Add(mComboBoxVersion);
            panelControl1.Controls.Add(mLabelAdditionalFilter);
            panelControl1.Controls.Add(mLabelVariant);
            panelControl1.Controls.Add(labelControl1);
            panelControl1.Controls.Add(mLabelDownloadStatus);
            panelControl1.Controls.Add(mProgressBarDownload);
            panelControl1.Controls.Add(mComboBoxAdditionalFilter);
            panelControl1.Controls.Add(mComboBoxVariant);
            panelControl1.Dock = DockStyle.Fill;
            panelControl1.Location = new Point(0, 0);
            panelControl1.MinimumSize = new Size(453, 153);
            panelControl1.Name = "panelControl1";
            panelControl1.Size = new Size(474, 153);
            panelControl1.TabIndex = 0;
            // 
            // mCheckEditBetaVersions
            // 
            mCheckEditBetaVersions.Location = new Point(320, 38);
            mCheckEditBetaVersions.Name = "mCheckEditBetaVersions";
            mCheckEditBetaVersions.Properties.Caption = "Enable Beta Versions";
            mCheckEditBetaVersions.Size = new Size(130, 19);
            mCheckEditBetaVersions.TabIndex = 22;
            mCheckEditBetaVersions.CheckedChanged += mCheckEditBetaVersions_CheckedChanged;
            // 
            // mButtonStartStopDownload
            // 
            mButtonStartStopDownload.Location = new Point(232, 107);
            mButtonStartStopDownload.Name = "mButtonStartStopDownload";
            mButtonStartStopDownload.Size = new Size(97, 23);
            mButtonStartStopDownload.TabIndex = 21;
            mButtonStartStopDownload.Text = "Start Download";
            mButtonStartStopDownload.CheckedChanged += mButtonStartStopDownload_CheckedChanged;
            // 
            // labelControl2
            // 
            labelControl2.Location = new Point(23, 113);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new Size(39, 13);
            labelControl2.TabIndex = 19;
            labelControl2.Text = "Version:";
            // 
            // mComboBoxVersion
            // 
            mComboBoxVersion.Location = new Point(76, 110);
            mComboBoxVersion.Name = "mComboBoxVersion";
            mComboBoxVersion.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            mComboBoxVersion.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            mComboBoxVersion.Size = new Size(100, 20);
            mComboBoxVersion.TabIndex = 18;
            mComboBoxVersion.SelectedIndexChanged += mComboBoxVersion_SelectedIndexChanged;
            // 
            // mLabelAdditionalFilter
            // 
            mLabelAdditionalFilter.Location = new Point(232, 78);
            mLabelAdditionalFilter.Name = "mLabelAdditionalFilter";
            mLabelAdditionalFilter.Size = new Size(51, 13);
            mLabelAdditionalFilter.TabIndex = 17;
            mLabelAdditionalFilter.Text = "Language:";
            // 
            // mLabelVariant
            // 
            mLabelVariant.Location = new Point(23, 78);
            mLabelVariant.Name = "mLabelVariant";
            mLabelVariant.Size = new Size(38, 13);
            mLabelVariant.TabIndex = 16;
            mLabelVariant.Text = "Variant:";
            // 
            // labelControl1
            // 
            labelControl1.Location = new Point(23, 41);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(85, 13);
            labelControl1.TabIndex = 15;
            labelControl1.Text = "Download Status:";
            // 
            // mLabelDownloadStatus
            // 
            mLabelDownloadStatus.Location = new Point(125, 41);
            mLabelDownloadStatus.Name = "mLabelDownloadStatus";
            mLabelDownloadStatus.Size = new Size(18, 13);
            mLabelDownloadStatus.TabIndex = 14;
            mLabelDownloadStatus.Text = "Idle";
            // 
            // mProgressBarDownload
            // 
            mProgressBarDownload.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            mProgressBarDownload.Location = new Point(23, 17);
            mProgressBarDownload.Name = "mProgressBarDownload";
            mProgressBarDownload.Properties.Appearance.BackColor = Color.Transparent;
            mProgressBarDownload.Properties.Appearance.ForeColor = SystemColors.Window;
            mProgressBarDownload.Properties.EndColor = Color.LawnGreen;
            mProgressBarDownload.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            mProgressBarDownload.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            mProgressBarDownload.Properties.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Broken;
            mProgressBarDownload.Properties.ShowTitle = true;
            mProgressBarDownload.Properties.StartColor = Color.DarkGreen;
            mProgressBarDownload.ShowProgressInTaskBar = true;
            mProgressBarDownload.Size = new Size(428, 18);
            mProgressBarDownload.TabIndex = 11;
            // 
            // mComboBoxAdditionalFilter
            // 
            mComboBoxAdditionalFilter.Location = new Point(289, 75);
            mComboBoxAdditionalFilter.Name = "mComboBoxAdditionalFilter";
            mComboBoxAdditionalFilter.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            mComboBoxAdditionalFilter.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            mComboBoxAdditionalFilter.Size = new Size(142, 20);
            mComboBoxAdditionalFilter.TabIndex = 13;
            mComboBoxAdditionalFilter.SelectedIndexChanged += mComboBoxAdditionalFilter_SelectedIndexChanged;
            // 
            // mComboBoxVariant
            // 
            mComboBoxVariant.Location = new Point(76, 75);
            mComboBoxVariant.Name = "mComboBoxVariant";
            mComboBoxVariant.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            mComboBoxVariant.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            mComboBoxVariant.Size = new Size(126, 20);
            mComboBoxVariant.TabIndex = 12;
            mComboBoxVariant.SelectedIndexChanged += mComboBoxVariant_SelectedIndexChanged;
            // 
            // xtraScrollableControl1
            // 
            xtraScrollableControl1.Controls.Add(mMemoDescription);
            xtraScrollableControl1.Dock = DockStyle.Fill;
            xtraScrollableControl1.Location = new Point(0, 0);
            xtraScrollableControl1.Name = "xtraScrollableControl1";
            xtraScrollableControl1.Size = new Size(474, 406);
            xtraScrollableControl1.TabIndex = 0;
            // 
            // mMemoDescription
            // 
            mMemoDescription.Dock = DockStyle.Fill;
            mMemoDescription.Location = new Point(0, 0);
            mMemoDescription.Name = "mMemoDescription";
            mMemoDescription.Size = new Size(474, 406);
            mMemoDescription.TabIndex = 0;
            mMemoDescription.UseOptimizedRendering = true;
            // 
            // DownloadObjectPanel
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainerControl1);
            Name = "DownloadObjectPanel";
            Size = new Size(474, 571);
            ((System.ComponentModel.ISupportInitialize)(splitContainerControl1)).EndInit();
            splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(panelControl1)).EndInit();
            panelControl1.ResumeLayout(false);
            panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(mCheckEditBetaVersions.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(mComboBoxVersion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(mProgressBarDownload.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(mComboBoxAdditionalFilter.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(mComboBoxVariant.Properties)).EndInit();
            xtraScrollableControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(mMemoDescription.Properties)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl1;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.LabelControl mLabelAdditionalFilter;
        private DevExpress.XtraEditors.LabelControl mLabelVariant;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl mLabelDownloadStatus;
        private DevExpress.XtraEditors.ProgressBarControl mProgressBarDownload;
        private DevExpress.XtraEditors.ComboBoxEdit mComboBoxAdditionalFilter;
        private DevExpress.XtraEditors.ComboBoxEdit mComboBoxVariant;
        private DevExpress.XtraEditors.MemoEdit mMemoDescription;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.ComboBoxEdit mComboBoxVersion;
        private DevExpress.XtraEditors.CheckButton mButtonStartStopDownload;
        private DevExpress.XtraEditors.CheckEdit mCheckEditBetaVersions;
        private bool isInitializing;
        public DownloadObject CurrentDownloadObject { get; set; }
    }
}

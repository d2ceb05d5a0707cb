/*
 * Lets the user choose which installed tracker to integrate with, whether to start it
 * automatically, and how its workspace is found. Each choice is written straight into the shared
 * Application.Settings object as its control changes, not only when OK is pressed. The constructor
 * keeps only installed tracker descriptors and refuses to build the dialog when there are none.
 * OnShown loads the current settings into the controls, and OK checks them before closing. Cancel
 * clears only the tracker; other values the controls already wrote stay in the settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JetBrains.Annotations;
using Tracklink.Tracker;

namespace Tracklink {
  [UsedImplicitly]
  public class IntegrationDialog : Form {
    private readonly Application.Settings _appSettings;
    /// <summary>
    /// Installed trackers, fixed at construction; their count decides between a fixed caption and a
    /// list of radio buttons.
    /// </summary>
    private readonly System.Collections.Generic.IList<ITrackerDescriptor> _availableTrackers;
    private FlowLayoutPanel _mainFlowLayoutPanel;
    private GroupBox _integrateWithGroupBox;
    private FlowLayoutPanel _integrateWithFlowLayoutPanel;
    private CheckBox _startAutomaticallyCheckBox;
    private GroupBox _workspaceGroupBox;
    private TableLayoutPanel _workspaceTableLayoutPanel;
    private TableLayoutPanel _specifyWorkspaceTableLayoutPanel;
    private Button _specifyWorkspaceButton;
    private TextBox _specifyWorkspaceTextBox;
    private RadioButton _selectAutomaticallyRadioButton;
    private RadioButton _specifyRadioButton;
    private GroupBox workspaceGroupBox;
    private TableLayoutPanel workspaceInnerTableLayoutPanel;
    private TableLayoutPanel specifyWorkspaceTableLayoutPanel;
    private Button BrowseWorkspaceButton;
    private TextBox workspaceEditBox;
    private RadioButton useDiscoveryRadioButton;
    private RadioButton useWorkspaceRadioButton;
    private GroupBox groupBox1;
    private TableLayoutPanel tableLayoutPanel1;
    private TableLayoutPanel tableLayoutPanel2;
    private Button button1;
    private TextBox textBox1;
    private RadioButton radioButton1;
    private RadioButton radioButton2;
    private TableLayoutPanel _mainTableLayoutPanel;
    private FlowLayoutPanel _buttonsFlowLayoutPanel;
    private Button _okButton;
    private Button _cancelButton;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    public IntegrationDialog(Application.Settings appSettings) {
      _appSettings = appSettings;

      // ToList runs IsInstalled once per descriptor, so the Count and indexer calls below don't
      // repeat the filter.
      _availableTrackers = TrackerDescriptors.Descriptors.Where(t => t.IsInstalled()).ToList();
      // Because the constructor throws, the dialog is never shown and the caller must handle the
      // exception.
      if (_availableTrackers.Count == 0)
        throw new Exception("Cannot show dialog: found no installed products to integrate with");

      InitializeComponent();

      // With one tracker there is nothing to choose, so it is set at once and its name is appended
      // to the caption, giving "Integrate &with" followed by a space and the name.
      if (_availableTrackers.Count == 1) {
        var tracker = _availableTrackers[0];
        SetTracker(tracker.Tracker);
        _integrateWithGroupBox.Text = _integrateWithGroupBox.Text + ' ' + tracker.DisplayName;
      } else {
        // Clearing and re-adding the checkbox keeps it below the tracker buttons. No button starts
        // checked, so OK relies on any tracker the settings already hold until one is picked.
        var radioButtons = _availableTrackers.Select(td => new TrackerSelectorRadioButton(td, SetTracker)).ToArray();
        _integrateWithFlowLayoutPanel.Controls.Clear();
        _integrateWithFlowLayoutPanel.Controls.AddRange(radioButtons);
        _integrateWithFlowLayoutPanel.Controls.Add(_startAutomaticallyCheckBox);
        _integrateWithGroupBox.Invalidate();
      }
      Invalidate(true);
    }

    protected override void OnShown(EventArgs e) {
      // Setting Checked here fires the CheckedChanged handlers, which write values back to
      // settings. Checking Specify unchecks the designer-default automatic button, which sets
      // AutoWorkspaceSelect to false and enables the path box.
      _startAutomaticallyCheckBox.Checked = _appSettings.AutoStartTracker;
      // When AutoWorkspaceSelect is false, Specify is checked and the text box shows the saved
      // workspace, which OK then writes back.
      if (_appSettings.AutoWorkspaceSelect) {
        _selectAutomaticallyRadioButton.Checked = true;
      } else {
        _specifyRadioButton.Checked = true;
        _specifyWorkspaceTextBox.Text = _appSettings.TrackerWorkspace;
      }
    }

    private void SetTracker([CanBeNull] AbstractTracker tracker) {
      _appSettings.Tracker = tracker;
    }

    private void _startAutomaticallyCheckBox_CheckedChanged(object sender, EventArgs e) {
      _appSettings.AutoStartTracker = _startAutomaticallyCheckBox.Checked;
    }

    private void _selectAutomaticallyRadioButton_CheckedChanged(object sender, EventArgs e) {
      _appSettings.AutoWorkspaceSelect = _selectAutomaticallyRadioButton.Checked;
    }

    private void _specifyRadioButton_CheckedChanged(object sender, EventArgs e) {
      // The path box and browse button start disabled in the designer and stay usable only while
      // Specify is checked.
      bool bShow = _specifyRadioButton.Checked;
      _specifyWorkspaceTextBox.Enabled = bShow;
      _specifyWorkspaceButton.Enabled = bShow;
    }

    /// <summary>
    /// Any exception from the folder browser is shown in full in a message box instead of
    /// propagating.
    /// </summary>
    private void _specifyWorkspaceButton_Click(object sender, EventArgs e) {
      try {
        using (var folderBrowserDialog = new FolderBrowserDialog {
          Description = "Select tracker workspace.",
          ShowNewFolderButton = true
        }) {
          if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK) {
            _specifyWorkspaceTextBox.Text = folderBrowserDialog.SelectedPath;
          }
        }
      } catch (Exception ex) {
        MessageBox.Show(ex.ToString(), "Error in Tracklink", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void _okButton_Click(object sender, EventArgs e) {
      if(_appSettings.Tracker == null) {
        MessageBox.Show(this, "Please select the tracker application to integrate with.",
                        "Cannot start Tracklink.NET", MessageBoxButtons.OK);
        return;
      }

      // The typed path is written only when Specify is in effect. An ArgumentException from the
      // settings setter rejects the value: a warning is shown, focus returns to the path box, and
      // the dialog stays open.
      if( !_appSettings.AutoWorkspaceSelect ) {
        try {
          _appSettings.TrackerWorkspace = _specifyWorkspaceTextBox.Text;
        } catch (ArgumentException ex) {
          MessageBox.Show(this, ex.Message, "Cannot apply settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          _specifyWorkspaceTextBox.Select();
          return;
        }
      }

      DialogResult = DialogResult.OK;
      Close();
    }
    
    /// <summary>
    /// Nulling the tracker lets the caller see that nothing was chosen.
    /// </summary>
    private void _cancelButton_Click(object sender, EventArgs e) {
      SetTracker(null);
      DialogResult = DialogResult.Cancel;
      Close();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// One radio button per descriptor; when it becomes checked, it hands that descriptor's tracker
    /// to the callback. Unchecking does nothing, because the newly checked button sets its own
    /// tracker.
    /// </summary>
    private sealed class TrackerSelectorRadioButton : RadioButton {
      private readonly Action<AbstractTracker> _setTracker;
      private readonly ITrackerDescriptor _trackerDescriptor;

      public TrackerSelectorRadioButton(ITrackerDescriptor trackerDescriptor, Action<AbstractTracker> setTracker) {
        _trackerDescriptor = trackerDescriptor;
        _setTracker = setTracker;
        Margin = new Padding(3, 3, 3, 3);
        AutoSize = true;

        Text = _trackerDescriptor.DisplayName;
      }

      protected override void OnCheckedChanged(EventArgs e) {
        if (Checked) {
          _setTracker(_trackerDescriptor.Tracker);
        }
      }
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      _mainFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      _integrateWithGroupBox = new System.Windows.Forms.GroupBox();
      _integrateWithFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      _startAutomaticallyCheckBox = new System.Windows.Forms.CheckBox();
      _workspaceGroupBox = new System.Windows.Forms.GroupBox();
      _workspaceTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      _specifyWorkspaceTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      _specifyWorkspaceButton = new System.Windows.Forms.Button();
      _specifyWorkspaceTextBox = new System.Windows.Forms.TextBox();
      _selectAutomaticallyRadioButton = new System.Windows.Forms.RadioButton();
      _specifyRadioButton = new System.Windows.Forms.RadioButton();
      workspaceGroupBox = new System.Windows.Forms.GroupBox();
      workspaceInnerTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      specifyWorkspaceTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      BrowseWorkspaceButton = new System.Windows.Forms.Button();
      workspaceEditBox = new System.Windows.Forms.TextBox();
      useDiscoveryRadioButton = new System.Windows.Forms.RadioButton();
      useWorkspaceRadioButton = new System.Windows.Forms.RadioButton();
      groupBox1 = new System.Windows.Forms.GroupBox();
      tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      button1 = new System.Windows.Forms.Button();
      textBox1 = new System.Windows.Forms.TextBox();
      radioButton1 = new System.Windows.Forms.RadioButton();
      radioButton2 = new System.Windows.Forms.RadioButton();
      _mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      _buttonsFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      _cancelButton = new System.Windows.Forms.Button();
      _okButton = new System.Windows.Forms.Button();
      _mainFlowLayoutPanel.SuspendLayout();
      _integrateWithGroupBox.SuspendLayout();
      _integrateWithFlowLayoutPanel.SuspendLayout();
      _workspaceGroupBox.SuspendLayout();
      _workspaceTableLayoutPanel.SuspendLayout();
      _specifyWorkspaceTableLayoutPanel.SuspendLayout();
      workspaceInnerTableLayoutPanel.SuspendLayout();
      specifyWorkspaceTableLayoutPanel.SuspendLayout();
      tableLayoutPanel1.SuspendLayout();
      tableLayoutPanel2.SuspendLayout();
      _mainTableLayoutPanel.SuspendLayout();
      _buttonsFlowLayoutPanel.SuspendLayout();
      SuspendLayout();
      // 
      // _mainFlowLayoutPanel
      // 
      _mainFlowLayoutPanel.AutoSize = true;
      _mainFlowLayoutPanel.Controls.Add(_integrateWithGroupBox);
      _mainFlowLayoutPanel.Controls.Add(_workspaceGroupBox);
      _mainFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      _mainFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      _mainFlowLayoutPanel.Location = new System.Drawing.Point(3, 3);
      _mainFlowLayoutPanel.Name = "_mainFlowLayoutPanel";
      _mainFlowLayoutPanel.Size = new System.Drawing.Size(575, 155);
      _mainFlowLayoutPanel.TabIndex = 0;
      _mainFlowLayoutPanel.WrapContents = false;
      // 
      // _integrateWithGroupBox
      // 
      _integrateWithGroupBox.AutoSize = true;
      _integrateWithGroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      _integrateWithGroupBox.Controls.Add(_integrateWithFlowLayoutPanel);
      _integrateWithGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
      _integrateWithGroupBox.Location = new System.Drawing.Point(3, 3);
      _integrateWithGroupBox.Name = "_integrateWithGroupBox";
      _integrateWithGroupBox.Size = new System.Drawing.Size(563, 42);
      _integrateWithGroupBox.TabIndex = 0;
      _integrateWithGroupBox.TabStop = false;
      _integrateWithGroupBox.Text = "Integrate &with";
      // 
      // _integrateWithFlowLayoutPanel
      // 
      _integrateWithFlowLayoutPanel.AutoSize = true;
      _integrateWithFlowLayoutPanel.Controls.Add(_startAutomaticallyCheckBox);
      _integrateWithFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      _integrateWithFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      _integrateWithFlowLayoutPanel.Location = new System.Drawing.Point(3, 16);
      _integrateWithFlowLayoutPanel.Name = "_integrateWithFlowLayoutPanel";
      _integrateWithFlowLayoutPanel.Size = new System.Drawing.Size(557, 23);
      _integrateWithFlowLayoutPanel.TabIndex = 0;
      _integrateWithFlowLayoutPanel.WrapContents = false;
      // 
      // _startAutomaticallyCheckBox
      // 
      _startAutomaticallyCheckBox.AutoSize = true;
      _startAutomaticallyCheckBox.Location = new System.Drawing.Point(3, 3);
      _startAutomaticallyCheckBox.Name = "_startAutomaticallyCheckBox";
      _startAutomaticallyCheckBox.Size = new System.Drawing.Size(192, 17);
      _startAutomaticallyCheckBox.TabIndex = 1;
      _startAutomaticallyCheckBox.Text = "Start &automatically if not connected";
      _startAutomaticallyCheckBox.UseVisualStyleBackColor = true;
      _startAutomaticallyCheckBox.CheckedChanged += _startAutomaticallyCheckBox_CheckedChanged;
      // 
      // _workspaceGroupBox
      // 
      _workspaceGroupBox.AutoSize = true;
      _workspaceGroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      _workspaceGroupBox.Controls.Add(_workspaceTableLayoutPanel);
      _workspaceGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
      _workspaceGroupBox.Location = new System.Drawing.Point(3, 51);
      _workspaceGroupBox.Name = "_workspaceGroupBox";
      _workspaceGroupBox.Size = new System.Drawing.Size(563, 93);
      _workspaceGroupBox.TabIndex = 3;
      _workspaceGroupBox.TabStop = false;
      _workspaceGroupBox.Text = "&Workspace";
      // 
      // _workspaceTableLayoutPanel
      // 
      _workspaceTableLayoutPanel.AutoSize = true;
      _workspaceTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      _workspaceTableLayoutPanel.ColumnCount = 2;
      _workspaceTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      _workspaceTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      _workspaceTableLayoutPanel.Controls.Add(_specifyWorkspaceTableLayoutPanel, 1, 1);
      _workspaceTableLayoutPanel.Controls.Add(_selectAutomaticallyRadioButton, 0, 0);
      _workspaceTableLayoutPanel.Controls.Add(_specifyRadioButton, 0, 1);
      _workspaceTableLayoutPanel.Cursor = System.Windows.Forms.Cursors.Default;
      _workspaceTableLayoutPanel.Location = new System.Drawing.Point(3, 16);
      _workspaceTableLayoutPanel.Name = "_workspaceTableLayoutPanel";
      _workspaceTableLayoutPanel.RowCount = 2;
      _workspaceTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      _workspaceTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      _workspaceTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      _workspaceTableLayoutPanel.Size = new System.Drawing.Size(554, 58);
      _workspaceTableLayoutPanel.TabIndex = 2;
      // 
      // _specifyWorkspaceTableLayoutPanel
      // 
      _specifyWorkspaceTableLayoutPanel.AutoSize = true;
      _specifyWorkspaceTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      _specifyWorkspaceTableLayoutPanel.ColumnCount = 2;
      _specifyWorkspaceTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      _specifyWorkspaceTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      _specifyWorkspaceTableLayoutPanel.Controls.Add(_specifyWorkspaceButton, 1, 0);
      _specifyWorkspaceTableLayoutPanel.Controls.Add(_specifyWorkspaceTextBox, 0, 0);
      _specifyWorkspaceTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      _specifyWorkspaceTableLayoutPanel.Location = new System.Drawing.Point(72, 26);
      _specifyWorkspaceTableLayoutPanel.Name = "_specifyWorkspaceTableLayoutPanel";
      _specifyWorkspaceTableLayoutPanel.RowCount = 1;
      _specifyWorkspaceTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      _specifyWorkspaceTableLayoutPanel.Size = new System.Drawing.Size(479, 29);
      _specifyWorkspaceTableLayoutPanel.TabIndex = 3;
      // 
      // _specifyWorkspaceButton
      // 
      _specifyWorkspaceButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
      _specifyWorkspaceButton.AutoSize = true;
      _specifyWorkspaceButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      _specifyWorkspaceButton.Enabled = false;
      _specifyWorkspaceButton.Location = new System.Drawing.Point(450, 3);
      _specifyWorkspaceButton.Name = "_specifyWorkspaceButton";
      _specifyWorkspaceButton.Size = new System.Drawing.Size(26, 23);
      _specifyWorkspaceButton.TabIndex = 0;
      _specifyWorkspaceButton.Text = "...";
      _specifyWorkspaceButton.UseVisualStyleBackColor = true;
      _specifyWorkspaceButton.Click += _specifyWorkspaceButton_Click;
      // 
      // _specifyWorkspaceTextBox
      // 
      _specifyWorkspaceTextBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
      _specifyWorkspaceTextBox.Enabled = false;
      _specifyWorkspaceTextBox.Location = new System.Drawing.Point(3, 4);
      _specifyWorkspaceTextBox.Name = "_specifyWorkspaceTextBox";
      _specifyWorkspaceTextBox.Size = new System.Drawing.Size(441, 20);
      _specifyWorkspaceTextBox.TabIndex = 2;
      // 
      // _selectAutomaticallyRadioButton
      // 
      _selectAutomaticallyRadioButton.AutoSize = true;
      _selectAutomaticallyRadioButton.Checked = true;
      _workspaceTableLayoutPanel.SetColumnSpan(_selectAutomaticallyRadioButton, 2);
      _selectAutomaticallyRadioButton.Dock = System.Windows.Forms.DockStyle.Fill;
      _selectAutomaticallyRadioButton.Location = new System.Drawing.Point(3, 3);
      _selectAutomaticallyRadioButton.Name = "_selectAutomaticallyRadioButton";
      _selectAutomaticallyRadioButton.Size = new System.Drawing.Size(548, 17);
      _selectAutomaticallyRadioButton.TabIndex = 0;
      _selectAutomaticallyRadioButton.TabStop = true;
      _selectAutomaticallyRadioButton.Text = "S&elect automatically";
      _selectAutomaticallyRadioButton.UseVisualStyleBackColor = true;
      _selectAutomaticallyRadioButton.CheckedChanged += _selectAutomaticallyRadioButton_CheckedChanged;
      // 
      // _specifyRadioButton
      // 
      _specifyRadioButton.AutoSize = true;
      _specifyRadioButton.Dock = System.Windows.Forms.DockStyle.Fill;
      _specifyRadioButton.Location = new System.Drawing.Point(3, 26);
      _specifyRadioButton.Name = "_specifyRadioButton";
      _specifyRadioButton.Size = new System.Drawing.Size(63, 29);
      _specifyRadioButton.TabIndex = 1;
      _specifyRadioButton.Text = "S&pecify:";
      _specifyRadioButton.UseVisualStyleBackColor = true;
      _specifyRadioButton.CheckedChanged += _specifyRadioButton_CheckedChanged;
      // 
      // workspaceGroupBox
      // 
      workspaceGroupBox.AutoSize = true;
      workspaceGroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      workspaceGroupBox.Location = new System.Drawing.Point(0, 0);
      workspaceGroupBox.Name = "workspaceGroupBox";
      workspaceGroupBox.Size = new System.Drawing.Size(200, 100);
      workspaceGroupBox.TabIndex = 0;
      workspaceGroupBox.TabStop = false;
      // 
      // workspaceInnerTableLayoutPanel
      // 
      workspaceInnerTableLayoutPanel.AutoSize = true;
      workspaceInnerTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      workspaceInnerTableLayoutPanel.ColumnCount = 2;
      workspaceInnerTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      workspaceInnerTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      workspaceInnerTableLayoutPanel.Controls.Add(specifyWorkspaceTableLayoutPanel, 1, 1);
      workspaceInnerTableLayoutPanel.Controls.Add(useDiscoveryRadioButton, 0, 0);
      workspaceInnerTableLayoutPanel.Cursor = System.Windows.Forms.Cursors.Default;
      workspaceInnerTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      workspaceInnerTableLayoutPanel.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
      workspaceInnerTableLayoutPanel.Name = "workspaceInnerTableLayoutPanel";
      workspaceInnerTableLayoutPanel.RowCount = 2;
      workspaceInnerTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      workspaceInnerTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      workspaceInnerTableLayoutPanel.Size = new System.Drawing.Size(200, 100);
      workspaceInnerTableLayoutPanel.TabIndex = 0;
      // 
      // specifyWorkspaceTableLayoutPanel
      // 
      specifyWorkspaceTableLayoutPanel.AutoSize = true;
      specifyWorkspaceTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      specifyWorkspaceTableLayoutPanel.ColumnCount = 2;
      specifyWorkspaceTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      specifyWorkspaceTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      specifyWorkspaceTableLayoutPanel.Controls.Add(BrowseWorkspaceButton, 1, 0);
      specifyWorkspaceTableLayoutPanel.Controls.Add(workspaceEditBox, 0, 0);
      specifyWorkspaceTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      specifyWorkspaceTableLayoutPanel.Location = new System.Drawing.Point(3, 23);
      specifyWorkspaceTableLayoutPanel.Name = "specifyWorkspaceTableLayoutPanel";
      specifyWorkspaceTableLayoutPanel.RowCount = 1;
      specifyWorkspaceTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      specifyWorkspaceTableLayoutPanel.Size = new System.Drawing.Size(194, 74);
      specifyWorkspaceTableLayoutPanel.TabIndex = 3;
      // 
      // BrowseWorkspaceButton
      // 
      BrowseWorkspaceButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
      BrowseWorkspaceButton.AutoSize = true;
      BrowseWorkspaceButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      BrowseWorkspaceButton.Enabled = false;
      BrowseWorkspaceButton.Location = new System.Drawing.Point(165, 25);
      BrowseWorkspaceButton.Name = "BrowseWorkspaceButton";
      BrowseWorkspaceButton.Size = new System.Drawing.Size(26, 23);
      BrowseWorkspaceButton.TabIndex = 0;
      BrowseWorkspaceButton.Text = "...";
      BrowseWorkspaceButton.UseVisualStyleBackColor = true;
      // 
      // workspaceEditBox
      // 
      workspaceEditBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
      workspaceEditBox.Enabled = false;
      workspaceEditBox.Location = new System.Drawing.Point(3, 27);
      workspaceEditBox.Name = "workspaceEditBox";
      workspaceEditBox.Size = new System.Drawing.Size(156, 20);
      workspaceEditBox.TabIndex = 2;
      // 
      // useDiscoveryRadioButton
      // 
      useDiscoveryRadioButton.AutoSize = true;
      useDiscoveryRadioButton.Checked = true;
      workspaceInnerTableLayoutPanel.SetColumnSpan(useDiscoveryRadioButton, 2);
      useDiscoveryRadioButton.Dock = System.Windows.Forms.DockStyle.Fill;
      useDiscoveryRadioButton.Location = new System.Drawing.Point(5, 3);
      useDiscoveryRadioButton.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
      useDiscoveryRadioButton.Name = "useDiscoveryRadioButton";
      useDiscoveryRadioButton.Size = new System.Drawing.Size(190, 14);
      useDiscoveryRadioButton.TabIndex = 0;
      useDiscoveryRadioButton.TabStop = true;
      useDiscoveryRadioButton.Text = "Select &automatically";
      useDiscoveryRadioButton.UseVisualStyleBackColor = true;
      // 
      // useWorkspaceRadioButton
      // 
      useWorkspaceRadioButton.AutoSize = true;
      useWorkspaceRadioButton.Dock = System.Windows.Forms.DockStyle.Fill;
      useWorkspaceRadioButton.Location = new System.Drawing.Point(5, 26);
      useWorkspaceRadioButton.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
      useWorkspaceRadioButton.Name = "useWorkspaceRadioButton";
      useWorkspaceRadioButton.Size = new System.Drawing.Size(63, 29);
      useWorkspaceRadioButton.TabIndex = 1;
      useWorkspaceRadioButton.Text = "&Specify:";
      useWorkspaceRadioButton.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      groupBox1.AutoSize = true;
      groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      groupBox1.Location = new System.Drawing.Point(0, 0);
      groupBox1.Name = "groupBox1";
      groupBox1.Size = new System.Drawing.Size(200, 100);
      groupBox1.TabIndex = 0;
      groupBox1.TabStop = false;
      // 
      // tableLayoutPanel1
      // 
      tableLayoutPanel1.AutoSize = true;
      tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      tableLayoutPanel1.ColumnCount = 2;
      tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 1, 1);
      tableLayoutPanel1.Controls.Add(radioButton1, 0, 0);
      tableLayoutPanel1.Cursor = System.Windows.Forms.Cursors.Default;
      tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      tableLayoutPanel1.RowCount = 2;
      tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      tableLayoutPanel1.Size = new System.Drawing.Size(200, 100);
      tableLayoutPanel1.TabIndex = 0;
      // 
      // tableLayoutPanel2
      // 
      tableLayoutPanel2.AutoSize = true;
      tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      tableLayoutPanel2.ColumnCount = 2;
      tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      tableLayoutPanel2.Controls.Add(button1, 1, 0);
      tableLayoutPanel2.Controls.Add(textBox1, 0, 0);
      tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
      tableLayoutPanel2.Location = new System.Drawing.Point(3, 23);
      tableLayoutPanel2.Name = "tableLayoutPanel2";
      tableLayoutPanel2.RowCount = 1;
      tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      tableLayoutPanel2.Size = new System.Drawing.Size(194, 74);
      tableLayoutPanel2.TabIndex = 3;
      // 
      // button1
      // 
      button1.Anchor = System.Windows.Forms.AnchorStyles.Left;
      button1.AutoSize = true;
      button1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      button1.Enabled = false;
      button1.Location = new System.Drawing.Point(165, 25);
      button1.Name = "button1";
      button1.Size = new System.Drawing.Size(26, 23);
      button1.TabIndex = 0;
      button1.Text = "...";
      button1.UseVisualStyleBackColor = true;
      // 
      // textBox1
      // 
      textBox1.Anchor = System.Windows.Forms.AnchorStyles.Left;
      textBox1.Enabled = false;
      textBox1.Location = new System.Drawing.Point(3, 27);
      textBox1.Name = "textBox1";
      textBox1.Size = new System.Drawing.Size(156, 20);
      textBox1.TabIndex = 2;
      // 
      // radioButton1
      // 
      radioButton1.AutoSize = true;
      radioButton1.Checked = true;
      tableLayoutPanel1.SetColumnSpan(radioButton1, 2);
      radioButton1.Dock = System.Windows.Forms.DockStyle.Fill;
      radioButton1.Location = new System.Drawing.Point(5, 3);
      radioButton1.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
      radioButton1.Name = "radioButton1";
      radioButton1.Size = new System.Drawing.Size(190, 14);
      radioButton1.TabIndex = 0;
      radioButton1.TabStop = true;
      radioButton1.Text = "Select &automatically";
      radioButton1.UseVisualStyleBackColor = true;
      // 
      // radioButton2
      // 
      radioButton2.AutoSize = true;
      radioButton2.Dock = System.Windows.Forms.DockStyle.Fill;
      radioButton2.Location = new System.Drawing.Point(5, 26);
      radioButton2.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
      radioButton2.Name = "radioButton2";
      radioButton2.Size = new System.Drawing.Size(63, 29);
      radioButton2.TabIndex = 1;
      radioButton2.Text = "&Specify:";
      radioButton2.UseVisualStyleBackColor = true;
      // 
      // _mainTableLayoutPanel
      // 
      _mainTableLayoutPanel.AutoSize = true;
      _mainTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      _mainTableLayoutPanel.ColumnCount = 1;
      _mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      _mainTableLayoutPanel.Controls.Add(_buttonsFlowLayoutPanel, 0, 1);
      _mainTableLayoutPanel.Controls.Add(_mainFlowLayoutPanel, 0, 0);
      _mainTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      _mainTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      _mainTableLayoutPanel.Name = "_mainTableLayoutPanel";
      _mainTableLayoutPanel.RowCount = 2;
      _mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      _mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      _mainTableLayoutPanel.Size = new System.Drawing.Size(581, 196);
      _mainTableLayoutPanel.TabIndex = 1;
      // 
      // _buttonsFlowLayoutPanel
      // 
      _buttonsFlowLayoutPanel.AutoSize = true;
      _buttonsFlowLayoutPanel.Controls.Add(_cancelButton);
      _buttonsFlowLayoutPanel.Controls.Add(_okButton);
      _buttonsFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      _buttonsFlowLayoutPanel.Location = new System.Drawing.Point(3, 164);
      _buttonsFlowLayoutPanel.Name = "_buttonsFlowLayoutPanel";
      _buttonsFlowLayoutPanel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
      _buttonsFlowLayoutPanel.Size = new System.Drawing.Size(575, 29);
      _buttonsFlowLayoutPanel.TabIndex = 1;
      _buttonsFlowLayoutPanel.WrapContents = false;
      // 
      // _cancelButton
      // 
      _cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      _cancelButton.Location = new System.Drawing.Point(497, 3);
      _cancelButton.Name = "_cancelButton";
      _cancelButton.Size = new System.Drawing.Size(75, 23);
      _cancelButton.TabIndex = 1;
      _cancelButton.Text = "Cancel";
      _cancelButton.UseVisualStyleBackColor = true;
      _cancelButton.Click += _cancelButton_Click;
      // 
      // _okButton
      // 
      _okButton.Location = new System.Drawing.Point(414, 3);
      _okButton.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
      _okButton.Name = "_okButton";
      _okButton.Size = new System.Drawing.Size(75, 23);
      _okButton.TabIndex = 0;
      _okButton.Text = "OK";
      _okButton.UseVisualStyleBackColor = true;
      _okButton.Click += _okButton_Click;
      // 
      // IntegrationDialog
      // 
      AcceptButton = _okButton;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      AutoSize = true;
      AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      CancelButton = _cancelButton;
      ClientSize = new System.Drawing.Size(581, 196);
      Controls.Add(_mainTableLayoutPanel);
      Name = "IntegrationDialog";
      Text = "Setup Tracklink.NET";
      _mainFlowLayoutPanel.ResumeLayout(false);
      _mainFlowLayoutPanel.PerformLayout();
      _integrateWithGroupBox.ResumeLayout(false);
      _integrateWithGroupBox.PerformLayout();
      _integrateWithFlowLayoutPanel.ResumeLayout(false);
      _integrateWithFlowLayoutPanel.PerformLayout();
      _workspaceGroupBox.ResumeLayout(false);
      _workspaceGroupBox.PerformLayout();
      _workspaceTableLayoutPanel.ResumeLayout(false);
      _workspaceTableLayoutPanel.PerformLayout();
      _specifyWorkspaceTableLayoutPanel.ResumeLayout(false);
      _specifyWorkspaceTableLayoutPanel.PerformLayout();
      workspaceInnerTableLayoutPanel.ResumeLayout(false);
      workspaceInnerTableLayoutPanel.PerformLayout();
      specifyWorkspaceTableLayoutPanel.ResumeLayout(false);
      specifyWorkspaceTableLayoutPanel.PerformLayout();
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      tableLayoutPanel2.ResumeLayout(false);
      tableLayoutPanel2.PerformLayout();
      _mainTableLayoutPanel.ResumeLayout(false);
      _mainTableLayoutPanel.PerformLayout();
      _buttonsFlowLayoutPanel.ResumeLayout(false);
      ResumeLayout(false);
      PerformLayout();

    }
    #endregion

  }
}

/*
 * Windows Forms window that mirrors a TrackerConnection. It shows the connection status, keeps a
 * drop-down of watched queries in step with the query monitor's events, and lists the issue URLs
 * the selected query holds as rows. The constructor attaches the connection's status and query
 * handlers, and OnFormClosed detaches them. The buttons only send requests to the query monitor.
 * The tracker's answers come back as events that add, select or drop drop-down items, and every
 * change of selection or membership ends in ShowIssues, which diffs the rows against the query's
 * URL set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tracklink.Tracker;
using Tracklink.Tracker.Messages;

namespace Tracklink {
  /// <summary>
  /// Shows the connection status and lists the issues of the watched query chosen in the
  /// drop-down.
  /// </summary>
  public class IssuesForm : Form {
    private readonly TrackerConnection _connection;
    private TableLayoutPanel _mainTableLayoutPanel;
    private Label _statusLabel;
    private FlowLayoutPanel _queriesFlowLayoutPanel;
    private ComboBox _queriesComboBox;
    private Button _addQueryButton;
    private Button _addDefaultQueryButton;
    private Button _removeQueryButton;
    private ListView _issuesListView;
    private ColumnHeader _idColumnHeader;
    private ColumnHeader _summaryColumnHeader;

    public IssuesForm(TrackerConnection connection) {
      _connection = connection;
      // The controls must exist before the handlers below can fire and touch them.
      InitializeComponent();
      _connection.Status.Changed += OnStatusChanged;
      _connection.QueryMonitor.WatchedCollectionAdd += OnWatchedCollectionAdd;
      _connection.QueryMonitor.CollectionUpdate += OnCollectionUpdate;
      // Shows the current status once, since Changed only reports later changes.
      OnStatusChanged(this, EventArgs.Empty);
    }

    protected override void OnFormClosed(FormClosedEventArgs e) {
      _connection.Status.Changed -= OnStatusChanged;
      _connection.QueryMonitor.WatchedCollectionAdd -= OnWatchedCollectionAdd;
      _connection.QueryMonitor.CollectionUpdate -= OnCollectionUpdate;
      base.OnFormClosed(e);
    }

    private void OnStatusChanged(object sender, EventArgs e) {
      var status = _connection.Status.Value;
      _statusLabel.Text = status.Connected
        ? status + ": " + status.TrackerName + " " + status.TrackerVer + ", " + status.WorkspaceDir.FullName
        : status.ToString();
    }

    /// <summary>
    /// A query the tracker adds appears and is selected; one it reports invalid leaves.
    /// </summary>
    private void OnWatchedCollectionAdd(object sender, WatchedCollectionAddEventArgs e) {
      // The lookup comes before the validity check so that an invalid answer for a listed query
      // removes its item. An invalid answer for an unlisted id does nothing, because
      // RemoveQueryItem ignores null.
      var query = FindQuery(e.CollectionData.Id);
      if (!e.CollectionData.Valid) {
        RemoveQueryItem(query);
        return;
      }
      // An id already listed keeps its existing item, so the drop-down holds each id at most once.
      if (query == null) {
        query = e.CollectionData;
        _queriesComboBox.Items.Add(query);
      }
      _queriesComboBox.SelectedItem = query;
    }

    private void OnCollectionUpdate(object sender, CollectionUpdateEventArgs e) {
      // An update for any query can drop it, but only an update for the selected query redraws the
      // rows.
      if (!e.CollectionData.Valid)
        RemoveQueryItem(FindQuery(e.CollectionData.Id));
      else if (SelectedQuery != null && SelectedQuery.Id == e.CollectionData.Id)
        ShowIssues();
    }

    private ArtifactsCollectionData SelectedQuery {
      get { return _queriesComboBox.SelectedItem as ArtifactsCollectionData; }
    }

    private ArtifactsCollectionData FindQuery(string id) {
      // Items are matched by Id rather than by reference, because each event carries a new
      // ArtifactsCollectionData object.
      return _queriesComboBox.Items.Cast<ArtifactsCollectionData>().FirstOrDefault(query => query.Id == id);
    }

    private void RemoveQueryItem(ArtifactsCollectionData query) {
      if (query == null)
        return;
      _queriesComboBox.Items.Remove(query);
      // The rows are redrawn from whatever is selected after the removal.
      ShowIssues();
    }

    /// <summary>
    /// One row for each member of the selected query; a row that leaves the list stops following
    /// its issue.
    /// </summary>
    private void ShowIssues() {
      var query = SelectedQuery;
      // With no selection, or a query the connection no longer watches, the set is empty and every
      // row is removed.
      var urls = query != null && _connection.WatchedCollections.Contains(query.Id)
        ? _connection.WatchedCollections[query.Id]
        : new HashSet<string>();
      // The list does not repaint for each row until EndUpdate.
      _issuesListView.BeginUpdate();
      // ToList copies the rows because item.Remove changes Items during the loop.
      foreach (var item in _issuesListView.Items.Cast<IssueListViewItem>().ToList()) {
        // Remove both tests membership and takes kept URLs out of urls, so after the loop urls
        // holds only URLs that have no row. Example: rows a and b with set {b, c}: a is dropped, b
        // is kept, and c is added below.
        if (!urls.Remove((string)item.Tag)) {
          item.OnDeleteFromListView();
          item.Remove();
        }
      }
      foreach (var url in urls)
        _issuesListView.Items.Add(new IssueListViewItem(_connection.GetArtifact(url)));
      _issuesListView.EndUpdate();
    }

    private void _queriesComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      ShowIssues();
    }

    private void _addQueryButton_Click(object sender, EventArgs e) {
      // The query arrives later through WatchedCollectionAdd.
      _connection.QueryMonitor.RequestQuery();
    }

    private void _addDefaultQueryButton_Click(object sender, EventArgs e) {
      _connection.QueryMonitor.RequestDefaultQuery();
    }

    private void _removeQueryButton_Click(object sender, EventArgs e) {
      var query = SelectedQuery;
      if (query == null)
        return;
      // The connection is told first, which also recomputes its subscriptions. The item is then
      // dropped locally without waiting for an event.
      _connection.RemoveQuery(query.Id);
      RemoveQueryItem(query);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      _mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      _statusLabel = new System.Windows.Forms.Label();
      _queriesFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      _queriesComboBox = new System.Windows.Forms.ComboBox();
      _addQueryButton = new System.Windows.Forms.Button();
      _addDefaultQueryButton = new System.Windows.Forms.Button();
      _removeQueryButton = new System.Windows.Forms.Button();
      _issuesListView = new System.Windows.Forms.ListView();
      _idColumnHeader = new System.Windows.Forms.ColumnHeader();
      _summaryColumnHeader = new System.Windows.Forms.ColumnHeader();
      _mainTableLayoutPanel.SuspendLayout();
      _queriesFlowLayoutPanel.SuspendLayout();
      SuspendLayout();
      // 
      // _mainTableLayoutPanel
      // 
      _mainTableLayoutPanel.ColumnCount = 1;
      _mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      _mainTableLayoutPanel.Controls.Add(_statusLabel, 0, 0);
      _mainTableLayoutPanel.Controls.Add(_queriesFlowLayoutPanel, 0, 1);
      _mainTableLayoutPanel.Controls.Add(_issuesListView, 0, 2);
      _mainTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      _mainTableLayoutPanel.Name = "_mainTableLayoutPanel";
      _mainTableLayoutPanel.RowCount = 3;
      _mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      _mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      _mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      _mainTableLayoutPanel.TabIndex = 0;
      // 
      // _statusLabel
      // 
      _statusLabel.AutoSize = true;
      _statusLabel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
      _statusLabel.Name = "_statusLabel";
      _statusLabel.TabIndex = 0;
      // 
      // _queriesFlowLayoutPanel
      // 
      _queriesFlowLayoutPanel.AutoSize = true;
      _queriesFlowLayoutPanel.Controls.Add(_queriesComboBox);
      _queriesFlowLayoutPanel.Controls.Add(_addQueryButton);
      _queriesFlowLayoutPanel.Controls.Add(_addDefaultQueryButton);
      _queriesFlowLayoutPanel.Controls.Add(_removeQueryButton);
      _queriesFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      _queriesFlowLayoutPanel.Name = "_queriesFlowLayoutPanel";
      _queriesFlowLayoutPanel.TabIndex = 1;
      _queriesFlowLayoutPanel.WrapContents = false;
      // 
      // _queriesComboBox
      // 
      _queriesComboBox.DisplayMember = "Name";
      _queriesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      _queriesComboBox.Name = "_queriesComboBox";
      _queriesComboBox.Size = new System.Drawing.Size(250, 21);
      _queriesComboBox.TabIndex = 0;
      _queriesComboBox.SelectedIndexChanged += _queriesComboBox_SelectedIndexChanged;
      // 
      // _addQueryButton
      // 
      _addQueryButton.AutoSize = true;
      _addQueryButton.Name = "_addQueryButton";
      _addQueryButton.TabIndex = 1;
      _addQueryButton.Text = "Add &query";
      _addQueryButton.UseVisualStyleBackColor = true;
      _addQueryButton.Click += _addQueryButton_Click;
      // 
      // _addDefaultQueryButton
      // 
      _addDefaultQueryButton.AutoSize = true;
      _addDefaultQueryButton.Name = "_addDefaultQueryButton";
      _addDefaultQueryButton.TabIndex = 2;
      _addDefaultQueryButton.Text = "Add &default query";
      _addDefaultQueryButton.UseVisualStyleBackColor = true;
      _addDefaultQueryButton.Click += _addDefaultQueryButton_Click;
      // 
      // _removeQueryButton
      // 
      _removeQueryButton.AutoSize = true;
      _removeQueryButton.Name = "_removeQueryButton";
      _removeQueryButton.TabIndex = 3;
      _removeQueryButton.Text = "&Remove query";
      _removeQueryButton.UseVisualStyleBackColor = true;
      _removeQueryButton.Click += _removeQueryButton_Click;
      // 
      // _issuesListView
      // 
      _issuesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { _idColumnHeader, _summaryColumnHeader });
      _issuesListView.Dock = System.Windows.Forms.DockStyle.Fill;
      _issuesListView.FullRowSelect = true;
      _issuesListView.Name = "_issuesListView";
      _issuesListView.TabIndex = 2;
      _issuesListView.View = System.Windows.Forms.View.Details;
      // 
      // _idColumnHeader
      // 
      _idColumnHeader.Text = "Id";
      _idColumnHeader.Width = 100;
      // 
      // _summaryColumnHeader
      // 
      _summaryColumnHeader.Text = "Summary";
      _summaryColumnHeader.Width = 450;
      // 
      // IssuesForm
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(600, 400);
      Controls.Add(_mainTableLayoutPanel);
      Name = "IssuesForm";
      Text = "Tracklink.NET";
      _mainTableLayoutPanel.ResumeLayout(false);
      _mainTableLayoutPanel.PerformLayout();
      _queriesFlowLayoutPanel.ResumeLayout(false);
      _queriesFlowLayoutPanel.PerformLayout();
      ResumeLayout(false);
    }
    #endregion
  }
}

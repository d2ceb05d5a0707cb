/*
 * Shows one artifact as a two-column list row, with Id and Summary when its status is OK,
 * otherwise a blank first column and the status text, refreshed on each artifact Update event.
 */
using System;
using System.Windows.Forms;
using Tracklink.Tracker;

namespace Tracklink
{
    public class IssueListViewItem : ListViewItem
    {
        private readonly IArtifactInfo _artifact;

        /// <summary>
        /// The two empty strings create both columns, so UpdateInfo can index SubItems 0 and 1.
        /// </summary>
        public IssueListViewItem(IArtifactInfo artifact) :
            base(new[] { "", "" })
        {
            _artifact = artifact;
            _artifact.Update += OnArtifactUpdate;
            Tag = _artifact.Url;
            UpdateInfo();
        }

        private void OnArtifactUpdate(object sender, EventArgs e)
        {
            UpdateInfo();
        }

        private void UpdateInfo()
        {
            if (_artifact.Status == ArtifactStatus.OK)
            {
                SubItems[0].Text = _artifact.Id;
                SubItems[1].Text = _artifact.Summary;
            }
            else
            {
                SubItems[0].Text = "";
                SubItems[1].Text = ArtifactStatusToString.Text(_artifact.Status);
            }
        }

        /// <summary>
        /// Call when removing the row, or the artifact's event keeps holding and updating it.
        /// </summary>
        public void OnDeleteFromListView()
        {
            _artifact.Update -= OnArtifactUpdate;
        }
    }
}

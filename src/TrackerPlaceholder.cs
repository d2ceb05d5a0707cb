/*
 * Template tracker with a stub name, and both patterns made only of an empty capturing group;
 * being internal, it is visible only within its own assembly.
 */
namespace Tracklink
{
    #region Usings
    using System;
    using System.Windows.Forms;
    using Tracklink;
    using Tracklink.Tracker;
    using EnvDTE;
    #endregion

    internal class TrackerPlaceholder : AbstractTracker
    {
        #region Patterns
        public override String Name
        {
            get { return "{Tracker name here}"; }
        }

        public override String ArtifactIdRegex
        {
            get { return @"()"; }
        }

        public override String ArtifactIdFromUrlExtractorRegex
        {
            get { return @"()"; }
        }
        #endregion

    }
}

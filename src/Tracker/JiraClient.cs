/*
 * Tracker whose ids are word-dash-number keys such as ABC-12, shown under a display label that
 * differs from its name.
 */
namespace Tracklink.Tracker
{
    public class JiraClient : AbstractTracker
    {
        public override string Name { get { return "JiraClient"; } }
        public override string DisplayName { get { return "JIRA Client"; } }
        
        public override string ArtifactIdRegex
        {
            get { return @"(\w+-\d+)"; }
        }

        public override string ArtifactIdFromUrlExtractorRegex
        {
            get
            {
                // The greedy .* pushes the match to the last slash followed by a key, so
                // ".../browse/ABC-12" captures ABC-12.
                return @".*/(\w+-\d+)";

            }
        }


        public override string ToString()
        {
            return Name;
        }
    }
}

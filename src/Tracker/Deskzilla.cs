/*
 * Tracker whose ids are plain numbers: "#123" or "123" yields 123, and a URL containing "?id=42"
 * yields 42.
 */
using System;

namespace Tracklink.Tracker
{
    public class Deskzilla : AbstractTracker
    {
        public override String Name { get { return "Deskzilla"; } }

        public override String ArtifactIdRegex { get { return @"#?(\d+)"; } }

        public override String ArtifactIdFromUrlExtractorRegex
        {
            get { return @"[?]id=(\d+)"; }
        }

        public override String ToString()
        {
            return Name;
        }
    }
}

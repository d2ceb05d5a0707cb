/*
 * Defines what every tracker supplies (a name, an optional display label and two id patterns),
 * plus the status codes for fetching an artifact, their user-facing messages and the event payload
 * that hands updated artifact info to subscribers. Messages are read through the Text extension
 * method on the status enum.
 */
namespace Tracklink.Tracker
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using EnvDTE80;

    using JetBrains.Annotations;

    using IServiceProvider = System.IServiceProvider;

    #endregion

    /// <summary>
    /// A tracker the user can integrate with: its name and how its artifact ids read.
    /// </summary>
    public abstract class AbstractTracker
    {
        public abstract String Name { get; }

        /// <summary>
        /// Falls back to Name unless a subclass overrides it, so a tracker only sets this when the
        /// shown label should differ from its name.
        /// </summary>
        public virtual String DisplayName
        {
            get { return Name; }
        }

        public abstract String ArtifactIdRegex { get; }

        public abstract String ArtifactIdFromUrlExtractorRegex { get; }
    }

    public enum ArtifactStatus
    {
        OK, UNRECOGNIZED_URL, NO_CONNECTION, NO_ARTIFACT, WAIT_CONNECTION_SETUP, WAIT_DOWNLOADING, PLACEHOLDER

    }

    public static class ArtifactStatusToString
    {
        /// <summary>
        /// Plain dictionary lookup: each of the seven enum members has an entry, so only a value
        /// cast from an undefined integer would throw KeyNotFoundException.
        /// </summary>
        public static string Text(this ArtifactStatus status)
        {
            return _artifactStatusToString[status];
        }

        private static readonly IDictionary<ArtifactStatus, string> _artifactStatusToString = new Dictionary
            <ArtifactStatus, string>
        {
            {ArtifactStatus.OK, "Artifact has been successfully retrieved."},
            {ArtifactStatus.UNRECOGNIZED_URL, "The tracker does not support the specified URL."},
            {ArtifactStatus.NO_CONNECTION, "No connection is present to retrieve the given URL."},
            {ArtifactStatus.NO_ARTIFACT, "Artifact with the specified URL was not found."},
            {ArtifactStatus.WAIT_CONNECTION_SETUP, "Connection setup in progress ..."},
            {ArtifactStatus.WAIT_DOWNLOADING, "Downloading issue ..."},
            {ArtifactStatus.PLACEHOLDER, "Loading issue from the tracker ... "}
        };
    }

    public class ArtifactsUpdatedEventArgs : EventArgs
    {
        private IArtifactInfo[] _artifactRequestResults;

        public ArtifactsUpdatedEventArgs([NotNull] IArtifactInfo[] artifactRequestResults)
        {
            ArtifactRequestResults = artifactRequestResults;
        }

        [NotNull]
        public IArtifactInfo[] ArtifactRequestResults
        {
            get { return _artifactRequestResults; }
            // The private setter fixes the reference after construction, but the caller's array is
            // stored as is, so its elements stay shared with whoever built the event.
            private set { _artifactRequestResults = value; }
        }
    }
}

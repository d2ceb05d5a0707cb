/*
 * Pairs a fetch status with optional artifact info, which may be null; both are public fields that
 * any holder can reassign.
 */
namespace Tracklink.Tracker
{
    using JetBrains.Annotations;

    public class ArtifactRequestResult
    {
        public ArtifactRequestResult( [NotNull] ArtifactStatus status, [CanBeNull] IArtifactInfo artifactInfo )
        {
            Status = status;
            ArtifactInfo = artifactInfo;
        }

        [NotNull]
        public ArtifactStatus Status;
        [CanBeNull]
        public IArtifactInfo ArtifactInfo;
    }
}

// Stand-in for the RCI command library (RCICompiler.Contracts): the field groups of the version
// answer.
namespace RCICompiler.Contracts.Structure
{
    public class VersionReleaseSubreleaseType
    {
        public byte Version { get; set; }

        public byte Release { get; set; }

        public byte Subrelease { get; set; }
    }

    public class ProgramNameType
    {
        public string ProgramName { get; set; } = string.Empty;
    }

    public class BuildDateType
    {
        public string BuildTimeStamp { get; set; } = string.Empty;
    }

    public class VersionType
    {
        public VersionReleaseSubreleaseType VersionReleaseSubrelease { get; } = new VersionReleaseSubreleaseType();

        public ProgramNameType ProgramName { get; } = new ProgramNameType();

        public BuildDateType BuildDate { get; } = new BuildDateType();
    }
}

// Stand-in for the Pipeline Pilot client library com.scitegic.proxy (its code and the Pipeline
// Pilot server are not available). It answers as a server that can't be reached: every
// connection (constructor) fails with the WebException a refused connection gives, so the
// callers take their own failed-connection paths. The endpoint URL stays the callers' setting.
// Only the members the editor calls are here; none of the instance members can be reached.
using System.Collections;
using System.Net;

namespace com.scitegic.proxy
{
    public class PipelinePilotSession
    {
        public enum CredentialType { Windows }
    }

    public class PipelinePilotServer
    {
        internal static WebException Unreachable() =>
            new WebException("Unable to connect to the remote server", WebExceptionStatus.ConnectFailure);

        public PipelinePilotServer(string endpoint, string clientType, PipelinePilotSession.CredentialType credentials) => throw Unreachable();
        public PipelinePilotServer(string endpoint, string userName, string password, string clientType) => throw Unreachable();
        public PipelinePilotServer(string endpoint, string sessionId) => throw Unreachable();

        public ComponentDatabase ComponentDatabase => throw Unreachable();
        public Job CreateJob(string protocolName) => throw Unreachable();
    }

    public class ComponentDatabase
    {
        public XmldbItem GetXmldbContentsRecursive(string folder) => throw PipelinePilotServer.Unreachable();
        public ComponentInfo GetComponentInfoWithGroups(string protocolName) => throw PipelinePilotServer.Unreachable();
    }

    public class ComponentInfo
    {
        public string Description { get; set; }
        public ParameterInfo[] Parameters { get; set; }
    }

    public class ParameterInfo
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Help { get; set; }
        public string[] Value { get; set; }
        public string[] LegalValues { get; set; }
        public bool MultipleSelect { get; set; }
        public bool Implementation { get; set; }
    }

    public class XmldbItem
    {
        public string Name { get; set; }
        public bool IsFolder { get; set; }
        public XmldbItem[] Children { get; set; }
    }

    public class JobStatus
    {
        public static readonly JobStatus Finished = new JobStatus("Finished", true);
        readonly string name;
        JobStatus(string name, bool exitStatus) { this.name = name; ExitStatus = exitStatus; }
        public bool ExitStatus { get; }
        public override string ToString() => name;
    }

    public class JobResult
    {
        public IDictionary GlobalResultsMap { get; set; }
        public string[] ResultFiles { get; set; }
    }

    public class Job
    {
        public void SetInputValue(string name, string value) => throw PipelinePilotServer.Unreachable();
        public void SetInputValue(string name, string[] values) => throw PipelinePilotServer.Unreachable();
        public void Validate() => throw PipelinePilotServer.Unreachable();
        public void run() => throw PipelinePilotServer.Unreachable();
        public JobResult RunBlocking() => throw PipelinePilotServer.Unreachable();
        public JobResult RunAndPoll2(int pollMilliseconds) => throw PipelinePilotServer.Unreachable();
        public JobStatus GetStatus() => throw PipelinePilotServer.Unreachable();
        public JobResult JobResults => throw PipelinePilotServer.Unreachable();
        public string[] ErrorMessages => throw PipelinePilotServer.Unreachable();
        public string GetJobId() => throw PipelinePilotServer.Unreachable();
        public void ReleaseJob() => throw PipelinePilotServer.Unreachable();
    }
}

using System;
using System.IO;
using System.Threading;
using RALROVO.AlarmServer.ApplicationModel;
using RALROVO.AlarmServer.ServerAccess;
using RALROVO.AlarmServer.Shared;
using RALROVO.AlarmServer.Shared.Configuration;
using RALROVO.AlarmServer.Shared.Data;
using RALROVO.ApplicationModel;
using RALROVO.Core.RemoteAccess;
using Xunit;

namespace RALROVO.Tests.AlarmServerDataModel
{
    /// <summary>
    /// The stand-in servers of these tests: their folder (the RALROVO_SERVERS_FOLDER setting) is a temporary
    /// folder of this test run, and each test talks to servers at addresses of its own.
    /// </summary>
    internal static class AlarmServers
    {
        /// <summary>
        /// The test classes that make alarm points run one after another: every alarm point shares one cache of
        /// alarm states (AlarmState.GetWrapper), which its threads fill without a lock.
        /// </summary>
        public const string AlarmPointsCollection = "Alarm points";

        private static readonly string s_Folder;

        /// <summary>
        /// Sets the folder before any server is used, and removes it when the test run ends.
        /// </summary>
        static AlarmServers()
        {
            s_Folder = Path.Combine(Path.GetTempPath(), "RALROVO.Tests.Servers." + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable(StandInServers.FolderSetting, s_Folder);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                try
                {
                    Directory.Delete(s_Folder, true);
                }
                catch (IOException)
                {
                }
            };
        }

        /// <summary>
        /// The address of a server that no other test uses.
        /// </summary>
        public static string NewAddress(string serverName)
        {
            return string.Format("net.tcp://localhost:8510/{0}/{1}", serverName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The folder in which the stand-in keeps the server at the address.
        /// </summary>
        public static string GetServerFolder(string address)
        {
            string folder = StandInServers.GetServerFolder(new Uri(address));
            Assert.StartsWith(s_Folder, folder);
            return folder;
        }

        /// <summary>
        /// A client of the alarm server at the address, made as the programs make it.
        /// </summary>
        public static AlarmServerClient Connect(string address)
        {
            return new AlarmServerClient("AlarmServerAccess", new Uri(address), true);
        }

        /// <summary>
        /// Uploads a configuration through the Editor's upload worker.
        /// </summary>
        public static void Upload(string address, ServerConfiguration configuration)
        {
            IWorkItem upload = new AlarmServerConfigurationUploadWorker(Connect(address), configuration);
            RunToEnd(upload);
            Assert.Equal(WorkItemStatus.Finished, upload.WorkStatus);
        }

        /// <summary>
        /// Starts a work item as the progress dialog does and waits for its end: its final status, and the state
        /// description that its AfterCancelOrFinish sets just after.
        /// </summary>
        public static void RunToEnd(IWorkItem workItem)
        {
            string working = workItem.WorkItemStateDescription;
            workItem.Start();
            WaitUntil(() => (workItem.WorkStatus == WorkItemStatus.Finished || workItem.WorkStatus == WorkItemStatus.FinishedWithError)
                && workItem.WorkItemStateDescription != working);
        }

        public static void WaitUntil(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(30)), "timed out");
        }

        /// <summary>
        /// A record of a state reported at a time, as a device or the Editor's test-set sends it.
        /// </summary>
        public static AlarmRecord Record(string id, State state, DateTime clientChangeTime)
        {
            return new AlarmRecord(id, clientChangeTime, DateTime.MinValue, state, AlarmCommand.None, RecordFlags.None, 0.0, RecordKind.From_device,
                string.Empty, string.Empty, string.Empty, string.Empty, Guid.Empty, string.Empty, string.Empty, string.Empty);
        }
    }
}

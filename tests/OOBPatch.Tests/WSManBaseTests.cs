/*
 * Exercises WSManBase call by call against the one controller started for the collection:
 * sessions, inventory, staging, and creating, scheduling, querying and deleting lifecycle jobs,
 * plus reply parsing. The controller keeps its job table and counter across tests, so the tests
 * check ID prefixes such as JID_ and RID_ instead of exact numbers. Errors surface through the
 * static log behind GetLogString.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Torritix.OpenManage.Essentials.OOBPatch;
using Xunit;

namespace OOBPatch.Tests
{
    [Collection("controller")]
    public class WSManBaseTests
    {
        private const string PackageUri = "http://console:1278/install_packages/Packages/BIOS_X.EXE";
        private readonly StandIn standIn;

        public WSManBaseTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void Connect_OpensSessionToController()
        {
            WSManBase wsman = standIn.Connect();

            Assert.Equal("", wsman.IntializeState);
            Assert.NotNull(wsman.EnumerateInstalledSoftware());
            Assert.Equal("", WSManBase.GetLogString());
        }

        [Fact]
        public void Connect_WrongPasswordFailsNextCallWithReason()
        {
            // The controller answers a wrong password with HTTP 401 and no SOAP body, so the
            // session's error text carries the status code; that text is expected in the log, with
            // empty or null results from the following calls.
            WSManBase wsman = new WSManBase(StandIn.Address, StandIn.User, "wrong");

            Assert.Null(wsman.EnumerateInstalledSoftware());
            Assert.Contains("401", WSManBase.GetLogString());
            Assert.Equal("", wsman.RebootJobString());
            Assert.Equal("", wsman.getSystemID());
        }

        [Fact]
        public void Inventory_ListsAndFindsComponents()
        {
            WSManBase wsman = standIn.Connect();

            List<InstalledSoftware> installed = wsman.EnumerateInstalledSoftware();
            // The count and the rollback entry's version come from the controller's inventory
            // data, which holds both an installed and a previous BIOS image.
            Assert.Equal(4, installed.Count);
            Assert.Contains(installed, s => s.InstanceID == StandIn.BiosRollback && s.VersionString == "2.3.1");

            // Spaces around the ID are expected to be trimmed: the match gives 1, and
            // InstanceString keeps the bare ID.
            Assert.Equal(1, wsman.CheckPackOnDevice(" " + StandIn.Bios + " "));
            Assert.Equal(StandIn.Bios, wsman.InstanceString);

            wsman.EnumerateChecker();
            Assert.Equal("", WSManBase.GetLogString());
        }

        [Fact]
        public void Inventory_ComponentNotOnDevice()
        {
            WSManBase wsman = standIn.Connect();

            Assert.Equal(0, wsman.CheckPackOnDevice("DCIM:INSTALLED#RAID.Integrated.1-1"));
            Assert.Equal("", wsman.InstanceString);
            Assert.Null(wsman.InstallFromUri(PackageUri, "DCIM:INSTALLED#RAID.Integrated.1-1"));
        }

        [Fact]
        public void Stage_InstallsFromConsoleShareAndKeepsJob()
        {
            WSManBase wsman = standIn.Connect();
            WSManBase.AddressFound = false;
            wsman.InstanceString = "DCIM:INSTALLED#RAID.Integrated.1-1";
            // With InstanceString naming a component the controller lacks, staging returns an
            // empty job ID and adds nothing to MainJobs, yet the package URL is still written to
            // the log.
            Assert.Equal("", wsman.PrepareCallInstallFromUri(StandIn.Address, "RAID_X.EXE"));
            Assert.StartsWith("http://", WSManBase.GetLogString());
            Assert.Empty(wsman.MainJobs);

            wsman.CheckPackOnDevice(StandIn.Bios);

            string jobId = wsman.PrepareCallInstallFromUri(StandIn.Address, "BIOS_X.EXE");

            Assert.StartsWith("JID_", jobId);
            Assert.Equal(new[] { jobId }, wsman.MainJobs);
            Assert.EndsWith(":1278/install_packages/Packages/BIOS_X.EXE", WSManBase.GetLogString());
            Assert.StartsWith("http://", WSManBase.GetLogString());
            LCJob job = wsman.QueryFWJob(jobId);
            Assert.Equal("Downloaded", job.JobStatus);
            // The controller copies the URI it received into the job's message ("Package URI is
            // ready for ..."), so this ties the URL in the log to the one the device got.
            Assert.Contains(WSManBase.GetLogString(), job.Message);
        }

        [Fact]
        public void RebootJob_IsCreatedPending()
        {
            WSManBase wsman = standIn.Connect();

            LCJob reboot = wsman.CreateRebootJob();
            string rebootId = wsman.RebootJobString();

            Assert.StartsWith("RID_", reboot.InstanceID);
            Assert.Equal("Reboot Pending", reboot.JobStatus);
            Assert.StartsWith("RID_", rebootId);
            // Each call creates a new reboot job with the controller's next counter value, so the
            // two IDs differ.
            Assert.NotEqual(reboot.InstanceID, rebootId);
        }

        [Fact]
        public void Schedule_WithoutRebootJobLeavesJobsScheduled()
        {
            WSManBase wsman = standIn.Connect();
            string first = wsman.InstallFromUri(PackageUri, StandIn.Bios).InstanceID;
            string second = wsman.InstallFromUri(PackageUri, StandIn.Bios).InstanceID;
            wsman.UpdateMain(second);

            // Without a reboot job in the queue, the controller sets each listed job to Scheduled,
            // which GetPackageStatus reports in lower case; StageAll is expected to schedule
            // second, the job given to UpdateMain.
            Assert.True(wsman.ScheduleJobs(first));
            Assert.True(wsman.StageAll());

            Assert.Equal("scheduled", wsman.GetPackageStatus(first));
            Assert.Equal("scheduled", wsman.GetPackageStatus(second));
        }

        [Fact]
        public void Schedule_WithRebootJobRunsJobs()
        {
            WSManBase wsman = standIn.Connect();
            string[] jobs = Enumerable.Range(0, 4).Select(i => wsman.InstallFromUri(PackageUri, StandIn.Bios).InstanceID).ToArray();
            wsman.UpdateMain(jobs[2]);

            Assert.True(wsman.ScheduleJobs(jobs[0], wsman.RebootJobString()));
            Assert.True(wsman.ScheduleJobsList(new List<string> { jobs[1] }, wsman.RebootJobString()));
            Assert.True(wsman.ScheduleAll(wsman.RebootJobString()));

            // The first two jobs are queued explicitly and the third through ScheduleAll after
            // UpdateMain; the fourth is never queued and stays downloaded. Each queue includes a
            // reboot job, so the controller completes its jobs at once.
            Assert.Equal(new[] { "completed", "completed", "completed", "downloaded" }, jobs.Select(wsman.GetPackageStatus));
        }

        [Fact]
        public void JobStatus_FollowsJobFromDownloadToReboot()
        {
            WSManBase wsman = standIn.Connect();
            string jobId = wsman.InstallFromUri(PackageUri, StandIn.Bios).InstanceID;
            wsman.UpdateMain(jobId);
            string rebootId = wsman.RebootJobString();

            Assert.Equal(1, wsman.DownloadedJobStatus(jobId));
            Assert.Equal(1, wsman.DownLoadState());
            Assert.Equal(0, wsman.InstallStatus());
            Assert.Equal(0, wsman.CheckRebootStatus(rebootId));

            // Queuing the job with the reboot job makes the controller mark both as done and set
            // 100 percent, which moves each status check from its waiting value to its finished
            // one.
            Assert.True(wsman.ScheduleJobs(jobId, rebootId));

            Assert.Equal("100", wsman.QueryFWJob(jobId).PercentComplete);
            Assert.Equal(2, wsman.DownloadedJobStatus(jobId));
            Assert.Equal(1, wsman.InstallStatus(jobId));
            Assert.Equal(1, wsman.InstallStatus());
            Assert.Equal(1, wsman.CheckRebootStatus(rebootId));

            // Here the prefix wsman is bound to the DCIM_LifecycleJob namespace, not to
            // WS-Management, and Message holds a nested Description; both LCJob and
            // Firmware.Management.LifecycleJob are expected to read that inner text as Message.
            string described = "<wsman:DCIM_LifecycleJob xmlns:wsman=\"http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob\">" +
                "<wsman:InstanceID>JID_6</wsman:InstanceID><wsman:JobStatus>JOB_STATUS_PENDING</wsman:JobStatus><wsman:JobUntilTime />" +
                "<wsman:Message>\n  <wsman:Description>Reboot required.</wsman:Description>\n</wsman:Message><wsman:MessageID>SYS063</wsman:MessageID></wsman:DCIM_LifecycleJob>";
            Assert.Equal("Reboot required.", WSManBase.Deserialze<LCJob>(new StringReader(described)).Message);
            Firmware.Management.LifecycleJob job = (Firmware.Management.LifecycleJob)new XmlSerializer(typeof(Firmware.Management.LifecycleJob)).Deserialize(new StringReader(described));
            Assert.Equal("Reboot required.", job.Message);
            Assert.Equal("SYS063", job.MessageID);
        }

        [Fact]
        public void UnknownJobId_FailsEveryJobCall()
        {
            WSManBase wsman = standIn.Connect();

            // A Get for an unknown InstanceID is answered with a SOAP fault whose text reaches the
            // log; queue setup and delete of an unknown job come back with ReturnValue 2 instead,
            // and every call is expected to report failure.
            Assert.Null(wsman.QueryFWJob("JID_404"));
            Assert.Contains("No DCIM_LifecycleJob instance", WSManBase.GetLogString());
            Assert.Equal("", wsman.GetPackageStatus("JID_404"));
            Assert.Equal(0, wsman.DownloadedJobStatus("JID_404"));
            Assert.Equal(0, wsman.CheckRebootStatus("JID_404"));
            Assert.False(wsman.ScheduleJobs("JID_404"));
            Assert.False(wsman.DeleteFWUpdateJob("JID_404"));
        }

        [Fact]
        public void RollBack_InstallsPreviousImage()
        {
            WSManBase wsman = standIn.Connect();

            // The rollback request carries no URI, so the controller names the job "Rollback: "
            // plus the component's ElementName; a previous image absent from inventory is refused
            // and gives null.
            LCJob job = wsman.RollBack(StandIn.BiosRollback);

            Assert.StartsWith("JID_", job.InstanceID);
            Assert.Equal("Rollback: BIOS", job.Name);
            Assert.Null(wsman.RollBack("DCIM:PREVIOUS#RAID.Integrated.1-1"));
        }

        [Fact]
        public void Delete_RemovesJobs()
        {
            WSManBase wsman = standIn.Connect();
            string single = wsman.InstallFromUri(PackageUri, StandIn.Bios).InstanceID;
            string kept = wsman.InstallFromUri(PackageUri, StandIn.Bios).InstanceID;
            wsman.UpdateMain(kept);
            string rebootId = wsman.RebootJobString();

            Assert.True(wsman.DeleteFWUpdateJob(single));
            Assert.Null(wsman.QueryFWJob(single));
            Assert.True(wsman.DeleteAllItems(rebootId));
            Assert.Null(wsman.QueryFWJob(kept));
            Assert.Null(wsman.QueryFWJob(rebootId));

            // A new reboot job is created first; the assertions expect AllJobs to empty the queue,
            // leaving nothing to list or delete.
            wsman.RebootJobString();
            Assert.True(wsman.AllJobs());
            Assert.Equal("", wsman.ListAllPendingJobs());
            Assert.False(wsman.AllDeleteFWUpdateJob());
        }

        [Fact]
        public void ListAllPendingJobs_DescribesEachJob()
        {
            WSManBase wsman = standIn.Connect();
            string rebootId = wsman.RebootJobString();

            string listing = wsman.ListAllPendingJobs();

            // Each job is written as "Name = value" entries separated by CRLF and a tab, in the
            // order of the job's elements, which puts InstanceID first and JobStartTime next.
            Assert.Contains("InstanceID = " + rebootId + "\r\n\t JobStartTime = ", listing);
            Assert.Contains("JobStatus = Reboot Pending", listing);
        }

        [Fact]
        public void GetSystemID_ReadsSystemView()
        {
            Assert.Equal("1234", standIn.Connect().getSystemID());
        }

        [Fact]
        public void IsXmlStatusSuccessful_AcceptsJobStartedAndRefusesReturnValue2()
        {
            WSManBase wsman = new WSManBase();
            System.Xml.XmlDocument reply = new System.Xml.XmlDocument();
            string statusCode;

            // ReturnValue 4096 is accepted and 2 is refused, each code handed back through
            // statusCode; no connection is needed, so the parameterless constructor is used.
            reply.LoadXml("<n1:SetupJobQueue_OUTPUT xmlns:n1=\"urn:js\"><n1:ReturnValue>4096</n1:ReturnValue></n1:SetupJobQueue_OUTPUT>");
            Assert.True(wsman.IsXmlStatusSuccessful(reply, out statusCode));
            Assert.Equal("4096", statusCode);

            reply.LoadXml("<n1:SetupJobQueue_OUTPUT xmlns:n1=\"urn:js\"><n1:Message>No such job</n1:Message><n1:MessageID>X1</n1:MessageID><n1:ReturnValue>2</n1:ReturnValue></n1:SetupJobQueue_OUTPUT>");
            Assert.False(wsman.IsXmlStatusSuccessful(reply, out statusCode));
            Assert.Equal("2", statusCode);
        }

        [Fact]
        public void FormatInputParameters_InvalidXmlGivesInValid()
        {
            WSManBase wsman = new WSManBase();
            Dictionary<string, string> parameters = new Dictionary<string, string> { { "RebootJobType", "<1" } };
            // The static log is cleared first, so the non-empty check sees only what this call
            // wrote; "<1" does not form well-formed XML when placed as it stands, so the method
            // returns "InValid".
            WSManBase.LogString = "";

            Assert.Equal("InValid", wsman.FormatInputParameters("CreateRebootJob", "urn:svc", parameters));
            Assert.NotEqual("", WSManBase.GetLogString());
        }
    }
}

/*
 * Runs one out-of-band package deployment against a target through WSManBase and publishes its
 * progress in a shared GeneralStatus. DeployPackage goes through a fixed order: check the
 * component, stage the package, create the reboot job, schedule both jobs, then wait for the
 * install and then the reboot. Each failed step returns through Fail. GetStatus lets another
 * thread follow the run.
 */
using System;
using System.Xml.Serialization;

namespace Torritix.OpenManage.Essentials.OOBPatch
{
    public class ExecutionObjects
    {
        /// <summary>
        /// Every write to GenStatus in this class happens under this lock, and the two fields are
        /// always set together.
        /// </summary>
        public Object InstanceLOCK = new Object();
        public GeneralStatus GenStatus = new GeneralStatus();

        /// <summary>
        /// Empty until DeployPackage gets an ID back, and never reset at the start of a run, so
        /// these hold the last returned IDs.
        /// </summary>
        public String RebootJobID = "";
        public String InstallJobID = "";

        /// <summary>
        /// Stages the package on the target from the console's share, creates a reboot job,
        /// schedules both and waits for them; GenStatus moves forward with each step.
        /// </summary>
        public bool DeployPackage(String Target, String UserName, String Password, String PackageName, String PackageComponentID)
        {
            bool bRet = false;
            lock (InstanceLOCK)
            {
                GenStatus.StateText = "Starting";
                GenStatus.PercentComplete = 1;
            }
            WSManBase WSMan = new WSManBase(Target, UserName, Password);
            // A result of 0 means the component is absent; any other value lets the deployment
            // continue.
            if (WSMan.CheckPackOnDevice(PackageComponentID) == 0)
            {
                return Fail("Component " + PackageComponentID + " is not on the device");
            }
            SetStatus("Staging " + PackageName, 10);
            InstallJobID = WSMan.PrepareCallInstallFromUri(Target, PackageName);
            if (InstallJobID == "")
            {
                return Fail("Unable to stage " + PackageName);
            }
            SetStatus("Creating the reboot job", 40);
            RebootJobID = WSMan.RebootJobString();
            if (RebootJobID == "")
            {
                return Fail("Unable to create the reboot job");
            }
            SetStatus("Scheduling " + InstallJobID + " and " + RebootJobID, 50);
            if (!WSMan.ScheduleJobs(InstallJobID, RebootJobID))
            {
                return Fail("Unable to schedule " + InstallJobID + " and " + RebootJobID);
            }
            SetStatus("Installing", 60);
            // The install counts as done when InstallStatus returns 1; the job ID lets WaitFor
            // stop early on a failed job.
            if (!WaitFor(() => WSMan.InstallStatus() == 1, WSMan, InstallJobID))
            {
                return Fail("Job " + InstallJobID + " did not complete");
            }
            SetStatus("Rebooting", 80);
            if (!WaitFor(() => WSMan.CheckRebootStatus(RebootJobID) == 1, WSMan, RebootJobID))
            {
                return Fail("Job " + RebootJobID + " did not complete");
            }
            SetStatus("Completed", 100);
            bRet = true;
            return bRet;
        }

        /// <summary>
        /// Polls until Done, at most 50 times a minute apart; a failed job ends it at once.
        /// </summary>
        private bool WaitFor(Func<bool> Done, WSManBase WSMan, String JobID)
        {
            // In the worst case the loop sleeps after each of the 50 misses, so a stuck job holds
            // the caller about 50 minutes.
            for (int poll = 0; poll < 50; poll++)
            {
                if (Done())
                {
                    return true;
                }
                if (WSMan.DownloadedJobStatus(JobID) == 3)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(60000);
            }
            return false;
        }

        private bool Fail(String Reason)
        {
            // The percentage stays where the failed step left it, e.g. 40 when the reboot job
            // cannot be made; Trim drops the trailing space when the log string is empty.
            SetStatus((Reason + ". " + WSManBase.GetLogString()).Trim(), GenStatus.PercentComplete);
            return false;
        }

        private void SetStatus(String StateText, int PercentComplete)
        {
            lock (InstanceLOCK)
            {
                GenStatus.StateText = StateText;
                GenStatus.PercentComplete = PercentComplete;
            }
        }


        public GeneralStatus GetStatus()
        {
            return GenStatus;
        }
    }
}

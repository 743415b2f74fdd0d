using System;
using System.Xml.Serialization;

namespace Torritix.OpenManage.Essentials.OOBPatch
{
    public class ExecutionObjects
    {
        /// <summary>
        /// Public, so code that locks on it must use this same instance to share state safely.
        /// </summary>
        public Object InstanceLOCK = new Object();
        public GeneralStatus GenStatus = new GeneralStatus();

        public String RebootJobID = "";
        public String InstallJobID = "";

        /// <summary>
        /// Only sets the status to "Starting" at 1 percent and returns false; the target,
        /// credentials and package arguments are not read.
        /// </summary>
        public bool DeployPackage(String Target, String UserName, String Password, String PackageName, String PackageComponentID)
        {
            bool bRet = false;
            GenStatus.StateText = "Starting";
            GenStatus.PercentComplete = 1;
            
            return bRet;
        }


        /// <summary>
        /// Returns the shared GenStatus instance, not a copy, so callers see later changes to it.
        /// </summary>
        public GeneralStatus GetStatus()
        {
            return GenStatus;
        }
    }
}

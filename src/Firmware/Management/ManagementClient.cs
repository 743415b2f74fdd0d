/*
 * Holds an endpoint, credentials and one shared OperationResult; Login writes catalog message 1
 * and code 1 into that result and returns false.
 */
using System;
using WSModule;
namespace Firmware.Management
{
    public class ManagementClient
    {
        #region Local Variables
        public Object SyncRoot = new Object();
        public OperationResult State = new OperationResult();

        public string Endpoint = "";
        public string Credentials = "";

        #endregion

        #region Actions

        #region OOBSyncFirmware

        public bool Login(string endpoint, string userName, string password, string port, string options)
        {
            bool result = false;
            State.Message = MessageCatalog.GetMessage(1);
            State.Code = 1;


            return result;
        }
        #endregion
        #endregion


        /// <summary>
        /// Returns the State object itself, so a holder sees later writes Login makes to it.
        /// </summary>
        public OperationResult GetState()
        {
            return State;
        }
    }
}

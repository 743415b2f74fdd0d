/*
 * Deserialization target for a CreateRebootJob output message; it holds only the reboot job
 * identifier.
 */
using System;
using System.Xml.Serialization;


namespace Torritix.OpenManage.Essentials.OOBPatch
{
    [XmlRoot("CreateRebootJob_OUTPUT", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareInstallationService")]
    public class JobData
    {
        public String RebootJobID
        {
            get;
            set;
        }
    }
}

using System;
using System.Xml.Serialization;


namespace Firmware.Management
{
    /// ---
    /// This entire block is for parsing the below Response Body.
    /// ---
    /*
    Response Body :
    <?xml version="1.0" encoding="UTF-8"?>
 
    <s:Envelope xmlns:s="http://www.w3.org/2003/05/soap-envelope"  xmlns:wsa="http://schemas.xmlsoap.org/ws/2004/08/addressing" 
                xmlns:wsman="http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd">
         <s:Header>
             <wsa:To>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:To>
             <wsa:Action>http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/
                DCIM_SoftwareInstallationService/CreateRebootJobResponse</wsa:Action>
         </s:Header>

         <s:Body>
             <wsman:CreateRebootJob_OUTPUT xmlns:xsi=
               "http://www.w3.org/2001/XMLSchema-instance" 
               xmlns:cim=
               "http://schemas.dmtf.org/wbem/wscim/1/common" xmlns:xsd=
               "http://www.w3.org/2001/XMLSchema" xmlns:wsman=
               "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareInstallationService">
                 <wsman:RebootJobID>JID_611765026552</wsman:RebootJobID>
                 <wsman:Message></wsman:Message>
                 <wsman:MessageID>SYS063</wsman:MessageID>
                 <wsman:RebootRequired>Yes</wsman:RebootRequired>
                 <wsman:ReturnValue>4096</wsman:ReturnValue>
             </wsman:CreateRebootJob_OUTPUT>
         </s:Body>
     </s:Envelope>
     */
    [XmlRoot("CreateRebootJob_OUTPUT", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareInstallationService")]
    public class CreateRebootJobOutput
    {
        #region Schema Tags
        /// <summary>
        /// Only RebootJobID is mapped. XmlSerializer skips the Message, MessageID, RebootRequired
        /// and ReturnValue elements, so their values are lost.
        /// </summary>
        private string rebootJobId;

        /// <summary>
        /// XmlSerializer binds this to the element named exactly RebootJobID in the root namespace.
        /// Renaming the property breaks the binding unless an XmlElement attribute is added. If the
        /// element is absent, the value stays null.
        /// </summary>
        public string RebootJobID
        {
            get
            {
                return rebootJobId;
            }
            set
            {
                rebootJobId = value;
            }
        }

        #endregion
    }
}

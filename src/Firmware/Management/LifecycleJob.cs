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
         <s:Envelope xmlns:s="http://www.w3.org/2003/05/soap-envelope" xmlns:wsa="http://schemas.xmlsoap.org/ws/2004/08/addressing" xmlns:wsman="http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd">
             <s:Header>
                 <wsa:To>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:To>
                 <wsa:Action>http://schemas.xmlsoap.org/ws/2004/09/transfer/CreateResponse</wsa:Action>
             </s:Header>
             <s:Body>
                 <wsman:DCIM_LifecycleJob xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:cim="http://schemas.dmtf.org/wbem/wscim/1/common" xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:wsman="http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob">
                     <wsman:InstanceID>JID_611765026552</wsman:InstanceID>
                     <wsman:JobStartTime>8</wsman:JobStartTime>
                     <wsman:JobStatus>JOB_STATUS_PENDING</wsman:JobStatus>
                     <wsman:JobUntilTime />
                     <wsman:Message>
                         <wsman:Description>The SYS063 message is sent when an Option ROM configuration change was detected.  System reboot is required to process Flex Addressing or Option ROM updates.</wsman:Description>
                     </wsman:Message>
                     <wsman:Name>PREP:PENDING:PENDING</wsman:Name>
                     <wsman:PercentComplete>0</wsman:PercentComplete>
                     <wsman:MessageID>SYS063</wsman:MessageID>
                 </wsman:DCIM_LifecycleJob>
             </s:Body>
         </s:Envelope>
     */
    [XmlRoot("DCIM_LifecycleJob", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob")]
    public class LifecycleJob
    {
        #region Schema Tags

        /// <summary>
        /// Each property binds by its exact name to an element in the DCIM_LifecycleJob namespace.
        /// Renaming one needs an XmlElement attribute, or that value stays null.
        /// </summary>
        private string instanceId;
        public string InstanceID
        {
            get
            {
                return instanceId;
            }
            set
            {
                instanceId = value;
            }
        }

        /// <summary>
        /// Kept as text, so no parsing can fail on odd time values.
        /// </summary>
        private string jobStartTime;
        public string JobStartTime
        {
            get
            {
                return jobStartTime;
            }
            set
            {
                jobStartTime = value;
            }
        }

        /// <summary>
        /// Holds the raw status token, for example JOB_STATUS_PENDING. Callers compare strings, so
        /// the exact spelling matters.
        /// </summary>
        private string jobStatus;
        public string JobStatus
        {
            get
            {
                return jobStatus;
            }
            set
            {
                jobStatus = value;
            }
        }

        /// <summary>
        /// An empty element such as &lt;JobUntilTime /&gt; yields an empty string, not null. A
        /// missing element yields null.
        /// </summary>
        private string jobUntilTime;
        public string JobUntilTime
        {
            get
            {
                return jobUntilTime;
            }
            set
            {
                jobUntilTime = value;
            }
        }

        /// <summary>
        /// In the response, Message may wrap a child Description element, so MessageElement reads
        /// the element and keeps its text here.
        /// </summary>
        private string message;
        [XmlIgnore]
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
            }
        }

        [XmlAnyElement("Message", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob")]
        public System.Xml.XmlElement MessageElement
        {
            get
            {
                System.Xml.XmlElement element = new System.Xml.XmlDocument().CreateElement("Message", "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob");
                element.InnerText = message;
                return element;
            }
            set
            {
                message = value.InnerText;
            }
        }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Kept as text, for example "0". Callers must parse it to get a number and should handle
        /// non-numeric input.
        /// </summary>
        private string percentComplete;
        public string PercentComplete
        {
            get
            {
                return percentComplete;
            }
            set
            {
                percentComplete = value;
            }
        }

        private string messageId;
        public string MessageID
        {
            get
            {
                return messageId;
            }
            set
            {
                messageId = value;
            }
        }

        #endregion
    }
}

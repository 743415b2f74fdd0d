/*
 * Maps one DCIM_LifecycleJob instance from a device into string properties for XmlSerializer.
 * Status and percentage arrive as text, so callers must parse them. The Message element may carry
 * nested markup, so it is not bound directly; MessageElement takes it as a raw XmlElement and
 * keeps only its text in Message.
 */
using System;
using System.Xml.Serialization;

namespace Torritix.OpenManage.Essentials.OOBPatch
{
    [XmlRoot("DCIM_LifecycleJob", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob")]
    public class LCJob
    {
        public String InstanceID
        {
            get;
            set;
        }
        public String JobStartTime
        {
            get;
            set;
        }
        public String JobStatus
        {
            get;
            set;
        }
        public String JobUntilTime
        {
            get;
            set;
        }
        /// <summary>
        /// Plain text, or the text of a child Description element: MessageElement reads it.
        /// </summary>
        [XmlIgnore]
        public String Message
        {
            get;
            set;
        }
        /// <summary>
        /// InnerText joins the text of all descendants, so a nested Description yields its text. If
        /// no Message element arrives, the setter is not called and Message stays null. Each read
        /// builds a new element from Message alone.
        /// </summary>
        [XmlAnyElement("Message", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob")]
        public System.Xml.XmlElement MessageElement
        {
            get
            {
                System.Xml.XmlElement element = new System.Xml.XmlDocument().CreateElement("Message", "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob");
                element.InnerText = Message;
                return element;
            }
            set
            {
                Message = value.InnerText;
            }
        }
        public String Name
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as text, so a percentage must be parsed before any arithmetic.
        /// </summary>
        public String PercentComplete
        {
            get;
            set;
        }
        public String MessageID
        {
            get;
            set;
        }
    }
}

/*
 * Maps one DCIM_SoftwareIdentity instance read from a device into plain string properties, so
 * XmlSerializer can turn the device's XML into objects. Versions, dates and IDs all stay as text,
 * so any comparison or ordering must parse them first.
 */
using System;
using System.Xml.Serialization;

namespace Torritix.OpenManage.Essentials.OOBPatch
{
/// <summary>
/// The root element must have this name and namespace, or XmlSerializer.Deserialize throws.
/// </summary>
[XmlRoot("DCIM_SoftwareIdentity", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareIdentity")]
    
    public class InstalledSoftware
    {
        public String BuildNumber
        {
            get;
            set;
        }
        /// <summary>
        /// The device's element name differs from the property name here; every other property uses
        /// its own name as the element name.
        /// </summary>
        [XmlElement("ComponentClassification")]
        public String Classifications
        {
            get;
            set;
        }
        /// <summary>
        /// An element missing from the response leaves its property null, not empty.
        /// </summary>
        public String ComponentID
        {
            get;
            set;
        }
        public String ComponentType
        {
            get;
            set;
        }
        public String ElementName
        {
            get;
            set;
        }
        public String IdentityInfoType
        {
            get;
            set;
        }
        public String IdentityInfoValue
        {
            get;
            set;
        }
        public String InstallationDate
        {
            get;
            set;
        }
        public String InstanceID
        {
            get;
            set;
        }
        public String MajorVersion
        {
            get;
            set;
        }

        public String MinorVersion
        {
            get;
            set;
        }
        public String RevisionNumber
        {
            get;
            set;
        }
        public String Status
        {
            get;
            set;
        }
        public String VersionString
        {
            get;
            set;
        }
        public String VendorID
        {
            get;
            set;
        }
        public String SubDeviceID
        {
            get;
            set;
        }
        public String DeviceID
        {
            get;
            set;
        }
        public String SubVendorID
        {
            get;
            set;
        }
    }
}

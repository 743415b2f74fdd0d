/*
 * Maps one DCIM_SoftwareIdentity element from a WS-Management response onto a plain object for
 * XmlSerializer, which matches the root by the name and namespace in XmlRoot and fills each public
 * property from the child element of the same name. Each property is a backing string with a
 * pass-through getter and setter, so values keep their wire text and nothing is parsed, trimmed or
 * checked. The class holds no other state.
 */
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
         <s:Envelope xmlns:s="http://www.w3.org/2003/05/soap-envelope" 
                     xmlns:wsa="http://schemas.xmlsoap.org/ws/2004/08/addressing" 
                     xmlns:wsman="http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd">
             <s:Header>
                 <wsa:To>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:To>
                 <wsa:Action>http://schemas.xmlsoap.org/ws/2004/09/transfer/CreateResponse</wsa:Action>
             </s:Header>
             <s:Body>
                 <wsman:DCIM_SoftwareIdentity xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" 
                                          xmlns:cim="http://schemas.dmtf.org/wbem/wscim/1/common" 
                                          xmlns:xsd="http://www.w3.org/2001/XMLSchema" 
                                          xmlns:wsman="http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareIdentity">
                     <wsman:InstanceID xmlns:xsd="http://www.w3.org/2001/XMLSchema" 
                                       xmlns:wsman="http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareInstallationService">
                         HostSystem:1#DCIM:SoftwareInstallationService#OutofBandGroup#firmware
                     </wsman:InstanceID>
                     <wsman:ElementName>Firmware Update: BIOS Configuration Device.1-1</wsman:ElementName>
                     <wsman:Status>Available</wsman:Status>
                     <wsman:BuildNumber>5.2</wsman:BuildNumber>
                     <wsman:ComponentClassification>Driver</wsman:ComponentClassification>
                     <wsman:ComponentType>FRMW</wsman:ComponentType>
                     <wsman:IdentityInfoType>DeviceID</wsman:IdentityInfoType>
                     <wsman:IdentityInfoValue>{0x1028:[0x621][0x1028:0x1fa7]}</wsman:IdentityInfoValue>
                     <wsman:InstallationDate>NA</wsman:InstallationDate>
                     <wsman:MajorVersion>5</wsman:MajorVersion>
                     <wsman:MinorVersion>2</wsman:MinorVersion>
                     <wsman:RevisionNumber>0</wsman:RevisionNumber>
                     <wsman:VersionString>5.2</wsman:VersionString>
                     <wsman:VendorID>0x1028</wsman:VendorID>
                     <wsman:SubDeviceID>0x1fa7</wsman:SubDeviceID>
                     <wsman:DeviceID>0x621</wsman:DeviceID>
                     <wsman:SubVendorID>0x1028</wsman:SubVendorID>
                 </wsman:DCIM_SoftwareIdentity>
             </s:Body>
         </s:Envelope>

    */


    [XmlRoot("DCIM_SoftwareIdentity", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareIdentity")]
    public class SoftwareIdentity
    {
        #region Schema Tags

        /// <summary>
        /// Every property is a plain string bound by its exact name, or by the name its XmlElement
        /// attribute gives. Elements that do not match are skipped, and the property stays null.
        /// </summary>
        private string buildNumber;
        /// <summary>
        /// Kept as raw text, 5.2 in the sample, so a build number that is not a valid number still
        /// loads without error.
        /// </summary>
        public string BuildNumber
        {
            get
            {
                return buildNumber;
            }
            set
            {
                buildNumber = value;
            }
        }


        /// <summary>
        /// Binds to the element named ComponentClassification.
        /// </summary>
        private string classifications;
        /// <summary>
        /// Only the element name is changed; the namespace still comes from the class's root
        /// namespace, so a ComponentClassification element in another namespace does not bind.
        /// </summary>
        [XmlElement("ComponentClassification")]
        public string Classifications
        {
            get
            {
                return classifications;
            }
            set
            {
                classifications = value;
            }
        }


        private string componentId;
        /// <summary>
        /// The sample response has no ComponentID element, so for such a response this stays null,
        /// and when the object is written back out no ComponentID element is emitted.
        /// </summary>
        public string ComponentID
        {
            get
            {
                return componentId;
            }
            set
            {
                componentId = value;
            }
        }

        private string componentType;
        /// <summary>
        /// Holds the code as sent, FRMW in the sample, with case and spacing unchanged because the
        /// setter stores the value as is.
        /// </summary>
        public string ComponentType
        {
            get
            {
                return componentType;
            }
            set
            {
                componentType = value;
            }
        }

        private string elementName;
        public string ElementName
        {
            get
            {
                return elementName;
            }
            set
            {
                elementName = value;
            }
        }

        private string identityInfoType;
        public string IdentityInfoType
        {
            get
            {
                return identityInfoType;
            }
            set
            {
                identityInfoType = value;
            }
        }


        private string identityInfoValue;
        /// <summary>
        /// Kept whole as one string, braces and brackets included; the class does not split it, and
        /// VendorID, DeviceID, SubVendorID and SubDeviceID are filled only from their own elements.
        /// </summary>
        public string IdentityInfoValue
        {
            get
            {
                return identityInfoValue;
            }
            set
            {
                identityInfoValue = value;
            }
        }


        private string installationDate;
        /// <summary>
        /// The sample sends NA rather than a date; because this is a string, the text NA is stored
        /// and no date parsing can fail here.
        /// </summary>
        public string InstallationDate
        {
            get
            {
                return installationDate;
            }
            set
            {
                installationDate = value;
            }
        }

        private string instanceId;
        /// <summary>
        /// Matched by local name and namespace together, so a child element whose prefix maps to a
        /// namespace other than the root's is skipped rather than bound.
        /// </summary>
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


        private string majorVersion;
        /// <summary>
        /// MajorVersion, MinorVersion and RevisionNumber stay separate strings; 5, 2 and 0 in the
        /// sample are neither combined nor compared as numbers.
        /// </summary>
        public string MajorVersion
        {
            get
            {
                return majorVersion;
            }
            set
            {
                majorVersion = value;
            }
        }

        private string minorVersion;
        public string MinorVersion
        {
            get
            {
                return minorVersion;
            }
            set
            {
                minorVersion = value;
            }
        }


        private string revisionNumber;
        /// <summary>
        /// An empty RevisionNumber element gives an empty string, while a missing one leaves null,
        /// so the two cases stay distinct.
        /// </summary>
        public string RevisionNumber
        {
            get
            {
                return revisionNumber;
            }
            set
            {
                revisionNumber = value;
            }
        }

        private string status;
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
            }
        }

        private string versionString;
        /// <summary>
        /// Filled from its own element, not built from the version parts; in the sample it and
        /// BuildNumber both read 5.2, but each is set independently.
        /// </summary>
        public string VersionString
        {
            get
            {
                return versionString;
            }
            set
            {
                versionString = value;
            }
        }

        private string vendorId;
        /// <summary>
        /// Hex identifiers keep their 0x prefix, as in 0x1028, since the value is never converted
        /// to a number.
        /// </summary>
        public string VendorID
        {
            get
            {
                return vendorId;
            }
            set
            {
                vendorId = value;
            }
        }

        private string subDeviceId;
        public string SubDeviceID
        {
            get
            {
                return subDeviceId;
            }
            set
            {
                subDeviceId = value;
            }
        }

        private string deviceId;
        public string DeviceID
        {
            get
            {
                return deviceId;
            }
            set
            {
                deviceId = value;
            }
        }

        private string subVendorId;
        /// <summary>
        /// Like VendorID, which holds the same 0x1028 text in the sample, this is a separate
        /// property; equal values are neither merged nor cross-checked.
        /// </summary>
        public string SubVendorID
        {
            get
            {
                return subVendorId;
            }
            set
            {
                subVendorId = value;
            }
        }
        #endregion
    }
}

/*
 * Maps one DCIM_SystemView instance, a device's system summary, into string properties so
 * XmlSerializer can fill it from the device's XML. Each property takes the element with the same
 * name. An element absent from the response leaves its property null, and XmlSerializer skips
 * elements with no matching property. Counts, sizes, dates and GUIDs all stay as text in whatever
 * form the device sends, so callers must parse them before comparing or computing.
 */
using System;
using System.Xml.Serialization;

namespace Torritix.OpenManage.Essentials.OOBPatch
{
    /// <summary>
    /// Deserialize throws unless the root element has this name and namespace.
    /// </summary>
    [XmlRoot("DCIM_SystemView", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SystemView")]
    public class SysView
    {
        public String AssetTag
        {
            get;
            set;
        }
        /// <summary>
        /// Release date kept as the device's raw text; no date format is enforced.
        /// </summary>
        public String BIOSReleaseDate
        {
            get;
            set;
        }
        public String BIOSVersionString
        {
            get;
            set;
        }
        public String BaseBoardChassisSlot
        {
            get;
            set;
        }
        public String BladeGeometry
        {
            get;
            set;
        }
        public String ChassisName
        {
            get;
            set;
        }
        public String ChassisServiceTag
        {
            get;
            set;
        }
        public String ChassisSystemHeight
        {
            get;
            set;
        }
        public String ExpressServiceCode
        {
            get;
            set;
        }
        public String FQDD
        {
            get;
            set;
        }
        public String HostName
        {
            get;
            set;
        }
        public String InstanceID
        {
            get;
            set;
        }
        public String LastSystemInventoryTime
        {
            get;
            set;
        }
        public String LastUpdateTime
        {
            get;
            set;
        }
        public String LifecycleControllerVersion
        {
            get;
            set;
        }
        public String Manufacturer
        {
            get;
            set;
        }
        /// <summary>
        /// Slot and socket counts are strings, so a free-socket figure such as 2 minus 1 needs both
        /// values parsed first.
        /// </summary>
        public String MaxCPUSockets
        {
            get;
            set;
        }
        public String MaxDIMMSlots
        {
            get;
            set;
        }
        public String MaxPCIeSlots
        {
            get;
            set;
        }
        public String MemoryOperationMode
        {
            get;
            set;
        }
        public String Model
        {
            get;
            set;
        }
        public String PlatformGUID
        {
            get;
            set;
        }
        public String PopulatedCPUSockets
        {
            get;
            set;
        }
        public String PopulatedDIMMSlots
        {
            get;
            set;
        }
        public String PopulatedPCIeSlots
        {
            get;
            set;
        }
        public String PowerState
        {
            get;
            set;
        }
        public String PrimaryStatus
        {
            get;
            set;
        }
        public String ServiceTag
        {
            get;
            set;
        }
        public String SysMemErrorMethodology
        {
            get;
            set;
        }
        public String SysMemFailOverState
        {
            get;
            set;
        }
        public String SysMemLocation
        {
            get;
            set;
        }
        public String SysMemPrimaryStatus
        {
            get;
            set;
        }
        /// <summary>
        /// The size arrives as text with whatever unit the device uses; nothing here converts it.
        /// </summary>
        public String SysMemTotalSize
        {
            get;
            set;
        }
        public String SystemID
        {
            get;
            set;
        }
        public String SystemRevision
        {
            get;
            set;
        }
        public String UUID
        {
            get;
            set;
        }
        /// <summary>
        /// XmlSerializer matches element names by exact case, so this lower-case name must match
        /// the device's element exactly.
        /// </summary>
        public String smbiosGUID
        {
            get;
            set;
        }
    }
}

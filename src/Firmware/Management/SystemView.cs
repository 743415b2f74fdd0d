/*
 * Maps two XML payloads onto plain objects for XmlSerializer: a system inventory record under a
 * DCIM_SystemView root and a service reply under a DCIM_LCService root. Every property is a string
 * with no logic, so values reach callers exactly as the element text, and parsing counts, dates or
 * status codes is left to them. The serializer builds each instance through the public
 * parameterless constructor, then fills each property whose element name matches and leaves the
 * rest null.
 */
using System.Xml.Serialization;

namespace Firmware.Management
{
	/// <summary>
	/// Deserialization only accepts a root whose local name and namespace both match this
	/// attribute; otherwise XmlSerializer throws InvalidOperationException. Child elements without
	/// their own attribute inherit this namespace, so every field element must sit in it too.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("DCIM_SystemView", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SystemView")]
	public class SystemView
	{
		/// <summary>
		/// Private backing fields are not serialized; only the public read/write properties below
		/// become elements, named exactly after each property.
		/// </summary>
		private string assetTagField;
		private string biosReleaseDateField;
		private string biosVersionStringField;
		private string baseBoardChassisSlotField;
		private string bladeGeometryField;
		private string chassisNameField;
		private string chassisServiceTagField;
		private string chassisSystemHeightField;
		private string expressServiceCodeField;
		private string fqddField;
		private string hostNameField;
		private string instanceIDField;
		private string lastSystemInventoryTimeField;
		private string lastUpdateTimeField;
		private string lifecycleControllerVersionField;
		private string manufacturerField;
		private string maxCPUSocketsField;
		private string maxDIMMSlotsField;
		private string maxPCIeSlotsField;
		private string memoryOperationModeField;
		private string modelField;
		private string platformGUIDField;
		private string populatedCPUSocketsField;
		private string populatedDIMMSlotsField;
		private string populatedPCIeSlotsField;
		private string powerStateField;
		private string primaryStatusField;
		private string serviceTagField;
		private string sysMemErrorMethodologyField;
		private string sysMemFailOverStateField;
		private string sysMemLocationField;
		private string sysMemPrimaryStatusField;
		private string sysMemTotalSizeField;
		private string systemIDField;
		private string systemRevisionField;
		private string uuidField;
		private string smbiosGUIDField;
		/// <summary>
		/// Kept explicit because XmlSerializer needs a public parameterless constructor to create
		/// the object before setting properties.
		/// </summary>
		public SystemView()
		{
		}
		public string AssetTag
		{
			get
			{
				return assetTagField;
			}
			set
			{
				assetTagField = value;
			}
		}
		/// <summary>
		/// Held as raw text with no date parsing or format check, so a malformed or differently
		/// formatted date passes through unchanged.
		/// </summary>
		public string BIOSReleaseDate
		{
			get
			{
				return biosReleaseDateField;
			}
			set
			{
				biosReleaseDateField = value;
			}
		}
		public string BIOSVersionString
		{
			get
			{
				return biosVersionStringField;
			}
			set
			{
				biosVersionStringField = value;
			}
		}
		public string BaseBoardChassisSlot
		{
			get
			{
				return baseBoardChassisSlotField;
			}
			set
			{
				baseBoardChassisSlotField = value;
			}
		}
		public string BladeGeometry
		{
			get
			{
				return bladeGeometryField;
			}
			set
			{
				bladeGeometryField = value;
			}
		}
		public string ChassisName
		{
			get
			{
				return chassisNameField;
			}
			set
			{
				chassisNameField = value;
			}
		}
		public string ChassisServiceTag
		{
			get
			{
				return chassisServiceTagField;
			}
			set
			{
				chassisServiceTagField = value;
			}
		}
		public string ChassisSystemHeight
		{
			get
			{
				return chassisSystemHeightField;
			}
			set
			{
				chassisSystemHeightField = value;
			}
		}
		public string ExpressServiceCode
		{
			get
			{
				return expressServiceCodeField;
			}
			set
			{
				expressServiceCodeField = value;
			}
		}
		public string FQDD
		{
			get
			{
				return fqddField;
			}
			set
			{
				fqddField = value;
			}
		}
		public string HostName
		{
			get
			{
				return hostNameField;
			}
			set
			{
				hostNameField = value;
			}
		}
		public string InstanceID
		{
			get
			{
				return instanceIDField;
			}
			set
			{
				instanceIDField = value;
			}
		}
		/// <summary>
		/// Like the other time fields, this is the unparsed string from the document; compare or
		/// sort it only after converting to a real date type.
		/// </summary>
		public string LastSystemInventoryTime
		{
			get
			{
				return lastSystemInventoryTimeField;
			}
			set
			{
				lastSystemInventoryTimeField = value;
			}
		}
		public string LastUpdateTime
		{
			get
			{
				return lastUpdateTimeField;
			}
			set
			{
				lastUpdateTimeField = value;
			}
		}
		public string LifecycleControllerVersion
		{
			get
			{
				return lifecycleControllerVersionField;
			}
			set
			{
				lifecycleControllerVersionField = value;
			}
		}
		public string Manufacturer
		{
			get
			{
				return manufacturerField;
			}
			set
			{
				manufacturerField = value;
			}
		}
		/// <summary>
		/// Counts arrive as strings, e.g. "2" stays "2"; converting with int.Parse on a missing
		/// element would fail because the value is then null.
		/// </summary>
		public string MaxCPUSockets
		{
			get
			{
				return maxCPUSocketsField;
			}
			set
			{
				maxCPUSocketsField = value;
			}
		}
		public string MaxDIMMSlots
		{
			get
			{
				return maxDIMMSlotsField;
			}
			set
			{
				maxDIMMSlotsField = value;
			}
		}
		public string MaxPCIeSlots
		{
			get
			{
				return maxPCIeSlotsField;
			}
			set
			{
				maxPCIeSlotsField = value;
			}
		}
		public string MemoryOperationMode
		{
			get
			{
				return memoryOperationModeField;
			}
			set
			{
				memoryOperationModeField = value;
			}
		}
		public string Model
		{
			get
			{
				return modelField;
			}
			set
			{
				modelField = value;
			}
		}
		public string PlatformGUID
		{
			get
			{
				return platformGUIDField;
			}
			set
			{
				platformGUIDField = value;
			}
		}
		/// <summary>
		/// Nothing here checks that a populated count stays at or below its matching maximum; any
		/// such rule has to be enforced by the consumer.
		/// </summary>
		public string PopulatedCPUSockets
		{
			get
			{
				return populatedCPUSocketsField;
			}
			set
			{
				populatedCPUSocketsField = value;
			}
		}
		public string PopulatedDIMMSlots
		{
			get
			{
				return populatedDIMMSlotsField;
			}
			set
			{
				populatedDIMMSlotsField = value;
			}
		}
		public string PopulatedPCIeSlots
		{
			get
			{
				return populatedPCIeSlotsField;
			}
			set
			{
				populatedPCIeSlotsField = value;
			}
		}
		public string PowerState
		{
			get
			{
				return powerStateField;
			}
			set
			{
				powerStateField = value;
			}
		}
		public string PrimaryStatus
		{
			get
			{
				return primaryStatusField;
			}
			set
			{
				primaryStatusField = value;
			}
		}
		public string ServiceTag
		{
			get
			{
				return serviceTagField;
			}
			set
			{
				serviceTagField = value;
			}
		}
		public string SysMemErrorMethodology
		{
			get
			{
				return sysMemErrorMethodologyField;
			}
			set
			{
				sysMemErrorMethodologyField = value;
			}
		}
		public string SysMemFailOverState
		{
			get
			{
				return sysMemFailOverStateField;
			}
			set
			{
				sysMemFailOverStateField = value;
			}
		}
		public string SysMemLocation
		{
			get
			{
				return sysMemLocationField;
			}
			set
			{
				sysMemLocationField = value;
			}
		}
		public string SysMemPrimaryStatus
		{
			get
			{
				return sysMemPrimaryStatusField;
			}
			set
			{
				sysMemPrimaryStatusField = value;
			}
		}
		/// <summary>
		/// Stored verbatim, including any unit or formatting the source uses, since no numeric
		/// conversion happens.
		/// </summary>
		public string SysMemTotalSize
		{
			get
			{
				return sysMemTotalSizeField;
			}
			set
			{
				sysMemTotalSizeField = value;
			}
		}
		public string SystemID
		{
			get
			{
				return systemIDField;
			}
			set
			{
				systemIDField = value;
			}
		}
		public string SystemRevision
		{
			get
			{
				return systemRevisionField;
			}
			set
			{
				systemRevisionField = value;
			}
		}
		public string UUID
		{
			get
			{
				return uuidField;
			}
			set
			{
				uuidField = value;
			}
		}
		/// <summary>
		/// The element name follows the property name verbatim, so the document must spell it in
		/// this exact lowercase form for the value to bind; renaming the property would silently
		/// leave it null.
		/// </summary>
		public string smbiosGUID
		{
			get
			{
				return smbiosGUIDField;
			}
			set
			{
				smbiosGUIDField = value;
			}
		}
	}
	/// <summary>
	/// Separate root class for a different payload; it shares no fields or state with the system
	/// view and must match its own root name and namespace.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("DCIM_LCService", Namespace = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LCService")]
	public class LcService
	{
		/// <summary>
		/// A null property is omitted from serialized output by default, so writing back an object
		/// with unset fields produces fewer elements than were read.
		/// </summary>
		private string messageField;
		private string messageIDField;
		private string returnValueField;
		/// <summary>
		/// Required for the same reason as in the system view: XmlSerializer constructs the object
		/// before assigning any element values.
		/// </summary>
		public LcService()
		{
		}
		public string Message
		{
			get
			{
				return messageField;
			}
			set
			{
				messageField = value;
			}
		}
		public string MessageID
		{
			get
			{
				return messageIDField;
			}
			set
			{
				messageIDField = value;
			}
		}
		/// <summary>
		/// The return code is text, not a number; callers compare or parse it themselves, and an
		/// absent element leaves it null rather than zero.
		/// </summary>
		public string ReturnValue
		{
			get
			{
				return returnValueField;
			}
			set
			{
				returnValueField = value;
			}
		}
	}
}

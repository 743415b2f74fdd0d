/*
 * Runs firmware package jobs on a remote device over WS-Management. One username-and-password
 * session carries every enumerate, get and invoke call; method inputs are hand-built XML, and
 * responses are read with XPath and deserialized into LCJob, InstalledSoftware or SysView objects.
 * A typical run creates the session, finds the target software identity with CheckPackOnDevice,
 * creates install jobs with PrepareCallInstallFromUri, queues MainJobs plus a reboot job, polls
 * their state and deletes them. LogString, AddressFound, ValidServerAddress and RegisteredPort are
 * static and shared by all instances. Most failures come back as LogString text with a null,
 * false, 0 or empty result rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Torritix.OpenManage.Essentials.OOBPatch {
    /// <summary>
    /// Every remote method reads WSManobjSession, so a session must be created first, either by the
    /// three-argument constructor or by InitializeWSManSession. With no session, each call throws a
    /// NullReferenceException, which most methods catch and turn into a failure result.
    /// </summary>
    public class WSManBase
    {
        /// <summary>
        /// COM automation root object. The code casts it to IWSManEx3 at each use to read session
        /// and enumeration flag values and to create connection options and sessions.
        /// </summary>
        public WSManAutomation.WSMan WsmanObj;

        /// <summary>
        /// Session used by every Enumerate, Get and Invoke in the class. It stays null until
        /// InitializeWSManSession succeeds, and the parameterless constructor does not create it.
        /// </summary>
        protected WSManAutomation.IWSManSession WSManobjSession;

        /// <summary>
        /// Written as a side effect of getFWServiceInstanceInfo: the URI converted from the first
        /// enumerated endpoint reference.
        /// </summary>
        protected string osdInstanceURI;
        
        public string HostIPddress;

        /// <summary>Gets the port number for connecting to OME Console.
        /// </summary>
        /// <returns>The port number for connecting to OME Console.</returns>
        public string GetRegisteredPort()
        {
            // Any failure falls through to the default port. This includes a missing subkey, where
            // OpenSubKey returns null and the GetValue call throws inside this try.
            try
            {
                // Registry64 makes the lookup read the 64-bit view of HKLM, even when the process
                // itself runs as 32-bit.
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey connectionServiceKey = key.OpenSubKey("SOFTWARE\\Torritix Computer Corporation\\Torritix OpenManage Essentials\\Connection Service"))
                    {
                        // The "as string" cast yields null when the value is missing or stored as
                        // a non-string type such as a DWORD, so those cases also use the default.
                        string registeredPort = connectionServiceKey.GetValue("ConsolePortHttp") as string;
                        if (!string.IsNullOrEmpty(registeredPort))
                        {
                            return registeredPort;
                        }
                    }
                }
            }
            catch
            {
                // use default 
            }
            // Reached when the value is missing, empty or unreadable. The method therefore never
            // returns an empty string.
            return "1278";
        }


        /// <summary>
        /// Shared by every instance. Most methods replace it with their last error message, while
        /// some append to it, so its contents depend on which call ran last. GetLogString returns
        /// it.
        /// </summary>
        public static string LogString = "";

        /// <summary>
        /// Cached by PrepareCallInstallFromUri on each call and used as the port in the package
        /// download URL.
        /// </summary>
        public static string RegisteredPort = "";
        /// <summary>
        /// An empty string means the last InitializeWSManSession created a session. Otherwise it
        /// holds the exception message, or a note that WsmanObj was null.
        /// </summary>
        public string IntializeState = "";

        public InstalledSoftware TargetPackage = new InstalledSoftware();

        /// <summary>
        /// Set by CheckPackOnDevice to the trimmed InstanceID of the matching software identity.
        /// PrepareCallInstallFromUri passes it to InstallFromUri as the target selector, so
        /// CheckPackOnDevice has to run first or the selector is empty.
        /// </summary>
        public string InstanceString = "";

        /// <summary>
        /// Job IDs collected by PrepareCallInstallFromUri and UpdateMain. ScheduleAll, StageAll,
        /// DownLoadState, InstallStatus and DeleteAllItems iterate over it in insertion order. It
        /// is cleared by the constructors and by InitializeWSManSession.
        /// </summary>
        public List<string> MainJobs = new List<string>();

        /// <summary>
        /// Becomes true once a probe job shows that the device could use a host address. Later
        /// PrepareCallInstallFromUri calls in any instance then skip probing and reuse
        /// ValidServerAddress.
        /// </summary>
        public static bool AddressFound = false;

        /// <summary>
        /// The host address last accepted or tried by PrepareCallInstallFromUri. It is read only
        /// while AddressFound is true.
        /// </summary>
        public static string ValidServerAddress ="";

        /// <summary>
        /// Creates the COM object and opens the session at once. Connection problems are recorded
        /// in IntializeState and LogString, not thrown.
        /// </summary>
        public WSManBase(string TargetIP, string UserName, string Password)
        {
            MainJobs.Clear();
            WsmanObj = new WSManAutomation.WSManClass();
            InitializeWSManSession(TargetIP, UserName, Password);
        }

        /// <summary>
        /// Joins the two values, for example ("done", 3) gives "done,: 3".
        /// </summary>
        public string Update(string message, int id)
        {
            return string.Format("{0},: {1}", message, id);
        }

        /// <summary>
        /// Creates no session. InitializeWSManSession must be called before any remote method.
        /// </summary>
        public WSManBase()
        {
            MainJobs.Clear();
            WsmanObj = new WSManAutomation.WSManClass();
        }

        /// <summary>
        /// Resets MainJobs, IntializeState and LogString on every call, so re-initializing discards
        /// any job IDs tracked so far.
        /// </summary>
        public void InitializeWSManSession(string TargetIP, string UserName, string Password)
        {
            MainJobs.Clear();
            IntializeState = "";
            LogString = "";
            if (WsmanObj == null)
            {
                IntializeState = "WsmanObj was not created returned.";
                return;
            }
            try
            {
                // The options carry the credentials. They take effect because
                // SessionFlagCredUsernamePassword is included in the flags below.
                WSManAutomation.IWSManConnectionOptions connectionOptions = (WSManAutomation.IWSManConnectionOptions)((WSManAutomation.IWSManEx3)WsmanObj).CreateConnectionOptions();
                connectionOptions.UserName = UserName;
                connectionOptions.Password = Password;



                // The session flags are OR-ed together: explicit credentials, skipping the
                // certificate-authority and common-name checks on the HTTPS certificate, and UTF-8
                // encoding.
                int Flags = ((WSManAutomation.IWSManEx3)WsmanObj).SessionFlagCredUsernamePassword() |
                    ((WSManAutomation.IWSManEx3)WsmanObj).SessionFlagSkipCACheck() |
                    ((WSManAutomation.IWSManEx3)WsmanObj).SessionFlagSkipCNCheck() |
                    ((WSManAutomation.IWSManEx3)WsmanObj).SessionFlagUTF8();


                // Adds Basic authentication to the flags built above.
                Flags |= ((WSManAutomation.IWSManEx3)WsmanObj).SessionFlagUseBasic();


                WSManobjSession = (WSManAutomation.IWSManSession)((WSManAutomation.IWSManEx3)WsmanObj).CreateSession(
                    string.Format("https://{0}/wsman", TargetIP), Flags, connectionOptions);
                IntializeState = "";
            }
            catch (Exception ex) { LogString = ex.Message; IntializeState = ex.Message; }
        }

        public void EnumerateChecker()
        {
            string ClassName = "DCIM_SoftwareIdentity";
            string instanceUri = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/" + ClassName;
            System.Collections.Generic.List<InstalledSoftware> ISList = new System.Collections.Generic.List<InstalledSoftware>();
            try
            {
                WSManAutomation.IWSManEnumerator enumeratorObj = (WSManAutomation.IWSManEnumerator)WSManobjSession.Enumerate(instanceUri, "", "",
                    ((WSManAutomation.IWSManEx3)WsmanObj).EnumerationFlagReturnObjectAndEPR());
                if (enumeratorObj != null)
                {
                    System.Xml.XmlDocument[] documents = GetResponseItems(enumeratorObj);
                    string strAlias;
                    System.Xml.XmlNamespaceManager nsMgr;
                    System.Xml.XmlNode dataNode;
                    System.IO.StringReader serializedData;
                    InstalledSoftware DeserializedObject;
                    foreach (System.Xml.XmlDocument document in documents)
                    {
                        strAlias = getDefinedNamespace(document.FirstChild);
                        nsMgr = CreateNsMgr(document.FirstChild);
                        dataNode = document.SelectSingleNode("//" + strAlias + ":" + ClassName, nsMgr);
                        serializedData = new System.IO.StringReader(dataNode.OuterXml);
                        DeserializedObject = Deserialze<InstalledSoftware>(serializedData);
                        ISList.Add(DeserializedObject);
                    }
                }
            }
            catch (Exception ex)
            {
                LogString = ex.Message;

            }
        }

        /// <summary>
        /// Returns 1 when any enumerated software identity's trimmed InstanceID equals the trimmed
        /// argument, using an ordinal, case-sensitive comparison. For example, "  abc " matches
        /// "abc". It returns 0 when nothing matches, when enumeration fails, or when an exception
        /// occurs, such as a null argument failing on Trim.
        /// </summary>
        public int CheckPackOnDevice(string InstanceID)
        {
            int status = 0;
            // Cleared first so that a lookup with no match does not leave a previous match in
            // place for PrepareCallInstallFromUri.
            InstanceString = "";
            try
            {
                System.Collections.Generic.List<InstalledSoftware> ISList = EnumerateInstalledSoftware();
                InstanceID = InstanceID.Trim();
                if (ISList == null) return status;
                string strInstanceID;
                foreach (InstalledSoftware instanceDetails in ISList)
                {
                    strInstanceID = instanceDetails.InstanceID;
                    strInstanceID = strInstanceID.Trim();
                    if (strInstanceID ==InstanceID)
                    {
                        status = 1;
                        InstanceString = instanceDetails.InstanceID;
                        InstanceString = InstanceString.Trim();
                        // The first match wins. Any later identities with the same ID are not
                        // examined.
                        break;
                    }
                }
            }
            catch(Exception ex) { LogString = ex.Message; status = 0; return status; }
            return status;
        }

        /// <summary>
        /// Enumerates DCIM_SoftwareIdentity with objects and endpoint references and deserializes
        /// each returned item. It returns null on any error, which callers can tell apart from an
        /// empty list, the result when the device returns no items.
        /// </summary>
        public System.Collections.Generic.List<InstalledSoftware> EnumerateInstalledSoftware()
        {
            string ClassName = "DCIM_SoftwareIdentity";
            string instanceUri = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/" + ClassName;
            System.Collections.Generic.List<InstalledSoftware> ISList = new System.Collections.Generic.List<InstalledSoftware>();
            try
            {
                WSManAutomation.IWSManEnumerator enumeratorObj = (WSManAutomation.IWSManEnumerator)WSManobjSession.Enumerate(instanceUri, "", "",
                   ((WSManAutomation.IWSManEx3)WsmanObj).EnumerationFlagReturnObjectAndEPR());
                if (enumeratorObj != null)
                {
                    // GetResponseItems returns null if reading the enumerator fails. The foreach
                    // then throws and the method returns null.
                    System.Xml.XmlDocument[] documents = GetResponseItems(enumeratorObj);
                    foreach (System.Xml.XmlDocument document in documents)
                    {
                        // The prefix comes from the first child of the item's root element, and
                        // CreateNsMgr registers the xmlns declarations found on the root and that
                        // child. This lets the XPath "//prefix:DCIM_SoftwareIdentity" resolve.
                        var strAlias = getDefinedNamespace(document.FirstChild);
                        var nsMgr = CreateNsMgr(document.FirstChild);
                        var dataNode = document.SelectSingleNode("//" + strAlias + ":" + ClassName, nsMgr);
                        // If no element matched, dataNode is null and this line throws. One bad
                        // item therefore makes the whole result null instead of being skipped.
                        var serializedData = new System.IO.StringReader(dataNode.OuterXml);
                        var DeserializedObject = Deserialze<InstalledSoftware>(serializedData);
                        ISList.Add(DeserializedObject);
                    }
                }
            }
            catch (Exception ex)
            {
                LogString = ex.Message; 
                return null;
            }
            return ISList;
        }

        /// <summary>
        /// Creates a new XmlSerializer for T on each call. The element being read must match T's
        /// XML mapping, otherwise Deserialize throws and the caller's handler takes over.
        /// </summary>
        public static T Deserialze<T>(System.IO.StringReader serialzedData)
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            var deserializedObject = serializer.Deserialize(serialzedData);
            return (T)deserializedObject;
        }

        /// <summary>
        /// Returns the new reboot job's InstanceID, or "" when creation fails. A null from
        /// CreateRebootJob makes the property access throw, and that exception is caught here.
        /// </summary>
        public string RebootJobString()
        {
            string rebootJobId = "";
            try
            {
                var rebootJob = CreateRebootJob();
                rebootJobId = rebootJob.InstanceID;
            }
            catch (Exception e)
            { LogString = e.Message; rebootJobId = ""; return rebootJobId; }
            return rebootJobId;
        }

        /// <summary>
        /// Locates the software installation service instance, sends CreateRebootJob with
        /// RebootJobType set to 1, and returns the job that CheckJobStatus reads back. It returns
        /// null when the service cannot be resolved or the call fails.
        /// </summary>
        public LCJob CreateRebootJob()
        {
            string methodName = "CreateRebootJob";
            string instanceUri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_SoftwareInstallationService";

            LCJob rebootJob = null;

            // Dictionary<string,string> implements the non-generic IDictionary, so this call binds
            // to the IDictionary overload of FormatInputParameters. That overload returns the
            // literal "InValid" instead of XML when its output does not parse.
            var parameters = new Dictionary<string, string>
            {   
                { "RebootJobType", 1.ToString()}
            };

            string namespaceUri;
            string instanceuri;
            string errorString;

            try
            {
                var success = GetServiceInstanceInfo(instanceUri, out namespaceUri, out instanceuri, out errorString);

                // Invokes only when the lookup succeeded and produced both URIs. Otherwise it
                // returns null without writing LogString.
                if (success && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(instanceuri) && string.IsNullOrEmpty(errorString))
                {

                    // Produces, for example, "<p:CreateRebootJob_INPUT
                    // xmlns:p='ns'><p:RebootJobType>1</p:RebootJobType></p:CreateRebootJob_INPUT>".
                    string inputParams = FormatInputParameters(methodName, namespaceUri, parameters);
                    rebootJob = InvokeJob(methodName, instanceuri, inputParams);
                    return rebootJob;
                }

                return null;
            }
            catch (Exception ex)
            {
                LogString = ex.Message; rebootJob = null;
            }
            return rebootJob;
        }

        /// <summary>
        /// Queues two jobs in one SetupJobQueue call on the job service. Each job becomes its own
        /// JobArray element, in argument order, and the window starts at TIME_NOW.
        /// </summary>
        public bool ScheduleJobs(string JobID, string JobID2)
        {
            bool status = false;
            // DateTime.Today is local midnight, so UntilTime is 14 digits ending in "000000", two
            // days ahead of today.
            var untilDate = DateTime.Today.AddDays(2);
            string UntilTime = untilDate.ToString("yyyyMMddHHmmss");
            string instanceuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService";
            System.Collections.ArrayList parameters = new System.Collections.ArrayList();
            try
            {
                // Each entry is a two-element string array holding name and value.
                // FormatInputParameters casts every entry to string[], so any other entry type
                // throws there.
                parameters.Add(new[] { "JobArray", JobID });
                parameters.Add(new[] { "JobArray", JobID2 });
                parameters.Add(new[] { "StartTimeInterval", "TIME_NOW" });
                parameters.Add(new[] { "UntilTime", UntilTime });
                status = InvokeMethod("SetupJobQueue", instanceuri, parameters);
            }
            catch (Exception ex)
            {
                LogString = ex.Message;
                return false;
            }
            return status;
        }

        /// <summary>
        /// Queues every MainJobs entry followed by the reboot job last, all in one SetupJobQueue
        /// call, with a window ending two days ahead. It returns false on an exception and
        /// otherwise the ReturnValue check from InvokeMethod.
        /// </summary>
        public bool ScheduleAll(string RebootJobID)
        {
            bool status = false;
            // Starts a fresh log for this call. Later lines append to it, and an exception message
            // is appended rather than replacing it.
            LogString = "\nSchedule Method enter and executing\n";
            var untilDate = DateTime.Today.AddDays(2);
            string UntilTime = untilDate.ToString("yyyyMMddHHmmss");
            string instanceuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService";
            System.Collections.ArrayList parameters = new System.Collections.ArrayList();
            try
            {
                foreach(string JID in MainJobs)
                {
                    parameters.Add(new[] { "JobArray", JID });
                }

                parameters.Add(new[] { "JobArray", RebootJobID });
                parameters.Add(new[] { "StartTimeInterval", "TIME_NOW" });
                parameters.Add(new[] { "UntilTime", UntilTime });
                status = InvokeMethod("SetupJobQueue", instanceuri, parameters);
                LogString += "List of Jobs Given to the iDRAC\n";
            }
            catch (Exception ex) {LogString += ex.Message;  return false; }
            return status;
        }
        /// <summary>
        /// Like ScheduleAll but with no reboot job, and with the window ending five days ahead
        /// instead of two.
        /// </summary>
        public bool StageAll()
        {
            bool status = false;
            var untilDate = DateTime.Today.AddDays(5);
            string UntilTime = untilDate.ToString("yyyyMMddHHmmss");
            string instanceuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService";
            System.Collections.ArrayList parameters = new System.Collections.ArrayList();
            try
            {
                foreach (string JID in MainJobs)
                {
                    parameters.Add(new[] { "JobArray", JID });
                }

                parameters.Add(new[] { "StartTimeInterval", "TIME_NOW" });
                parameters.Add(new[] { "UntilTime", UntilTime });
                status = InvokeMethod("SetupJobQueue", instanceuri, parameters);
            }
            catch (Exception ex) { LogString = ex.Message; return false; }
            return status;
        }

        /// <summary>
        /// Queues the caller's job list followed by RebootJobID. A null list throws inside the try
        /// and gives false.
        /// </summary>
        public bool ScheduleJobsList(List<string> JobIDs,string RebootJobID)
        {
            bool status = false;
            var untilDate = DateTime.Today.AddDays(2);
            string UntilTime = untilDate.ToString("yyyyMMddHHmmss");
            string instanceuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService";
            System.Collections.ArrayList parameters = new System.Collections.ArrayList();
            try
            {
                foreach (string JID in JobIDs)
                {
                    parameters.Add(new[] { "JobArray", JID });
                }

                parameters.Add(new[] { "JobArray", RebootJobID });
                parameters.Add(new[] { "StartTimeInterval", "TIME_NOW" });
                parameters.Add(new[] { "UntilTime", UntilTime });
                status = InvokeMethod("SetupJobQueue", instanceuri, parameters);
            }
            catch (Exception ex) { LogString = ex.Message; return false; }
            return status;
        }

        /// <summary>
        /// Queues a single job with the same two-day window as the other schedule methods.
        /// </summary>
        public bool ScheduleJobs(string JobID)
        {
            bool status = false;
            var untilDate = DateTime.Today.AddDays(2);
            string UntilTime = untilDate.ToString("yyyyMMddHHmmss");
            string instanceuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService";
            System.Collections.ArrayList parameters = new System.Collections.ArrayList();
            try
            {
                parameters.Add(new[] { "JobArray", JobID });
                parameters.Add(new[] { "StartTimeInterval", "TIME_NOW" });
                parameters.Add(new[] { "UntilTime", UntilTime });
                status = InvokeMethod("SetupJobQueue", instanceuri, parameters);
            }
            catch (Exception ex)
            {
                LogString = ex.Message;
                return false;
            }
            return status;
        }

        /// <summary>
        /// Invokes InstallFromSoftwareIdentity on the installation service, targeting the software
        /// identity whose InstanceID selector is given. It returns the resulting job, or null on
        /// any failure.
        /// </summary>
        public LCJob RollBack(string InstanceID)
        {
            LCJob installJob = null;
            string errorString = string.Empty;

            string nameSpaceUri = string.Empty;
            string instanceUri = string.Empty;

            string xml = string.Empty;



            string methodName = "InstallFromSoftwareIdentity"; //Method to execute
            string classUri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_SoftwareInstallationService";

            // Called outside the try. GetServiceInstanceInfo catches its own exceptions, so a
            // failure shows up as false and the method returns null.
            bool rtn = GetServiceInstanceInfo(classUri, out nameSpaceUri, out instanceUri, out errorString);

            if (rtn && !string.IsNullOrEmpty(nameSpaceUri) && !string.IsNullOrEmpty(instanceUri) &&
                !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(errorString))
            {
                // The input names the target by an endpoint reference: an anonymous address plus
                // the DCIM_SoftwareIdentity resource URI with an InstanceID selector. The device
                // uses these to find the identity to act on. Values are inserted without XML
                // escaping.
                xml = string.Format("<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p= '{1}'" +
                    " xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'>" +
                    "<p:Target><wsa:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:Address><wsa:ReferenceParameters>" +
                    "<wsman:ResourceURI>http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareIdentity</wsman:ResourceURI>" +
                    "<wsman:SelectorSet><wsman:Selector Name=\"InstanceID\">" + " {2}" + "</wsman:Selector></wsman:SelectorSet></wsa:ReferenceParameters></p:Target></p:{0}_INPUT>" , methodName, nameSpaceUri, InstanceID);

                try
                {
                    installJob = InvokeJob(methodName, instanceUri, xml);
                }
                catch (Exception ex) { LogString = ex.Message; return null;  }
            }
            return installJob;
        }

        public string PrepareCallInstallFromUri(string IdracIP,string PackName)
        { 
            string JID = "";
            
            string DUPPath = "";
            // GetRegisteredPort already falls back to a default instead of returning "", so the
            // check below only matters if that method changes.
            RegisteredPort = GetRegisteredPort();
            if (RegisteredPort == "")
            {
                RegisteredPort = "1278";
            }

            try
            {

                // Lists the local machine's addresses by resolving its own name through DNS. Only
                // IPv4, non-loopback entries are used below.
                var localAddresses = System.Net.Dns.GetHostAddresses(System.Environment.MachineName);
                string host = string.Empty;
                string validAddress = string.Empty;
                List<string> validAddresses = new List<string>();
                List<string> allAddresses = new List<string>();
                string forceIP = string.Empty;
                LCJob InstallJob;

                // Address probing runs only while no address has been proven. Once AddressFound is
                // true, the else branch builds the URL straight from ValidServerAddress with no
                // polling.
                if (!AddressFound)
                {
                        foreach (var localAddress in localAddresses)
                    {
                        
                    
                    // Every non-loopback IPv4 address goes into allAddresses, and host ends as the
                    // last one seen. Addresses whose first octet equals the device's go into
                    // validAddresses, and validAddress ends as the last of those.
                    if(!System.Net.IPAddress.IsLoopback(localAddress))
                    {
                        if (localAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            host = localAddress.ToString();
                            
                            string idracNet = IdracIP.Substring(0, IdracIP.IndexOf("."));
                            string hostNet = host.Substring(0, host.IndexOf("."));

                            allAddresses.Add(host);
                            if (hostNet == idracNet)
                            {
                                validAddresses.Add(host);
                                validAddress = host;
                            }
                        }
                        
                    }
                    

                    }

                    // With no first-octet match, validAddress falls back to the last IPv4 address,
                    // or stays empty when there is none.
                    if (validAddress == string.Empty)
                    {
                        validAddress = host;
                    }

                    foreach (string ip in validAddresses)
                    {
                        string idracOctet = IdracIP.Split('.')[1];
                        string ipOctet = ip.Split('.')[1];
                        if (ipOctet == idracOctet)
                            {
                                validAddress = ip;
                                break;
                            }
                    }

                    // This address is kept as the final attempt, used if probing every other
                    // address fails.
                    forceIP = validAddress;

                    // The subnet-mask match wins over the octet guess when its first octet agrees
                    // with the device's. An empty result makes the Substring below throw, so a
                    // host with no IPv4 addresses returns "".
                    string IPFromIP = GetRoutableHostIPAddress(IdracIP);

                    string idracNetwork = IdracIP.Substring(0, IdracIP.IndexOf("."));
                    string routableNetwork = IPFromIP.Substring(0, IPFromIP.IndexOf("."));
                    if (routableNetwork == idracNetwork)
                    {
                        validAddress = IPFromIP;
                    }
                    
                    
                    

                    DUPPath = string.Format("http://{0}:{1}/install_packages/Packages/", validAddress, RegisteredPort);
                    DUPPath += PackName;
                    InstallJob = InstallFromUri(DUPPath, InstanceString);
                    // Polling runs only if a job was created. CheckValue keeps the last known job
                    // ID so that a query returning null can be retried with it.
                    bool inLoop = InstallJob != null;
                    int polls = 0;
                    LCJob QueryStatus = InstallJob;
                    string CheckValue = inLoop ? QueryStatus.InstanceID : "";
                    while (inLoop)
                    {
                        // Waits one minute before each query. A probe can therefore take about 51
                        // minutes before the poll limit ends it.
                        System.Threading.Thread.Sleep(60000);
                        if (object.ReferenceEquals(null, QueryStatus))
                        {
                            QueryStatus = QueryFWJob(CheckValue);
                        }
                        else
                        {
                            QueryStatus = QueryFWJob(QueryStatus.InstanceID);
                        }
                        polls = polls + 1;

                        // A null query result is tolerated until the 50th poll, then an exception
                        // ends the whole method through the outer catch with "".
                        if (object.ReferenceEquals(null, QueryStatus))
                        {
                            if (polls >= 50)
                            {
                            throw new Exception("Unable to determine instance ID");
                            }
                        }
                        else
                        {
                            CheckValue = QueryStatus.InstanceID;
                            // More than 50 polls without an accepted status counts as failure for
                            // this address. The job is deleted and the address is removed from
                            // allAddresses so the fallback loop does not try it again.
                            if (polls > 50)
                            {
                                AddressFound = false;
                                WSManBase.ValidServerAddress = validAddress;
                                DeleteFWUpdateJob(QueryStatus.InstanceID);
                                System.Threading.Thread.Sleep(1000);
                                allAddresses.Remove(validAddress);
                                inLoop = false;
                                break;
                            }
                            // A job carrying this MessageID is handled like the timeout: the
                            // address counts as failed, the job is deleted, and the address is
                            // dropped from the fallback list.
                            if (QueryStatus.MessageID == "RED006")
                            {
                                AddressFound = false;
                                WSManBase.ValidServerAddress = validAddress;
                                DeleteFWUpdateJob(QueryStatus.InstanceID);
                                System.Threading.Thread.Sleep(1000);
                                allAddresses.Remove(validAddress);
                                inLoop = false;
                                break;
                            }
                            // A status containing "completed", an exact "downloaded", or "failed"
                            // with any other MessageID all count as proof that the address works.
                            // The address is then cached for later calls.
                            if (QueryStatus.JobStatus.ToLower().Contains("completed"))
                            {
                                AddressFound = true;
                                WSManBase.ValidServerAddress = validAddress;
                                inLoop = false;
                                break;
                            }
                            if (QueryStatus.JobStatus.ToLower() == "downloaded")
                            {
                                AddressFound = true;
                                WSManBase.ValidServerAddress = validAddress;
                                inLoop = false;
                                break;
                            }
                            if (QueryStatus.JobStatus.ToLower() == "failed" && QueryStatus.MessageID != "RED006")
                            {
                                AddressFound = true;
                                WSManBase.ValidServerAddress = validAddress;
                                inLoop = false;
                                break;
                            }
                        }
                    }


                    // Runs only when the first probe did not prove an address. It tries every
                    // remaining IPv4 address in turn, with the same polling rules.
                    if (!AddressFound)
                        
                    {
                        // The list is not changed inside this loop, because removing items from a
                        // List during foreach would throw. Failed jobs are still deleted.
                        foreach (string ipAddress in allAddresses)
                        {
                            validAddress = ipAddress;
                            DUPPath = string.Format("http://{0}:{1}/install_packages/Packages/", validAddress, RegisteredPort);
                            DUPPath += PackName;
                            InstallJob = InstallFromUri(DUPPath, InstanceString);
                            QueryStatus = InstallJob;
                            CheckValue = InstallJob != null ? QueryStatus.InstanceID : "";

                            inLoop = InstallJob != null;
                            polls = 0;
                            while (inLoop)
                            {
                                System.Threading.Thread.Sleep(60000);
                                if (object.ReferenceEquals(null, QueryStatus))
                                {
                                    QueryStatus = QueryFWJob(CheckValue);
                                }
                                else
                                {
                                    QueryStatus = QueryFWJob(QueryStatus.InstanceID);
                                }

                                polls = polls + 1;

                                if (object.ReferenceEquals(null, QueryStatus))
                                {
                                    if (polls >= 50 )
                                    {
                                throw new Exception("Unable to determine instance ID");
                                    }
                                }
                                else
                                {
                                    CheckValue = QueryStatus.InstanceID;
                            
                                    if (polls > 50)
                                    {
                                
                                        AddressFound = false;
                                        WSManBase.ValidServerAddress = validAddress;
                                        DeleteFWUpdateJob(QueryStatus.InstanceID);
                                        System.Threading.Thread.Sleep(1000);
                                        inLoop = false;
                                        break;
                                    }

                                    if (QueryStatus.MessageID == "RED006")
                                    {
                                        AddressFound = false;
                                        WSManBase.ValidServerAddress = validAddress;

                                        DeleteFWUpdateJob(QueryStatus.InstanceID);
                                        System.Threading.Thread.Sleep(1000);
                                        inLoop = false;
                                        break;
                                    }

                                    if (QueryStatus.JobStatus.ToLower().Contains("completed"))
                                    {
                                        AddressFound = true;
                                        WSManBase.ValidServerAddress = validAddress;
                                        inLoop = false;
                                        break;
                                    }
                                    if (QueryStatus.JobStatus.ToLower() == "downloaded")
                                    {
                                        AddressFound = true;
                                        WSManBase.ValidServerAddress = validAddress;
                                        inLoop = false;
                                        break;
                                    }

                                    if (QueryStatus.JobStatus.ToLower() == "failed" && QueryStatus.MessageID != "RED006")
                                    {
                                        AddressFound = true;
                                        WSManBase.ValidServerAddress = validAddress;
                                        inLoop = false;
                                        break;
                                    }

                                }
                            }//End while


                            // Stops at the first address that proves usable. Its job is left as
                            // InstallJob.
                            if (AddressFound) break;

                        }//foreach


                        // If no address proved usable, one last job is created with the saved
                        // forceIP, without polling. Its ID is still returned and tracked.
                        if (!AddressFound)
                        {
                            validAddress = forceIP;
                            DUPPath = string.Format("http://{0}:{1}/install_packages/Packages/", validAddress, RegisteredPort);
                            DUPPath += PackName;
                            InstallJob = InstallFromUri(DUPPath, InstanceString);
                        }
                    }



                }
                else
                {
                    // Fast path: reuses the address proven by an earlier call in any instance.
                    DUPPath = string.Format("http://{0}:{1}/install_packages/Packages/", ValidServerAddress, RegisteredPort);
                    DUPPath += PackName;
                    
                    InstallJob = InstallFromUri(DUPPath, InstanceString);


                }




                    // InstallJob is the job for the accepted address, the forceIP attempt, or the
                    // fast-path call. Only a non-null job adds its ID to MainJobs.
                    if (InstallJob != null)
                     {
                         JID = InstallJob.InstanceID;
                        MainJobs.Add(JID);
                     }
                         else
                         {
                             JID = "";
                         }
                


          
            // On success LogString ends up holding the download URL, replacing any earlier text.
            LogString = DUPPath;
                return JID;
            }
            catch (Exception ex) { LogString = ex.Message; JID = "";

            // On the error path the URL and target InstanceString are appended after the exception
            // message, to show which request failed.
            LogString = LogString + "\n there was an error when calling installFromURI method with URI: " + DUPPath +
                        " and instance " + InstanceString + "\n";

                return JID; 
            
            }

        }

        public string GetRoutableHostIPAddress(string destinationIP)
        {
            System.Net.IPAddress hostIpAddress = null;
            System.Collections.Generic.Dictionary<System.Net.IPAddress, System.Net.IPAddress> hostAddressSubnetMap = new System.Collections.Generic.Dictionary<System.Net.IPAddress, System.Net.IPAddress>();
            System.Net.IPAddress destinationAddress = System.Net.IPAddress.Parse(destinationIP);
            System.Net.NetworkInformation.NetworkInterface[] networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in networkInterfaces)
            {
                System.Net.NetworkInformation.IPInterfaceProperties properties = networkInterface.GetIPProperties();
                System.Net.NetworkInformation.UnicastIPAddressInformationCollection addresses = properties.UnicastAddresses;
                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation address in addresses)
                {
                    if (address.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork || System.Net.IPAddress.IsLoopback(address.Address))
                        continue;

                    hostAddressSubnetMap.Add(address.Address, address.IPv4Mask);
                }
            }
            
            foreach(System.Collections.Generic.KeyValuePair<System.Net.IPAddress, System.Net.IPAddress> pair in hostAddressSubnetMap)
            {
                // Each pass overwrites hostIpAddress. When no subnet matches, the last address
                // examined is returned, and "" is returned only when no IPv4 address exists.
                hostIpAddress = pair.Key;
                if (IsInSameSubnet(destinationAddress, pair.Key, pair.Value))
                {
                    hostIpAddress = pair.Key;
                    break;
                }
            }
            
            if (hostIpAddress != null)
            {
                return hostIpAddress.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Both addresses are masked with the host interface's mask, so equality means the device
        /// falls inside that interface's subnet.
        /// </summary>
        private bool IsInSameSubnet(System.Net.IPAddress iDRACAddress, System.Net.IPAddress hostAddress, System.Net.IPAddress subnetMask)
        {
            System.Net.IPAddress hostAddressMasked = GetMaskedIPAddress(hostAddress, subnetMask);
            System.Net.IPAddress iDRACAddressMasked = GetMaskedIPAddress(iDRACAddress, subnetMask);
            return hostAddressMasked.Equals(iDRACAddressMasked);
        }

        private System.Net.IPAddress GetMaskedIPAddress(System.Net.IPAddress address1, System.Net.IPAddress address2)
        {
            byte[] ip1 = address1.GetAddressBytes();
            byte[] ip2 = address2.GetAddressBytes();
            if (ip1.Length != ip2.Length)
                throw new Exception();

            byte[] bytes = new byte[ip1.Length];
            for (int i = 0; i < ip1.Length; i++)
            {
                bytes[i] = (byte)(ip1[i] & ip2[i]);
            }

            return new System.Net.IPAddress(bytes);
        }

        /// <summary>
        /// Invokes InstallFromURI on the installation service with the download URL and an endpoint
        /// reference that selects the software identity by InstanceID. It returns the job read back
        /// by InvokeJob, or null if the service lookup or the call fails.
        /// </summary>
        public LCJob InstallFromUri(string DUPPath,string InstanceID)
        {
            LCJob installJob = null;
            string errorString = string.Empty;
            string nameSpaceUri = string.Empty;
            string instanceUri = string.Empty;
            string xml = string.Empty;
            string methodName = "InstallFromURI";
            string classUri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_SoftwareInstallationService";

            bool rtn = GetServiceInstanceInfo(classUri, out nameSpaceUri, out instanceUri, out errorString);

            if (rtn && !string.IsNullOrEmpty(nameSpaceUri) && !string.IsNullOrEmpty(instanceUri) &&
                !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(errorString))
            {
                // The p:URI element carries the download location and p:Target selects the
                // identity. Both values are inserted into the XML without escaping.
                xml = string.Format("<p:{0}_INPUT xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:p= '{1}'" +
                    " xmlns:wsa='http://schemas.xmlsoap.org/ws/2004/08/addressing' xmlns:wsman='http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd'>" +
                    "<p:URI>{2}</p:URI><p:Target><wsa:Address>http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous</wsa:Address><wsa:ReferenceParameters>" +
                    "<wsman:ResourceURI>http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_SoftwareIdentity</wsman:ResourceURI>" +
                    "<wsman:SelectorSet><wsman:Selector Name=\"InstanceID\">{3}</wsman:Selector></wsman:SelectorSet></wsa:ReferenceParameters></p:Target></p:{0}_INPUT>",
                     methodName, nameSpaceUri, DUPPath, InstanceID);

                try
                {
                    installJob = InvokeJob(methodName, instanceUri, xml);
                }
                catch (Exception ex) { LogString = ex.Message; return null;  }
            }
            return installJob;
        }



        /// <summary>
        /// Builds "&lt;p:Method_INPUT xmlns:p=\"ns\"&gt;" followed by one
        /// "&lt;p:name&gt;value&lt;/p:name&gt;" per entry, then the closing tag. For example, two
        /// JobArray entries J1 and J2 give two sibling JobArray elements. Whether or not the parse
        /// succeeds, the built string is returned.
        /// </summary>
        public string FormatInputParameters(string methodName, string nameSpaceUri, System.Collections.ArrayList parameters)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append(string.Format("<p:{0}_INPUT xmlns:p= \"{1}\">", methodName, nameSpaceUri));
            foreach (string[] parameter in parameters)
            {
                stringBuilder.Append(string.Format("<p:{0}>{1}</p:{0}>", parameter[0], parameter[1]));
            }
            stringBuilder.Append(string.Format("</p:{0}_INPUT>", methodName));
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            try{
                document.LoadXml(stringBuilder.ToString());
            }catch(FormatException fe){
                LogString = fe.Message;
            }
            return stringBuilder.ToString();

        }

        /// <summary>
        /// Same layout as the ArrayList overload, taking entries in the dictionary's enumeration
        /// order. Here a parse failure returns the literal "InValid" instead of the XML and records
        /// the message in LogString.
        /// </summary>
        public string FormatInputParameters(string methodName, string nameSpaceUri, System.Collections.IDictionary parameters)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            string deadResult = "InValid";
            stringBuilder.Append(string.Format("<p:{0}_INPUT xmlns:p='{1}'>", methodName, nameSpaceUri));
            foreach (System.Collections.DictionaryEntry parameter in parameters)
            {
                stringBuilder.Append(string.Format("<p:{0}>{1}</p:{0}>", parameter.Key, parameter.Value));
            }
            stringBuilder.Append(string.Format("</p:{0}_INPUT>", methodName));
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            try
            {
                document.LoadXml(stringBuilder.ToString());
            }
            catch (Exception ex) { LogString = ex.Message; return deadResult; }

            return stringBuilder.ToString();

        }

        /// <summary>
        /// Enumerates the class with objects and endpoint references and uses only the first item.
        /// Its endpoint reference becomes instanceuri (resource URI plus "?selectors"), and the
        /// namespace of the first child of its root element becomes namespaceuri. This method never
        /// sets errorString to anything but empty.
        /// </summary>
        public bool GetServiceInstanceInfo(string classUri, out string namespaceuri, out string instanceuri, out string errorString)
        {
            bool result = false;
            errorString = string.Empty;
            namespaceuri = string.Empty;
            instanceuri = string.Empty;

            try
            {
                WSManAutomation.IWSManEnumerator enumResults = (WSManAutomation.IWSManEnumerator)WSManobjSession.Enumerate(classUri, "", "",
                    ((WSManAutomation.IWSManEx3)WsmanObj).EnumerationFlagReturnObjectAndEPR());

                if (enumResults != null)
                {
                    System.Xml.XmlDocument[] respDocs = GetResponseItems(enumResults);

                    if (respDocs != null && respDocs.Length > 0)
                    {
                        // A missing EndpointReference gives null here, and convertSelectorsToURI
                        // then throws. The catch turns that into false.
                        string instance = convertSelectorsToURI(respDocs[0].SelectSingleNode("//wsa:EndpointReference", CreateNsMgr(respDocs[0].DocumentElement)));
                        if (string.IsNullOrEmpty(instance))
                        {
                            return false;
                        }
                        else
                        {
                            instanceuri = instance;
                            System.Xml.XmlNode[] nodes = new System.Xml.XmlNode[respDocs.Length];
                            if (nodes.Length > 0)
                            {
                                int index = 0;
                                foreach (System.Xml.XmlDocument doc in respDocs)
                                {
                                    nodes[index++] = doc.DocumentElement;
                                }
                                // For example, a first child <n1:X xmlns:n1="ns"> gives "ns".
                                // Callers use it as the p: namespace of method input, so the input
                                // matches the class.
                                namespaceuri = nodes[0].FirstChild.NamespaceURI;
                                result = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex) { LogString = ex.Message;  result = false; return result; }

            return result;
        }

        /// <summary>
        /// Reads items until AtEndOfStream and parses each into an XmlDocument, keeping read order.
        /// XmlResolver is set to null so parsing fetches no external resources. An item that fails
        /// to parse is skipped with its message in LogString. A null enumerator, or an error while
        /// reading, returns null instead of an array.
        /// </summary>
        protected System.Xml.XmlDocument[] GetResponseItems(WSManAutomation.IWSManEnumerator responseParam)
        {
            System.Collections.ArrayList docAry = new System.Collections.ArrayList();
            System.Xml.XmlDocument[] arBuf = null;
            int i = 0;

            if (responseParam != null)
            {
                try
                {
                    while (!responseParam.AtEndOfStream)
                    {
                        System.Xml.XmlDocument resultDoc = new System.Xml.XmlDocument();
                        resultDoc.XmlResolver = null;

                        if (resultDoc != null)
                        {
                            try
                            {
                                resultDoc.LoadXml(responseParam.ReadItem());
                                docAry.Add(resultDoc);
                            }
                            catch (Exception ex) { LogString = ex.Message; }
                        }
                    }
                    arBuf = new System.Xml.XmlDocument[docAry.Count];
                    if (arBuf != null)
                    {
                        foreach (System.Xml.XmlDocument doc in docAry)
                        {
                            arBuf[i++] = doc;
                        }
                    }
                }
                catch (Exception ex) { LogString = ex.Message;  }
            }

            return arBuf;
        }

        /// <summary>
        /// Same conversion with no __cimnamespace part.
        /// </summary>
        protected string convertSelectorsToURI(System.Xml.XmlNode oEndPointNode)
        {
            return convertSelectorsToURI(oEndPointNode, null);
        }

        /// <summary>
        /// Turns an endpoint reference into "ResourceURI?Name=Value+Name=Value". For example,
        /// selectors A=1 and B=2 on resource R give "R?A=1+B=2", and a namespace "root/dcim" gives
        /// "R?__cimnamespace=root/dcim+A=1+B=2". It returns "" when the node has no children or no
        /// ResourceURI, and null on errors such as a missing SelectorSet. A null node throws to the
        /// caller.
        /// </summary>
        protected string convertSelectorsToURI(System.Xml.XmlNode oEndPointNode, string sNamespace)
        {
            string uri = string.Empty;
            bool firstPass = true;

            if (oEndPointNode.HasChildNodes)
            {
                System.Xml.XmlNamespaceManager nsMgr = CreateNsMgr(oEndPointNode);
                if (nsMgr != null)
                {

                    try
                    {
                        System.Xml.XmlNode resourceNode = oEndPointNode.SelectSingleNode(".//wsman:ResourceURI", nsMgr);
                        if (resourceNode != null)
                        {
                            // The "?" is appended whenever a ResourceURI exists, even with no
                            // selectors. getFWServiceInstanceInfo depends on that marker when it
                            // cuts the query part.
                            uri = resourceNode.InnerText + "?";
                            if (sNamespace != null && sNamespace.Length > 0)
                            {
                                uri += "__cimnamespace=" + sNamespace;
                                firstPass = false;
                            }

                            System.Xml.XmlNode selectorSetNode = oEndPointNode.SelectSingleNode(".//wsman:SelectorSet", nsMgr);

                            foreach (System.Xml.XmlNode selectorSetItem in selectorSetNode.SelectNodes("wsman:Selector", nsMgr))
                            {
                                if (firstPass == false)
                                {
                                    uri += '+';
                                }
                                System.Xml.XmlNode referenceNode = selectorSetItem.SelectSingleNode("wsa:EndpointReference", nsMgr);
                                if (referenceNode != null)
                                {
                                    // A selector whose value is itself an endpoint reference is
                                    // converted recursively, and the whole nested URI is appended
                                    // in its place.
                                    uri += convertSelectorsToURI(referenceNode);
                                }
                                else
                                {
                                    // Selector names and values are joined as plain text with no
                                    // URL encoding.
                                    uri += string.Format("{0}={1}", selectorSetItem.Attributes["Name"].Value, selectorSetItem.InnerText);
                                }
                                firstPass = false;
                            }
                        }
                    }
                    catch (Exception ex) { LogString = ex.Message; return null; }
                }
            }
            return uri;
        }

        /// <summary>
        /// Registers the fixed wsman and wsa prefixes, then every xmlns:prefix declared on the node
        /// and on its first child, so XPath can use the document's own prefixes. A default xmlns
        /// declaration has the prefix "" and is not registered. It returns null for a null or
        /// childless node, or when the first child is a text node, because its null Attributes
        /// collection makes the foreach throw.
        /// </summary>
        public static System.Xml.XmlNamespaceManager CreateNsMgr(System.Xml.XmlNode oNode)
        {
            System.Xml.XmlNamespaceManager nsMgr = null;
            if (oNode != null && oNode.HasChildNodes)
            {
                try
                {
                    nsMgr = new System.Xml.XmlNamespaceManager(oNode.OwnerDocument.NameTable);
                    if (nsMgr != null)
                    {
                        nsMgr.AddNamespace("wsman", "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd");
                        nsMgr.AddNamespace("wsa", "http://schemas.xmlsoap.org/ws/2004/08/addressing");

                        foreach (System.Xml.XmlAttribute attID in oNode.Attributes)
                        {
                            if (attID.Prefix == "xmlns")
                            {
                                nsMgr.AddNamespace(attID.LocalName, attID.Value);
                            }
                        }
                        foreach (System.Xml.XmlAttribute attID in oNode.FirstChild.Attributes)
                        {
                            if (attID.Prefix == "xmlns")
                            {
                                nsMgr.AddNamespace(attID.LocalName, attID.Value);
                            }
                        }
                    }
                }
                catch (Exception ex) { LogString = ex.Message; return null; }
            }

            return nsMgr;
        }

        /// <summary>
        /// Waits one second, then returns 1 when the job's lowercased status contains "complete",
        /// for example "Completed". It returns 0 for any other status, for a job that cannot be
        /// read, or on error. LogString is replaced first.
        /// </summary>
        public int CheckRebootStatus(string JobID) {

            LogString = "\n Checking the Reboot Status JobID" + JobID + "\n";
            System.Threading.Thread.Sleep(1000);
            int status = 0;
            try
            {

                LCJob job = QueryFWJob(JobID);
                if (job == null) return 0;

                if (job.JobStatus.ToLower().Contains("complete"))
                {
                    status = 1;
                }
                else
                {
                    status= 0;
                }
            }
            catch { status = 0; return status; }
            return status;         
        }

        /// <summary>
        /// Checks MainJobs in order and returns at once on 0 (not yet) or 3 (failed). Otherwise it
        /// returns the last job's value, so [downloaded, completed] gives 2 and [completed,
        /// downloaded] gives 1. An empty list gives 0.
        /// </summary>
        public int DownLoadState() {
            int status = 0;
            try {
                System.Threading.Thread.Sleep(1500);
                foreach (string JobID in MainJobs)
                {
                    status = DownloadedJobStatus(JobID);
                    if (status == 0 || status == 3) return status;
                }

            } catch(Exception ex) {LogString = ex.Message; status = 0; }
            return status;
        }
        /// <summary>
        /// Statuses are tested in this order: any containing "failed" gives 3, then any containing
        /// "completed" gives 2, then exactly "downloaded" gives 1, and everything else gives 0. A
        /// null job fails on JobStatus inside the try and also gives 0.
        /// </summary>
        public int DownloadedJobStatus(string jobID)
        {
            //This function needs to check on the status of the jobID.  First we need to query the iDRAC using the LCJob object.
            LCJob MyJob = QueryFWJob(jobID);
            int status = 0;
            try
            {

                if (MyJob.JobStatus.ToLower().Contains("failed"))
                {
                    status = 3;
                    // On failure, LogString is replaced with the job's Message and MessageID so
                    // the caller can report them.
                    LogString = "The JOBID " + jobID + " has failed with the following message: \n";
                    LogString = LogString + MyJob.Message;
                    LogString = LogString + "\nMessageID: " + MyJob.MessageID + "\n";
                    return status;
                }
                if (MyJob.JobStatus.ToLower().Contains("completed"))
                {
                    status = 2;
                    return status;
                }
                if (MyJob.JobStatus.ToLower() == "downloaded")
                {
                    status = 1;
                    return status;

                }


                status = 0;
                return status;
            }
            catch(Exception ex) { LogString = ex.Message; status = 0; return status; }
        }

        /// <summary>
        /// Returns 1 only when every tracked job reports completed. It stops at the first job that
        /// is not completed, and returns 0 for an empty list. LogString is reset, then each per-job
        /// check appends to it.
        /// </summary>
        public int InstallStatus()
        {
            LogString = " ";
            int status = 0;
            System.Threading.Thread.Sleep(1500);
            foreach (string JobID in MainJobs)
            {
                status = InstallStatus(JobID);
                if (status == 0) return status;
            }
            return status;
         }

        /// <summary>
        /// Returns 1 only when the job's status contains "completed", and 0 for anything else, a
        /// missing job, or an error. Each check appends status, message and MessageID lines to
        /// LogString.
        /// </summary>
        public int InstallStatus(string jobID)
        {

            System.Threading.Thread.Sleep(500);
            int status = 0;
            LogString = LogString + "Checking the status on JOBID: " + jobID + "\n";

            try
            {

                LCJob MyJob = QueryFWJob(jobID);
                // The null-conditional operators let these log lines run before the null check. A
                // missing job logs empty values.
                LogString = LogString + "Status: " + MyJob?.JobStatus + "\n";
                LogString = LogString + "Message: " + MyJob?.Message + "\n";
                LogString = LogString + "MessageID: " + MyJob?.MessageID + "\n";
                if (MyJob == null)
                {
                    LogString = LogString + "Status: " + MyJob?.JobStatus + "\n";
                    LogString = LogString + "Message: " + MyJob?.Message + "\n";
                    LogString = LogString + "MessageID: " + MyJob?.MessageID + "\n";
                    return 0;
                    
                }
                if (MyJob.JobStatus.ToLower().Contains("completed"))
                {
                    LogString = LogString + "Status: " + MyJob.JobStatus + "\n";
                    LogString = LogString + "Message: " + MyJob.Message + "\n";
                    LogString = LogString + "MessageID: " + MyJob.MessageID + "\n";

                    status = 1;
                    return status;
                }
                    LogString = LogString + "Status: " + MyJob.JobStatus + "\n";
                    LogString = LogString + "Message: " + MyJob.Message + "\n";
                    LogString = LogString + "MessageID: " + MyJob.MessageID + "\n";
                    status = 0;
            }
            catch (Exception ex) { LogString += ex.Message; status = 0; return status; }

            return status;
        }
        /// <summary>
        /// Deletes the reboot job first and then each tracked job, pausing between calls. The
        /// result reflects only the last deletion, and MainJobs itself is not cleared.
        /// </summary>
        public bool DeleteAllItems(string RebootJobID)
        {
            bool status = false;
            status = DeleteFWUpdateJob(RebootJobID);
            System.Threading.Thread.Sleep(500);
            foreach (string JobID in MainJobs)
            {
                status = DeleteFWUpdateJob(JobID);
                System.Threading.Thread.Sleep(1000);
                
            }
            return status;
        }

        /// <summary>
        /// Returns the job status in lower case, or "" when the job cannot be read or the query
        /// throws.
        /// </summary>
        public string GetPackageStatus(string JobID)
        {
            string status = "";
            try
            {
                LCJob MyJob = QueryFWJob(JobID);
                if (MyJob != null)
                {
                    status = MyJob.JobStatus;
                    status = status.ToLower();
                }
                
                return status;
            }
            catch (Exception ex) { LogString = ex.Message; status = ""; return status; }
        }

        /// <summary>
        /// Gets one DCIM_LifecycleJob by InstanceID. For example, "JID_1" requests
        /// "...DCIM_LifecycleJob?InstanceID=JID_1+__cimnamespace=root/dcim". It returns null on an
        /// empty response or any error, and appends the error to LogString.
        /// </summary>
        public LCJob QueryFWJob(string jobID)
        {
            LCJob job;
            string enumerateUri = string.Empty;
            try
            {
                enumerateUri = string.Format("{0}{1}{2}", "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob?" +
                    "InstanceID=", jobID, "+__cimnamespace=root/dcim");

                string oResponse = WSManobjSession.Get(enumerateUri, 0);

                if (!string.IsNullOrEmpty(oResponse))
                {
                    System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                    xDoc.XmlResolver = null;
                    // The response is parsed before deserializing, so malformed XML reaches the
                    // catch here. XmlResolver is null so no external resources are loaded.
                    xDoc.LoadXml(oResponse);
                    System.IO.StringReader theReader = new System.IO.StringReader(xDoc.OuterXml);
                    job = Deserialze<LCJob>(theReader);

                    return job;
                }
            }
            catch (Exception ex) { LogString += ex.Message; return null; }
            return null;
        }

        /// <summary>
        /// Sends DeleteJobQueue with a single JobID parameter to the job service. The result is the
        /// ReturnValue check from InvokeMethod.
        /// </summary>
        public bool DeleteFWUpdateJob(string jobID)
        {
            bool result = false;
            string methodName = "DeleteJobQueue";
            string classUri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService";

            System.Collections.ArrayList parameters = new System.Collections.ArrayList();
            parameters.Add(new[] { "JobID", jobID });

            try {
                result = InvokeMethod(methodName, classUri, parameters);
            } catch(Exception ex) { LogString = ex.Message; return false; }

            return result;
        }

        /// <summary>
        /// Sends DeleteJobQueue with no parameters, so the input element is empty.
        /// </summary>
        public bool AllDeleteFWUpdateJob()
        {
            bool result = false;
            string methodName = "DeleteJobQueue";
            string classUri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService";

            System.Collections.ArrayList parameters = new System.Collections.ArrayList();
            

            try {
                result = InvokeMethod(methodName, classUri, parameters);
            } catch(Exception ex) { LogString = ex.Message; return false; }

            return result;
        }

        /// <summary>
        /// Sends DeleteJobQueue with the literal JobID JID_CLEARALL.
        /// </summary>
        public bool AllJobs()
        {
            bool result = false;
            string methodName = "DeleteJobQueue";
            string classUri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService";

            System.Collections.ArrayList parameters = new System.Collections.ArrayList();
            parameters.Add(new[] { "JobID", "JID_CLEARALL" });

            try {
                result = InvokeMethod(methodName, classUri, parameters);
            } catch(Exception ex) { LogString = ex.Message; return false; }

            return result;
        }

        /// <summary>
        /// Resolves the job service instance, formats the parameters, invokes the method and
        /// returns true only when the response holds exactly one ReturnValue of 0 or 4096. A null
        /// response makes IsXmlStatusSuccessful throw, and the catch returns false.
        /// </summary>
        public bool InvokeMethod(string methodName, string classUri, System.Collections.ArrayList parameters)
        {
            bool result = false;

            try
            {
                string errorString = string.Empty;
                string nameSpaceUri = string.Empty;
                string instanceUri = string.Empty;
                string keyValue = string.Empty;

                bool rtn = getFWServiceInstanceInfo(classUri, out nameSpaceUri, out instanceUri, out errorString);


                    if(rtn && !string.IsNullOrEmpty(nameSpaceUri) && !string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(errorString))
                    {

                        // For methods other than DeleteJobQueue, the Name=JobService and
                        // CreationClassName=DCIM_JobService selectors swap places.
                        // "?CreationClassName=DCIM_JobService+Name=JobService" becomes
                        // "?Name=JobService+CreationClassName=DCIM_JobService". The DCIM_Temp
                        // placeholder is needed because two direct replacements would turn both
                        // selectors into the same text.
                        if (instanceUri.Contains("JobService") && !methodName.Contains("DeleteJobQueue"))
                        {
                            instanceUri = instanceUri.Replace("Name=JobService", "CreationClassName=DCIM_Temp");
                            instanceUri = instanceUri.Replace("CreationClassName=DCIM_JobService", "Name=JobService");
                            instanceUri = instanceUri.Replace("CreationClassName=DCIM_Temp", "CreationClassName=DCIM_JobService");
                        }


                        string xml = FormatInputParameters(methodName, nameSpaceUri, parameters);
                        System.Xml.XmlDocument xDoc = InvokeIt(WSManobjSession, instanceUri, methodName, xml);
                        result = IsXmlStatusSuccessful(xDoc, out keyValue);
                    }



            }
            catch (Exception ex) { LogString = ex.Message;  return false; }

            return result;
        }


        /// <summary>
        /// Enumerates the given class with endpoint references only, keeps the selector part of the
        /// first reference, and attaches it to the job service resource URI. The namespace is fixed
        /// to the job service. Whatever class is passed, the result therefore addresses the job
        /// service. An empty enumeration returns false with errorString left empty.
        /// </summary>
        public bool getFWServiceInstanceInfo(string strOSDClassURI, out string namespaceuri, out string instanceuri, out string errorString)
        {
            bool result = false;
            errorString = string.Empty;
            namespaceuri = string.Empty;
            instanceuri = string.Empty;

            try
            {
                WSManAutomation.IWSManEnumerator enumResults = (WSManAutomation.IWSManEnumerator)WSManobjSession.Enumerate(strOSDClassURI, "", "",
                    ((WSManAutomation.IWSManEx3)WsmanObj).EnumerationFlagReturnEPR());

                if (enumResults != null)
                {
                    System.Xml.XmlDocument[] respDocs = GetResponseItems(enumResults);

                    if (respDocs != null && respDocs.Length > 0)
                    {
                        osdInstanceURI = convertSelectorsToURI(respDocs[0].SelectSingleNode("//wsa:EndpointReference",
                            CreateNsMgr(respDocs[0].DocumentElement)));
                        if (string.IsNullOrEmpty(osdInstanceURI))
                        {
                            errorString = "OSD Instance URI is NULL or empty";
                        }
                        else
                        {
                            // This local variable hides the InstanceString field, which stays
                            // unchanged. The cut starts at the "?" that convertSelectorsToURI
                            // always adds, for example "R?A=1+B=2" gives "?A=1+B=2".
                            string InstanceString = osdInstanceURI.Substring(osdInstanceURI.IndexOf('?'));
                            instanceuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService" + InstanceString;
                            System.Xml.XmlNode[] nodes = new System.Xml.XmlNode[respDocs.Length];
                            if (nodes.Length > 0)
                            {
                                int index = 0;
                                foreach (System.Xml.XmlDocument doc in respDocs)
                                {
                                    nodes[index++] = doc.DocumentElement;
                                }
                                namespaceuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/DCIM_JobService";
                                result = true;
                            }
                            else
                            {
                                errorString = "Unable to parse responses for OSD NS uri";
                            }
                        }
                    }

                }
                else
                {
                    errorString = "Unable to enumerate instances of FW Installed service";
                }

            }
            catch (Exception ex) { LogString = ex.Message;  result = false; return result; }

            return result;
        }



        /// <summary>
        /// Invokes the method and, when the single ReturnValue is 0 or 4096, reads the job
        /// referenced in the response through CheckJobStatus. It returns null for any other code, a
        /// missing response, empty arguments, or an exception.
        /// </summary>
        public LCJob InvokeJob(string methodName, string instanceUri, string xml)
        {

            string statusCode = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(instanceUri) && !string.IsNullOrEmpty(methodName))
                {

                    System.Xml.XmlDocument xDoc = InvokeIt(WSManobjSession, instanceUri, methodName, xml);

                    if (xDoc != null && IsXmlStatusSuccessful(xDoc, out statusCode))
                    {
                        if (statusCode == "0")
                        {
                            LCJob job = CheckJobStatus(xDoc);
                            return job;
                        }
                        else
                        {
                            if (statusCode == "4096")
                            {
                                LCJob job = CheckJobStatus(xDoc);
                                return job;
                            }
                        }
                    }
                    else
                        return null;
                }
            }
            catch (Exception e)
            { LogString = e.Message;  return null; }
            return null;
        }

        /// <summary>
        /// Applies the same checks as IsXmlStatusSuccessful, but on failure also writes the first
        /// Message value, or the lookup error, to LogString. statusCode stays "2" unless the check
        /// passes.
        /// </summary>
        public bool IsXmlStatusSuccessful2(System.Xml.XmlDocument document, out string statusCode)
        {
            statusCode = "2";
            if (!document.HasChildNodes)
            {
                return false;
            }

            string errorMessage;
            System.Collections.Generic.IList<string> nodeValues = ReadKeyValues(document, "ReturnValue", out errorMessage);
            string messageError;
            System.Collections.Generic.IList<string> messageValues = ReadKeyValues(document, "Message", out messageError);
            if (errorMessage.Length > 0)
            {
                LogString = messageValues.Count > 0 ? messageValues[0] : errorMessage;
                return false;
            }
            if ((nodeValues == null) || (nodeValues.Count < 1) || (nodeValues.Count > 1))
            {

                LogString = messageValues.Count > 0 ? messageValues[0] : errorMessage;
                return false;
            }
            if ((nodeValues[0] != "0") && (nodeValues[0] != "4096"))
            {
                LogString = messageValues.Count > 0 ? messageValues[0] : errorMessage;
                return false;
            }

            statusCode = nodeValues[0];
            return true;
        }

        /// <summary>
        /// Passes only when the document has exactly one ReturnValue element and its text is "0" or
        /// "4096". For example, one ReturnValue of 4096 gives true with "4096", while two
        /// ReturnValue elements give false. On any failure statusCode stays "2".
        /// </summary>
        public bool IsXmlStatusSuccessful(System.Xml.XmlDocument document, out string statusCode)
        {
            statusCode = "2";
            if (!document.HasChildNodes)
            {
                return false;
            }
            
            string errorMessage;
            System.Collections.Generic.IList<string> nodeValues = ReadKeyValues(document, "ReturnValue", out errorMessage);


            if (errorMessage.Length > 0)
            {

                return false;
            }
            if ((nodeValues == null) || (nodeValues.Count < 1) || (nodeValues.Count > 1))
            {
                return false;
            }

            if ((nodeValues[0] != "0") && (nodeValues[0] != "4096"))
            {
                return false;
            }

            statusCode = nodeValues[0];
            return true;
        }

        /// <summary>
        /// Selects every "//prefix:key" node and returns their texts with newlines removed. An
        /// empty text is rewritten to "4096" in the document itself, so a blank ReturnValue counts
        /// as success. When nothing matches, errorString describes the missing key and the list is
        /// empty.
        /// </summary>
        protected System.Collections.Generic.IList<string> ReadKeyValues(System.Xml.XmlDocument document, string key, out string errorString)
        {
            System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
            System.Xml.XmlNamespaceManager nsMgr = CreateNsMgr(document.FirstChild);

            string prefix = GetXpathPrefix(document);

            System.Xml.XmlNodeList nodes = document.SelectNodes(prefix + key, nsMgr);
            if (nodes != null)
            {
                if (nodes.Count > 0)
                {
                    foreach (System.Xml.XmlNode X in nodes)
                    {
                        X.InnerText = X.InnerText.Replace("\n", "");
                        if (string.IsNullOrEmpty(X.InnerText))
                        {
                            X.InnerText = "4096";
                        }
                        values.Add(X.InnerText);
                    }
                    errorString = "";
                }
                else
                {
                    errorString = "No nodes returned in document for key:" + key;
                }
            }
            else
            {
                errorString = "No nodes returned in document for key:" + key;
            }

            return values;
        }

        /// <summary>
        /// Builds an XPath prefix from the root element's first child, for example prefix "n1"
        /// gives "//n1:". When there is no prefix it falls back to the literal "//n1:", which
        /// resolves only if the document declares n1.
        /// </summary>
        protected static string GetXpathPrefix(System.Xml.XmlDocument oDocument)
        {
            string tagPrefix = getDefinedNamespace(oDocument.FirstChild);

            string prefix;
            if (!string.IsNullOrEmpty(tagPrefix))
            {
                prefix = "//" + tagPrefix + ":"; // For xpath
            }
            else
            {
                prefix = "//n1:"; // For xpath
            }
            return prefix;

        }
        /// <summary>
        /// Returns the prefix of the node's first child, not a namespace URI. It returns "" for a
        /// null or childless node, or for an unprefixed child.
        /// </summary>
        public static string getDefinedNamespace(System.Xml.XmlNode oNode)
        {
            string result = string.Empty;
            if (oNode != null)
            {
                if (oNode.HasChildNodes)
                {
                    try
                    {
                        if (oNode.FirstChild != null)
                        {
                            result = oNode.FirstChild.Prefix;
                        }
                        else
                        {
                            return result;
                        }
                    }
                    catch (Exception ex) { LogString = ex.Message; return string.Empty; }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the method with flags 0 and parses the reply with no XmlResolver. It returns null
        /// on an empty reply or any error, and callers treat that null as failure.
        /// </summary>
        protected System.Xml.XmlDocument InvokeIt(WSManAutomation.IWSManSession oSession,
            string sTargetObjectURI, string sMethodName, string sInputParameters)
        {
            string instanceResponse = string.Empty;
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.XmlResolver = null;

            try
            {
                instanceResponse = oSession.Invoke(sMethodName, sTargetObjectURI, sInputParameters, 0);

                if (string.IsNullOrEmpty(instanceResponse))
                    return null;
                document.LoadXml(instanceResponse);

            }
            catch (Exception ex) { LogString = ex.Message;  return null; }
            return document;
        }

        /// <summary>
        /// Finds the job reference in a method response: the Job element, or RebootJobID when the
        /// root element's name contains CreateReboot. It converts that reference to a URI and gets
        /// the job. It returns the deserialized LCJob, or null when the get never succeeds or the
        /// reply does not deserialize.
        /// </summary>
        public LCJob CheckJobStatus(System.Xml.XmlDocument requestDocument)
        {
            LCJob job = null;
            string prefix = GetXpathPrefix(requestDocument);

            string jobNode = prefix + "Job";
            string instanceUri = string.Empty;
            if (requestDocument.DocumentElement.Name.Contains("CreateReboot"))
            {
                jobNode = prefix + "RebootJobID";
            }
            // A missing job element gives null here, and convertSelectorsToURI then throws to the
            // caller, which InvokeJob catches.
            instanceUri = convertSelectorsToURI(requestDocument.SelectSingleNode(jobNode, CreateNsMgr(requestDocument.FirstChild)));
            // Install and reboot responses can reference DCIM_SoftUpdateConcreteJob. Renaming it
            // makes the get read the same job as a DCIM_LifecycleJob, the type that LCJob
            // deserializes.
            if ((requestDocument.DocumentElement.Name.Contains("InstallFrom")) ||
                (requestDocument.DocumentElement.Name.Contains("CreateReboot")))
            {
                instanceUri = instanceUri.Replace("DCIM_SoftUpdateConcreteJob", "DCIM_LifecycleJob");
            }

            string response = string.Empty;

            int count = 0;
            // Up to five attempts, pausing ten seconds after each failure, so about fifty seconds
            // at most before giving up. A successful get breaks out at once. If every attempt
            // fails, response stays empty and null is returned.
            while (count < 5)
            {
                try
                {
                    response = WSManobjSession.Get(instanceUri, 0);
                }
                catch (Exception ex) { LogString = ex.Message; count++; System.Threading.Thread.Sleep(10000); continue; }
                break;
            }

            if (!string.IsNullOrEmpty(response))
            {
                System.IO.StringReader theReader = new System.IO.StringReader(response);
                try
                {
                    job = Deserialze<LCJob>(theReader);
                }
                catch (Exception ex) { LogString = ex.Message; }

            }
            return job;
        }

        public static string GetLogString()
        {
            return LogString;

        }

        /// <summary>
        /// Adds an existing job ID so the later schedule, status and delete calls include it.
        /// Duplicates are not checked.
        /// </summary>
        public void UpdateMain(string JobId)
        {
            MainJobs.Add(JobId);
        }
        /// <summary>
        /// Lists every DCIM_LifecycleJob instance the device returns, with no status filter, as
        /// blocks of labelled fields separated by blank lines. On an error it returns the exception
        /// message itself, which callers cannot tell apart from a listing.
        /// </summary>
        public string ListAllPendingJobs()
        {
            string ClassName = "DCIM_LifecycleJob";
            string instanceUri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/" + ClassName;
            string DeserializedResponse = "";
            try
            {
                WSManAutomation.IWSManEnumerator enumeratorObj = (WSManAutomation.IWSManEnumerator)WSManobjSession.Enumerate(instanceUri, "", "",
                    ((WSManAutomation.IWSManEx3)WsmanObj).EnumerationFlagReturnObjectAndEPR());
                if (enumeratorObj != null)
                {
                    System.Xml.XmlDocument[] documents = GetResponseItems(enumeratorObj);
                    foreach (System.Xml.XmlDocument document in documents)
                    {
                        var strAlias = getDefinedNamespace(document.FirstChild);
                        var nsMgr = CreateNsMgr(document.FirstChild);
                        var dataNode = document.SelectSingleNode("//" + strAlias + ":" + ClassName, nsMgr);
                        var serializedData = new System.IO.StringReader(dataNode.OuterXml);
                        var DeserializedObject = Deserialze<LCJob>(serializedData);
                        DeserializedResponse += ClassName;
                        DeserializedResponse = DeserializedResponse + "\r\n\t InstanceID = " + DeserializedObject.InstanceID;
                        DeserializedResponse = DeserializedResponse + "\r\n\t JobStartTime = " + DeserializedObject.JobStartTime;
                        DeserializedResponse = DeserializedResponse + "\r\n\t JobStatus = " + DeserializedObject.JobStatus;
                        DeserializedResponse = DeserializedResponse + "\r\n\t JobUntilTime = " + DeserializedObject.JobUntilTime;
                        DeserializedResponse = DeserializedResponse + "\r\n\t Message = " + DeserializedObject.Message;
                        DeserializedResponse = DeserializedResponse + "\r\n\t Name = " + DeserializedObject.Name;
                        DeserializedResponse = DeserializedResponse + "\r\n\t PercentComplete = " + DeserializedObject.PercentComplete;
                        DeserializedResponse = DeserializedResponse + "\r\n\t MessageID = " + DeserializedObject.MessageID;
                        DeserializedResponse = DeserializedResponse + "\r\n\r\n";
                    }
                }
            }
            catch (Exception ex) { LogString = ex.Message; return ex.Message; }
            return DeserializedResponse;
        }

        /// <summary>
        /// Concatenates the SystemID of every DCIM_SystemView instance with no separator. Normally
        /// one instance gives one ID. It returns "" on error and adds a note to LogString.
        /// </summary>
        public string getSystemID()
        {
            string ClassName = "DCIM_SystemView";
            string instanceUri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/" + ClassName;
            string DeserializedResponse = "";
            try
            {
                WSManAutomation.IWSManEnumerator enumeratorObj = (WSManAutomation.IWSManEnumerator)WSManobjSession.Enumerate(instanceUri, "", "",
                    ((WSManAutomation.IWSManEx3)WsmanObj).EnumerationFlagReturnObjectAndEPR());
                if (enumeratorObj != null)
                {
                    System.Xml.XmlDocument[] documents = GetResponseItems(enumeratorObj);
                    foreach (System.Xml.XmlDocument document in documents)
                    {
                        var strAlias = getDefinedNamespace(document.FirstChild);
                        var nsMgr = CreateNsMgr(document.FirstChild);
                        var dataNode = document.SelectSingleNode("//" + strAlias + ":" + ClassName, nsMgr);
                        var serializedData = new System.IO.StringReader(dataNode.OuterXml);
                        var DeserializedObject = Deserialze<SysView>(serializedData);

                        DeserializedResponse += DeserializedObject.SystemID;
                    }
                }
            }
            catch (Exception ex) { LogString = ex.Message;
                   LogString = LogString + "\r\nUnable to determine systemID from DCIM_SystemView.";
                    return "";
                }
            return DeserializedResponse;
        }

    }//End class WSManBase

}

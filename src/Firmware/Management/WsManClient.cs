using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using WSManAutomation;

namespace Firmware.Management
{
    /// <summary>
    /// WS-Management client over a single session. Most methods catch their own exceptions, report
    /// through the static LastError, and return null, false, 0 or an empty string instead of
    /// throwing.
    /// </summary>
    public class WsManClient
    {
        public WSMan WsMan;
        protected IWSManSession Session;
        protected string ResourceUri;
        public string ServerUrl;
        public string ConnectionError = "";
        public SoftwareIdentity Instance = new SoftwareIdentity();
        public string MatchedInstanceId = "";
        public List<string> JobIds = new List<string>();

        public WsManClient(string url, string userName, string password)
        {
            JobIds.Clear();
            WsMan = new WSManClass();
            Connect(url, userName, password);
        }

        public WsManClient()
        {
            JobIds.Clear();
            WsMan = new WSManClass();
        }

        /// <summary>
        /// These statics are shared by every instance and thread. LastError is overwritten or
        /// appended to by nearly every method, so it reflects only the most recent call.
        /// </summary>
        public static string LastError = "";
        public static string InstallPath = "";
        public static bool JobReady = false;
        public static string ActiveHost = "";

        public string ReadInstallPath()
        {
            try
            {
                // The 64-bit registry view is used even from a 32-bit process. A missing key makes
                // regKey null, which throws and falls to the default below.
                using (RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    using (RegistryKey regKey = localKey.OpenSubKey(StringLookup.Get(18)))
                    {
                        string path = regKey.GetValue(StringLookup.Get(180)) as string;
                        if (!string.IsNullOrEmpty(path))
                        {
                            return path;
                        }
                    }
                }
            }
            catch { }
            // Reached when the key or value is missing, empty, or unreadable.
            return StringLookup.Get(211);
        }

        public string FormatEntry(string host, int port)
        {
            return string.Format(StringLookup.Get(220), host, port);
        }

        public void Connect(string url, string userName, string password)
        {
            // Reconnecting discards the job ids gathered on the previous session.
            JobIds.Clear();
            ConnectionError = "";
            LastError = "";

            // The constructors always assign WsMan, so this guards only against the public field
            // being cleared.
            if (WsMan == null)
            {
                ConnectionError = StringLookup.Get(239);
                return;
            }
            try
            {
                IWSManConnectionOptions connectionOptions = (IWSManConnectionOptions)((IWSManEx3)WsMan).CreateConnectionOptions();
                connectionOptions.UserName = userName;
                connectionOptions.Password = password;
                // These are bit flags, so OR keeps each one. Username/password credentials, UTF-8,
                // and skipped CA and CN checks are combined, and Basic authentication is added
                // next.
                int flags = ((IWSManEx3)WsMan).SessionFlagCredUsernamePassword() | ((IWSManEx3)WsMan).SessionFlagSkipCACheck() | ((IWSManEx3)WsMan).SessionFlagSkipCNCheck() | ((IWSManEx3)WsMan).SessionFlagUTF8();
                flags = flags | ((IWSManEx3)WsMan).SessionFlagUseBasic();
                Session = (IWSManSession)((IWSManEx3)WsMan).CreateSession(string.Format(StringLookup.Get(308), url), flags, connectionOptions);
                ConnectionError = "";
            }
            catch (Exception ex)
            {
                // On failure Session keeps its previous value, null for a new instance. Later
                // calls then throw inside their own try blocks and report through LastError.
                LastError = ex.Message;
                ConnectionError = ex.Message;
            }
        }

        public void EnumerateInstances()
        {
            string className = StringLookup.Get(343);
            string classUri = StringLookup.Get(386) + className;
            List<SoftwareIdentity> instances = new List<SoftwareIdentity>();

            try
            {
                IWSManEnumerator enumerator = (IWSManEnumerator)Session.Enumerate(classUri, "", "", ((IWSManEx3)WsMan).EnumerationFlagReturnObjectAndEPR());

                if (enumerator != null)
                {
                    XmlDocument[] documents = ReadDocuments(enumerator);
                    foreach (XmlDocument document in documents)
                    {
                        string prefix = GetNodePrefix(document.FirstChild);
                        XmlNamespaceManager nsmgr = CreateNamespaceManager(document.FirstChild);
                        XmlNode selected = document.SelectSingleNode(StringLookup.Get(487) + prefix + StringLookup.Get(492) + className, nsmgr);
                        StringReader stringReader = new StringReader(selected.OuterXml);
                        SoftwareIdentity identity = Deserialize<SoftwareIdentity>(stringReader);
                        instances.Add(identity);
                    }
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
            }
        }

        /// <summary>
        /// Returns 1 on the first match and 0 otherwise. Both sides are trimmed before comparing,
        /// and MatchedInstanceId keeps the trimmed id. A null instanceId or InstanceID throws into
        /// the catch and yields 0.
        /// </summary>
        public int FindInstance(string instanceId)
        {
            int result = 0;
            MatchedInstanceId = "";

            try
            {
                List<SoftwareIdentity> instances = GetInstances();
                instanceId = instanceId.Trim();
                // GetInstances returns null on failure but an empty list when nothing matched.
                // Either way the result is 0.
                if (instances == null)
                {
                    return result;
                }
                foreach (SoftwareIdentity identity in instances)
                {
                    string id = identity.InstanceID;
                    id = id.Trim();
                    if (id == instanceId)
                    {
                        result = 1;
                        MatchedInstanceId = identity.InstanceID;
                        MatchedInstanceId = MatchedInstanceId.Trim();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                result = 0;
                return result;
            }

            return result;
        }

        public List<SoftwareIdentity> GetInstances()
        {
            string className = StringLookup.Get(343);
            string classUri = StringLookup.Get(386) + className;
            // The result is an empty list when the enumerator is null or no document matched, and
            // null only when an exception occurred.
            List<SoftwareIdentity> instances = new List<SoftwareIdentity>();

            try
            {
                IWSManEnumerator enumerator = (IWSManEnumerator)Session.Enumerate(classUri, "", "", ((IWSManEx3)WsMan).EnumerationFlagReturnObjectAndEPR());

                if (enumerator != null)
                {
                    XmlDocument[] documents = ReadDocuments(enumerator);
                    foreach (XmlDocument document in documents)
                    {
                        string prefix = GetNodePrefix(document.FirstChild);
                        XmlNamespaceManager nsmgr = CreateNamespaceManager(document.FirstChild);
                        // SelectSingleNode returns null when the document lacks the class element.
                        // OuterXml then throws, and the whole call returns null.
                        XmlNode selected = document.SelectSingleNode(StringLookup.Get(487) + prefix + StringLookup.Get(492) + className, nsmgr);
                        StringReader stringReader = new StringReader(selected.OuterXml);
                        SoftwareIdentity identity = Deserialize<SoftwareIdentity>(stringReader);
                        instances.Add(identity);
                    }
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
            return instances;
        }

        public static T Deserialize<T>(StringReader reader)
        {
            // A new serializer is built for each call. T must be a public type with a
            // parameterless constructor for XmlSerializer.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            object result = serializer.Deserialize(reader);
            return (T)result;
        }

        public string CreateJobId()
        {
            string jobId = "";

            try
            {
                LifecycleJob job = CreateJob();
                jobId = job.InstanceID;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                jobId = "";
                return jobId;
            }

            return jobId;
        }

        public LifecycleJob CreateJob()
        {
            string methodName = StringLookup.Get(495);
            string serviceUri = StringLookup.Get(526);
            LifecycleJob job = null;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The single parameter is sent with the value "1".
            parameters.Add(StringLookup.Get(712), 1.ToString());

            try
            {
                string namespaceUri;
                string selectorUri;
                string error;
                bool found = TryGetEnumerationResult(serviceUri, out namespaceUri, out selectorUri, out error);
                // All three outputs must be usable and no error reported. Otherwise null is
                // returned without a request being sent.
                if (found && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(selectorUri) && string.IsNullOrEmpty(error))
                {
                    string request = BuildRequestXml(methodName, namespaceUri, parameters);
                    job = CreateJobResource(methodName, selectorUri, request);
                    return job;
                }
                return null;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
        }

        public bool CreateScheduledTask(string jobId, string otherJobId)
        {
            bool result = false;
            // DateTime.Today has a zero time of day, so the deadline is midnight two days ahead.
            // Called at 18:00, that is 30 hours away, not 48.
            DateTime untilDate = DateTime.Today.AddDays(2d);
            string untilTime = untilDate.ToString(StringLookup.Get(739));
            string resourceUri = StringLookup.Get(768);
            ArrayList selList = new ArrayList();

            try
            {
                // The same key is added once per job id. Pairs are kept in an ArrayList rather
                // than a dictionary so repeated keys survive into the request.
                selList.Add(new string[2] { StringLookup.Get(920), jobId });
                selList.Add(new string[2] { StringLookup.Get(920), otherJobId });
                selList.Add(new string[2] { StringLookup.Get(937), StringLookup.Get(972) });
                selList.Add(new string[2] { StringLookup.Get(989), untilTime });
                result = InvokeMethod(StringLookup.Get(1008), resourceUri, selList);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            return result;
        }

        public bool CreateTaskForUser(string jobId)
        {
            bool result = false;
            // LastError is set before the call and appended to afterwards, so on return it holds a
            // progress trail rather than a single message.
            LastError = StringLookup.Get(1035);
            DateTime untilDate = DateTime.Today.AddDays(2d);
            string untilTime = untilDate.ToString(StringLookup.Get(739));
            string resourceUri = StringLookup.Get(768);
            ArrayList selList = new ArrayList();

            try
            {
                // Every job already collected in JobIds is scheduled together with jobId. With an
                // empty JobIds, only jobId is sent.
                foreach (string id in JobIds)
                {
                    selList.Add(new string[2] { StringLookup.Get(920), id });
                }
                selList.Add(new string[2] { StringLookup.Get(920), jobId });
                selList.Add(new string[2] { StringLookup.Get(937), StringLookup.Get(972) });
                selList.Add(new string[2] { StringLookup.Get(989), untilTime });
                result = InvokeMethod(StringLookup.Get(1008), resourceUri, selList);
                LastError += StringLookup.Get(1110);
            }
            catch (Exception ex)
            {
                LastError += ex.Message;
                return false;
            }
            return result;
        }

        public bool CreateExtendedTask()
        {
            bool result = false;
            // Five days from today's midnight. Called at 18:00, that is 4 days and 6 hours away.
            DateTime untilDate = DateTime.Today.AddDays(5d);
            string untilTime = untilDate.ToString(StringLookup.Get(739));
            string resourceUri = StringLookup.Get(768);
            ArrayList selList = new ArrayList();

            try
            {
                foreach (string id in JobIds)
                {
                    selList.Add(new string[2] { StringLookup.Get(920), id });
                }
                selList.Add(new string[2] { StringLookup.Get(937), StringLookup.Get(972) });
                selList.Add(new string[2] { StringLookup.Get(989), untilTime });
                result = InvokeMethod(StringLookup.Get(1008), resourceUri, selList);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            return result;
        }

        public bool CreateTaskForUsers(List<string> jobIds, string jobId)
        {
            bool result = false;
            DateTime untilDate = DateTime.Today.AddDays(2d);
            string untilTime = untilDate.ToString(StringLookup.Get(739));
            string resourceUri = StringLookup.Get(768);
            ArrayList selList = new ArrayList();

            try
            {
                foreach (string id in jobIds)
                {
                    selList.Add(new string[2] { StringLookup.Get(920), id });
                }
                selList.Add(new string[2] { StringLookup.Get(920), jobId });
                selList.Add(new string[2] { StringLookup.Get(937), StringLookup.Get(972) });
                selList.Add(new string[2] { StringLookup.Get(989), untilTime });
                result = InvokeMethod(StringLookup.Get(1008), resourceUri, selList);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            return result;
        }

        public bool CreateScheduledTask(string jobId)
        {
            bool result = false;
            DateTime untilDate = DateTime.Today.AddDays(2d);
            string untilTime = untilDate.ToString(StringLookup.Get(739));
            string resourceUri = StringLookup.Get(768);
            ArrayList selList = new ArrayList();

            try
            {
                selList.Add(new string[2] { StringLookup.Get(920), jobId });
                selList.Add(new string[2] { StringLookup.Get(937), StringLookup.Get(972) });
                selList.Add(new string[2] { StringLookup.Get(989), untilTime });
                result = InvokeMethod(StringLookup.Get(1008), resourceUri, selList);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            return result;
        }

        public LifecycleJob CreateJobByParameter(string value)
        {
            LifecycleJob job = null;
            string error = string.Empty;
            string namespaceUri = string.Empty;
            string selectorUri = string.Empty;
            string request = string.Empty;
            string methodName = StringLookup.Get(1175);
            string serviceUri = StringLookup.Get(526);

            bool found = TryGetEnumerationResult(serviceUri, out namespaceUri, out selectorUri, out error);
            if (found)
            {
                // value is inserted into the request through a format string without escaping.
                if (!string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(selectorUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(error))
                {
                    request = string.Format(StringLookup.Get(1230), methodName, namespaceUri, value);
                    try
                    {
                        job = CreateJobResource(methodName, selectorUri, request);
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                        return null;
                    }
                }
            }
            return job;
        }

        public string StartJob(string targetAddress, string jobArguments)
        {
            string jobId = "";
            string command = "";
            InstallPath = ReadInstallPath();
            if (InstallPath == "")
            {
                InstallPath = StringLookup.Get(211);
            }

            try
            {
                IPAddress[] addressList = Dns.GetHostAddresses(Environment.MachineName);
                string localAddress = string.Empty;
                string selectedAddress = string.Empty;
                List<string> matchingAddresses = new List<string>();
                List<string> allAddresses = new List<string>();
                string firstChoice = string.Empty;
                LifecycleJob job;

                // Address discovery runs only while no earlier job has succeeded. JobReady and
                // ActiveHost are static, so one success affects every instance.
                if (!JobReady)
                {
                    foreach (IPAddress address in addressList)
                    {
                        if (!IPAddress.IsLoopback(address) && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            localAddress = address.ToString();
                            // The network part is everything before the first
                            // StringLookup.Get(2400) separator. If either address lacks the
                            // separator, IndexOf returns -1, Substring throws, and the outer catch
                            // returns an empty id.
                            string targetNet = targetAddress.Substring(0, targetAddress.IndexOf(StringLookup.Get(2400)));
                            string localNet = localAddress.Substring(0, localAddress.IndexOf(StringLookup.Get(2400)));
                            allAddresses.Add(localAddress);
                            if (localNet == targetNet)
                            {
                                matchingAddresses.Add(localAddress);
                                selectedAddress = localAddress;
                            }
                        }
                    }
                    // With no prefix match, the last non-loopback IPv4 address seen is used. If
                    // there is none, this stays empty.
                    if (selectedAddress == string.Empty)
                    {
                        selectedAddress = localAddress;
                    }
                    // Among the prefix matches, the first whose second separator-delimited field
                    // equals the target's wins. Otherwise the last prefix match stays selected.
                    foreach (string candidate in matchingAddresses)
                    {
                        string targetOctet = targetAddress.Split(StringLookup.Get(2400).ToCharArray())[1];
                        string candidateOctet = candidate.Split(StringLookup.Get(2400).ToCharArray())[1];
                        if (candidateOctet == targetOctet)
                        {
                            selectedAddress = candidate;
                            break;
                        }
                    }
                    firstChoice = selectedAddress;

                    // A match by real subnet mask overrides the string-prefix choice, but only
                    // when it also shares the target's leading field. An empty result here has no
                    // separator, so the Substring below throws into the outer catch.
                    string subnetAddress = FindLocalAddressInSubnet(targetAddress);
                    string targetNetwork = targetAddress.Substring(0, targetAddress.IndexOf(StringLookup.Get(2400)));
                    string subnetNetwork = subnetAddress.Substring(0, subnetAddress.IndexOf(StringLookup.Get(2400)));
                    if (subnetNetwork == targetNetwork)
                    {
                        selectedAddress = subnetAddress;
                    }

                    command = string.Format(StringLookup.Get(2403), selectedAddress, InstallPath);
                    command += jobArguments;
                    job = SubmitJob(command, MatchedInstanceId);
                    PollJob(job, selectedAddress, allAddresses);

                    // The fallback order is the chosen address, then each remaining local address
                    // (polled, stopping at the first success), then firstChoice submitted once
                    // more without polling.
                    if (!JobReady)
                    {
                        foreach (string address in allAddresses)
                        {
                            selectedAddress = address;
                            command = string.Format(StringLookup.Get(2403), selectedAddress, InstallPath);
                            command += jobArguments;
                            job = SubmitJob(command, MatchedInstanceId);
                            PollJob(job, selectedAddress, null);
                            if (JobReady)
                            {
                                break;
                            }
                        }
                        if (!JobReady)
                        {
                            selectedAddress = firstChoice;
                            command = string.Format(StringLookup.Get(2403), selectedAddress, InstallPath);
                            command += jobArguments;
                            job = SubmitJob(command, MatchedInstanceId);
                        }
                    }
                }
                else
                {
                    command = string.Format(StringLookup.Get(2403), ActiveHost, InstallPath);
                    command += jobArguments;
                    job = SubmitJob(command, MatchedInstanceId);
                }

                if (job != null)
                {
                    jobId = job.InstanceID;
                    JobIds.Add(jobId);
                }
                else
                {
                    jobId = "";
                }
                // On success LastError holds the last command sent, not an error. Callers reading
                // it after StartJob get the command text.
                LastError = command;
                return jobId;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                jobId = "";
                LastError = LastError + StringLookup.Get(2615) + command + StringLookup.Get(2749) + MatchedInstanceId + StringLookup.Get(2778);
                return jobId;
            }
        }

        private void PollJob(LifecycleJob job, string address, List<string> triedAddresses)
        {
            if (job == null)
            {
                return;
            }
            LifecycleJob current = job;
            int attempts = 0;
            string currentId = current.InstanceID;

            while (true)
            {
                // Each poll waits a full minute before reading, so 50 polls span about 50 minutes.
                // When a read fails, the last known id is reused for the next read.
                Thread.Sleep(60000);
                if (current == null)
                {
                    current = GetJob(currentId);
                }
                else
                {
                    current = GetJob(current.InstanceID);
                }
                attempts++;

                if (current == null)
                {
                    // Only a run of null reads counts toward this throw. With 50 polls of 60 000
                    // ms each, the exception arrives after roughly 50 minutes of unreadable job
                    // state.
                    if (attempts >= 50)
                    {
                        throw new Exception(StringLookup.Get(2486));
                    }
                    continue;
                }

                currentId = current.InstanceID;
                // Reaching this branch marks the address as not working. The job is sent
                // SendJobCommand, and ActiveHost still records this address. The address is
                // removed from the caller's list so the retry loop in StartJob does not submit to
                // it again.
                if (attempts > 50 || current.MessageID == StringLookup.Get(2549))
                {
                    JobReady = false;
                    ActiveHost = address;
                    SendJobCommand(current.InstanceID);
                    Thread.Sleep(1000);
                    if (triedAddresses != null)
                    {
                        // StartJob passes its own allAddresses list here before it starts looping
                        // over it. Inside that loop it passes null, so the list is never changed
                        // while being enumerated, which would throw InvalidOperationException.
                        triedAddresses.Remove(address);
                    }
                    return;
                }

                // Any of these status matches sets the static JobReady. Later StartJob calls on
                // any instance then skip address discovery and submit straight to ActiveHost.
                if (current.JobStatus.ToLower().Contains(StringLookup.Get(2562))
                    || current.JobStatus.ToLower() == StringLookup.Get(2581)
                    || (current.JobStatus.ToLower() == StringLookup.Get(2602) && current.MessageID != StringLookup.Get(2549)))
                {
                    JobReady = true;
                    ActiveHost = address;
                    return;
                }
            }
        }

        public string FindLocalAddressInSubnet(string targetAddress)
        {
            IPAddress match = null;
            Dictionary<IPAddress, IPAddress> localAddresses = new Dictionary<IPAddress, IPAddress>();
            IPAddress target = IPAddress.Parse(targetAddress);

            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties properties = networkInterface.GetIPProperties();
                foreach (UnicastIPAddressInformation info in properties.UnicastAddresses)
                {
                    if (info.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !IPAddress.IsLoopback(info.Address))
                    {
                        // Dictionary.Add throws ArgumentException if two interfaces report the
                        // same address. The exception propagates to the caller.
                        localAddresses.Add(info.Address, info.IPv4Mask);
                    }
                }
            }

            // When no entry shares the target's subnet, match still holds the last address
            // visited. A non-empty address is therefore returned whenever any non-loopback IPv4
            // address exists, and empty only when none does.
            foreach (KeyValuePair<IPAddress, IPAddress> entry in localAddresses)
            {
                match = entry.Key;
                if (IsInSameSubnet(target, entry.Key, entry.Value))
                {
                    match = entry.Key;
                    break;
                }
            }
            if (match != null)
            {
                return match.ToString();
            }
            return string.Empty;
        }

        private bool IsInSameSubnet(IPAddress address, IPAddress localAddress, IPAddress subnetMask)
        {
            IPAddress localNetwork = GetNetworkAddress(localAddress, subnetMask);
            IPAddress network = GetNetworkAddress(address, subnetMask);
            return localNetwork.Equals(network);
        }

        private IPAddress GetNetworkAddress(IPAddress address, IPAddress subnetMask)
        {
            byte[] addressBytes = address.GetAddressBytes();
            byte[] maskBytes = subnetMask.GetAddressBytes();
            // An IPv4 address paired with a mask of another length (or the reverse) cannot be
            // masked byte by byte, so this throws.
            if (addressBytes.Length != maskBytes.Length)
            {
                throw new Exception();
            }
            byte[] networkBytes = new byte[addressBytes.Length];
            for (int i = 0; i < addressBytes.Length; i++)
            {
                networkBytes[i] = (byte)(addressBytes[i] & maskBytes[i]);
            }
            return new IPAddress(networkBytes);
        }

        public LifecycleJob SubmitJob(string command, string instanceId)
        {
            LifecycleJob job = null;
            string error = string.Empty;
            string namespaceUri = string.Empty;
            string selectorUri = string.Empty;
            string request = string.Empty;
            string methodName = StringLookup.Get(2781);
            string serviceUri = StringLookup.Get(526);

            bool found = TryGetEnumerationResult(serviceUri, out namespaceUri, out selectorUri, out error);
            if (found)
            {
                if (!string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(selectorUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(error))
                {
                    // The command and instance id are placed into the request through a format
                    // string without escaping.
                    request = string.Format(StringLookup.Get(2810), methodName, namespaceUri, command, instanceId);
                    try
                    {
                        job = CreateJobResource(methodName, selectorUri, request);
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                        return null;
                    }
                }
            }
            return job;
        }

        public string BuildRequestXml(string methodName, string namespaceUri, ArrayList parameters)
        {
            StringBuilder output = new StringBuilder();
            output.Append(string.Format(StringLookup.Get(4014), methodName, namespaceUri));
            // Values are escaped with SecurityElement.Escape; keys are inserted as they are.
            foreach (string[] pair in parameters)
            {
                output.Append(string.Format(StringLookup.Get(4071), pair[0], SecurityElement.Escape(pair[1])));
            }
            output.Append(string.Format(StringLookup.Get(4108), methodName));

            XmlDocument document = new XmlDocument();
            // Parsing only checks the text. The unparsed string is returned either way. Exceptions
            // other than FormatException propagate to the caller's catch.
            try
            {
                document.LoadXml(output.ToString());
            }
            catch (FormatException ex)
            {
                LastError = ex.Message;
            }
            return output.ToString();
        }

        public string BuildRequestXml(string methodName, string namespaceUri, IDictionary parameters)
        {
            StringBuilder output = new StringBuilder();
            string fallback = StringLookup.Get(4137);
            output.Append(string.Format(StringLookup.Get(4152), methodName, namespaceUri));
            foreach (DictionaryEntry entry in parameters)
            {
                // Unlike the ArrayList overload, neither keys nor values are escaped here.
                output.Append(string.Format(StringLookup.Get(4071), entry.Key, entry.Value));
            }
            output.Append(string.Format(StringLookup.Get(4108), methodName));

            XmlDocument document = new XmlDocument();
            try
            {
                document.LoadXml(output.ToString());
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return fallback;
            }
            return output.ToString();
        }

        public bool TryGetEnumerationResult(string resourceUri, out string namespaceUri, out string selectorUri, out string error)
        {
            bool result = false;
            error = string.Empty;
            namespaceUri = string.Empty;
            selectorUri = string.Empty;

            try
            {
                IWSManEnumerator enumerator = (IWSManEnumerator)Session.Enumerate(resourceUri, "", "", ((IWSManEx3)WsMan).EnumerationFlagReturnObjectAndEPR());
                if (enumerator != null)
                {
                    XmlDocument[] documents = ReadDocuments(enumerator);
                    if (documents != null && documents.Length > 0)
                    {
                        // The selector comes from the first document's endpoint reference. An
                        // empty result means the resource cannot be addressed, so the method
                        // reports not found.
                        string value = ReadNodeText(documents[0].SelectSingleNode(StringLookup.Get(4207), CreateNamespaceManager(documents[0].DocumentElement)));
                        if (string.IsNullOrEmpty(value))
                        {
                            return false;
                        }
                        selectorUri = value;
                        XmlNode[] nodes = new XmlNode[documents.Length];
                        int i = 0;
                        foreach (XmlDocument document in documents)
                        {
                            nodes[i++] = document.DocumentElement;
                        }
                        // The namespace is taken from the first child of the first document's
                        // root. The other documents are collected but not read.
                        namespaceUri = nodes[0].FirstChild.NamespaceURI;
                        result = true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            return result;
        }

        protected XmlDocument[] ReadDocuments(IWSManEnumerator enumerator)
        {
            ArrayList nodeList = new ArrayList();

            XmlDocument[] xmlNodes = null;
            int i = 0;
            if (enumerator != null)
            {
                try
                {
                    // An item that fails to parse is dropped, and only its message reaches
                    // LastError. The result can therefore hold fewer documents than the server
                    // sent.
                    while (!enumerator.AtEndOfStream)
                    {
                        // Setting XmlResolver to null stops the parser from fetching external
                        // resources referenced by the response.
                        XmlDocument myXmlDoc = new XmlDocument { XmlResolver = null };
                        try
                        {
                            myXmlDoc.LoadXml(enumerator.ReadItem());
                            nodeList.Add(myXmlDoc);
                        }
                        catch (Exception e)
                        {
                            LastError = e.Message;
                        }
                    }
                    xmlNodes = new XmlDocument[nodeList.Count];
                    foreach (XmlDocument node in nodeList)
                    {
                        xmlNodes[i++] = node;
                    }
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                }
            }
            // Null when the enumerator is null or reading fails outright. Callers that iterate the
            // result without a null check throw and fall into their own catch.
            return xmlNodes;
        }

        protected string ReadNodeText(XmlNode node)
        {
            return ReadNodeText(node, null);
        }

        protected string ReadNodeText(XmlNode node, string suffix)
        {
            string text = string.Empty;
            bool first = true;

            // The result is the address text, a separator, optionally suffix, then each selector,
            // joined by '+'. Nested references recurse. The result is empty when there are no
            // children or no address, and null on an exception.
            if (node.HasChildNodes)
            {
                XmlNamespaceManager nsmgr = CreateNamespaceManager(node);
                if (nsmgr != null)
                {
                    try
                    {
                        XmlNode address = node.SelectSingleNode(StringLookup.Get(4254), nsmgr);
                        if (address != null)
                        {
                            text = address.InnerText + StringLookup.Get(4295);
                            if (suffix != null && suffix.Length > 0)
                            {
                                text = text + StringLookup.Get(4298) + suffix;
                                first = false;
                            }
                            XmlNode selectorSet = node.SelectSingleNode(StringLookup.Get(4329), nsmgr);
                            // SelectSingleNode returns null when no selector set exists. The
                            // SelectNodes call then throws, and the method returns null.
                            foreach (XmlNode selector in selectorSet.SelectNodes(StringLookup.Get(4370), nsmgr))
                            {
                                if (!first)
                                {
                                    text = text + '+';
                                }
                                XmlNode reference = selector.SelectSingleNode(StringLookup.Get(4399), nsmgr);
                                if (reference != null)
                                {
                                    text += ReadNodeText(reference);
                                }
                                else
                                {
                                    // Each plain selector is formatted from its
                                    // StringLookup.Get(4457) attribute and inner text. A selector
                                    // without that attribute throws and yields null.
                                    text += string.Format(StringLookup.Get(4442), selector.Attributes[StringLookup.Get(4457)].Value, selector.InnerText);
                                }
                                first = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                        return null;
                    }
                }
            }
            return text;
        }

        public static XmlNamespaceManager CreateNamespaceManager(XmlNode xmlData)
        {
            XmlNamespaceManager manager = null;
            if (xmlData != null)
            {
                if (xmlData.HasChildNodes)
                {
                    try
                    {
                        // Two fixed prefixes are always registered. Prefixes declared on the node
                        // or its first child are added only when their attribute prefix equals
                        // StringLookup.Get(4674). The result is null for a null or childless node,
                        // or when registration fails.
                        manager = new XmlNamespaceManager(xmlData.OwnerDocument.NameTable);
                        manager.AddNamespace(StringLookup.Get(4466), StringLookup.Get(4477));
                        manager.AddNamespace(StringLookup.Get(4570), StringLookup.Get(4577));
                        foreach (XmlAttribute attr in xmlData.Attributes)
                        {
                            if (attr.Prefix == StringLookup.Get(4674))
                            {
                                manager.AddNamespace(attr.LocalName, attr.Value);
                            }
                        }
                        // Throws into the catch, returning null, if the first child is not an
                        // element and has no attribute collection.
                        foreach (XmlAttribute attr in xmlData.FirstChild.Attributes)
                        {
                            if (attr.Prefix == StringLookup.Get(4674))
                            {
                                manager.AddNamespace(attr.LocalName, attr.Value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                        return null;
                    }
                }
            }
            return manager;
        }

        public int CheckJobStatus(string jobId)
        {
            // LastError is overwritten here, not appended to. The status counts as done (1) only
            // if it contains StringLookup.Get(4754).
            LastError = StringLookup.Get(4685) + jobId + StringLookup.Get(2778);
            Thread.Sleep(1000);
            int result = 0;
            try
            {
                LifecycleJob job = GetJob(jobId);
                if (job == null)
                {
                    return 0;
                }
                if (job.JobStatus.ToLower().Contains(StringLookup.Get(4754)))
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            catch
            {
                result = 0;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Codes come from GetJobStatusCode: 3, 2, 1 or 0. The scan stops at the first 0 or 3.
        /// Otherwise the code of the last job is returned. An empty JobIds returns 0.
        /// </summary>
        public int CheckAllJobsStatus()
        {
            int result = 0;

            try
            {
                Thread.Sleep(1500);

                foreach (string jobId in JobIds)
                {
                    result = GetJobStatusCode(jobId);
                    if (result == 0 || result == 3)
                    {
                        return result;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                result = 0;
                return result;
            }
        }

        public int GetJobStatusCode(string jobId)
        {
            // GetJob returns null on failure. The JobStatus access then throws inside the try, and
            // the status becomes 0.
            LifecycleJob job = GetJob(jobId);

            int result = 0;

            try
            {
                // StringLookup.Get(2602) is tested before StringLookup.Get(2562), so a status
                // containing both maps to 3. StringLookup.Get(2581) must match the whole
                // lowercased status.
                if (job.JobStatus.ToLower().Contains(StringLookup.Get(2602)))
                {
                    result = 3;
                    LastError = StringLookup.Get(4771) + jobId + StringLookup.Get(4792);
                    LastError += job.Message;
                    LastError = LastError + StringLookup.Get(4875) + job.MessageID + StringLookup.Get(2778);
                    return result;
                }
                else if (job.JobStatus.ToLower().Contains(StringLookup.Get(2562)))
                {
                    result = 2;
                    return result;
                }
                else if (job.JobStatus.ToLower() == StringLookup.Get(2581))
                {
                    result = 1;
                    return result;
                }
                else
                {
                    result = 0;
                    return result;
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                result = 0;
                return result;
            }
        }

        /// <summary>
        /// Returns 1 only if every job's status contains StringLookup.Get(2562). It returns 0 at
        /// the first job that does not, and also when JobIds is empty.
        /// </summary>
        public int WaitForAllJobs()
        {
            LastError = StringLookup.Get(4900);
            int result = 0;
            Thread.Sleep(1500);

            foreach (string jobId in JobIds)
            {
                result = WaitForJob(jobId);
                if (result == 0)
                {
                    return result;
                }
            }
            return result;
        }

        public int WaitForJob(string jobId)
        {
            Thread.Sleep(500);
            int result = 0;
            // LastError accumulates across calls within WaitForAllJobs, which resets it once at
            // the start.
            LastError = LastError + StringLookup.Get(4903) + jobId + StringLookup.Get(2778);
            try
            {
                LifecycleJob job = GetJob(jobId);
                if (job == null)
                {
                    return 0;
                }
                AppendJobDetails(job);
                if (job.JobStatus.ToLower().Contains(StringLookup.Get(2562)))
                {
                    AppendJobDetails(job);
                    result = 1;
                    return result;
                }
                AppendJobDetails(job);
                result = 0;
            }
            catch (Exception ex)
            {
                LastError += ex.Message;
                result = 0;
                return result;
            }
            return result;
        }

        private static void AppendJobDetails(LifecycleJob job)
        {
            LastError = LastError + StringLookup.Get(4964) + job.JobStatus + StringLookup.Get(2778);
            LastError = LastError + StringLookup.Get(4981) + job.Message + StringLookup.Get(2778);
            LastError = LastError + StringLookup.Get(5000) + job.MessageID + StringLookup.Get(2778);
        }

        public bool SendJobCommandToAll(string jobId)
        {
            bool result = false;
            // The return value reflects only the last command sent. jobId is sent first, then
            // every id in JobIds, with a one-second pause after each.
            result = SendJobCommand(jobId);

            Thread.Sleep(500);
            foreach (string id in JobIds)
            {
                result = SendJobCommand(id);
                Thread.Sleep(1000);
            }

            return result;
        }

        public string GetJobStatus(string jobId)
        {
            string strResult = "";
            try
            {
                LifecycleJob job = GetJob(jobId);
                if (job != null)
                {
                    strResult = job.JobStatus;
                    strResult = strResult.ToLower();
                }
                return strResult;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                strResult = "";
                return strResult;
            }
        }

        public LifecycleJob GetJob(string jobId)
        {
            LifecycleJob job;
            string urlAddress = string.Empty;

            try
            {
                // The job URI is built from a fixed base, the job id and a fixed tail. An empty or
                // null response yields null, as does any exception.
                urlAddress = string.Format(StringLookup.Get(5023), StringLookup.Get(5042), jobId, StringLookup.Get(5202));
                string resp = Session.Get(urlAddress, 0);
                if (!string.IsNullOrEmpty(resp))
                {
                    XmlDocument myXmlDoc = new XmlDocument { XmlResolver = null };
                    myXmlDoc.LoadXml(resp);
                    StringReader stringReader = new StringReader(myXmlDoc.OuterXml);
                    job = Deserialize<LifecycleJob>(stringReader);
                    return job;
                }
            }
            catch (Exception ex)
            {
                LastError += ex.Message;
                return null;
            }
            return null;
        }

        public bool SendJobCommand(string jobId)
        {
            bool result = false;
            string methodName = StringLookup.Get(5253);
            string resourceUri = StringLookup.Get(768);
            ArrayList selList = new ArrayList();
            selList.Add(new string[2] { StringLookup.Get(5282), jobId });

            try
            {
                result = InvokeMethod(methodName, resourceUri, selList);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            return result;
        }

        public bool SendDefaultCommand()
        {
            bool result = false;
            string methodName = StringLookup.Get(5253);
            string resourceUri = StringLookup.Get(768);
            // No parameters are added, so the request body holds only the method wrapper.
            ArrayList selList = new ArrayList();

            try
            {
                result = InvokeMethod(methodName, resourceUri, selList);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            return result;
        }

        public bool SendAlternateCommand()
        {
            bool result = false;
            string methodName = StringLookup.Get(5253);
            string resourceUri = StringLookup.Get(768);
            ArrayList selList = new ArrayList();
            // This sends the same method as SendJobCommand, with a fixed selector value instead of
            // a job id.
            selList.Add(new string[2] { StringLookup.Get(5282), StringLookup.Get(5293) });

            try
            {
                result = InvokeMethod(methodName, resourceUri, selList);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            return result;
        }

        public bool InvokeMethod(string methodName, string resourceUri, ArrayList parameters)
        {
            bool result = false;
            try
            {
                string error = string.Empty;
                string namespaceUri = string.Empty;
                string selectorUri = string.Empty;
                string returnValue = string.Empty;
                bool found = TryGetResourceParts(resourceUri, out namespaceUri, out selectorUri, out error);
                if (found && !string.IsNullOrEmpty(namespaceUri) && !string.IsNullOrEmpty(selectorUri) && !string.IsNullOrEmpty(methodName) && string.IsNullOrEmpty(error))
                {
                    // The three Replace calls swap every occurrence of StringLookup.Get(5339) with
                    // StringLookup.Get(5425), using StringLookup.Get(5370) as a temporary. A
                    // becomes C, then B becomes A, then C becomes B. This holds only if the
                    // temporary never appears in selectorUri beforehand. The order of the three
                    // calls must not change.
                    if (selectorUri.Contains(StringLookup.Get(5318)) && !methodName.Contains(StringLookup.Get(5253)))
                    {
                        selectorUri = selectorUri.Replace(StringLookup.Get(5339), StringLookup.Get(5370));
                        selectorUri = selectorUri.Replace(StringLookup.Get(5425), StringLookup.Get(5339));
                        selectorUri = selectorUri.Replace(StringLookup.Get(5370), StringLookup.Get(5425));
                    }
                    string request = BuildRequestXml(methodName, namespaceUri, parameters);
                    XmlDocument response = InvokeAndLoadXml(Session, selectorUri, methodName, request);
                    if (response == null)
                    {
                        throw new Exception(StringLookup.Get(5492));
                    }
                    result = TryReadResultCode(response, out returnValue);
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return false;
            }
            return result;
        }

        public bool TryGetResourceParts(string resourceUri, out string namespaceUri, out string selectorUri, out string error)
        {
            bool result = false;
            error = string.Empty;
            namespaceUri = string.Empty;
            selectorUri = string.Empty;

            try
            {
                // Only endpoint references are requested here, unlike TryGetEnumerationResult,
                // which asks for objects and references.
                IWSManEnumerator enumerator = (IWSManEnumerator)Session.Enumerate(resourceUri, "", "", ((IWSManEx3)WsMan).EnumerationFlagReturnEPR());
                if (enumerator != null)
                {
                    XmlDocument[] documents = ReadDocuments(enumerator);
                    if (documents != null && documents.Length > 0)
                    {
                        // This also overwrites the ResourceUri field as a side effect, whether or
                        // not the lookup succeeds.
                        ResourceUri = ReadNodeText(documents[0].SelectSingleNode(StringLookup.Get(4207), CreateNamespaceManager(documents[0].DocumentElement)));
                        if (string.IsNullOrEmpty(ResourceUri))
                        {
                            error = StringLookup.Get(5561);
                        }
                        else
                        {
                            // Everything from the first '?' onward is kept as the selector part
                            // and attached to the fixed StringLookup.Get(768) base. If there is no
                            // '?', Substring(-1) throws and the method returns false.
                            string selectors = ResourceUri.Substring(ResourceUri.IndexOf('?'));
                            selectorUri = StringLookup.Get(768) + selectors;
                            namespaceUri = StringLookup.Get(768);
                            result = true;
                        }
                    }
                }
                else
                {
                    error = StringLookup.Get(5709);
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                result = false;
                return result;
            }
            return result;
        }

        public LifecycleJob CreateJobResource(string methodName, string resourceUri, string request)
        {
            string returnValue = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(resourceUri) && !string.IsNullOrEmpty(methodName))
                {
                    XmlDocument response = InvokeAndLoadXml(Session, resourceUri, methodName, request);
                    if (response != null && TryReadResultCode(response, out returnValue))
                    {
                        // Either accepted result code leads to reading the job the response points
                        // to. Anything else returns null without touching LastError.
                        if (returnValue == StringLookup.Get(5816) || returnValue == StringLookup.Get(5819))
                        {
                            return ParseJob(response);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
            return null;
        }

        public bool TryGetSimpleResult(XmlDocument myXmlDoc, out string returnValue)
        {
            returnValue = StringLookup.Get(5828);
            if (!myXmlDoc.HasChildNodes)
                return false;

            string error;
            IList<string> rtnValues = SelectNodeValues(myXmlDoc, StringLookup.Get(5831), out error);
            string faultError;
            IList<string> faultValues = SelectNodeValues(myXmlDoc, StringLookup.Get(5854), out faultError);

            // faultValues is never null because SelectNodeValues always returns a list. The first
            // fault text is preferred over the generic path error when setting LastError.
            if (error.Length > 0)
            {
                LastError = faultValues.Count > 0 ? faultValues[0] : error;
                return false;
            }

            // Exactly one return-value node must be present; zero or several are rejected with the
            // fault text.
            if (rtnValues == null || (rtnValues.Count < 1 || rtnValues.Count > 1))
            {
                LastError = faultValues.Count > 0 ? faultValues[0] : error;
                return false;
            }

            if (rtnValues[0] != StringLookup.Get(5816))
            {
                if (rtnValues[0] != StringLookup.Get(5819))
                {
                    LastError = faultValues.Count > 0 ? faultValues[0] : error;
                    return false;
                }
            }
            returnValue = rtnValues[0];
            return true;
        }

        /// <summary>
        /// Same rule as TryGetSimpleResult, but LastError is left untouched on failure.
        /// </summary>
        public bool TryReadResultCode(XmlDocument myXmlDoc, out string returnValue)
        {
            returnValue = StringLookup.Get(5828);
            if (!myXmlDoc.HasChildNodes)
                return false;

            string error;
            IList<string> rtnValues = SelectNodeValues(myXmlDoc, StringLookup.Get(5831), out error);
            if (error.Length > 0)
            {
                return false;
            }

            // Exactly one return-value node is required. Zero or several count as failure.
            if (rtnValues == null || (rtnValues.Count < 1 || rtnValues.Count > 1))
            {
                return false;
            }

            // Only the StringLookup.Get(5816) and StringLookup.Get(5819) codes are accepted. Any
            // other value leaves returnValue at its StringLookup.Get(5828) default.
            if (rtnValues[0] != StringLookup.Get(5816))
            {
                if (rtnValues[0] != StringLookup.Get(5819))
                {
                    return false;
                }
            }
            returnValue = rtnValues[0];
            return true;
        }

        protected IList<string> SelectNodeValues(XmlDocument xmlData, string nodePath, out string error)
        {
            List<string> rtnValues = new List<string>();
            XmlNamespaceManager nsmgr = CreateNamespaceManager(xmlData.FirstChild);
            string prefixPath = GetNamespaceXPath(xmlData);
            XmlNodeList xmlNodes = xmlData.SelectNodes(prefixPath + nodePath, nsmgr);

            if (xmlNodes != null && xmlNodes.Count > 0)
            {
                foreach (XmlNode node in xmlNodes)
                {
                    // The matched nodes are edited in place, so later queries on the same document
                    // see the cleaned text. An empty value becomes StringLookup.Get(5819), which
                    // the result-code checks accept as a valid return value.
                    node.InnerText = node.InnerText.Replace(StringLookup.Get(2778), "");
                    if (string.IsNullOrEmpty(node.InnerText))
                    {
                        node.InnerText = StringLookup.Get(5819);
                    }
                    rtnValues.Add(node.InnerText);
                }
                error = "";
            }
            else
            {
                error = StringLookup.Get(5869) + nodePath;
            }
            return rtnValues;
        }

        protected static string GetNamespaceXPath(XmlDocument xmlData)
        {
            // The prefix comes from the first child of the document's first child. Without one,
            // the StringLookup.Get(5946) path is used, and queries built on it match unprefixed
            // names.
            string defaultPrefix = GetNodePrefix(xmlData.FirstChild);
            string path;
            if (!string.IsNullOrEmpty(defaultPrefix))
            {
                path = StringLookup.Get(487) + defaultPrefix + StringLookup.Get(492);
            }
            else
            {
                path = StringLookup.Get(5946);
            }

            return path;
        }

        public static string GetNodePrefix(XmlNode node)
        {
            string ns = string.Empty;
            if (node != null)
            {
                if (node.HasChildNodes)
                {
                    try
                    {
                        if (node.FirstChild != null)
                        {
                            ns = node.FirstChild.Prefix;
                        }
                        else
                        {
                            return ns;
                        }
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                        return string.Empty;
                    }
                }
            }
            return ns;
        }

        protected XmlDocument InvokeAndLoadXml(IWSManSession session, string resourceUri, string methodName, string request)
        {
            string soapResponse = string.Empty;
            XmlDocument myXmlDoc = new XmlDocument { XmlResolver = null };

            try
            {
                // The invoke flags are 0. An empty reply gives null, the same as a transport or
                // parse failure.
                soapResponse = session.Invoke(methodName, resourceUri, request, 0);
                if (string.IsNullOrEmpty(soapResponse))
                {
                    return null;
                }
                myXmlDoc.LoadXml(soapResponse);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
            return myXmlDoc;
        }

        public LifecycleJob ParseJob(XmlDocument myXmlDoc)
        {
            LifecycleJob job = null;
            string prefixPath = GetNamespaceXPath(myXmlDoc);
            string path = prefixPath + StringLookup.Get(5957);
            // The job path and the URI rewrite below depend on the name of the response's root
            // element. Responses with other root names use the default path unchanged.
            if (myXmlDoc.DocumentElement.Name.Contains(StringLookup.Get(5964)))
            {
                path = prefixPath + StringLookup.Get(5989);
            }
            string jobUri = ReadNodeText(myXmlDoc.SelectSingleNode(path, CreateNamespaceManager(myXmlDoc.FirstChild)));
            if (myXmlDoc.DocumentElement.Name.Contains(StringLookup.Get(6012)) || myXmlDoc.DocumentElement.Name.Contains(StringLookup.Get(5964)))
            {
                jobUri = jobUri.Replace(StringLookup.Get(6035), StringLookup.Get(6088));
            }

            string resp = string.Empty;
            int attempts = 0;
            // At most five failed reads are retried, with 10 seconds between them, so about 50
            // seconds of waiting at most. A successful read leaves the loop at once, even if it
            // returned an empty string.
            while (attempts < 5)
            {
                try
                {
                    resp = Session.Get(jobUri, 0);
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                    attempts++;
                    Thread.Sleep(10000);
                    continue;
                }
                break;
            }

            if (!string.IsNullOrEmpty(resp))
            {
                StringReader stringReader = new StringReader(resp);
                try
                {
                    job = Deserialize<LifecycleJob>(stringReader);
                }
                catch (Exception ex)
                {
                    LastError = ex.Message;
                }
            }
            return job;
        }

        public static string GetLastError()
        {
            return LastError;
        }

        public void AddJobId(string jobId)
        {
            JobIds.Add(jobId);
        }

        public string GetAllJobsSummary()
        {
            string className = StringLookup.Get(6088);
            string classUri = StringLookup.Get(6123) + className;

            StringBuilder info = new StringBuilder();

            try
            {
                IWSManEnumerator enumerator = (IWSManEnumerator)Session.Enumerate(classUri, "", "", ((IWSManEx3)WsMan).EnumerationFlagReturnObjectAndEPR());

                if (enumerator != null)
                {
                    XmlDocument[] documents = ReadDocuments(enumerator);
                    foreach (XmlDocument document in documents)
                    {
                        string prefix = GetNodePrefix(document.FirstChild);
                        XmlNamespaceManager nsmgr = CreateNamespaceManager(document.FirstChild);
                        XmlNode selected = document.SelectSingleNode(StringLookup.Get(487) + prefix + StringLookup.Get(492) + className, nsmgr);
                        StringReader stringReader = new StringReader(selected.OuterXml);
                        LifecycleJob job = Deserialize<LifecycleJob>(stringReader);

                        // A failed enumeration returns the exception message in place of the
                        // summary, so callers cannot tell the two apart by type.
                        info.Append(StringLookup.Get(6088));
                        info.Append(StringLookup.Get(6244) + job.InstanceID);
                        info.Append(StringLookup.Get(6279) + job.JobStartTime);
                        info.Append(StringLookup.Get(6318) + job.JobStatus);
                        info.Append(StringLookup.Get(6351) + job.JobUntilTime);
                        info.Append(StringLookup.Get(6390) + job.Message);
                        info.Append(StringLookup.Get(6419) + job.Name);
                        info.Append(StringLookup.Get(6442) + job.PercentComplete);
                        info.Append(StringLookup.Get(6487) + job.MessageID);
                        info.Append(StringLookup.Get(6520));
                    }
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return ex.Message;
            }
            return info.ToString();
        }

        public string GetSystemIds()
        {
            string className = StringLookup.Get(6529);
            string classUri = StringLookup.Get(6123) + className;
            StringBuilder info = new StringBuilder();

            try
            {
                IWSManEnumerator enumerator = (IWSManEnumerator)Session.Enumerate(classUri, "", "", ((IWSManEx3)WsMan).EnumerationFlagReturnObjectAndEPR());

                if (enumerator != null)
                {
                    XmlDocument[] documents = ReadDocuments(enumerator);
                    foreach (XmlDocument document in documents)
                    {
                        string prefix = GetNodePrefix(document.FirstChild);
                        XmlNamespaceManager nsmgr = CreateNamespaceManager(document.FirstChild);
                        XmlNode selected = document.SelectSingleNode(StringLookup.Get(487) + prefix + StringLookup.Get(492) + className, nsmgr);
                        StringReader stringReader = new StringReader(selected.OuterXml);
                        SystemView systemView = Deserialize<SystemView>(stringReader);
                        // IDs are concatenated with no separator between them.
                        info.Append(systemView.SystemID);
                    }
                }
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                // On failure the result is an empty string, and details go only to LastError.
                LastError += StringLookup.Get(6560);
                return "";
            }
            return info.ToString();
        }

        public bool InvokeRemoteCommand(string systemID, string strServerIP, string strServerPort, string strUsername, string strPassword, out string strOutput)
        {
            bool blnResult = false;
            string methodName = StringLookup.Get(6665);
            string namespaceUri = StringLookup.Get(6698);

            ArrayList selList = new ArrayList();
            selList.Add(new string[2] { StringLookup.Get(6848), systemID });
            selList.Add(new string[2] { StringLookup.Get(6867), strServerIP });
            selList.Add(new string[2] { StringLookup.Get(6886), strServerPort });
            selList.Add(new string[2] { StringLookup.Get(6905), strUsername });
            // Values are XML-escaped by BuildRequestXml, so credentials containing markup
            // characters stay inside their element.
            selList.Add(new string[2] { StringLookup.Get(6922), strPassword });

            string resourceUri = StringLookup.Get(6939);
            string returnValue = string.Empty;
            strOutput = string.Empty;

            try
            {
                string request = BuildRequestXml(methodName, namespaceUri, selList);
                XmlDocument myXmlDoc = InvokeAndLoadXml(Session, resourceUri, methodName, request);
                if (myXmlDoc == null)
                {
                    strOutput = StringLookup.Get(7345);
                    return false;
                }

                string prefix = GetNodePrefix(myXmlDoc.FirstChild);
                XmlNamespaceManager nsmgr = CreateNamespaceManager(myXmlDoc.FirstChild);
                XmlNode outputNode = myXmlDoc.SelectSingleNode(StringLookup.Get(487) + prefix + StringLookup.Get(492) + methodName + StringLookup.Get(7587), nsmgr);
                if (outputNode == null)
                {
                    strOutput = StringLookup.Get(7602);
                    return false;
                }

                StringReader stringReader = new StringReader(outputNode.OuterXml);
                // Success is decided by the result code of the whole response, independent of
                // whether any output text is extracted.
                blnResult = TryReadResultCode(myXmlDoc, out returnValue);
                string outputXml = stringReader.ReadToEnd();
                int start = outputXml.IndexOf(StringLookup.Get(7683));
                int end = outputXml.IndexOf(StringLookup.Get(7708));
                if (start != -1 && end != -1)
                {
                    // The output is the text between the two markers, starting 12 characters after
                    // the first. If end is less than start + 12, Substring throws and the catch
                    // returns false. If either marker is missing, strOutput stays empty while the
                    // return value still reflects the result code.
                    strOutput = strOutput + outputXml.Substring(start + 12, end - (start + 12));
                }
                return blnResult;
            }
            catch (Exception)
            {
                LastError += StringLookup.Get(7735);
                return false;
            }
        }
    }
}

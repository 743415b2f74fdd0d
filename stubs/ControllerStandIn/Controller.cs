// Stands in for the server's management controller (a device, not rebuilt): a plain WS-Man
// endpoint at https://ADDRESS:443/wsman that answers from its inventory data file and a job table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ControllerStandIn
{
    /// <summary>
    /// Serves a WS-Management endpoint over HTTPS, using a self-signed certificate for the given
    /// IP, and answers from the elements of inventory.xml and from lifecycle jobs it creates in
    /// memory. Handle checks the Basic header against the one built at start. It then reads the
    /// action, resource and selectors from the SOAP header and calls Answer under a lock on the job
    /// list, so enumerations, the job counter and job states change one request at a time. An
    /// InvalidOperationException becomes a SOAP Sender fault with HTTP 500, while in-band refusals
    /// come back as an _OUTPUT element with ReturnValue 2.
    /// </summary>
    public class Controller
    {
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Wsa = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        private static readonly XNamespace Wsman = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd";
        private static readonly XNamespace Wsen = "http://schemas.xmlsoap.org/ws/2004/09/enumeration";
        private const string Dcim = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/";
        private const string InstallService = "DCIM_SoftwareInstallationService";
        private const string JobService = "DCIM_JobService";

        private readonly string authorization;
        private readonly List<XElement> inventory;
        private readonly List<XElement> jobs = new List<XElement>();
        private readonly Dictionary<string, Queue<XElement>> enumerations = new Dictionary<string, Queue<XElement>>();
        private int jobCount;

        private Controller(string user, string password, List<XElement> inventory)
        {
            authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            this.inventory = inventory;
        }

        public static WebApplication Start(string address, string user, string password)
        {
            XDocument data = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "inventory.xml"));
            Controller controller = new Controller(user, password, data.Root.Elements().ToList());
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Parse(address), 443,
                listen => listen.UseHttps(CreateCertificate(address))));
            WebApplication app = builder.Build();
            app.MapPost("/wsman", controller.Handle);
            app.Start();
            return app;
        }

        private static X509Certificate2 CreateCertificate(string address)
        {
            CertificateRequest request = new CertificateRequest("CN=" + address, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Parse(address));
            request.CertificateExtensions.Add(names.Build());
            return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        }

        private async Task Handle(HttpContext context)
        {
            if (context.Request.Headers.Authorization != authorization)
            {
                context.Response.StatusCode = 401;
                context.Response.Headers.WWWAuthenticate = "Basic realm=\"wsman\"";
                return;
            }
            XDocument request = await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, context.RequestAborted);
            XElement header = request.Root.Element(Soap + "Header");
            string action = (string)header.Element(Wsa + "Action");
            string resource = (string)header.Element(Wsman + "ResourceURI");
            Dictionary<string, string> selectors = header.Descendants(Wsman + "Selector")
                .ToDictionary(s => (string)s.Attribute("Name"), s => s.Value.Trim());
            XElement body = request.Root.Element(Soap + "Body").Elements().FirstOrDefault();
            XElement reply;
            try
            {
                lock (jobs)
                {
                    reply = Answer(action.Substring(action.LastIndexOf('/') + 1), resource.Substring(resource.LastIndexOf('/') + 1), selectors, body);
                }
            }
            catch (InvalidOperationException ex)
            {
                context.Response.StatusCode = 500;
                reply = new XElement(Soap + "Fault",
                    new XElement(Soap + "Code", new XElement(Soap + "Value", "s:Sender")),
                    new XElement(Soap + "Reason", new XElement(Soap + "Text", ex.Message)));
            }
            XElement envelope = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XAttribute(XNamespace.Xmlns + "wsa", Wsa),
                new XAttribute(XNamespace.Xmlns + "wsman", Wsman),
                new XAttribute(XNamespace.Xmlns + "wsen", Wsen),
                new XElement(Soap + "Header",
                    new XElement(Wsa + "To", "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous"),
                    new XElement(Wsa + "Action", action + "Response"),
                    new XElement(Wsa + "RelatesTo", (string)header.Element(Wsa + "MessageID"))),
                new XElement(Soap + "Body", reply));
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            await context.Response.WriteAsync(envelope.ToString(SaveOptions.DisableFormatting));
        }

        private XElement Answer(string method, string className, Dictionary<string, string> selectors, XElement body)
        {
            switch (method)
            {
                case "Enumerate":
                    return Enumerate(className, (string)body.Element(Wsman + "EnumerationMode"));
                case "Pull":
                    return Pull((string)body.Element(Wsen + "EnumerationContext"), (int?)body.Element(Wsen + "MaxElements") ?? 1);
                case "Get":
                    string id;
                    // Get serves only DCIM_LifecycleJob instances picked by InstanceID; any other
                    // class, including the inventory classes that Enumerate lists, gets a fault,
                    // where a real controller would return the instance.
                    XElement job = className == "DCIM_LifecycleJob" && selectors.TryGetValue("InstanceID", out id) ? FindJob(id) : null;
                    if (job == null)
                    {
                        throw new InvalidOperationException("No " + className + " instance matches the selectors given.");
                    }
                    return new XElement(job);
                case "InstallFromURI":
                case "InstallFromSoftwareIdentity":
                    if (className == InstallService)
                    {
                        return Install(method, body);
                    }
                    break;
                case "CreateRebootJob":
                    if (className == InstallService)
                    {
                        // The reboot job is made without reading the request body, so any reboot
                        // type sent in the parameters has no effect; like every job here it starts
                        // at 0 percent and changes only through SetupJobQueue.
                        XElement reboot = NewJob("RID_", "Reboot Pending", "Reboot", "A reboot job was created.");
                        return Output(InstallService, method, "4096", ("RebootJobID", JobReference(reboot).Elements()));
                    }
                    break;
                case "SetupJobQueue":
                    if (className == JobService)
                    {
                        return SetupJobQueue(Values(body, "JobArray").ToList());
                    }
                    break;
                case "DeleteJobQueue":
                    if (className == JobService)
                    {
                        return DeleteJobQueue(Values(body, "JobID").FirstOrDefault());
                    }
                    break;
            }
            throw new InvalidOperationException("The action " + method + " is not supported on " + className + ".");
        }

        private XElement Enumerate(string className, string mode)
        {
            IEnumerable<XElement> instances;
            string[] keys = { "InstanceID" };
            switch (className)
            {
                case "DCIM_SoftwareIdentity":
                case "DCIM_SystemView":
                    instances = inventory.Where(e => e.Name.LocalName == className);
                    break;
                case "DCIM_LifecycleJob":
                    instances = jobs;
                    break;
                case InstallService:
                case JobService:
                    instances = new[] { Service(className) };
                    keys = new[] { "CreationClassName", "Name", "SystemName", "SystemCreationClassName" };
                    break;
                default:
                    throw new InvalidOperationException("The class " + className + " is not served here.");
            }
            Queue<XElement> items = new Queue<XElement>();
            foreach (XElement instance in instances)
            {
                XElement reference = Reference(className, keys.Select(key => (key, Values(instance, key).First())).ToArray());
                if (mode == "EnumerateEPR")
                {
                    items.Enqueue(reference);
                }
                else if (mode == "EnumerateObjectAndEPR")
                {
                    items.Enqueue(new XElement(Wsman + "Item", new XAttribute(XNamespace.Xmlns + "wsman", Wsman), new XElement(instance), reference));
                }
                else
                {
                    items.Enqueue(new XElement(instance));
                }
            }
            string context = "uuid:" + Guid.NewGuid();
            enumerations[context] = items;
            return new XElement(Wsen + "EnumerateResponse", new XElement(Wsen + "EnumerationContext", context));
        }

        private XElement Pull(string context, int maxElements)
        {
            Queue<XElement> items;
            if (context == null || !enumerations.TryGetValue(context, out items))
            {
                throw new InvalidOperationException("The enumeration context " + context + " is not valid.");
            }
            XElement pulled = new XElement(Wsen + "Items");
            for (int i = 0; i < maxElements && items.Count > 0; i++)
            {
                pulled.Add(items.Dequeue());
            }
            if (items.Count > 0)
            {
                return new XElement(Wsen + "PullResponse", new XElement(Wsen + "EnumerationContext", context), pulled);
            }
            enumerations.Remove(context);
            return new XElement(Wsen + "PullResponse", pulled, new XElement(Wsen + "EndOfSequence"));
        }

        private XElement Install(string method, XElement body)
        {
            string uri = Values(body, "URI").FirstOrDefault();
            string target = body.Descendants(Wsman + "Selector").Where(s => (string)s.Attribute("Name") == "InstanceID")
                .Select(s => s.Value.Trim()).FirstOrDefault();
            XElement component = inventory.FirstOrDefault(e => e.Name.LocalName == "DCIM_SoftwareIdentity" && Values(e, "InstanceID").First() == target);
            if (component == null)
            {
                return Refuse(InstallService, method, "The component " + target + " is not on the device.");
            }
            string name = (uri == null ? "Rollback: " : "Firmware Update: ") + Values(component, "ElementName").First();
            // The job is set straight to Downloaded without fetching anything, and the URI only
            // appears in its message; a real controller downloads the package before reporting
            // that state.
            XElement job = NewJob("JID_", "Downloaded", name, "Package " + (uri ?? target) + " is ready for " + target + ".");
            return Output(InstallService, method, "4096", ("Job", JobReference(job)));
        }

        private XElement SetupJobQueue(List<string> ids)
        {
            string unknown = ids.FirstOrDefault(id => FindJob(id) == null);
            if (unknown != null)
            {
                return Refuse(JobService, "SetupJobQueue", "The job " + unknown + " is not known.");
            }
            bool reboot = ids.Any(id => id.StartsWith("RID_"));
            foreach (string id in ids)
            {
                XElement job = FindJob(id);
                // With a reboot job in the list, every listed job finishes at once at 100 percent,
                // the reboot job as "Reboot Completed" and the others as "Completed"; without one,
                // they only become "Scheduled". A real controller runs these jobs over time across
                // a server restart, so here no job ever passes through a running state.
                string status = !reboot ? "Scheduled" : id.StartsWith("RID_") ? "Reboot Completed" : "Completed";
                job.Elements().First(e => e.Name.LocalName == "JobStatus").Value = status;
                if (reboot)
                {
                    job.Elements().First(e => e.Name.LocalName == "PercentComplete").Value = "100";
                }
            }
            return Output(JobService, "SetupJobQueue", "0");
        }

        private XElement DeleteJobQueue(string id)
        {
            if (id == "JID_CLEARALL")
            {
                jobs.Clear();
            }
            else if (id == null || !jobs.Remove(FindJob(id)))
            {
                return Refuse(JobService, "DeleteJobQueue", "The job " + id + " is not known.");
            }
            return Output(JobService, "DeleteJobQueue", "0");
        }

        private XElement NewJob(string prefix, string status, string name, string message)
        {
            XNamespace ns = Dcim + "DCIM_LifecycleJob";
            XElement job = new XElement(ns + "DCIM_LifecycleJob", new XAttribute(XNamespace.Xmlns + "n1", ns),
                new XElement(ns + "InstanceID", prefix + (++jobCount)),
                new XElement(ns + "JobStartTime", DateTime.Now.ToString("yyyyMMddHHmmss")),
                new XElement(ns + "JobStatus", status),
                new XElement(ns + "JobUntilTime"),
                new XElement(ns + "Message", message),
                new XElement(ns + "Name", name),
                new XElement(ns + "PercentComplete", "0"),
                new XElement(ns + "MessageID", "STI001"));
            jobs.Add(job);
            return job;
        }

        private XElement FindJob(string id)
        {
            return jobs.FirstOrDefault(job => Values(job, "InstanceID").First() == id);
        }

        private static XElement JobReference(XElement job)
        {
            return Reference("DCIM_SoftUpdateConcreteJob", ("InstanceID", Values(job, "InstanceID").First()));
        }

        private static XElement Service(string className)
        {
            XNamespace ns = Dcim + className;
            string name = className == JobService ? "JobService" : "SoftwareUpdate";
            return new XElement(ns + className, new XAttribute(XNamespace.Xmlns + "n1", ns),
                new XElement(ns + "CreationClassName", className),
                new XElement(ns + "ElementName", name),
                new XElement(ns + "Name", name),
                new XElement(ns + "SystemCreationClassName", "DCIM_ComputerSystem"),
                new XElement(ns + "SystemName", "srv:system"));
        }

        private static XElement Reference(string className, params (string Name, string Value)[] selectors)
        {
            return new XElement(Wsa + "EndpointReference",
                new XAttribute(XNamespace.Xmlns + "wsa", Wsa),
                new XAttribute(XNamespace.Xmlns + "wsman", Wsman),
                new XElement(Wsa + "Address", "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous"),
                new XElement(Wsa + "ReferenceParameters",
                    new XElement(Wsman + "ResourceURI", Dcim + className),
                    new XElement(Wsman + "SelectorSet",
                        selectors.Select(s => new XElement(Wsman + "Selector", new XAttribute("Name", s.Name), s.Value)),
                        new XElement(Wsman + "Selector", new XAttribute("Name", "__cimnamespace"), "root/dcim"))));
        }

        private static XElement Output(string className, string method, string returnValue, params (string Name, object Value)[] fields)
        {
            XNamespace ns = Dcim + className;
            return new XElement(ns + (method + "_OUTPUT"), new XAttribute(XNamespace.Xmlns + "n1", ns),
                fields.Select(f => new XElement(ns + f.Name, f.Value)),
                new XElement(ns + "ReturnValue", returnValue));
        }

        private static XElement Refuse(string className, string method, string message)
        {
            return Output(className, method, "2", ("Message", message), ("MessageID", "STI002"));
        }

        // The text of the child elements of that local name, whatever their namespace.
        private static IEnumerable<string> Values(XElement parent, string localName)
        {
            return parent.Elements().Where(e => e.Name.LocalName == localName).Select(e => e.Value.Trim());
        }
    }
}

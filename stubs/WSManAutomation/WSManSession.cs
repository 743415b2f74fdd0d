// Stands in for the session and enumerator of the Windows WS-Management automation COM library:
// SOAP 1.2 envelopes POSTed over HTTPS with Basic auth (WS-Enumeration, WS-Transfer Get, Invoke).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace WSManAutomation
{
    /// <summary>
    /// Speaks WS-Management itself, turning each call into one SOAP 1.2 envelope. Selectors written
    /// after '?' in the resource URI, as name=value pairs joined by '+', become a SelectorSet. The
    /// reply body's first element is returned as text. Certificate errors pass only for the checks
    /// that the session flags say to skip.
    /// </summary>
    internal class WSManSession : IWSManSession
    {
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Wsa = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
        private static readonly XNamespace Wsman = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd";
        private static readonly XNamespace Wsen = "http://schemas.xmlsoap.org/ws/2004/09/enumeration";
        private const string Anonymous = "http://schemas.xmlsoap.org/ws/2004/08/addressing/role/anonymous";
        private const string EnumerationAction = "http://schemas.xmlsoap.org/ws/2004/09/enumeration/";
        private const string GetAction = "http://schemas.xmlsoap.org/ws/2004/09/transfer/Get";

        private readonly Uri url;
        private readonly HttpClient client;

        public WSManSession(Uri url, int flags, ConnectionOptions options)
        {
            this.url = url;
            SslPolicyErrors accepted = SslPolicyErrors.None;
            if ((flags & WSManClass.FlagSkipCACheck) != 0)
            {
                accepted |= SslPolicyErrors.RemoteCertificateChainErrors;
            }
            if ((flags & WSManClass.FlagSkipCNCheck) != 0)
            {
                accepted |= SslPolicyErrors.RemoteCertificateNameMismatch;
            }
            HttpClientHandler handler = new HttpClientHandler();
            handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => (errors & ~accepted) == SslPolicyErrors.None;
            client = new HttpClient(handler);
            // Basic credentials go out whenever CredUsernamePassword is set; the UseBasic flag is
            // never read, whereas the Windows library uses Basic only when that flag is given.
            if ((flags & WSManClass.FlagCredUsernamePassword) != 0)
            {
                string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(options.UserName + ":" + options.Password));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            }
        }

        public object Enumerate(object resourceUri, string filter, string dialect, int flags)
        {
            // The filter and dialect arguments are never sent, unlike in the Windows library, so
            // every enumeration gets all instances of the class.
            XElement mode = null;
            if (flags == WSManClass.FlagReturnObjectAndEPR)
            {
                mode = new XElement(Wsman + "EnumerationMode", "EnumerateObjectAndEPR");
            }
            else if (flags == WSManClass.FlagReturnEPR)
            {
                mode = new XElement(Wsman + "EnumerationMode", "EnumerateEPR");
            }
            XElement response = Send(resourceUri, EnumerationAction + "Enumerate", new XElement(Wsen + "Enumerate", mode));
            string context = (string)response.Element(Wsen + "EnumerationContext");
            Queue<string> items = new Queue<string>();
            bool endOfSequence = false;
            // All items are pulled, 20 per request, before Enumerate returns, whereas the Windows
            // enumerator fetches further items as ReadItem is called.
            while (!endOfSequence)
            {
                XElement pulled = Send(resourceUri, EnumerationAction + "Pull", new XElement(Wsen + "Pull",
                    new XElement(Wsen + "EnumerationContext", context), new XElement(Wsen + "MaxElements", 20)));
                foreach (XElement item in pulled.Elements(Wsen + "Items").Elements())
                {
                    items.Enqueue(item.ToString(SaveOptions.DisableFormatting));
                }
                context = (string)pulled.Element(Wsen + "EnumerationContext");
                endOfSequence = pulled.Element(Wsen + "EndOfSequence") != null;
            }
            return new WSManEnumerator(items);
        }

        public string Get(object resourceUri, int flags)
        {
            XElement response = Send(resourceUri, GetAction, null);
            return response == null ? "" : response.ToString(SaveOptions.DisableFormatting);
        }

        public string Invoke(string actionUri, object resourceUri, string parameters, int flags)
        {
            string resource = resourceUri.ToString().Split('?')[0];
            XElement response = Send(resourceUri, resource + "/" + actionUri, XElement.Parse(parameters));
            return response == null ? "" : response.ToString(SaveOptions.DisableFormatting);
        }

        // Posts one envelope and returns the first element of the reply's body; a SOAP fault or
        // an HTTP error throws with its text.
        private XElement Send(object resourceUri, string action, XElement body)
        {
            string[] parts = resourceUri.ToString().Split('?', 2);
            XElement selectors = null;
            if (parts.Length > 1)
            {
                selectors = new XElement(Wsman + "SelectorSet");
                foreach (string pair in parts[1].Split('+'))
                {
                    string[] selector = pair.Split('=', 2);
                    selectors.Add(new XElement(Wsman + "Selector", new XAttribute("Name", selector[0]), selector.Length > 1 ? selector[1] : ""));
                }
            }
            XElement envelope = new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", Soap),
                new XAttribute(XNamespace.Xmlns + "wsa", Wsa),
                new XAttribute(XNamespace.Xmlns + "wsman", Wsman),
                new XAttribute(XNamespace.Xmlns + "wsen", Wsen),
                new XElement(Soap + "Header",
                    new XElement(Wsa + "To", url.ToString()),
                    new XElement(Wsman + "ResourceURI", new XAttribute(Soap + "mustUnderstand", "true"), parts[0]),
                    new XElement(Wsa + "ReplyTo", new XElement(Wsa + "Address", Anonymous)),
                    new XElement(Wsa + "Action", new XAttribute(Soap + "mustUnderstand", "true"), action),
                    new XElement(Wsa + "MessageID", "uuid:" + Guid.NewGuid()),
                    selectors),
                new XElement(Soap + "Body", body));

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new StringContent(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "application/soap+xml");
            using (HttpResponseMessage response = client.Send(request))
            {
                string text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                XElement reply = null;
                try
                {
                    reply = XElement.Parse(text);
                }
                catch (XmlException)
                {
                }
                XElement fault = reply == null ? null : reply.Descendants(Soap + "Fault").FirstOrDefault();
                if (fault != null)
                {
                    throw new Exception(string.Join(" ", fault.Descendants(Soap + "Text").Select(t => t.Value)));
                }
                if (!response.IsSuccessStatusCode || reply == null)
                {
                    throw new Exception(string.Format("The WS-Management service at {0} answered HTTP {1} ({2}).", url, (int)response.StatusCode, response.ReasonPhrase));
                }
                return reply.Element(Soap + "Body").Elements().FirstOrDefault();
            }
        }
    }

    internal class WSManEnumerator : IWSManEnumerator
    {
        private readonly Queue<string> items;

        public WSManEnumerator(Queue<string> items)
        {
            this.items = items;
        }

        public bool AtEndOfStream
        {
            get { return items.Count == 0; }
        }

        public string ReadItem()
        {
            return items.Dequeue();
        }
    }
}

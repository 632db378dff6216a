/*
 * Finds a UPnP internet gateway on the local network and sends it port-mapping commands. Discover
 * starts a coroutine that sends SSDP search datagrams over UDP and reads the LOCATION header of a
 * root-device reply. It then downloads that device description and takes the WANIPConnection:1
 * control URL from it, keeping the result in static fields and announcing it through OnInitialized
 * or OnFailed. The other public methods build a SOAP envelope and post it synchronously to the
 * stored control URL through ExecuteAction, which throws while no URL is stored and returns null
 * when the request fails. Because the state is static, the last discovered gateway is shared by
 * the whole program.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using UnityEngine;

namespace UPnP {
    public class NAT {
        public delegate void UPNPEvent();

        /// <summary>
        /// Both events start with an empty handler, so they can be invoked without a null check.
        /// </summary>
        public static event UPNPEvent OnInitialized = delegate { };
        public static event UPNPEvent OnFailed = delegate { };

        /// <summary>
        /// Static discovery results: _serviceUrl stays empty until a gateway with a
        /// WANIPConnection:1 control URL is found, and every SOAP call requires it.
        /// </summary>
        static string _descUrl;
        static string _serviceUrl;
        static string _eventUrl;
        /// <summary>
        /// Carries the result of GetServiceUrl back to DiscoverCoroutine, because an iterator
        /// cannot return a value.
        /// </summary>
        static string response;

        public static Coroutine Discover(MonoBehaviour mono)
        {
            // The coroutine runs on mono, so mono must stay active until discovery ends; the
            // returned Coroutine can be yielded on to wait for it.
            return mono.StartCoroutine(DiscoverCoroutine(mono));
        }
        /// <summary>
        /// Used as the overall search limit in seconds of frame time, and, scaled by 100, as the
        /// receive timeout.
        /// </summary>
        static float _timeout = 0.5f;
        /// <summary>
        /// Where the search is sent: the broadcast address unless a setting points it elsewhere.
        /// </summary>
        public static IPAddress SearchAddress = IPAddress.Broadcast;

        protected static IEnumerator DiscoverCoroutine(MonoBehaviour mono) {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
            // SearchAddress is the broadcast address unless set otherwise, and a socket sends there only once allowed.
            s.EnableBroadcast = true;

            // SSDP search for root devices; MX:3 allows devices to wait up to 3 seconds before
            // replying.
            string req = "M-SEARCH * HTTP/1.1\r\n" +
             "HOST: 239.255.255.250:1900\r\n" +
             "ST:upnp:rootdevice\r\n" +
             "MAN:\"ssdp:discover\"\r\n" +
             "MX:3\r\n\r\n";

            // ReceiveTimeout is in milliseconds: 0.5 × 100 = 50, so each Receive waits about 50 ms
            // before throwing.
            s.ReceiveTimeout = (int)(_timeout*100f);

            byte[] data = Encoding.ASCII.GetBytes(req);
            // The search goes to SearchAddress on port 1900, not to the multicast group named in
            // HOST.
            IPEndPoint ipe = new IPEndPoint(SearchAddress, 1900);
            // A 4096-byte buffer receives one reply datagram at a time.
            byte[] buffer = new byte[0x1000];

            float time = 0f;

			// Each round sends three copies, since UDP datagrams can be lost, then drains the
			// replies and adds one frame's deltaTime; the search ends after _timeout seconds or at
			// the first usable gateway.
			do {
				s.SendTo(data, ipe);
				s.SendTo(data, ipe);
				s.SendTo(data, ipe);

				int length = 0;
                // Any exception from Receive, including the one a timeout raises, counts as length
                // 0 and ends this round of receiving.
                do {
                    try {
                        length = s.Receive(buffer);
                    }
                    catch
                    {
                        length = 0;
                    }
					if (length > 0) {
						// The headers are searched lowercased, so the search is case-insensitive,
						// while the location URL keeps its case.
						string resp = Encoding.ASCII.GetString(buffer, 0, length);
						if (resp.ToLower().Contains("upnp:rootdevice")) {
							// Adding 9 skips the nine characters of "location:"; the index is
							// found in the lowercased copy but applies to resp, because
							// lowercasing ASCII keeps every position. The next line cuts at the
							// first carriage return and trims the space after the colon.
							resp = resp.Substring(resp.ToLower().IndexOf("location:") + 9);
							resp = resp.Substring(0, resp.IndexOf("\r")).Trim();

							// Waits for the description download; GetServiceUrl leaves its result
							// in the static response field.
							yield return mono.StartCoroutine(GetServiceUrl(resp));

                            _serviceUrl = response;
							// A reply whose device is not an internet gateway, or that lacks
							// WANIPConnection:1, yields null, and the search moves on to the next
							// reply.
							if (!string.IsNullOrEmpty(_serviceUrl)){
								_descUrl = resp;

								s.Close();
								OnInitialized();
								yield break;
                            }
						}
					}

                    yield return null;
				} while (length > 0);

                yield return null;
                time += Time.deltaTime;
            } while (time < _timeout);

            s.Close();
            OnFailed();
		}

		private static IEnumerator GetServiceUrl(string descUrl) {
			XmlDocument desc = new XmlDocument();
            // A null XmlResolver stops the parser from fetching external resources named in the
            // downloaded description.
            desc.XmlResolver = null;
            WWW www = new WWW(descUrl);
            
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                desc.LoadXml(www.text);
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(desc.NameTable);
                nsMgr.AddNamespace("tns", "urn:schemas-upnp-org:device-1-0");
                // The path matches the first device element in document order, and the description
                // is used only if that deviceType text contains InternetGatewayDevice.
                XmlNode deviceTypeNode = desc.SelectSingleNode("//tns:device/tns:deviceType/text()", nsMgr);

                if (!deviceTypeNode.Value.Contains("InternetGatewayDevice"))
                {
                    response = null;
                    yield break;
                }

                // The // path searches the whole document, so the service is found even when it
                // sits inside a nested sub-device.
                XmlNode node = desc.SelectSingleNode("//tns:service[tns:serviceType=\"urn:schemas-upnp-org:service:WANIPConnection:1\"]/tns:controlURL/text()", nsMgr);
                if (node == null)
                {
                    response = null;
                    yield break;
                }
                XmlNode eventnode = desc.SelectSingleNode("//tns:service[tns:serviceType=\"urn:schemas-upnp-org:service:WANIPConnection:1\"]/tns:eventSubURL/text()", nsMgr);
                // The control and event paths are joined to the scheme, host and port of the
                // description URL.
                _eventUrl = CombineUrls(descUrl, eventnode.Value);
                response = CombineUrls(descUrl, node.Value);
            }
		}

		/// <summary>
		/// Keeps scheme, host and port and appends path, so path is expected to begin with a slash.
		/// </summary>
		private static string CombineUrls(string baseUrl, string path) {
			int n = baseUrl.IndexOf("://");
			n = baseUrl.IndexOf('/', n + 3);
			return baseUrl.Substring(0, n) + path;
		}

		/// <summary>
		/// Maps the external port to the same internal port on Ip, with an empty remote host and a
		/// lease of 0; ProtocolType.Tcp is sent as "TCP". Returns true when the gateway answered
		/// with parseable XML.
		/// </summary>
		public static bool ForwardPort(string Ip, int port, ProtocolType protocol, string description) {
			if (string.IsNullOrEmpty(_serviceUrl))
				throw new Exception("No UPnP service available or Discover() has not been called");
			var dict = new System.Collections.Generic.Dictionary<string, object>();
			dict.Add("NewRemoteHost", System.String.Empty);
			dict.Add("NewExternalPort", port);
			dict.Add("NewProtocol", protocol.ToString().ToUpper());
			dict.Add("NewInternalPort", port);
			dict.Add("NewInternalClient", Ip);
			dict.Add("NewEnabled", 1);
			dict.Add("NewPortMappingDescription", description);
			dict.Add("NewLeaseDuration", 0);
			XmlDocument doc = ExecuteAction("AddPortMapping", dict);
			return doc != null; 
		}

		/// <summary>
		/// This method makes no check of its own; ExecuteAction throws when no control URL is
		/// stored.
		/// </summary>
		public static bool DeleteForwardingRule(int port, ProtocolType protocol) {
			var dict = new System.Collections.Generic.Dictionary<string, object>();
			dict.Add("NewRemoteHost", System.String.Empty);
			dict.Add("NewExternalPort", port);
			dict.Add("NewProtocol", protocol.ToString().ToUpper());
			XmlDocument doc = ExecuteAction("DeletePortMapping", dict);
			return doc != null; 
		}

		/// <summary>
		/// The address is returned through Address; unprefixed element names in the XPath match
		/// elements in no namespace, so the tns mapping plays no part in this query.
		/// </summary>
		public static bool GetExternalIP(ref string Address) {
			if (string.IsNullOrEmpty(_serviceUrl))
				throw new Exception("No UPnP service available or Discover() has not been called");
			var dict = new System.Collections.Generic.Dictionary<string, object>();
			XmlDocument doc = ExecuteAction("GetExternalIPAddress", dict);
			if (doc != null) {
				XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
				nsMgr.AddNamespace("tns", "urn:schemas-upnp-org:device-1-0");
				XmlNode node = doc.SelectSingleNode("//NewExternalIPAddress/text()", nsMgr);
				Address = node.Value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fields hold the raw text of the response elements; any element missing from the reply
		/// leaves its field empty.
		/// </summary>
		public class GenericMapEntryResponse
		{
			public string NewRemoteHost = string.Empty;
			public string NewExternalPort = string.Empty;
			public string NewInternalPort = string.Empty;
			public string NewInternalProtocol = string.Empty;
			public string NewInternalClient = string.Empty;
			public string NewEnabled = string.Empty;
			public string NewPortMappingDescription = string.Empty;
			public string NewLeaseDuration = string.Empty;
		}

		public class SpecificMapEntryResponse
		{
			public string NewInternalPort = string.Empty;
			public string NewInternalClient = string.Empty;
			public string NewEnabled = string.Empty;
			public string NewPortMappingDescription = string.Empty;
			public string NewLeaseDuration = string.Empty;
		}
	
		/// <summary>
		/// index selects an entry in the gateway's mapping list, counting from 0; response must
		/// already exist, because its fields are written in place.
		/// </summary>
		public static bool GetGenericMapEntry(ref GenericMapEntryResponse response, int index = 0)
		{
			var dict = new System.Collections.Generic.Dictionary<string, object>();
			dict.Add("NewPortMappingIndex", index);
			XmlDocument doc = ExecuteAction("GetGenericPortMappingEntry", dict);
			if (doc != null) {
				XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
				nsMgr.AddNamespace("tns", "urn:schemas-upnp-org:device-1-0");
				XmlNode node = doc.SelectSingleNode("//NewRemoteHost/text()", nsMgr);
				response.NewRemoteHost = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewExternalPort/text()", nsMgr);
				response.NewExternalPort = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewInternalPort/text()", nsMgr);
				response.NewInternalPort = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewInternalProtocol/text()", nsMgr);
				response.NewInternalProtocol = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewInternalClient/text()", nsMgr);
				response.NewInternalClient = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewEnabled/text()", nsMgr);
				response.NewEnabled = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewPortMappingDescription/text()", nsMgr);
				response.NewPortMappingDescription = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewLeaseDuration/text()", nsMgr);
				response.NewLeaseDuration = (node != null) ? node.Value : String.Empty;
			}
			return doc != null;
		}

		public static bool GetSpecificMapEntry(int port, ProtocolType protocol, ref SpecificMapEntryResponse response)
		{
			var dict = new System.Collections.Generic.Dictionary<string, object>();
			dict.Add("NewRemoteHost", System.String.Empty);
			// The port is sent as a string here and as an int elsewhere; BuildMessageBody turns
			// both into the same invariant-culture text.
			dict.Add("NewExternalPort", port.ToString());
			dict.Add("NewProtocol", protocol.ToString().ToUpper());
			XmlDocument doc = ExecuteAction("GetSpecificPortMappingEntry", dict);
			if (doc != null) {
				XmlNamespaceManager nsMgr = new XmlNamespaceManager(doc.NameTable);
				nsMgr.AddNamespace("tns", "urn:schemas-upnp-org:device-1-0");
				XmlNode node = doc.SelectSingleNode("//NewInternalPort/text()", nsMgr);
				response.NewInternalPort = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewInternalClient/text()", nsMgr);
				response.NewInternalClient = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewEnabled/text()", nsMgr);
				response.NewEnabled = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewPortMappingDescription/text()", nsMgr);
				response.NewPortMappingDescription = (node != null) ? node.Value : String.Empty;
				node = doc.SelectSingleNode("//NewLeaseDuration/text()", nsMgr);
				response.NewLeaseDuration = (node != null) ? node.Value : String.Empty;
			}
			return doc != null;
		}

		/// <summary>
		/// Blocks the caller until the gateway answers; an HTTP error status makes GetResponse
		/// throw a WebException, which ExecuteAction turns into null.
		/// </summary>
		private static XmlDocument SOAPRequestMine(string url, string soap, string function, string service = "urn:schemas-upnp-org:service:WANIPConnection:1") {
			var req = WebRequest.Create(url);
			req.Method = "POST";
			byte[] bytes = Encoding.UTF8.GetBytes(soap);
			req.Headers.Add("SOAPACTION", "\"" + service + "#" + function + "\"");
			req.ContentType = "text/xml; charset=\"utf-8\"";
			req.ContentLength = bytes.Length;
			using (var stream = req.GetRequestStream())
				stream.Write(bytes, 0, bytes.Length);
			var resp = new XmlDocument();
			resp.XmlResolver = null;
			using (var webresponse = req.GetResponse())
			using (var str = webresponse.GetResponseStream())
				resp.Load(str);
			return resp;
		}

		/// <summary>
		/// Values pass through Convert.ToString with the invariant culture and
		/// SecurityElement.Escape, so &amp;, &lt;, &gt; and quotes in a description become
		/// entities; keys and operationName are inserted as they are. A NewExternalPort of 8080
		/// becomes the line &lt;NewExternalPort&gt;8080&lt;/NewExternalPort&gt; inside the action
		/// element.
		/// </summary>
		protected static string BuildMessageBody(string operationName, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, object>> args, string service = "urn:schemas-upnp-org:service:WANIPConnection:1") {
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("<s:Envelope ");
			builder.AppendLine("   xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" ");
			builder.AppendLine("   s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">");
			builder.AppendLine("   <s:Body>");
			builder.AppendLine("      <u:" + operationName + " xmlns:u=\"" + service + "\">");

			foreach (var kvp in args) {
				builder.AppendLine("         <" + kvp.Key + ">" + System.Security.SecurityElement.Escape(Convert.ToString(kvp.Value, System.Globalization.CultureInfo.InvariantCulture)) + "</" + kvp.Key + ">");
			}

			builder.AppendLine("      </u:" + operationName + ">");
			builder.AppendLine("   </s:Body>");
			builder.Append("</s:Envelope>\r\n\r\n");
			return builder.ToString();
		}

		public static XmlDocument ExecuteAction(string action, System.Collections.Generic.Dictionary<string, object> entry) {
			// The check sits outside the try, so a missing discovery throws to the caller, while
			// any exception from building or sending the request becomes null.
			if (string.IsNullOrEmpty(_serviceUrl))
				throw new Exception("No UPnP service available or Discover() has not been called");
			try
			{
				string body = BuildMessageBody(action, entry, "urn:schemas-upnp-org:service:WANIPConnection:1");
				return SOAPRequestMine(_serviceUrl, body, action, "urn:schemas-upnp-org:service:WANIPConnection:1");
			} catch { return null; }
		}
	}
}

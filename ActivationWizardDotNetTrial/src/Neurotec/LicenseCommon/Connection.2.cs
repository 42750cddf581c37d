/*
 * Gives the program one shared object for HTTP GET and POST calls that read the whole response as
 * text and report an EConnectionStatus. The response text and any exception are passed back
 * through out parameters instead of being thrown. Before each request, IsInternetPresent probes a
 * well-known site at most once every 60 seconds and reuses the cached answer in between. A proxy
 * set through WebProxy is applied to each later request and to the probe. GetIpAddresses lists the
 * local host's addresses without the IPv6 link-local, multicast and site-local ones.
 */
using System;
using System.Net;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Neurotec.LicenseCommon
{
    public class Connection
    {
        /// <summary>
        /// Starting at midnight today means the first check normally runs a real probe. For
        /// example, for an instance created at 10:00, more than 60 seconds have already passed.
        /// Until a probe runs, the cached answer is "present".
        /// </summary>
        private DateTime _lastInternetCheck = DateTime.Today;
        private bool _internetPresent = true;
        private const int Timeout = 60;

        private IWebProxy _proxy;
        private static Connection _connection;

        /// <summary>
        /// The instance is created on first access, and every caller shares it, including its proxy
        /// setting.
        /// </summary>
        public static Connection Instance => _connection ?? (_connection = new Connection());

        public IWebProxy WebProxy
        {
            get { return _proxy; }
            set { _proxy = value; }
        }

        public EConnectionStatus ConnectReceive(String host, out String output, out Exception ex)
        {
            output = string.Empty;
            ex = null;

            // A cached "offline" result returns NoInternet without contacting the host at all.
            if (!IsInternetPresent())
            {
                return EConnectionStatus.NoInternet;
            }

            String str;
            String hostAuthority = string.Empty;
            try
            {
                Uri uri = new Uri(host);
                hostAuthority = uri.Host;
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                httpWebRequest.Method = "GET";
                httpWebRequest.Credentials = CredentialCache.DefaultCredentials;

                try
                {
                    // The request's proxy is replaced only when one has been set; otherwise the
                    // request keeps WebRequest's default proxy. If assigning the proxy throws, the
                    // result is Failed with the InvalidProxySettings text.
                    IWebProxy proxy = _proxy;
                    if (proxy != null)
                    {
                        httpWebRequest.Proxy = _proxy;
                    }
                }
                catch (Exception e)
                {
                    ex = new Exception(string.Format(InvalidProxySettings, Environment.NewLine, e.Message));
                    return EConnectionStatus.Failed;
                }

                httpWebRequest.ContentType = "application/x-www-form-urlencoded";

                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    using (StreamReader readerHttpWeb = new StreamReader(httpWebResponse.GetResponseStream()))
                    {
                        str = readerHttpWeb.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                ex = e;
                // The status depends on whether the exception message names the target host. An
                // error whose message contains the host counts as NoInternet. One that does not,
                // such as "The remote server returned an error: (500)", counts as Failed.
                return e.Message.Contains(hostAuthority) ? EConnectionStatus.NoInternet : EConnectionStatus.Failed;
            }
            output = str;

            return EConnectionStatus.Ok;
        }

        public EConnectionStatus ConnectSendReceive(String host, byte[] msg, out String output, out Exception ex)
        {
            output = string.Empty;
            ex = null;

            if (!IsInternetPresent())
            {
                return EConnectionStatus.NoInternet;
            }

            String str;
            String hostAuthority = string.Empty;
            try
            {
                Uri uri = new Uri(host);
                hostAuthority = uri.Host;
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                httpWebRequest.Method = "POST";
                httpWebRequest.Credentials = CredentialCache.DefaultCredentials;

                try
                {
                    IWebProxy proxy = _proxy;
                    if (proxy != null)
                    {
                        httpWebRequest.Proxy = _proxy;
                    }
                }
                catch (Exception e)
                {
                    ex = new Exception(string.Format(InvalidProxySettings, Environment.NewLine, e.Message));
                    return EConnectionStatus.Failed;
                }

                // ContentLength has to be set before GetRequestStream, and the body is written in
                // full and the stream closed before GetResponse is called.
                httpWebRequest.ContentLength = msg.Length;
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";


                using (Stream reqStream = httpWebRequest.GetRequestStream())
                {
                    reqStream.Write(msg, 0, msg.Length);
                }
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    using (StreamReader readerHttpWeb = new StreamReader(httpWebResponse.GetResponseStream()))
                    {
                        str = readerHttpWeb.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                ex = e;
                return e.Message.Contains(hostAuthority) ? EConnectionStatus.NoInternet : EConnectionStatus.Failed;
            }
            output = str;

            return EConnectionStatus.Ok;
        }

        public bool IsInternetPresent()
        {
            DateTime checkTime = DateTime.Now;
            // The timestamp is updated before probing, so a failed probe is also cached for 60
            // seconds. For example, with the last check at 10:00:00, a call at 10:00:30 reuses the
            // result and a call at 10:01:01 probes again.
            if (checkTime.Subtract(_lastInternetCheck).TotalSeconds > Timeout)
            {
                _lastInternetCheck = checkTime;

                try //Connect method to check the internet connection
                {
                    Uri uri = new Uri("http://www.google.com");
                    WebRequest req = WebRequest.Create(uri);

                    try
                    {
                        IWebProxy proxy = _proxy;
                        if (proxy != null)
                        {
                            req.Proxy = _proxy;
                        }
                    }
                    catch (Exception)
                    {
                        // Some sockets may be used for internet access, so we don't have to check general internet connection
                        _internetPresent = true;
                        return _internetPresent;
                    }

                    try
                    {
                        // Any successful response counts as present, and it is closed straight
                        // away to release the connection. An HTTP error status makes GetResponse
                        // throw, which counts as offline.
                        WebResponse webResp = req.GetResponse();
                        webResp.Close();
                        _internetPresent = true;
                    }
                    catch
                    {
                        _internetPresent = false;
                    }
                }
                catch
                {
                    _internetPresent = false;
                }
            }
            return _internetPresent;
        }

        /// <returns>Addresses of the local host</returns>
        public static IPAddress[] GetIpAddresses()
        {
            string hostName = Dns.GetHostName();
            IPHostEntry ipHostEntry = Dns.GetHostEntry(hostName);
            IPAddress[] ipAddressArr = ipHostEntry.AddressList;
            List<IPAddress> ipv4Adr = new List<IPAddress>();
            foreach (IPAddress iPAddress in ipAddressArr)
            {
                // never listen on ipv6 link-local or private addresses;
                // these addresses are managed by the operating system
                // and will cause problems when publishing the service
                if (iPAddress.IsIPv6LinkLocal || iPAddress.IsIPv6Multicast || iPAddress.IsIPv6SiteLocal)
                    continue;
                // Despite the list's name, IPv4 addresses and global IPv6 addresses both pass the
                // filter; only the three IPv6 kinds above are skipped.
                ipv4Adr.Add(iPAddress);
            }
            return ipv4Adr.ToArray();
        }

        public enum EConnectionStatus
        {
            /// <summary>
            /// Numbering starts at 1, so default(EConnectionStatus), which is 0, matches none of
            /// the named values.
            /// </summary>
            Ok = 1,
            Failed,
            NoInternet
        }

        /// <summary>
        /// {0} receives a newline and {1} the message of the exception raised while setting the
        /// proxy.
        /// </summary>
        public const String InvalidProxySettings = "Invalid proxy settings.{0}Details: {1}";
    }
}

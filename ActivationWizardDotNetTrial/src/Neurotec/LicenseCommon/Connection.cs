/*
 * Performs HTTP GET and POST exchanges for the licensing code through one shared instance, using
 * an optional proxy and the default credentials. Each exchange first asks IsInternetPresent, which
 * probes a fixed external address at most once a minute and caches the answer. Results come back
 * as a status enum with the response body and any exception in out parameters, so callers never
 * get an exception from these methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Neurotec.LicenseCommon
{
	public class Connection
	{
		public const string InvalidProxySettings = "Invalid proxy settings.{0}Details: {1}";
		private const int Timeout = 60;
		/// <summary>
		/// Starts at today's midnight, so the first IsInternetPresent call probes the network
		/// unless it comes within the first minute of the day.
		/// </summary>
		private DateTime _lastInternetCheck = DateTime.Today;
		/// <summary>
		/// Starts true, so until a probe fails the network is assumed present.
		/// </summary>
		private bool _internetPresent = true;
		private IWebProxy _proxy;

		private static Connection _connection;

		/// <summary>
		/// Created on first access and reused after that; the proxy set on it applies to every
		/// later request.
		/// </summary>
		public static Connection Instance
		{
			get { return _connection ?? (_connection = new Connection()); }
		}

		public IWebProxy WebProxy
		{
			get { return _proxy; }
			set { _proxy = value; }
		}

		/// <summary>
		/// Reads the whole response body as a string. If the exception message contains the host
		/// name, the failure counts as NoInternet, otherwise Failed. When the URI itself cannot be
		/// parsed, hostName is still empty and any message contains "", so that case also reports
		/// NoInternet.
		/// </summary>
		public EConnectionStatus ConnectReceive(string host, out string output, out Exception ex)
		{
			output = string.Empty;
			ex = null;

			if (!IsInternetPresent())
			{
				return EConnectionStatus.NoInternet;
			}

			string readResult;
			string hostName = string.Empty;
			try
			{
				Uri hostUri = new Uri(host);
				hostName = hostUri.Host;
				HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(hostUri);
				wr.Method = "GET";
				wr.Credentials = CredentialCache.DefaultCredentials;
				try
				{
					IWebProxy proxy = _proxy;
					if (proxy != null)
					{
						wr.Proxy = proxy;
					}
				}
				catch (Exception e)
				{
					// A proxy that cannot be assigned is reported as Failed with a wrapped message
					// instead of propagating.
					ex = new Exception(string.Format(InvalidProxySettings, Environment.NewLine, e.Message));
					return EConnectionStatus.Failed;
				}
				wr.ContentType = "application/x-www-form-urlencoded";

				using (HttpWebResponse resp = (HttpWebResponse)wr.GetResponse())
				using (Stream respStr = resp.GetResponseStream())
				{
					if (respStr == null)
					{
						throw new Exception("No respocense found");
					}
					using (StreamReader respSr = new StreamReader(respStr))
					{
						readResult = respSr.ReadToEnd();
					}
				}
			}
			catch (Exception e)
			{
				ex = e;

				return e.Message.Contains(hostName) ? EConnectionStatus.NoInternet : EConnectionStatus.Failed;
			}

			output = readResult;
			return EConnectionStatus.Ok;
		}

		/// <summary>
		/// Same flow and failure rules as ConnectReceive, but sends msg as the POST body;
		/// ContentLength must be set before the request stream is opened and the body written
		/// before GetResponse.
		/// </summary>
		public EConnectionStatus ConnectSendReceive(string host, byte[] msg, out string output, out Exception ex)
		{
			output = string.Empty;
			ex = null;

			if (!IsInternetPresent())
			{
				return EConnectionStatus.NoInternet;
			}

			string readResult;
			string hostName = string.Empty;
			try
			{
				Uri hostUri = new Uri(host);
				hostName = hostUri.Host;
				HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(hostUri);
				wr.Method = "POST";
				wr.Credentials = CredentialCache.DefaultCredentials;
				try
				{
					IWebProxy proxy = _proxy;
					if (proxy != null)
					{
						wr.Proxy = proxy;
					}
				}
				catch (Exception e)
				{
					ex = new Exception(string.Format(InvalidProxySettings, Environment.NewLine, e.Message));
					return EConnectionStatus.Failed;
				}
				wr.ContentLength = msg.Length;
				wr.ContentType = "application/x-www-form-urlencoded";

				using (Stream reqStr = wr.GetRequestStream())
				{
					reqStr.Write(msg, 0, msg.Length);
				}

				using (HttpWebResponse resp = (HttpWebResponse)wr.GetResponse())
				using (Stream respStr = resp.GetResponseStream())
				{
					if (respStr == null)
					{
						throw new Exception("No respocense found");
					}
					using (StreamReader respSr = new StreamReader(respStr))
					{
						readResult = respSr.ReadToEnd();
					}
				}
			}
			catch (Exception e)
			{
				ex = e;

				return e.Message.Contains(hostName) ? EConnectionStatus.NoInternet : EConnectionStatus.Failed;
			}

			output = readResult;
			return EConnectionStatus.Ok;
		}

		/// <summary>
		/// Within 60 seconds of the last probe the cached answer is returned without network
		/// access. Any response, whatever its status, counts as present; an exception from the
		/// request counts as absent.
		/// </summary>
		public bool IsInternetPresent()
		{
			DateTime now = DateTime.Now;
			if ((now - this._lastInternetCheck).TotalSeconds > Timeout)
			{
				_lastInternetCheck = now;
				try
				{
					Uri hostUri = new Uri("http://www.google.com");
					WebRequest wr = WebRequest.Create(hostUri);
					try
					{
						IWebProxy proxy = _proxy;
						if (proxy != null)
						{
							wr.Proxy = proxy;
						}
					}
					catch (Exception)
					{
						// A proxy that cannot be assigned is taken as present so that the real
						// request can report the proxy error.
						_internetPresent = true;
						return _internetPresent;
					}
					try
					{
						WebResponse response = wr.GetResponse();
						if (response != null)
						{
							response.Close();
						}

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

		/// <summary>
		/// Keeps IPv4 addresses and IPv6 addresses that are not link-local, multicast or
		/// site-local.
		/// </summary>
		public static IPAddress[] GetIpAddresses()
		{
			string localHostName = Dns.GetHostName();
			IPHostEntry localHostEntry = Dns.GetHostEntry(localHostName);
			IPAddress[] allAddresses = localHostEntry.AddressList;

			List<IPAddress> addresses = new List<IPAddress>();

			foreach (IPAddress address in allAddresses)
			{
				if (!(address.IsIPv6LinkLocal || address.IsIPv6Multicast || address.IsIPv6SiteLocal))
				{
					addresses.Add(address);
				}
			}

			return addresses.ToArray();
		}

		/// <summary>
		/// Numbering starts at 1, so a default 0 value is not a valid status.
		/// </summary>
		public enum EConnectionStatus
		{
			Ok = 1,
			Failed,
			NoInternet
		}
	}
}

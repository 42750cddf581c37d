/*
 * Builds the text of a diagnostics report: activation service status and its log, installed Visual
 * C++ 8.0 runtimes, trial server reachability over HTTP, a raw socket and a TCP client, OS, CPU
 * and memory details from WMI, license obtain results, a recursive listing of components under
 * given folders, firewall state and IP addresses. The service, runtime, server-test, system,
 * license, firewall and IP collectors catch their own failures and write the reason into the
 * returned text, while SendReceive and its two public wrappers rethrow. Component listing flows
 * from GetComponentInformation through the recursive GetFileListInfo, then GetInfoForFolder,
 * GetInfoForComponents and GetInfoForComponent for each file. _lastIpAddress and LicenseToObtain
 * are static and shared by every caller.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text;
using System.Diagnostics;
using System.Management;
using System.Net.NetworkInformation;
using Neurotec.ActivationWizardDotNet.Misc;
using Neurotec.ActivationWizardDotNet.Misc.Entities;
using System.Security.Cryptography.X509Certificates;
using Neurotec.Licensing;
using System.Drawing;
using Neurotec.ActivationWizardDotNetTrial;
using System.Security.Cryptography;

#endregion


namespace Neurotec.LicenseCommon
{
	/// <summary>
	/// Diagnostics class, helper to collect server and client diagnostics.
	/// </summary>
	public class Diagnostics
	{
		/// <summary>
		/// Platform newline used as the line separator for every report line; it is "\r\n" on
		/// Windows.
		/// </summary>
		private static readonly string Crlf = Environment.NewLine;

		#region private consts
		private const int MaxFileSize = 32000;
		/// <summary>
		/// Minimum Visual C++ 8.0 runtime version accepted by CheckRuntimeVersion. It is compared
		/// as a version against part of a WinSxS folder name.
		/// </summary>
		private const string RuntimeVersion = "8.0.50727.762";
		private const string NotApplicable = "N/A";
		/// <summary>
		/// Indent unit for the component listing: a root folder gets one Tab as its prefix,
		/// GetInfoForComponents adds one and GetInfoForComponent another, so a component line in
		/// the root is indented 12 spaces and its module or error lines, at prefix plus four Tabs,
		/// 20 spaces.
		/// </summary>
		private const string Tab = "    ";
		#endregion
		/// <summary>
		/// Holds the first non-null Internet IP found by GetIpInformation, so later calls reuse it
		/// instead of looking it up again; it is static, so it lasts for the process and is shared
		/// by all callers.
		/// </summary>
		private static IPAddress _lastIpAddress;

		#region WAS services routines

		/// <summary>
		/// Get the running activation services version(s) and status information from the Service Control Manager.
		/// </summary>
		/// <param name="isPgRunning">True if at least one of activation services is running.</param>
		/// <returns>Activation services version and status information.</returns>
		public static string GetRunningPgsInfo( out bool isPgRunning )
		{
			// The header is written even when the service query fails, so the section always
			// starts with this line.
			StringBuilder sb = new StringBuilder( string.Format( "Running activation services:{0}", Environment.NewLine ) );
			isPgRunning = false;
			try
			{
				// Every activation service the query reports is listed with its own GetInfo text,
				// running or not.
				NProtectionGovernor[] pgs = NProtectionGovernor.QueryExisting();

				foreach ( NProtectionGovernor pg in pgs )
				{
					sb.Append( pg.GetInfo() );
					WindowsServices.ServiceStatus status = pg.GetStatus();
					// A service still starting counts as running, so isPgRunning is true as soon
					// as any service is running or pending start.
					if ( status == WindowsServices.ServiceStatus.ServiceRunning || status == WindowsServices.ServiceStatus.ServiceStartPending )
						isPgRunning = true;
				}
				// Also reached when the query returns no services at all.
				if ( !isPgRunning )
					sb.AppendLine( "No activation services are running!" );
			}
			catch ( Exception e )
			{
				// If the failure comes after a running service was seen, isPgRunning stays true;
				// it is only reset at the start.
				sb.AppendLine( string.Format( "Error retrieving data for activation service. Reason: {0}", e.Message ) );
			}
			sb.AppendLine( string.Empty );

			sb.AppendLine( "Activation service log file (pgd.log):" );
			try
			{
				// The log is looked for only in the system directory, for example System32 on a
				// typical install.
				string logPath = Path.Combine( Environment.SystemDirectory, "pgd.log" );
				if ( !File.Exists( logPath ) )
				{
					sb.AppendLine( "Not Found" );
				}
				else
				{
					// FileShare.ReadWrite lets the log be read while the service still has it open
					// for writing.
					using ( FileStream stream = new FileStream( logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
					{
						byte[] bytes = new byte[2000];
						int count;
						while ( ( count = stream.Read( bytes, 0, bytes.Length ) ) != 0 )
						{
							// Each chunk of up to 2000 bytes is decoded as ASCII, so any byte
							// above 127 shows as '?'; as ASCII is one byte per character, chunk
							// borders never split a character.
							sb.Append( Encoding.ASCII.GetString( bytes, 0, count ) );
						}
					}
				}
			}
			catch ( Exception e )
			{
				// Unlike the handler above, this writes the whole exception text, including its
				// stack trace, not just the message.
				sb.AppendFormat( "Error retrieving data.{0}{1}{2}", Environment.NewLine, Environment.NewLine, e );
			}
			return ( sb.ToString() );
		}

		/// <summary>
		/// Scans the WinSxS folder beside the system directory for folders whose names contain
		/// Microsoft.VC80.CRT, lists every matching folder name, and adds a warning only if none of
		/// them passes CheckRuntimeVersion. On an exception it returns the names listed so far plus
		/// the error, with no warning and no trailing newline.
		/// </summary>
		public static string GetInstalledRuntimesInformation()
		{
			StringBuilder runtimes = new StringBuilder( "Installed runtimes: " );
			bool found = false;
			try
			{
				string[] files = Directory.GetDirectories( Environment.SystemDirectory + "\\..\\WinSxS", "*Microsoft.VC80.CRT*" );
				Environment.GetFolderPath( Environment.SpecialFolder.Startup );
				foreach ( string f in files )
				{
					// Keeps only the last path segment, i.e. the side-by-side folder name itself.
					string temp = f.Substring( f.LastIndexOf( Path.DirectorySeparatorChar ) + 1 );
					if ( CheckRuntimeVersion( temp ) )
					{
						found = true;
					}
					runtimes.AppendFormat( "{0}{1}", Crlf, temp );

				}
			}
			catch ( Exception e )
			{
				return ( runtimes.AppendFormat( "Error retrieving data. {0}{1}", e.Message, Crlf ).ToString() );
			}
			if ( !found )
			{

				runtimes.AppendFormat( "{0}{1}", Crlf, "Visual C++ Runtime not detected!" );
			}
			return ( runtimes.Append( Crlf ).ToString() );
		}

		/// <summary>
		/// Takes the text between the third and fourth underscore as a version and accepts it if it
		/// is at least RuntimeVersion; for example
		/// "x86_Microsoft.VC80.CRT_abc_8.0.50727.4053_x-ww_def" yields 8.0.50727.4053, which passes
		/// because Version compares part by part and 4053 &gt; 762. An exception, such as from a
		/// name with only three underscores or a non-numeric part, gives false.
		/// </summary>
		private static bool CheckRuntimeVersion( string str )
		{
			try
			{
				int firstIndex = str.IndexOf( '_', 0 );
				firstIndex = str.IndexOf( '_', firstIndex + 1 );
				firstIndex = str.IndexOf( '_', firstIndex + 1 );
				int secondIndex = str.IndexOf( '_', firstIndex + 1 );
				string version = str.Substring( firstIndex + 1, secondIndex - ( firstIndex + 1 ) );
				return ( new Version( version ).CompareTo( new Version( RuntimeVersion ) ) >= 0 );
			}
			catch
			{
				return ( false );
			}
		}

		#endregion

		#region Server connectivity routine

		/// <summary>
		/// Both proxy-aware wrappers go through SendReceive, so they use the configured proxy and
		/// can throw; TestTrialServerHttp and GetTrialTimeLeftInformation set no proxy and return
		/// error text instead.
		/// </summary>
		public static string TestTrialServerThroughProxy()
		{
			return SendReceive( "http://licensing-server.example/cgi-bin/cgi" );
		}

		public static string GetTrialTimeThroughProxyInformation()
		{
			return SendReceive( "http://licensing-server.example/cgi-bin/stats.cgi" );
		}

		/// <summary>
		/// Sends a GET to the given URI and returns the response body. Request setup, proxy setup
		/// and the exchange each have their own catch, so the rethrown Exception says which stage
		/// failed, carrying only the inner message; callers have to catch it.
		/// </summary>
		private static string SendReceive( string host )
		{
			HttpWebRequest webrequest;
			try
			{
				//The URI to monitor
				Uri uri = new Uri( host );

				//Create the web request
				webrequest = (HttpWebRequest)WebRequest.Create( uri );

				//Set type to GET
				webrequest.Method = "GET";
				// These default credentials answer the target server; the proxy gets its own
				// credentials below.
				webrequest.Credentials = CredentialCache.DefaultCredentials;
			}
			catch ( Exception e )
			{
				throw new Exception( string.Format( "Failed to initialize connection to the trial server.{1}Details: {0}", e.Message, Crlf ) );
			}

			try
			{
				// setting proxy
				if ( Singleton<ProjectSettings>.Instance.UseProxy && Singleton<ProjectSettings>.Instance.ProxyAddress != string.Empty )
				{
					const string http = @"http://";
					Uri proxyUri = new Uri( string.Format( @"{0}{1}:{2}", http, Singleton<ProjectSettings>.Instance.ProxyAddress, Singleton<ProjectSettings>.Instance.ProxyPort ) );
					WebProxy webProxy = new WebProxy() { Address = proxyUri };
					// Proxy credentials are set only when both user name and password are
					// non-empty; otherwise the proxy is used without credentials.
					if ( Singleton<ProjectSettings>.Instance.ProxyUsername != string.Empty && Singleton<ProjectSettings>.Instance.ProxyPassword != string.Empty )
					{
						webProxy.Credentials = new NetworkCredential( Singleton<ProjectSettings>.Instance.ProxyUsername, Singleton<ProjectSettings>.Instance.ProxyPassword );
					}
					webrequest.Proxy = webProxy;
				}
			}
			catch ( Exception e )
			{
				throw new Exception( string.Format( "Invalid proxy settings.{0}Details: {1}", Crlf, e.Message ) );
			}

			try
			{
				//Set content type
				webrequest.ContentType = "application/x-www-form-urlencoded";

				//Read the response
				string data;
				// GetResponse throws a WebException for error status codes as well as for network
				// failures, so both end up in the catch below as a connection failure.
				using ( HttpWebResponse webresponse = (HttpWebResponse)webrequest.GetResponse() )
				{
					Stream receiveStream = webresponse.GetResponseStream();
					if ( receiveStream == null )
					{
						throw new Exception( "Responce stream is null" );
					}
					using ( StreamReader sr = new StreamReader( receiveStream ) )
					{
						// StreamReader decodes the body as UTF-8 unless a byte order mark says
						// otherwise.
						data = sr.ReadToEnd();
					}
				}

				return ( data );
			}
			catch ( Exception e )
			{
				throw new Exception( string.Format( "Failed to initialize connection to the trial server.{1}Details: {0}", e.Message, Crlf ) );
			}

		}
		/// <summary>
		/// Get trial time left information
		/// </summary>
		/// <returns></returns>
		public static string GetTrialTimeLeftInformation()
		{
			try
			{
				// Uses a plain WebClient, so the proxy settings used by SendReceive are not
				// applied here.
				const string cgiLocation = "http://licensing-server.example/cgi-bin/stats.cgi";
				WebClient client = new WebClient();
				string data = client.DownloadString( cgiLocation );
				// Splitting only on '\n' means a "\r\n" reply leaves '\r' on the header line and
				// fails the exact check below.
				string[] answer = data.Split( new[] { '\n' } );
				StringBuilder builder = new StringBuilder();
				if ( answer.Length == 0 || answer[0] != "Time left for trial products:" )
				{
					return ( "Bad data received from server." );
				}
				// Every line after the header is copied with its own newline; for "Time left for
				// trial products:\nA 10\nB 3\n" the result is "A 10", "B 3" and an empty line, the
				// last coming from the trailing '\n'.
				for ( int i = 1; i < answer.Length; i++ )
				{
					builder.AppendLine( answer[i] );
				}
				return ( builder.ToString() );
			}
			catch
			{
				// Any failure, network or otherwise, gives this fixed text and the exception
				// detail is dropped.
				return ( "Error retrieving data." );
			}
		}

		/// <summary>
		/// This function tries to connect to the trial server page and returns result or error message.
		/// </summary>
		/// <returns>Server response or error message.</returns>
		public static string TestTrialServerHttp()
		{
			try
			{
				// No proxy or timeout is set here; any failure is returned as its message text, so
				// callers cannot tell a result from an error by type.
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create( "http://licensing-server.example/cgi-bin/cgi" );
				using ( HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse() )
				{
					Stream dataStream = webResponse.GetResponseStream();
					if ( dataStream == null )
					{
						throw new Exception( "Responce stream is null" );
					}
					using ( StreamReader reader = new StreamReader( dataStream ) )
					{
						return ( reader.ReadToEnd() );
					}
				}
			}
			catch ( Exception e )
			{
				return ( e.Message );
			}
		}

		/// <summary>
		/// This function tries to connect to the trial server and returns result, error message or Bad data received. HTML text:\n Html code.
		/// </summary>
		/// <returns>Result, error message or Bad data received. HTML text:\n Html code.</returns>
		public static string TestTrialServerSockets()
		{
			Socket socket = null;
			try
			{
				// The reply is collected into this 10000-byte buffer.
				byte[] bytes = new byte[10 * 1000];

				// Create a TCP/IP  socket.
				socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp ) {SendTimeout = 5000, ReceiveTimeout = 5000};

				// Connect the socket to the remote endpoint. Catch any errors.
				socket.Connect( "licensing-server.example", 80 );

				// Send the data through the socket.
				socket.Send( Encoding.ASCII.GetBytes( "GET /cgi-bin/cgi.cgi HTTP/1.0\r\n" + "User-Agent: Socket Test\r\n" + "Host: licensing-server.example\r\n\r\n" ) );

				int bytesRec = 0;
				// Receive the response from the remote device.
				for ( int i = 10; bytesRec < 190 && i != 0; i-- )
				{
					// Keeps reading into the rest of the buffer until at least 190 bytes have
					// arrived or 10 Receive calls have been made; a closed connection returns 0
					// and so adds nothing without ending the loop early.
					bytesRec += socket.Receive( bytes, bytesRec, bytes.Length - bytesRec, SocketFlags.None );
				}

				// Receive can return zeroes in the string and cause the ASCII to truncate
				for ( int i = 0; i < bytesRec; i++ )
				{
					// Byte value 10 is a line feed, so each embedded zero byte becomes a line
					// break.
					if ( bytes[i] == 0 )
						bytes[i] = 10;
				}

				bytes[bytesRec] = 0;
				string answer = Encoding.ASCII.GetString( bytes, 0, bytesRec );
				// We only need the stuff after the blank line
				answer = answer.Substring( answer.IndexOf( "\r\n\r\n" ) + 4 );
				// If nothing remains after the headers, indexing the first character throws and
				// the exception message is returned; if no blank line was found, IndexOf gives -1
				// and only the first three characters are dropped.
				if ( answer.TrimStart().ToCharArray()[0] == '<' )
				{
					// A body starting with '<' is taken to be an HTML page and reported as bad
					// data, prefixed to the raw text.
					return ( "Bad data received. HTML text:\n " + answer );
				}
				return ( answer );
			}
			catch ( Exception e )
			{
				return ( e.Message );
			}
			finally
			{
				if ( socket != null )
					socket.Close();
			}
		}

		/// <summary>
		/// This function tries to connect to the trial server and returns result or error message.
		/// </summary>
		/// <returns>Error message or connection test result</returns>
		public static string TestTrialServer()
		{
			// Send and receive each time out after 5000 ms; a timed-out Read throws and the catch
			// returns it as "Error: ...".
			TcpClient client = new TcpClient();
			byte[] bytes = new byte[4096];
			client.SendTimeout = 5000;
			client.ReceiveTimeout = 5000;
			try
			{
				client.Connect( "licensing-server.example", 21 );
				if ( !client.Connected )
				{
					return "Can't connect";
				}

				// The request is just two empty lines; any reply of 10 or more bytes ends the read
				// loop.
				byte[] req = Encoding.ASCII.GetBytes( "\r\n\r\n" );
				NetworkStream st = client.GetStream();
				st.Write( req, 0, req.Length );
				st.Flush();

				int read = 0;
				// Reads until at least 10 bytes have arrived or the server closes the connection;
				// fewer than 6 bytes gives an empty result.
				while ( read < 10 )
				{
					int count = st.Read( bytes, read, bytes.Length - read );
					if ( count == 0 )
						break;
					read += count;
				}
				// The first 6 bytes of the reply are left out of the returned text, which ends
				// with the last byte received.
				return ( Encoding.ASCII.GetString( bytes, 6, Math.Max( read - 6, 0 ) ) );
			}
			catch ( Exception e )
			{
				return ( string.Format( "Error: {0}", e.Message ) );
			}
			finally
			{
				// Runs on every path, including the early "Can't connect" return.
				client.Close();
			}
		}

		#endregion

		#region System info routines
		/// <summary>
		/// Get information about the machine that the license requesting is currentlyh performed on.
		/// </summary>
		/// <returns>A string containing the OS version and service pack information, memory and CPU information.</returns>
		public static string GetGeneralInformation()
		{
			string str = "OS Version: ";
			// Fallback used if WMI fails: only the platform enum name, such as Win32NT.
			string osVersion = Environment.OSVersion.Platform.ToString();
			try
			{
				WqlObjectQuery query = new WqlObjectQuery( "select * from win32_OperatingSystem" );
				ManagementObjectSearcher searcher = new ManagementObjectSearcher( query );
				foreach ( ManagementObject res in searcher.Get() )
				{
					osVersion = res["Name"].ToString();
					// Keeps the part of the WMI Name before the first '|'; if there is no '|',
					// Substring throws, the full Name stays in osVersion and a failure line is
					// added as well.
					osVersion = osVersion.Substring( 0, osVersion.IndexOf( '|' ) );
				}
			}
			catch ( Exception e )
			{
				str += string.Format( "Failed to determine OS version. Reason: {0}{1}", e.Message, Crlf );
			}
			// The version numbers and service pack always come from Environment.OSVersion, whether
			// or not WMI succeeded.
			str += string.Format( "{0}. Version {1}.{2} (Build {3}). {4}{5}", osVersion, Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor, Environment.OSVersion.Version.Build, Environment.OSVersion.ServicePack, Crlf );
			str += string.Format( "{0}System PATH variable: {1}{2}", Crlf, Environment.GetEnvironmentVariable( "PATH" ), Crlf );
			// CPU and then memory information are appended after the PATH line, separated by a
			// blank line.
			str += Crlf + GetCpuInformation();
			str += GetRamInformation();
			return ( str );
		}

		/// <summary>
		/// Builds processor text from two WMI queries. An error outside the inner try blocks
		/// returns an empty string, discarding anything already collected; an error inside them
		/// just leaves out the remaining lines for that processor.
		/// </summary>
		private static string GetCpuInformation()
		{
			string info = string.Empty;
			int i = 1;
			try
			{
				info += string.Format( "Processor information:{0}", Crlf );
				WqlObjectQuery query = new WqlObjectQuery( "select * from Win32_ComputerSystem" );
				ManagementObjectSearcher searcher = new ManagementObjectSearcher( query );
				foreach ( ManagementObject mo in searcher.Get() )
				{
					info += string.Format( "Number of processors: {0}{1}", mo["NumberOfProcessors"].ToString().Trim(), Crlf );
					try
					{
						// Wrapped separately so a machine where this property cannot be read still
						// reports the processor count.
						info += string.Format( "Number of logical processors: {0}{1}", mo["NumberOfLogicalProcessors"].ToString().Trim(), Crlf );
					}
					catch
					{

					}
					info += Crlf;
				}
				query = new WqlObjectQuery( "select * from Win32_Processor" );
				searcher = new ManagementObjectSearcher( query );
				foreach ( ManagementObject mo in searcher.Get() )
				{
					// Processors are numbered from 1 in the order WMI returns them.
					info += string.Format( "{0} processor information:{1}", i, Crlf );
					i++;
					info += string.Format( "Name: {0}{1}", mo["Name"].ToString().Trim(), Crlf );
					info += string.Format( "Max speed: {0} Mhz{1}", mo["MaxClockSpeed"].ToString().Trim(), Crlf );
					try
					{
						// Architecture codes not listed below, or a missing value that fails to
						// parse, give "Unknown" or skip to the catch respectively.
						int architecture = int.Parse( mo["Architecture"].ToString().Trim() );
						string cpuArchitecture = "Architecture: ";
						switch ( architecture )
						{
							case ( 0 ):
								cpuArchitecture += "x86";
								break;
							case ( 1 ):
								cpuArchitecture += "MIPS";
								break;
							case ( 2 ):
								cpuArchitecture += "Alpha";
								break;
							case ( 3 ):
								cpuArchitecture += "PowerPC";
								break;
							case ( 6 ):
								cpuArchitecture += "Intel Itanium Processor Family (IPF)";
								break;
							case ( 9 ):
								cpuArchitecture += "x64";
								break;
							default:
								cpuArchitecture += "Unknown";
								break;
						}
						cpuArchitecture += Crlf;
						info += cpuArchitecture;
						info += string.Format( "Cores: {0}{1}", mo["NumberOfCores"].ToString().Trim(), Crlf );
						// Hyperthreading is reported when logical processors exceed cores, e.g. 4
						// cores and 8 logical processors prints "Hyperthreading enabled (8)"; the
						// cores line is already written even if this comparison throws.
						if ( int.Parse( mo["NumberOfCores"].ToString().Trim() ) < int.Parse( mo["NumberOfLogicalProcessors"].ToString().Trim() ) )
							info += string.Format( "Hyperthreading enabled ({0}){1}", mo["NumberOfLogicalProcessors"].ToString().Trim(), Crlf );
					}
					catch
					{

					}
					info += Crlf;
				}
				return ( info );
			}
			catch
			{
				return ( string.Empty );
			}
		}

		/// <summary>
		/// Lists each physical memory module and a total in megabytes; on an error it keeps the
		/// module lines already written, adds the reason and omits the total.
		/// </summary>
		private static string GetRamInformation()
		{
			string info = string.Empty;
			int totalRam = 0;
			int i = 1;
			info += string.Format( "Memory information:{0}", Crlf );
			try
			{
				WqlObjectQuery query = new WqlObjectQuery( "select * from Win32_PhysicalMemory" );
				ManagementObjectSearcher searcher = new ManagementObjectSearcher( query );
				foreach ( ManagementObject mo in searcher.Get() )
				{
					long cap = long.Parse( mo["Capacity"].ToString().Trim() );
					// Capacity is in bytes and is cut to whole megabytes by integer division, e.g.
					// 8589934592 / 1048576 = 8192.
					int ramsize = (int)( cap / ( 1024 * 1024 ) );
					totalRam += ramsize;
					info += string.Format( "Size {0}: {1} ({2} Mb)" + Crlf, i, cap, ramsize );
					i++;
				}
				info += string.Format( "Total size: {0} Mb" + Crlf, totalRam );
				return ( info );
			}
			catch ( Exception e )
			{
				info += string.Format( "Failed to determine physical memory size. Reason: {0}{1}", e.Message, Crlf );
				return ( info );
			}
		}
		#endregion


		#region Public properties
		/// <summary>
		/// Static, so a list set here is seen by every caller in the process; it starts as the
		/// empty list created by the field below.
		/// </summary>
		public static NLicenseNameList LicenseToObtain
		{
			get { return _licenseToObtain; }
			set { _licenseToObtain = value; }
		}
		#endregion

		private static NLicenseNameList _licenseToObtain = new NLicenseNameList();

		#region license information routines

        public static string ObtainAllLicenses(NLicenseNameList licenseNameList)
        {
            StringBuilder sb = new StringBuilder();
            // Passed unchanged as the timeout to each NLicense.Obtain call.
            int connectionTimeout = 5000;
            sb.AppendLine( string.Format("Started obtain: {0}{1}", DateTime.Now, Crlf) );
            foreach (NLicenseName item in licenseNameList)
            {
                try
                {
                    // Each license is requested on its own from "/local"; a false result or an
                    // exception is written for that item and the loop goes on with the next.
                    bool res = NLicense.Obtain( "/local", connectionTimeout, item.ObtainName );
                    sb.AppendFormat("License for {0} is obtained: {1}{2}", item, res, Crlf);
                }
                catch(Exception e)
                {
                    sb.AppendFormat("Failed to obtain license for {0}. Reason: {1}{2}", item, e.Message, Crlf);
                }
            }
             // Start and finish times bracket the results, showing how long all obtain calls took
             // together.
             sb.AppendLine(string.Format("{0}Finished obtain: {1}", Crlf, DateTime.Now) );
           return sb.ToString();
        }

        public static void ReleaseAllLicenses(NLicenseNameList licenseNameList)
        {
            try
            {
                // The loop sits inside the try, so the first exception stops releasing the
                // remaining items and is swallowed.
                foreach (NLicenseName item in licenseNameList)
                {
                    NLicense.Release(item.ObtainName);
                }
            }
            catch
            {}
        }


		#endregion


        #region Component info routine


        /// <summary>
        /// Writes a header with the .NET runtime version and the application's name, version and
        /// file time, obtains licenses first when getLicenses is set, then lists each existing
        /// folder; folders that do not exist are skipped silently. Errors from enumerating
        /// directories are not caught here and reach the caller.
        /// </summary>
        public static string GetComponentInformation(string[] folders, NLicenseNameList licenseList, bool getLicenses)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Component info: {0}Microsoft .NET Framework: Ver {1}{0}{2} version: Ver {3}, Created: {4}{0}{0}", Crlf, Environment.Version, Utilities.GetCurrentApplicationName(), Utilities.GetCurrentApplicationVersion(), File.GetLastWriteTime(Utilities.GetCurrentApplicationFilePath()).ToString("yyyy-MM-dd HH:mm:ss"));

            if (getLicenses)
            {
                sb.AppendLine(ObtainAllLicenses(licenseList));
            }
            foreach (string folder in folders)
            {
                if (Directory.Exists(folder))
                {
                    sb.AppendFormat("Component information for: {0}{1}", folder, Crlf);
                    // The root is passed as both original and current folder, so no name line is
                    // printed for it and its contents start at one Tab.
                    sb.AppendFormat("{0}{1}", GetFileListInfo(folder, folder, Tab, false, getLicenses), Crlf);
                }
            }
            return (sb.ToString());
        }

        

        /// <summary>
        /// Recursively lists one folder: its name line, then all subfolders, then its own files.
        /// Each recursive call passes the current folder as originalFolder, so folderName ends up
        /// as just the subfolder's last segment, e.g. C:\App and C:\App\Bin give "\Bin" and then
        /// "Bin".
        /// </summary>
        private static string GetFileListInfo(string originalFolder, string folder, string prefix, bool skipInfo, bool getLicenses)
        {
            string str = string.Empty;
            string folderName = folder.Replace(originalFolder, "").Replace(originalFolder + Path.DirectorySeparatorChar, "");
            if (folderName.StartsWith("\\"))
            {
                folderName = folderName.Remove(0, 1);
            }
            // folder name information.
            if (!originalFolder.Equals(folder))
            {
                str = (prefix + folderName + Crlf);
            }
            // The name check ignores case, and skipInfo is passed down, so every folder below
            // fpsmm is listed without details too.
            if (folderName.ToLower().Equals("fpsmm"))
            {
                // Don't output information about fpsmm.
                skipInfo = true;
            }
            // subfolders.

            foreach (string subFolder in Directory.GetDirectories(folder))
            {
                // Subfolders come before this folder's files, each one indented one Tab deeper.
                str += (GetFileListInfo(folder, subFolder, prefix + Tab, skipInfo, getLicenses));
            }
            List<string> list = new List<string>();
            // files and files info.
            foreach (string file in Directory.GetFiles(folder, "*.*"))
            {
                list.Add(file);
            }
            str += (GetInfoForFolder(list, prefix, skipInfo, getLicenses));
            return (str);
        }

        /// <summary>
        /// Sorts files into managed, unmanaged and other by NDllOperations.GetDllType, collects
        /// details for the first two groups, and passes managed entries before unmanaged ones, then
        /// the other files, to GetInfoForComponents.
        /// </summary>
        private static string GetInfoForFolder(IEnumerable<string> list, string prefix, bool skipInfo, bool getLicenses)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            string result = string.Empty;

            List<string> managed = new List<string>();
            List<string> unmanaged = new List<string>();
            List<string> other = new List<string>();
            foreach (string str in list)
            {
                switch (NDllOperations.GetDllType(str))
                {
                    case NDllType.Managed:
                        managed.Add(str);
                        break;
                    case NDllType.Unmanaged:
                        unmanaged.Add(str);
                        break;
                    default:
                        other.Add(str);
                        break;
                }
            }
            
            // unmanaged dlls info.
            List<NDllInformation> unmanagedList = new List<NDllInformation>();
            
            // managed dlls info.
            List<NDllInformation> managedList = new List<NDllInformation>();
            
            // NDllInformation information list.
            List<NDllInformation> ndllInfoList = new List<NDllInformation>();
            NDllInformation[] info;
            // Getting information from unmanagedComponents.
            info = NDllOperations.GetInfoForUnmanaged(unmanaged.ToArray(), !getLicenses);
            if (info != null)
            {
                unmanagedList.AddRange(info);
                unmanagedList.Sort();
            }
            else
            {
                result += (string.Format("Failed to get information on unmanaged protected components.{0}", Crlf));
            }
            // Getting information from managedComponents.
            info = NDllOperations.GetInfoForManaged(managed.ToArray(), !getLicenses);
            if (info != null)
            {
                managedList.AddRange(info);
                managedList.Sort();
            }
            else
            {
                result += (string.Format("Failed to get information on managed protected components.{0}", Crlf));
            }
            // Files that are not components are listed by name only, sorted by their full path.
            other.Sort();

            ndllInfoList.AddRange(managedList);
            ndllInfoList.AddRange(unmanagedList);
            result += (GetInfoForComponents(prefix, ndllInfoList.ToArray(), other.ToArray(), skipInfo));
            return (result);
        }

        /// <summary>
        /// Sorts entries into three groups written in this order: components with module infos,
        /// vendor-flagged components without them, then everything else followed by the other
        /// files. Error lines are added for every component, whichever group it lands in.
        /// </summary>
        private static string GetInfoForComponents(string prefix, IEnumerable<NDllInformation> dlls, IEnumerable<string> other, bool skipInfo)
        {
            if (dlls == null || other == null)
            {
                throw new ArgumentNullException("dlls");
            }
            string result = string.Empty;
            StringBuilder neuroList;
            StringBuilder neuroTypedList = new StringBuilder();
            StringBuilder neuro = new StringBuilder();
            StringBuilder others = new StringBuilder();
            bool isNeuro;
            foreach (NDllInformation dll in dlls)
            {
                neuroList = new StringBuilder();
                neuroList.Append(GetInfoForComponent(prefix + Tab, dll, skipInfo, out isNeuro));
                neuroList.AppendLine();
                if (dll.ModuleInfos != null && dll.ModuleInfos.Length > 0)
                {
                    foreach (ModuleInfo mInfo in dll.ModuleInfos)
                    {
                        // Only modules with a non-empty Activated text get a line; the others add
                        // nothing.
                        string info = mInfo.Activated;
                        if (info.Length > 0)
                        {
                            info = "NLibraryInfo Activated: " + info;
                            neuroList.AppendFormat("{0}{1}{1}{1}{1}{2}{3}", prefix, Tab, info, Crlf);
                        }
                    }

                    foreach (string error in dll.Error)
                    {
                        neuroList.AppendFormat("{0}{1}{1}{1}{1}Error: {2}{3}", prefix, Tab, error, Crlf);
                    }
                    // Components with module infos go in the first group whatever isNeuro says.
                    neuroTypedList.Append(neuroList.ToString());
                }
                else
                {
                    foreach (string error in dll.Error)
                    {
                        neuroList.AppendFormat("{0}{1}{1}{1}{1}Error: {2}{3}", prefix, Tab, error, Crlf);
                    }
                    if (isNeuro)
                    {
                        neuro.Append(neuroList.ToString());
                    }
                    else
                    {
                        others.Append(neuroList.ToString());
                    }
                }
            }
            foreach (string file in other)
            {
                // Other files get only their file name, at the same depth as component lines.
                others.AppendFormat("{0}{1}{1}{2}{3}", prefix, Tab, Path.GetFileName(file), Crlf);
            }
            result += (neuroTypedList + neuro.ToString() + others);
            return (result);
        }

        private static string GetInfoForComponent(string prefix, NDllInformation dll, bool skipInfo, out bool isNeuro)
        {
            StringBuilder stringBuilder = new StringBuilder();
            isNeuro = false;
            if (dll.Type == NDllType.Managed)
            {
                try
                {
                    // managed assemblies.
                    if (dll.AssemblyCopyrightAttribute != null && dll.AssemblyCopyrightAttribute.Contains("Briradex"))
                    {
                        isNeuro = true;
                    }
                    if (dll.AssemblyCopyrightAttribute != null && !skipInfo)
                    {
                        stringBuilder.AppendFormat("{0}{1}{2}({3}): Ver {4}, Managed: True, Created: {5}", prefix, Tab, dll.AssemblyTitle, Path.GetFileName(dll.Path), dll.AssemblyVersionAttribute, dll.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                    else
                    {
                        stringBuilder.AppendFormat("{0}{1}{2}, Managed: True", prefix, Tab, Path.GetFileName(dll.Path));
                    }
                }
                catch (Exception e)
                {
                    // Reading an attribute can throw; the line then holds the file name and the
                    // error message instead.
                    stringBuilder.AppendFormat("{0}{1}{2}: {3}", prefix, Tab, Path.GetFileName(dll.Path), e.Message);
                }
            }
            else
            {
                stringBuilder.AppendFormat("{0}{1}", prefix, Tab);
                
                // unmanaged assemblies.
                if (dll.FileVersionInfo != null && !skipInfo && dll.FileVersionInfo.LegalCopyright != null)
                {
                    if (dll.FileVersionInfo.LegalCopyright.Contains("Briradex"))
                    {
                        isNeuro = true;
                    }
                    stringBuilder.AppendFormat("{0}: Ver {1}, Managed: False, Created: {2}", dll.FileVersionInfo.FileDescription != string.Empty ? dll.FileVersionInfo.FileDescription : Path.GetFileName(dll.Path), new Version(dll.FileVersionInfo.FileMajorPart, dll.FileVersionInfo.FileMinorPart, dll.FileVersionInfo.FileBuildPart, dll.FileVersionInfo.FilePrivatePart), dll.CreationTime);
                }
                else
                {
                    stringBuilder.AppendFormat("{0}, Managed: False", Path.GetFileName(dll.Path));
                }
            }
            return (stringBuilder.ToString());
        }
        #endregion


        #region Network diagnostic routine

        /// <summary>
        /// Get firewall information.
        /// </summary>
        /// <returns>Firewall information.</returns>
        public static string GetFirewallInformation()
        {
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                // Runs netsh with its window hidden and output redirected, so the command's text
                // can be captured.
                ProcessStartInfo processStartInfo = new ProcessStartInfo( "netsh", "firewall show state" )
                        { CreateNoWindow = true, RedirectStandardOutput = true, UseShellExecute = false };
                Process process = new Process { StartInfo = processStartInfo };
                StreamReader reader = null;
                try
                {
                    process.Start();
                    reader = process.StandardOutput;
                    // All output is read before WaitForExit, so the child cannot block on a full
                    // output pipe while this process waits for it.
                    stringBuilder.AppendLine( reader.ReadToEnd() );
                    process.WaitForExit();
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // The reason is Base64-encoded, so it has to be passed through DecodeBase64 to be
                // read.
                stringBuilder.AppendLine( "Failed to generate firewall information. Reason: " + EncodeBase64( e.Message ) );
            }
            return (stringBuilder.ToString());
        }

        /// <summary>
        /// Get IP information.
        /// </summary>
        /// <returns></returns>
        public static string GetIpInformation()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Current IP addresses available on this computer:");
            try
            {
                IPAddress[] addresses = Connection.GetIpAddresses();
                foreach (IPAddress ipAddress in addresses)
                {
                    stringBuilder.AppendLine(string.Format("\t{0}", ipAddress));
                }
            }
            catch (Exception e)
            {
                stringBuilder.AppendLine("Failed to get IP addresses. Reason: " + EncodeBase64(e.Message));
            }
            stringBuilder.AppendLine(string.Format("{0}Internet reported IP address:", Crlf));
            try
            {
                // A cached address skips the lookup; a null result shows "Not available" and is
                // not cached, so the next call tries again.
                IPAddress addr = _lastIpAddress ?? Utilities.GetMyIp();
                stringBuilder.AppendLine( string.Format( "\t{0}", addr == null ? "Not available" : addr.ToString() ) );
                if (addr != null)
                {
                    _lastIpAddress = addr;
                }
            }
            catch (Exception e)
            {
                stringBuilder.AppendLine( string.Format( "Failed to get Internet reported IP address. Reason: {0}", EncodeBase64( e.Message ) ) );
            }
            return (stringBuilder.ToString());
        }

        #endregion


        #region Misc code

        /// <summary>
        /// Makes a string bold.
        /// </summary>
        /// <param name="rtb">Container.</param>
        /// <param name="str">String to make bold.</param>
        /// <param name="clr"></param>
        public static void DoBold(RichTextBox rtb, string str, Color clr)
        {
            DoBold(rtb, str, clr, 0);
        }

        /// <summary>
        /// Makes a string bold.
        /// </summary>
        /// <param name="rtb">Container.</param>
        /// <param name="str">String to make bold.</param>
        /// <param name="clr"></param>
        /// <param name="skipCount"></param>
        public static void DoBold(RichTextBox rtb, string str, Color clr, int skipCount)
        {
            // The search text is escaped, so it matches literally, and both sides are lowercased,
            // so the match ignores case.
            Regex r = new Regex(Regex.Escape(str.ToLowerInvariant()));
            MatchCollection m = r.Matches(rtb.Text.ToLowerInvariant());
            foreach (Match mat in m)
            {
                // skipCount shifts every selection by a fixed offset; the selection is left on the
                // last match afterwards.
                rtb.SelectionStart = mat.Index + skipCount;
                rtb.SelectionLength = mat.Length;
                rtb.SelectionFont = new Font(rtb.Font, FontStyle.Bold);
                rtb.SelectionColor = clr;
            }
        }

        /// <summary>
        /// Encodes a string with Base64 algorithm.
        /// </summary>
        /// <param name="str">String to encode.</param>
        /// <returns>Encoded string.</returns>
        public static string EncodeBase64(string str)
        {
            // Text goes to UTF-8 bytes and then to Base64, e.g. "Hi" gives "SGk=".
            byte[] b = Encoding.UTF8.GetBytes(str);
            return (Convert.ToBase64String(b));
        }

        /// <summary>
        /// Decodes a string encoded with Base64.
        /// </summary>
        /// <param name="str">String to decode.</param>
        /// <returns>Decoded string.</returns>
        public static string DecodeBase64(string str)
        {
            // Throws FormatException when the input is not valid Base64.
            byte[] b = Convert.FromBase64String(str);
            return (Encoding.UTF8.GetString(b));
        }
        #endregion
    }
}

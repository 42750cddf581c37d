using System;
using System.Collections.Generic;
using System.Text;
using System.Management;
using System.Net.Sockets;
using System.Net;
using Neurotec.Licensing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Diagnostics;
using System.IO;

namespace Neurotec.LicenseCommon
{
    public class Diagnostics
    {
        /// <summary>
        /// Line separator used by every report section, so the output follows the platform's
        /// newline convention.
        /// </summary>
        private static string CRLF = Environment.NewLine;
        /// <summary>
        /// Size limit in bytes for ReadLogFile; larger logs are shown only from their tail.
        /// </summary>
        private const int MaxFileSize = 32000;
        /// <summary>
        /// Lowest accepted side-by-side CRT version; CheckRuntimeVersion compares against it
        /// numerically, part by part.
        /// </summary>
        private const string RuntimeVersion = "8.0.50727.762";
        /// <summary>
        /// Static list shared by all users of the class through LicenseToObtain; it starts empty.
        /// </summary>
        private static NLicenseNameList _licenseToObtain = new NLicenseNameList();
        /// <summary>
        /// One indentation level in the component tree; each folder level adds one more TAB to the
        /// prefix.
        /// </summary>
        private const string TAB = "    ";
        /// <summary>
        /// Lists each side-by-side folder whose name matches the VC80 CRT pattern in the WinSxS
        /// store beside the system directory, one folder name per line, and appends a warning when
        /// none passes CheckRuntimeVersion. If enumeration throws, the partial text gets an error
        /// line and is returned at once, so the warning is not added in that case.
        /// </summary>
        public static string GetInstalledRuntimesInformation()
        {
            StringBuilder sb = new StringBuilder("Installed runtimes: ");

            bool isVCpRuntimeFound = false;
            try
            {
                string[] runtimeList = Directory.GetDirectories(Environment.SystemDirectory + "\\..\\WinSxS", "*Microsoft.VC80.CRT*");
                string path = Environment.GetFolderPath(Environment.SpecialFolder.Startup);

                foreach (string item in runtimeList)
                {
                    // Keeps only the last path segment, the folder name, because
                    // CheckRuntimeVersion parses underscore-separated fields of that name.
                    string str = item.Substring(item.LastIndexOf(Path.DirectorySeparatorChar) + 1);

                    // One matching folder is enough to set the flag; every folder is listed
                    // whether it passes or not.
                    if (CheckRuntimeVersion(str))
                    {
                        isVCpRuntimeFound = true;
                    }

                    sb.AppendFormat("{0}{1}", CRLF, str);
                }
            }
            catch (Exception e)
            {
                return sb.AppendFormat("Error retrieving data. {0}{1}", e.Message, CRLF).ToString();
            }

            if (!isVCpRuntimeFound)
            {
                sb.AppendFormat("{0}{1}", CRLF, "Visual C++ Runtime not detected!");
            }

            return sb.Append(CRLF).ToString();
        }

        /// <summary>
        /// The input must contain a '\r'; without one IndexOf gives -1 and Substring throws.
        /// </summary>
        private static string FirstLine(string line)
        {
            return line.Substring(0, line.IndexOf('\r'));
        }

        /// <summary>
        /// Takes the field between the third and fourth underscores of a side-by-side folder name
        /// as the version: for a name shaped like a_b_c_8.0.50727.4053_d it extracts 8.0.50727.4053
        /// and compares it with RuntimeVersion. Too few underscores or a non-numeric field makes
        /// Substring or the Version constructor throw, and the catch turns that into false.
        /// </summary>
        private static bool CheckRuntimeVersion(string str)
        {
            try
            {
                int pos = str.IndexOf('_', 0);
                pos = str.IndexOf('_', pos + 1);
                pos = str.IndexOf('_', pos + 1);
                int crtend = str.IndexOf('_', pos + 1);
                string version = str.Substring(pos + 1, crtend - (pos + 1));
                // Compared part by part as numbers, so build 4053 ranks above build 762.
                if (new Version(version).CompareTo(new Version(RuntimeVersion)) >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Both proxy variants go through SendReceive, so they apply the ProjectSettings proxy and
        /// throw wrapped exceptions instead of returning error text.
        /// </summary>
        public static string TestTrialServerThroughProxy()
        {
            return SendReceive("http://pserver.briradex.com/cgi-bin/cgi");
        }

        public static string GetTrialTimeThroughProxyInformation()
        {
            return SendReceive("http://pserver.briradex.com/cgi-bin/stats.cgi");
        }

        /// <summary>
        /// Sends a GET and returns the whole response body as text. Setup, proxy configuration and
        /// the request sit in separate try blocks so the thrown message says which stage failed;
        /// the original exception text survives only as the Details part of the new message.
        /// </summary>
        private static string SendReceive(string host)
        {
            HttpWebRequest httpRequest = null;
            Uri uri = null;
            try
            {
                uri = new Uri(host);

                httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                httpRequest.Method = "GET";
                // DefaultCredentials answers an authentication request from the server with the
                // current user's credentials; proxy credentials are set separately below.
                httpRequest.Credentials = CredentialCache.DefaultCredentials;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Failed to initialize connection to the trial server.{1}Details: {0}", e.Message, CRLF));
            }

            try
            {
                // A proxy is applied only when enabled and the address is non-empty; otherwise the
                // request keeps the proxy WebRequest assigned by default.
                if (Singleton<ProjectSettings>.Instance.UseProxy && Singleton<ProjectSettings>.Instance.ProxyAddress != string.Empty)
                {
                    Uri p = new Uri(string.Format("{0}{1}:{2}", @"http://", Singleton<ProjectSettings>.Instance.ProxyAddress, Singleton<ProjectSettings>.Instance.ProxyPort));
                    WebProxy wp = new WebProxy();
                    wp.Address = p;

                    // Credentials are attached only when both user name and password are
                    // non-empty; if either is blank the proxy is used without credentials.
                    if (Singleton<ProjectSettings>.Instance.ProxyUsername != string.Empty && Singleton<ProjectSettings>.Instance.ProxyPassword != string.Empty)
                    {
                        wp.Credentials = new NetworkCredential(Singleton<ProjectSettings>.Instance.ProxyUsername, Singleton<ProjectSettings>.Instance.ProxyPassword);
                    }

                    if (httpRequest != null)
                    {
                        httpRequest.Proxy = wp;
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Invalid proxy settings.{0}Details: {1}", CRLF, e.Message));
            }

            try
            {
                httpRequest.ContentType = "application/x-www-form-urlencoded";

                // The using blocks dispose the response and reader even when reading throws; the
                // catch below then rewraps that error with the same message as the setup stage.
                using (HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse())
                {
                    string str;
                    using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        str = streamReader.ReadToEnd();
                    }

                    return str;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Failed to initialize connection to the trial server.{1}Details: {0}", e.Message, CRLF));
            }
        }

        /// <summary>
        /// Downloads the statistics page directly, without the ProjectSettings proxy, and requires
        /// its first line to equal the header exactly; the lines after it are returned one per
        /// line. Any network or format failure collapses into one fixed error string.
        /// </summary>
        public static string GetTrialTimeLeftInformation()
        {
            try
            {
                WebClient webClient = new WebClient();
                string[] str = webClient.DownloadString("http://pserver.briradex.com/cgi-bin/stats.cgi").Split('\n');

                StringBuilder sb = new StringBuilder();

                if ((str.Length == 0) || (str[0] != "Time left for trial products:"))
                {
                    return "Bad data received from server.";
                }
                // Starts at 1 to drop the header; a trailing newline in the reply leaves an empty
                // last element, which adds one blank line.
                for (int i = 1; i < str.Length; i++)
                {
                    sb.AppendLine(str[i]);
                }

                return sb.ToString();
            }
            catch
            {
                return "Error retrieving data.";
            }
        }

        /// <summary>
        /// Plain HTTP check without the ProjectSettings proxy; the body on success and the
        /// exception message on failure both come back as plain strings, so the caller sees no
        /// distinction between them.
        /// </summary>
        public static string TestTrialServerHttp()
        {
            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create("http://pserver.briradex.com/cgi-bin/cgi");
                HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream());
                string str = streamReader.ReadToEnd();
                streamReader.Close();
                httpResponse.Close();
                return str;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Runs the same check below the HTTP stack: a hand-written HTTP/1.0 request over a TCP
        /// socket to port 80, with 5-second send and receive timeouts, after which the headers are
        /// stripped from the reply.
        /// </summary>
        public static string TestTrialServerSockets()
        {
            try
            {
                string snd = "GET /cgi-bin/cgi.cgi HTTP/1.0\r\nUser-Agent: Socket Test\r\nHost: pserver.briradex.com\r\n\r\n";
                int RcvSize = 10000;
                byte[] rcv = new byte[RcvSize];
                int timeout = 5000;

                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.SendTimeout = timeout;
                socket.ReceiveTimeout = timeout;
                socket.Connect("pserver.briradex.com", 80);
                socket.Send(Encoding.ASCII.GetBytes(snd));
                int rcvLength = 190;
                int offset = 0;
                // Reads until at least 190 bytes have arrived or ten Receive calls have been made;
                // a closed connection makes Receive return 0, so the loop then just spends its
                // remaining tries. A receive timeout throws and ends in the catch.
                for (int i = 10; offset < rcvLength && i != 0; --i)
                {
                    offset += socket.Receive(rcv, offset, RcvSize - offset, SocketFlags.None);
                }
                socket.Close();

                // Zero bytes in the received data become newline bytes (10) before decoding, so
                // the resulting string carries no NUL characters.
                for (int i = 0; i < offset; i++)
                {
                    if (rcv[i] == 0) rcv[i] = (byte)10;
                }
                rcv[offset] = 0;
                string str = Encoding.ASCII.GetString(rcv, 0, offset);

                // Drops everything up to and including the first blank line, i.e. the headers. If
                // no blank line is found, IndexOf gives -1 and only the first three characters are
                // cut.
                str = str.Substring(str.IndexOf("\r\n\r\n") + 4);
                // TrimStart with an empty array trims white space; a body that then begins with
                // '<' is taken as an HTML page instead of the expected reply. An empty body makes
                // the index throw, and the catch returns that message.
                if (str.TrimStart(new char[0])[0] == '<')
                {
                    return "Bad data received. HTML text:\n " + str;
                }
                return str;
            }

            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Connects by TCP to port 21 on the trial server host with 5-second timeouts, sends two
        /// blank lines, reads until at least 10 bytes have arrived, and returns the decoded buffer
        /// starting at byte 6.
        /// </summary>
        public static string TestTrialServer()
        {

            TcpClient tcpc = new TcpClient();
            byte[] buffer = new Byte[4096];

            tcpc.SendTimeout = 5000;
            tcpc.ReceiveTimeout = 5000;

            try
            {
                tcpc.Connect("pserver.briradex.com", 21);
                if (!tcpc.Connected)
                {
                    return "Can't connect";
                }

                byte[] msg = Encoding.ASCII.GetBytes("\r\n\r\n");

                NetworkStream stream = tcpc.GetStream();
                stream.Write(msg, 0, msg.Length);
                stream.Flush();

                int buflen = 10;
                int bytes = 0;
                while (bytes < buflen)
                {
                    bytes += stream.Read(buffer, bytes, buffer.Length - bytes);
                }
                tcpc.Close();
                string str = Encoding.ASCII.GetString(buffer, 6, buffer.Length - 6);
                return str;
            }
            catch (Exception e)
            {
                return "Error: " + e.Message;
            }
        }

        /// <summary>
        /// Builds the OS line, the PATH variable, then the CPU and RAM sections, in that order. The
        /// OS name starts as the platform enum text, for example Win32NT, and is replaced by the
        /// WMI name when the query works; a WMI failure is ignored and the fallback name stays.
        /// </summary>
        public static string GetGeneralInformation()
        {
            string str = "OS Version: ";

            string osName = Environment.OSVersion.Platform.ToString();
            try
            {
                WqlObjectQuery query = new WqlObjectQuery("select * from win32_OperatingSystem");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

                foreach (ManagementObject disk in searcher.Get())
                {
                    osName = disk["Name"].ToString();
                    // The WMI Name value holds several fields separated by '|'; only the text
                    // before the first one is kept. With several instances, the last one returned
                    // wins.
                    osName = osName.Substring(0, osName.IndexOf('|'));
                }
            }
            catch { }
            str += string.Format("{0}. Version {1}.{2} (Build {3}). {4}{5}", osName, Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor, Environment.OSVersion.Version.Build, Environment.OSVersion.ServicePack, CRLF);
            str += string.Format("{0}System PATH variable: {1}{2}", CRLF, Environment.GetEnvironmentVariable("PATH"), CRLF);
            str += CRLF + GetCpuInformation();
            str += GetRamInformation();
            return str;
        }

        /// <summary>
        /// Uses two WMI queries: Win32_ComputerSystem for the machine-wide processor counts, then
        /// Win32_Processor for one numbered block per processor. Values read inside the inner try
        /// blocks drop only their own lines when missing; any other failure returns an empty
        /// string, header included.
        /// </summary>
        private static string GetCpuInformation()
        {
            string str = string.Empty;
            int i = 1;

            try
            {
                str += string.Format("Processor information:{0}", CRLF);
                WqlObjectQuery query = new WqlObjectQuery("select * from Win32_ComputerSystem");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

                foreach (ManagementObject process in searcher.Get())
                {
                    str += string.Format("Number of processors: {0}{1}", process["NumberOfProcessors"].ToString().Trim(), CRLF);

                    try
                    {
                        str += string.Format("Number of logical processors: {0}{1}", process["NumberOfLogicalProcessors"].ToString().Trim(), CRLF);
                    }
                    catch { }

                    str += CRLF;
                }

                query = new WqlObjectQuery("select * from Win32_Processor");
                searcher = new ManagementObjectSearcher(query);

                foreach (ManagementObject process in searcher.Get())
                {
                    // i numbers the processor blocks from 1 in the order WMI returns them.
                    str += string.Format("{0} processor information:{1}", i, CRLF);
                    i++;
                    str += string.Format("Name: {0}{1}", process["Name"].ToString().Trim(), CRLF);
                    str += string.Format("Max speed: {0} Mhz{1}", process["MaxClockSpeed"].ToString().Trim(), CRLF);

                    try
                    {
                        int arch = int.Parse(process["Architecture"].ToString().Trim());
                        string archStr = "Architecture: ";
                        // Codes follow the WMI Architecture values; codes not listed here, such as
                        // 5, are reported as Unknown.
                        switch (arch)
                        {
                            case 0:
                                archStr += "x86"; break;
                            case 1:
                                archStr += "MIPS"; break;
                            case 2:
                                archStr += "Alpha"; break;
                            case 3:
                                archStr += "PowerPC"; break;
                            case 6:
                                archStr += "Intel Itanium Processor Family (IPF)"; break;
                            case 9:
                                archStr += "x64"; break;
                            default:
                                archStr += "Unknown"; break;
                        }
                        archStr += CRLF;
                        str += archStr;
                        str += string.Format("Cores: {0}{1}", process["NumberOfCores"].ToString().Trim(), CRLF);

                        // More logical processors than cores is reported as hyperthreading: 4
                        // cores and 8 logical processors give Hyperthreading enabled(8).
                        if (int.Parse(process["NumberOfCores"].ToString().Trim()) < int.Parse(process["NumberOfLogicalProcessors"].ToString().Trim()))
                        {
                            str += string.Format("Hyperthreading enabled({0}){1}", process["NumberOfLogicalProcessors"].ToString().Trim(), CRLF);
                        }
                    }
                    catch { }

                    str += CRLF;
                }

                return str;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Sums the Capacity of each Win32_PhysicalMemory module. Each capacity is divided by
        /// 1048576 with integer truncation, so 8589934592 bytes show as 8192 Mb and a module below
        /// 1 MiB counts as 0. A failure anywhere returns an empty string, which drops the header
        /// too.
        /// </summary>
        private static string GetRamInformation()
        {
            string str = string.Empty;
            int sum = 0;
            int i = 1;

            str += string.Format("Memory information:{0}", CRLF);
            try
            {
                WqlObjectQuery query = new WqlObjectQuery("select * from Win32_PhysicalMemory");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);

                foreach (ManagementObject disk in searcher.Get())
                {
                    long size = long.Parse(disk["Capacity"].ToString().Trim());
                    int mb = (int)(size / 1048576);
                    sum += mb;
                    str += "Size " + i + ": " + size + " (" + mb + " Mb)" + CRLF;
                    i++;
                }
                str += string.Format("Total size: {0} Mb" + CRLF, sum);

                return str;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Both getter and setter work on the static field, so replacing the list affects every
        /// later caller.
        /// </summary>
        public static NLicenseNameList LicenseToObtain
        {
            get { return _licenseToObtain; }
            set { _licenseToObtain = value; }
        }

        /// <summary>
        /// Returns the log text under a header naming the application, or Not found! when the file
        /// is missing. Files of 32000 bytes or more show only their last MaxFileSize bytes: a
        /// 50000-byte file is read from byte 18000 on. Read errors become a line in the text
        /// instead of an exception.
        /// </summary>
        private static string ReadLogFile(string logFileName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} log file:{1}", Utilities.GetCurrentApplicationName(), CRLF);

            try
            {
                if (File.Exists(logFileName))
                {
                    using (StreamReader sr = new StreamReader(logFileName))
                    {
                        // The size comes from the stream end before anything is read, and both
                        // seeks are byte offsets on the base stream, which is why they happen
                        // before ReadToEnd.
                        sr.BaseStream.Seek(0, SeekOrigin.End);
                        int fileSize = (int)sr.BaseStream.Position;
                        if (fileSize < MaxFileSize)
                        {
                            sr.BaseStream.Seek(0, SeekOrigin.Begin);
                        }
                        else
                        {
                            sb.AppendFormat("TOO BIG. Showing last {0} bytes{1}", MaxFileSize, CRLF);
                            sr.BaseStream.Seek(fileSize - MaxFileSize, SeekOrigin.Begin);
                        }
                        sb.Append(sr.ReadToEnd());
                    }
                }
                else
                {
                    sb.AppendLine("Not found!");
                }
            }
            catch (Exception e)
            {
                sb.AppendFormat("Error retrieving data. Reason: {0}{1}", e.Message, CRLF);
            }

            return sb.ToString();
        }

		/// <summary>
		/// Tries each name in turn with its ObtainName, the "/local" argument and a timeout
		/// argument of 5000, logging the bool result or the exception message per name, so one
		/// failure does not stop the rest. Start and finish timestamps bracket the log. An
		/// exception outside the per-name block, such as a null list, is swallowed and the text
		/// built so far is returned.
		/// </summary>
		public static string ObtainAllLicenses(NLicenseNameList licenseNameList)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                int timeout = 5000;
                sb.AppendLine(string.Format("Started obtain: {0}", DateTime.Now));

                foreach (NLicenseName name in licenseNameList)
                {
                    try
                    {
                        bool license = NLicense.Obtain("/local", timeout, name.ObtainName);
                        // name is formatted through its ToString, which gives the long product
                        // name.
                        sb.AppendFormat("License for {0} is obtained: {1}{2}", name, license, CRLF);
                    }
                    catch (Exception e)
                    {
                        sb.AppendFormat("Failed to obtain license for {0}. Reason: {1}{2}", name, e.Message, CRLF);
                    }
                }
                sb.AppendLine(string.Format("Finished obtain: {0}", DateTime.Now));
            }
            catch
            {
            }

            return sb.ToString();
        }

        /// <summary>
        /// Releases by the same ObtainName used when obtaining. One try wraps the whole loop, so
        /// the first exception stops it, later names are not released, and nothing is reported.
        /// </summary>
        public static void ReleaseAllLicenses(NLicenseNameList licenseNameList)
        {
            try
            {
                foreach (NLicenseName name in licenseNameList)
                {
                    NLicense.Release(name.ObtainName);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes a header with the .NET runtime version and the application's name, version and
        /// file timestamp, optionally obtains every license in licenseList, then appends a tree for
        /// each folder that exists; missing folders are skipped without a message. Licenses
        /// obtained here are not released by this method, and getLicenses is also passed down to
        /// the per-file information calls.
        /// </summary>
        public static string GetComponentInformation(string[] folders, NLicenseNameList licenseList, bool getLicenses)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Component info: {0}Microsoft .NET Framework: Ver {1}{0}{2} version: Ver {3}, Created: {4}{0}{0}", CRLF, Environment.Version, Utilities.GetCurrentApplicationName(), Utilities.GetCurrentApplicationVersion(), File.GetLastWriteTime(Utilities.GetCurrentApplicationFilePath()).ToString("yyyy-MM-dd HH:mm:ss"));

            if (getLicenses)
            {
                sb.AppendLine(ObtainAllLicenses(licenseList));
            }

            foreach (string folder in folders)
            {
                if (Directory.Exists(folder))
                {
                    sb.AppendFormat("Component information for: {0}{1}", folder, CRLF);
                    // Each folder is the root of its own tree, so its name appears only in the
                    // line above and its contents start one TAB in.
                    sb.AppendFormat("{0}{1}", GetFileListInfo(folder, folder, TAB, false, getLicenses), CRLF);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Recursively renders one folder: its name except at the root, then its subfolders
        /// depth-first, then its files through GetInfoForFolder. Each recursive call passes the
        /// current folder as originalFolder, so names are relative to the parent: with parent
        /// C:\Bin and folder C:\Bin\Lib the replace leaves \Lib, and removing the leading backslash
        /// gives Lib.
        /// </summary>
        private static string GetFileListInfo(string originalFolder, string folder, string prefix, bool skipInfo, bool getLicenses)
        {
            string str = string.Empty;

            string folderShort = folder.Replace(originalFolder, "").Replace(originalFolder + Path.DirectorySeparatorChar, "");
            if (folderShort.StartsWith(@"\"))
            {
                folderShort = folderShort.Remove(0, 1);
            }

            // At the root the original and current folder are the same, so no name line is
            // written; the caller has already printed it.
            if (!originalFolder.Equals(folder))
            {
                str = prefix + folderShort + CRLF;
            }

            // A folder named fpsmm, in any letter case, turns skipInfo on for itself and, through
            // the recursive calls, for everything beneath it.
            if (folderShort.ToLower().Equals("fpsmm"))
            {
                skipInfo = true;
            }

            foreach (string item in Directory.GetDirectories(folder))
            {
                str += GetFileListInfo(folder, item, prefix + TAB, skipInfo, getLicenses);
            }

            List<string> list = new List<string>();
            foreach (string item in Directory.GetFiles(folder, "*.*"))
            {
                list.Add(item);
            }

            str += GetInfoForFolder(list, prefix, skipInfo, getLicenses);

            return str;
        }

        /// <summary>
        /// Sorts the files into managed, unmanaged and other using NDllOperations.GetDllType,
        /// gathers information for the first two groups in one batch call each, and hands managed
        /// entries first, then unmanaged, then the other files to getInfoForComponents. A null
        /// batch result adds a failure line and leaves that group out instead of stopping the
        /// listing.
        /// </summary>
        private static string GetInfoForFolder(IEnumerable<string> list, string prefix, bool skipInfo, bool getLicenses)
        {
            if (list == null) throw new ArgumentNullException("list");

            string str = string.Empty;

            List<string> listManaged = new List<string>();
            List<string> listUnmanaged = new List<string>();
            List<string> listOther = new List<string>();

            foreach (string item in list)
            {
                NDllType type = NDllOperations.GetDllType(item);

                switch (type)
                {
                    case NDllType.Managed: listManaged.Add(item); break;
                    case NDllType.Unmanaged: listUnmanaged.Add(item); break;
                    default: listOther.Add(item); break;
                }
            }

            // Get info

            var listInfo = new List<NDllInformation>();
            var listInfoManaged = new List<NDllInformation>();
            var listInfoUnmanaged = new List<NDllInformation>();

            NDllInformation[] dlls;

            dlls = NDllOperations.GetInfoForUnmanaged(listUnmanaged.ToArray(), !getLicenses);
            if (dlls != null)
            {
                listInfoUnmanaged.AddRange(dlls);
                // Each group is sorted on its own before they are joined, so managed and unmanaged
                // entries never interleave.
                listInfoUnmanaged.Sort();
            }
            else
            {
                str += string.Format("Failed to get information on unmanaged protected components.{0}", CRLF);
            }

            dlls = NDllOperations.GetInfoForManaged(listManaged.ToArray(), !getLicenses);
            if (dlls != null)
            {
                listInfoManaged.AddRange(dlls);
                listInfoManaged.Sort();
            }
            else
            {
                str += string.Format("Failed to get information on managed protected components.{0}", CRLF);
            }

            // Other files are sorted by full path, which within one folder orders them by file
            // name.
            listOther.Sort();
            listInfo.AddRange(listInfoManaged);
            listInfo.AddRange(listInfoUnmanaged);
            str += getInfoForComponents(prefix, listInfo.ToArray(), listOther.ToArray(), skipInfo);

            return str;
        }

        private static string getInfoForComponents(string prefix, IEnumerable<NDllInformation> dlls, IEnumerable<string> other, bool skipInfo)
        {
            if (dlls == null || other == null) throw new ArgumentNullException("dlls");

            string str = string.Empty;
            StringBuilder sb = null;

            StringBuilder neurotec = new StringBuilder();
            StringBuilder third = new StringBuilder(); ;
            StringBuilder failed = new StringBuilder(); ;

            bool isNeuro;

            foreach (NDllInformation item in dlls)
            {
                sb = new StringBuilder();
                sb.Append(GetInfoForComponent(prefix + TAB, item, skipInfo, out isNeuro));

                // Module information alone decides the first group; the vendor flag only matters
                // when there is none.
                if (item.ModuleInfos != null && item.ModuleInfos.Length > 0)
                {
                    foreach (ModuleInfo mi in item.ModuleInfos)
                    {
                        string activated = mi.Activated;
                        // An empty Activated value still produces a line, indented but otherwise
                        // blank.
                        if (activated.Length > 0)
                        {
                            activated = "NLibraryInfo Activated: " + activated;
                        }
                        sb.AppendFormat("{0}{1}{1}{1}{1}{2}{3}", prefix, TAB, activated, CRLF);
                    }

                    foreach (string error in item.Error)
                    {
                        sb.AppendFormat("{0}{1}{1}{1}{1}Error: {2}{3}", prefix, TAB, error, CRLF);
                    }

                    neurotec.Append(sb.ToString());
                }
                else
                {
                    foreach (string error in item.Error)
                    {
                        sb.AppendFormat("{0}{1}{1}{1}{1}Error: {2}{3}", prefix, TAB, error, CRLF);
                    }

                    if (isNeuro)
                    {
                        failed.Append(sb.ToString());
                    }
                    else
                    {
                        third.Append(sb.ToString());
                    }
                }
            }

            foreach (string item in other)
            {
                // Non-library files are listed by file name only and always go to the third group.
                third.AppendFormat("{0}{1}{1}{2}{3}", prefix, TAB, Path.GetFileName(item), CRLF);
            }

            return str += neurotec + failed.ToString() + third;
        }

        private static string GetInfoForComponent(string prefix, NDllInformation dll, bool skipInfo, out bool isNeuro)
        {
            StringBuilder sb = new StringBuilder();

            isNeuro = false;

            if (dll.Type == NDllType.Managed)
            {
                try
                {
                    if (dll.AssemblyCopyrightAttribute != null && dll.AssemblyCopyrightAttribute.Contains("Briradex"))
                    {
                        isNeuro = true;
                    }

                    // The vendor check above runs even with skipInfo on, so managed files can
                    // still reach the failed group.
                    if (dll.AssemblyCopyrightAttribute != null && !skipInfo)
                    {
                        sb.AppendFormat("{0}{1}{2}({3}): Ver {4}, Managed: True, Created: {5}{6}", prefix, TAB, dll.AssemblyTitle, Path.GetFileName(dll.Path), dll.AssemblyVersionAttribute, dll.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"), CRLF);
                    }
                    else
                    {
                        sb.AppendFormat("{0}{1}{2}, Managed: True{3}", prefix, TAB, Path.GetFileName(dll.Path), CRLF);
                    }
                }
                catch (Exception e)
                {
                    sb.AppendFormat("{0}{1}{2}: {3}{4}", prefix, TAB, Path.GetFileName(dll.Path), e.Message, CRLF);
                }

                return sb.ToString();
            }
            else
            {
                sb.AppendFormat("{0}{1}", prefix, TAB);

                // For unmanaged files the vendor check sits inside this condition, so with
                // skipInfo on isNeuro stays false and the file falls into the third group.
                if (dll.FileVersionInfo != null && !skipInfo && dll.FileVersionInfo.LegalCopyright != null)
                {
                    if (dll.FileVersionInfo.LegalCopyright.Contains("Briradex"))
                    {
                        isNeuro = true;
                    }

                    sb.AppendFormat("{0}: Ver {1}, Managed: False, Created: {2}{3}", dll.FileVersionInfo.FileDescription != string.Empty ? dll.FileVersionInfo.FileDescription : Path.GetFileName(dll.Path), new Version(dll.FileVersionInfo.FileMajorPart, dll.FileVersionInfo.FileMinorPart, dll.FileVersionInfo.FileBuildPart, dll.FileVersionInfo.FilePrivatePart).ToString(), dll.CreationTime, CRLF);
                }
                else
                {
                    sb.AppendFormat("{0}, Managed: False{1}", Path.GetFileName(dll.Path), CRLF);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Runs netsh firewall show state without a window and captures its standard output as the
        /// report. If starting or reading fails, the exception message is written Base64-encoded;
        /// DecodeBase64 turns it back into text.
        /// </summary>
        public static string GetFirewallInformation()
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                ProcessStartInfo info = new ProcessStartInfo("netsh", "firewall show state");
                info.CreateNoWindow = true;
                info.RedirectStandardOutput = true;
                info.UseShellExecute = false;

                Process p = new Process();
                p.StartInfo = info;

                StreamReader read = null;
                try
                {
                    p.Start();
                    read = p.StandardOutput;
                    // Reads before waiting, so an output larger than the pipe buffer cannot block
                    // the child and this wait.
                    sb.AppendLine(read.ReadToEnd());
                    p.WaitForExit();
                }
                finally
                {
                    // The reader wraps the process output stream and is disposed even if reading
                    // throws.
                    if (read != null) read.Dispose();
                }
            }
            catch (Exception e)
            {
                sb.AppendLine("Failed to generate firewall information. Reason: " + EncodeBase64(e.Message));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Lists local addresses from Connection.GetIpAddresses, then the address reported from
        /// outside. After the first non-null answer the external address is cached in
        /// _lastIpAddress, so later calls show the cached value without network access. Error
        /// messages in both sections are Base64-encoded.
        /// </summary>
        public static string GetIpInformation()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Current IP addresses available on this computer:");
            try
            {
                IPAddress[] ipList = Connection.GetIpAddresses();

                foreach (IPAddress address in ipList)
                {
                    sb.AppendLine(string.Format("\t{0}", address));
                }
            }
            catch (Exception e)
            {
                sb.AppendLine("Failed to get IP addresses. Reason: " + EncodeBase64(e.Message));
            }

            sb.AppendLine(string.Format("{0}Internet reported IP address:", CRLF));
            try
            {
                // A null from GetMyIp prints Not available and leaves the cache empty, so the next
                // call tries again.
                IPAddress address = _lastIpAddress ?? GetMyIp();
                sb.AppendLine(string.Format("\t{0}", address == null ? "Not available" : address.ToString()));

                if (address != null)
                {
                    _lastIpAddress = address;
                }
            }
            catch (Exception e)
            {
                sb.AppendLine(string.Format("Failed to get Internet reported IP address. Reason: {0}", EncodeBase64(e.Message)));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Downloads the reply of an IP echo service, decodes it as UTF-8 and parses the whole text
        /// as an address. A download failure returns null; a reply that is not just an address
        /// makes IPAddress.Parse throw, and GetIpInformation reports that.
        /// </summary>
        private static IPAddress GetMyIp()
        {
            WebClient wc = new WebClient();
            UTF8Encoding utf8 = new UTF8Encoding();
            string requestHtml;

            try
            {
                requestHtml = utf8.GetString(wc.DownloadData("http://www.whatismyip.com/automation/n09230945.asp"));
            }
            catch
            {
                return null;
            }

            IPAddress ip = IPAddress.Parse(requestHtml);

            return ip;
        }

        /// <summary>
        /// Overload with no offset, so each selection starts exactly at its match.
        /// </summary>
        public static void DoBold(RichTextBox rtb, string str, Color clr)
        {
            DoBold(rtb, str, clr, 0);
        }

        /// <summary>
        /// Finds every case-insensitive occurrence of str in the box text by lowercasing both sides
        /// and escaping str so it matches literally, then makes each occurrence bold in clr.
        /// skipCount shifts each selection start: a match at 10 with skipCount 2 selects from 12
        /// for the length of the match. The last match stays selected afterwards.
        /// </summary>
        public static void DoBold(RichTextBox rtb, string str, Color clr, int skipCount)
        {
            Regex sbRegExp = new Regex(Regex.Escape(str.ToLowerInvariant()));

            MatchCollection sbRegExpMatches = sbRegExp.Matches(rtb.Text.ToLowerInvariant());

            foreach (Match sbMatch in sbRegExpMatches)
            {
                rtb.SelectionStart = sbMatch.Index + skipCount;
                rtb.SelectionLength = sbMatch.Length;
                rtb.SelectionFont = new Font(rtb.Font, FontStyle.Bold);
                rtb.SelectionColor = clr;
            }
        }

        /// <summary>
        /// UTF-8 then Base64, so "abc" becomes YWJj; DecodeBase64 reverses this and throws
        /// FormatException on text that is not valid Base64.
        /// </summary>
        public static string EncodeBase64(string str)
        {
            byte[] b = Encoding.UTF8.GetBytes(str);
            return Convert.ToBase64String(b);
        }

        public static string DecodeBase64(string str)
        {
            byte[] b = Convert.FromBase64String(str);
            return Encoding.UTF8.GetString(b);
        }

        /// <summary>
        /// External IP cache, static so it lasts for the process and is shared by all callers; it
        /// is only ever assigned non-null values.
        /// </summary>
        private static IPAddress _lastIpAddress = null;
    }
}

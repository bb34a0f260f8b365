/*
 * COM local server object that accepts a profiler's COM interface and then lets the profiler be
 * driven over a WCF named pipe. A ConfigWCF...Relay call stores the profiler in a static field and
 * opens a ServiceHost whose WCFCommandService forwards each pipe call to those fields. It then
 * sets a global named event announcing the endpoint. Shutdown runs through
 * CloseCommandServerHelper, which sets the event Program.Main waits on; it is reached from the
 * Close methods, the profiled process's Exited event, or a one-second poll. Static
 * Register/Unregister functions write and delete the COM keys under HKEY_CLASSES_ROOT.
 */
namespace Telerik.JustTrace.CommandServer
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Security;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Microsoft.Win32;
    using Telerik.JustTrace.CommandServer.Interop;
    using System.Security.Principal;
    using System.Security.AccessControl;
    using System.Threading;
    using System.Timers;

    /// <summary>
    /// RegisterFunction and UnregisterFunction read this ProgId and Guid back through GetProgId and
    /// GetTypeGuid. ClassInterfaceType.None means COM clients reach the object only through the
    /// three implemented interfaces.
    /// </summary>
    [ProgId("JustTrace.CommandServer")]
    [Guid("8A684259-AD8E-4C84-B319-00EF337879FF")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class WCFCommandServer : IPerformaceCommandServer, ISamplingCommandServer, IMemoryCommandServer
    {
        /// <summary>
        /// Key under which each constructed instance stores itself in AppDomain data; a later
        /// instance overwrites an earlier one.
        /// </summary>
        internal const string WCFCommandsKey = @"Telerik.JustTrace.CommandServer.WCFCommandsKey";

        /// <summary>
        /// The profilers are static so that WCFCommandService objects, which WCF creates itself and
        /// which hold no reference to this class, can reach them. Each stays null until its
        /// ConfigWCF...Relay call stores it.
        /// </summary>
        internal static IPerformanceProfiler performanceProfiler;
        internal static ISamplingProfiler samplingProfiler;
        internal static IMemoryProfiler memoryProfiler;

        /// <summary>
        /// One-second poll that detects the end of the profiled process independently of the Exited
        /// event.
        /// </summary>
        private readonly System.Timers.Timer timer;
        /// <summary>
        /// Serializes Elapsed handlers, since System.Timers.Timer can raise them on several
        /// thread-pool threads at once.
        /// </summary>
        private readonly object lockHolder = new object();
        /// <summary>
        /// Replaced by each ConfigWCF...Relay call.
        /// </summary>
        private ServiceHost host;
        /// <summary>
        /// Written by the Config calls on COM threads and read by timer threads, hence volatile. A
        /// value of 0 means there is no process to watch, so the poll does nothing.
        /// </summary>
        private volatile int profileeProcessId;

        /// <summary>
        /// Returns the GuidAttribute value in registry form, uppercase with braces, e.g.
        /// {8A684259-AD8E-4C84-B319-00EF337879FF} for this class. A type without a GuidAttribute
        /// leaves attribGuid null, and the call then throws NullReferenceException.
        /// </summary>
        private static string GetTypeGuid(Type t)
        {
            var classAttributes = TypeDescriptor.GetAttributes(t);
            var attribGuid = classAttributes[typeof(GuidAttribute)] as GuidAttribute;
            return new Guid(attribGuid.Value)
                .ToString("B").ToUpper();
        }

        /// <summary>
        /// Falls back to the type's full name when no ProgIdAttribute is present, so registration
        /// and unregistration still agree on the key.
        /// </summary>
        private static string GetProgId(Type t)
        {
            var classAttributes = TypeDescriptor.GetAttributes(t);
            var progIdAttribute = classAttributes[typeof(ProgIdAttribute)] as ProgIdAttribute;
            if (progIdAttribute == null)
            {
                return t.FullName;
            }
            return progIdAttribute.Value;
        }

        /// <summary>
        /// Uses the assembly-level GuidAttribute as the type library id. First throws
        /// InvalidOperationException if the assembly has none.
        /// </summary>
        private static string GetTypeLibGuid(Type t)
        {
            var typeLibAttribute = t.Assembly.GetCustomAttributes(false).Where(a => a is GuidAttribute).First() as GuidAttribute;
            return new Guid(typeLibAttribute.Value)
                .ToString("B").ToUpper();
        }

        /// <summary>
        /// Parameterless hook marked for COM registration. It registers this class through the
        /// typed overload, which Program calls directly for /reg.
        /// </summary>
        [ComRegisterFunction]
        static public void RegisterFunction()
        {
            RegisterFunction(typeof(WCFCommandServer));
        }

        /// <summary>
        /// Writes the keys needed to activate this class out of process: the type library, each
        /// implemented interface, the AppID, the CLSID with LocalServer32, and the ProgId mapping.
        /// Each OpenSubKey with write access targets a key created just before it. Running the
        /// method twice overwrites the same values.
        /// </summary>
        static public void RegisterFunction(Type t)
        {
            string strProgId = GetProgId(t);
            string strGuid = GetTypeGuid(t);
            string typeLibGuid = GetTypeLibGuid(t);
            string moduleLocation = System.IO.Path.GetDirectoryName(t.Module.FullyQualifiedName);

            // The type library folder lies two levels above the executable's folder. For example,
            // an exe in C:\P\Bin\Srv in a 64-bit process gives C:\P\Libraries\x64. The folder
            // suffix is x86 or x64, while the registry key below uses win32 or win64, hence the
            // two assignments.
            var platformTarget = IntPtr.Size == 8 ? "64" : "86";
            var typeLibLocation = System.IO.Path.Combine(
                System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(moduleLocation)),
                string.Format(@"Libraries\x{0}", platformTarget));

            platformTarget = IntPtr.Size == 8 ? "64" : "32";
            // Registers a .tlb named after the module, e.g. server.exe becomes server.tlb in the
            // type library folder.
            Registry.ClassesRoot
                .CreateSubKey(string.Format(@"TypeLib\{0}\1.0\0\win{1}", typeLibGuid, platformTarget))
                .SetValue(null, System.IO.Path.Combine(typeLibLocation, t.Module.Name.Replace(".exe", ".tlb")));
            Registry.ClassesRoot
                .CreateSubKey(string.Format(@"TypeLib\{0}\1.0\FLAGS", typeLibGuid))
                .SetValue(null, "0");
            Registry.ClassesRoot
                .CreateSubKey(string.Format(@"TypeLib\{0}\1.0\HELPDIR", typeLibGuid))
                .SetValue(null, typeLibLocation);

            // The version key's default value is the module's string form with .exe removed.
            Registry.ClassesRoot
                .OpenSubKey(string.Format(@"TypeLib\{0}\1.0", typeLibGuid), true)
                .SetValue(null, t.Module.ToString().Replace(".exe", string.Empty));

            // Each interface of the class, here the three command interfaces, gets a
            // ProxyStubClsid32, a name, and a TypeLib link with version 1.0 that ties it to the
            // type library registered above.
            t.GetInterfaces().ToList().ForEach(
                (ti) =>
                {
                    // Reads the interface's own GuidAttribute; an interface without one makes
                    // First throw.
                    var typeInterfaceGuid = new Guid(ti.GetCustomAttributes(typeof(GuidAttribute), false).Cast<GuidAttribute>().First().Value).ToString("B").ToUpper();

                    var proxyStubKey = Registry.ClassesRoot
                        .CreateSubKey(string.Format(@"Interface\{0}\ProxyStubClsid32", typeInterfaceGuid));
                    proxyStubKey.SetValue(null, @"{00020424-0000-0000-C000-000000000046}");
                    Registry.ClassesRoot
                        .OpenSubKey(string.Format(@"Interface\{0}", typeInterfaceGuid), true)
                        .SetValue(null, ti.Name);
                    Registry.ClassesRoot
                        .CreateSubKey(string.Format(@"Interface\{0}\TypeLib", typeInterfaceGuid))
                        .SetValue(null, typeLibGuid);
                    Registry.ClassesRoot
                        .OpenSubKey(string.Format(@"Interface\{0}\TypeLib", typeInterfaceGuid), true)
                        .SetValue("Version", "1.0");
                });

            // The AppID reuses the class GUID, and the CLSID entry below points back to it through
            // its AppID value.
            Registry.ClassesRoot
                .CreateSubKey(string.Format("AppID\\{0}", strGuid))
                .SetValue(null, strProgId);

            //  CLSID
            var categoryID = "{62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}";
            // Creating this nested key also creates CLSID\{class guid}, which the OpenSubKey calls
            // below rely on.
            Registry.ClassesRoot.CreateSubKey(string.Format("CLSID\\{0}\\Implemented Categories\\{1}", strGuid, categoryID));

            Registry.ClassesRoot
                .OpenSubKey(string.Format("CLSID\\{0}", strGuid), true)
                .SetValue(null, strProgId);

            Registry.ClassesRoot
                .OpenSubKey(string.Format("CLSID\\{0}", strGuid), true)
               .SetValue("AppID", strGuid);

            Registry.ClassesRoot
                .CreateSubKey(string.Format("CLSID\\{0}\\ProgId", strGuid))
                .SetValue(null, strProgId);

            // LocalServer32 names this executable, so COM activation starts the process. Without a
            // /reg or /unreg argument, Main then registers the class object.
            Registry.ClassesRoot
                .CreateSubKey(string.Format("CLSID\\{0}\\LocalServer32", strGuid))
                .SetValue(null, t.Module.FullyQualifiedName);

            Registry.ClassesRoot
                .OpenSubKey(string.Format("CLSID\\{0}\\LocalServer32", strGuid), true)
                .SetValue("ServerExecutable", t.Module.FullyQualifiedName);

            //  Version
            Registry.ClassesRoot
                .CreateSubKey(string.Format("{0}\\CLSID", strProgId))
                .SetValue(null, strGuid);

            // The ProgId\CLSID key written just before maps the ProgId back to the class GUID.
            // That CreateSubKey also created the ProgId key opened here.
            Registry.ClassesRoot
                .OpenSubKey(string.Format("{0}", strProgId), true)
                .SetValue(null, strProgId);
        }

        [ComUnregisterFunction]
        static public void UnregisterFunction()
        {
            UnregisterFunction(typeof(WCFCommandServer));
        }

        /// <summary>
        /// Deletes each tree in its own try block, so a missing key, for which DeleteSubKeyTree
        /// throws ArgumentException, does not stop the rest. A partial or repeated unregistration
        /// therefore completes. Other exceptions, such as those for missing rights, still
        /// propagate.
        /// </summary>
        static public void UnregisterFunction(Type t)
        {
            // First read necessary information from the type
            string strProgId = GetProgId(t);
            string strGuid = GetTypeGuid(t);

            // No we do registry actions

            // TypeLib
            try
            {
                Registry.ClassesRoot.DeleteSubKeyTree(
                    string.Format(@"TypeLib\{0}", GetTypeLibGuid(t)));
            }
            catch (ArgumentException)
            {
            }

            // Interface - one key for each interface that registration wrote
            foreach (var ti in t.GetInterfaces())
            {
                try
                {
                    // GetTypeGuid works for interfaces too, so it matches the Interface\{guid}
                    // keys RegisterFunction wrote.
                    Registry.ClassesRoot.DeleteSubKeyTree(
                        string.Format(@"Interface\{0}", GetTypeGuid(ti)));
                }
                catch (ArgumentException)
                {
                }
            }

            // AppID 
            try
            {
                Registry.ClassesRoot.DeleteSubKeyTree(
                    string.Format(@"AppID\{0}", strGuid));
            }
            catch (ArgumentException)
            {
            }

            // CLSID
            try
            {
                Registry.ClassesRoot.DeleteSubKeyTree(
                    string.Format(@"CLSID\{0}", strGuid));
            }
            catch (ArgumentException)
            {
            }

            //	Version
            try
            {
                // Removes the ProgId key together with its CLSID child.
                Registry.ClassesRoot.DeleteSubKeyTree(strProgId);
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// Start sets Enabled back to true, and the Elapsed handler relies on Enabled to tell a
        /// running timer from a stopped one. The instance is then published in AppDomain data under
        /// WCFCommandsKey.
        /// </summary>
        public WCFCommandServer()
        {
            this.profileeProcessId = 0;
            this.timer = new System.Timers.Timer(1000);
            this.timer.Enabled = false;
            this.timer.Elapsed += this.OnTimerElapsed;
            this.timer.Start();

            AppDomain.CurrentDomain.SetData(WCFCommandsKey, this);
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (this.lockHolder)   
            {
                // Elapsed events already queued can still arrive after Stop. Enabled is false by
                // then, so they exit without doing any work.
                if (this.timer.Enabled)
                {
                    if (this.profileeProcessId > 0)
                    {
                        try
                        {
                            // Scans all processes rather than calling GetProcessById, which throws
                            // for a missing id. Finding no process with the stored id counts as an
                            // exit.
                            Process[] pList = Process.GetProcesses();
                            if (pList.FirstOrDefault(p => p.Id == this.profileeProcessId) == null)
                            {
                                DebugConsole.OutputDebugString("WCFCommandServer has not found process " + this.profileeProcessId);
                                // The timer is stopped and disposed before the close, so no later
                                // poll repeats it.
                                this.timer.Stop();
                                this.timer.Dispose();
                                this.ProfileeExited(null, EventArgs.Empty);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure is only logged, and the next tick tries again.
                            DebugConsole.OutputDebugString(ex.ToString());
                        }
                    }
                }
            }
        }

        #region Implementation of IPerformaceCommandServer.ICommandServer
        /// <summary>
        /// The close performace command server.
        /// </summary>
        /// <returns>
        /// </returns>
        public int ClosePerformaceCommandServer()
        {
            return this.CloseCommandServerHelper();
        }
        #endregion

        #region Implementation of IMemoryCommandServer.ICommandServer
        /// <summary>
        /// The close memory command server.
        /// </summary>
        /// <returns>
        /// </returns>
        public int CloseMemoryCommandServer()
        {
            return this.CloseCommandServerHelper();
        }
        #endregion

        #region Implementation of ISamplingCommandServer.ICommandServer
        /// <summary>
        /// The close sampling command server.
        /// </summary>
        /// <returns>
        /// </returns>
        public int CloseSamplingCommandServer()
        {
            return this.CloseCommandServerHelper();
        }
        #endregion

        /// <summary>
        /// Sets the event Program.Main waits on, which releases Main to unregister the class object
        /// and exit. Returns 0 when the event was found and 1 when the AppDomain holds none.
        /// Repeated calls, e.g. from both the Exited event and the poll, only set the event again.
        /// </summary>
        private int CloseCommandServerHelper()
        {
            var autoResetEvent = AppDomain.CurrentDomain.GetData(Program.AutoResetEventKey) as AutoResetEvent;
            var eventFound = autoResetEvent != null;

            if (eventFound)
            {
                autoResetEvent.Set();
            }

            return eventFound ? 0 : 1;
        }

        #region Implementation of IPerformaceCommandServer

        /// <summary>
        /// The config WCF tracing profiler relay.
        /// </summary>
        /// <returns>
        /// </returns>
        int IPerformaceCommandServer.ConfigWCFTracingProfilerRelay(Telerik.JustTrace.CommandServer.Interop.IPerformanceProfiler profiler, int processId, int level, ref string endPoint)
        {
            // The process id is stored first so the timer starts watching it. GetProcessById
            // throws ArgumentException for a process that is not running. That call sits outside
            // the try, so the exception reaches the caller instead of a return of 1.
            this.profileeProcessId = processId;
            
            DebugConsole.OutputDebugString("IPerformaceCommandServer.ConfigWCFRelay " + endPoint);

            // listen to the exit of the profilee process to take the command server down as well
            var profileeProcess = System.Diagnostics.Process.GetProcessById(processId);
            // EnableRaisingEvents must be true for Exited to fire; the handler then closes the
            // server.
            profileeProcess.EnableRaisingEvents = true;
            profileeProcess.Exited += ProfileeExited;

            int retVal = -1;
            try
            {
                performanceProfiler = profiler;
                // GetUriString may replace the caller's endpoint when level is above 1. The ref
                // assignment hands the final URI back to the COM caller, who needs it to connect
                // and to build the ready event's name.
                endPoint = GetUriString(level, ref endPoint);
                DebugConsole.OutputDebugString("Server URI: " + endPoint + "\n");
                // WCF creates WCFCommandService instances for incoming calls, not this object.
                // Those instances reach the profiler through the static fields set above.
                this.host = new ServiceHost(typeof(WCFCommandService), new Uri[] { new Uri(endPoint) });

                NetNamedPipeBinding binding = CreateBinding();
                // All three contracts share one binding and the base address (an empty relative
                // address). One pipe URI therefore serves every command kind, whichever Config
                // method opened it.
                host.AddServiceEndpoint(typeof(IPerformaceCommandServer), binding, string.Empty);
                host.AddServiceEndpoint(typeof(ISamplingCommandServer), binding, string.Empty);
                host.AddServiceEndpoint(typeof(IMemoryCommandServer), binding, string.Empty);
                // Any failure from URI parsing through Open lands in the catch, is logged, and
                // returns 1.
                this.host.Open();

                // Signalled only after Open succeeds, so a waiter on the event can connect at
                // once.
                FireCommandServerUpEvent("TracingCommandServer", endPoint);
                retVal = 0;
            }
            catch (Exception exception)
            {
                retVal = 1;
                DebugConsole.OutputDebugString(exception.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// The enable trace.
        /// </summary>
        /// <returns>
        /// </returns>
        int IPerformaceCommandServer.EnableTrace()
        {
            DebugConsole.OutputDebugString("IPerformaceCommandServer.EnableTrace()");
            int retVal = -1;
            // Returns -1 when no tracing profiler has been configured; otherwise it returns the
            // profiler's own result. DisableTrace and GetTracingProfilerSnapshot below follow the
            // same rule.
            if (performanceProfiler != null)
            {
                retVal = performanceProfiler.EnableTrace();
            }
            return retVal;
        }

        /// <summary>
        /// The disable trace.
        /// </summary>
        /// <returns>
        /// </returns>
        int IPerformaceCommandServer.DisableTrace()
        {
            int retVal = -1;
            if (performanceProfiler != null)
            {
                retVal = performanceProfiler.DisableTrace();
            }
            return retVal;
        }

        /// <summary>
        /// The get tracing profiler snapshot.
        /// </summary>
        /// <returns>
        /// </returns>
        int IPerformaceCommandServer.GetTracingProfilerSnapshot()
        {
            int retVal = -1;
            if (performanceProfiler != null)
            {
                retVal = performanceProfiler.GetSnapshot();
            }
            return retVal;
        }
        #endregion

        #region Implementation of ISamplingCommandServer

        /// <summary>
        /// The config WCF sampling profiler relay.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.ConfigWCFSamplingProfilerRelay(Telerik.JustTrace.CommandServer.Interop.ISamplingProfiler profiler, int processId, int level, ref string endPoint)
        {
            // Follows the same sequence as the tracing relay: store the pid, hook the exit, store
            // the profiler, choose the endpoint, open the host, set the ready event. Only the
            // profiler field and the event prefix differ.
            this.profileeProcessId = processId;

            DebugConsole.OutputDebugString("ISamplingCommandServer.ConfigWCFRelay " + endPoint);

            // listen to the exit of the profilee process to take the command server down as well
            var profileeProcess = Process.GetProcessById(processId);
            profileeProcess.EnableRaisingEvents = true;
            profileeProcess.Exited += ProfileeExited;
            int retVal;
            try
            {
                // Overwrites any sampling profiler stored by an earlier call; the host field is
                // replaced as well.
                samplingProfiler = profiler;
                endPoint = GetUriString(level, ref endPoint);
                DebugConsole.OutputDebugString("Server URI: " + endPoint);
                this.host = new ServiceHost(typeof(WCFCommandService), new Uri[] { new Uri(endPoint) });
                NetNamedPipeBinding binding = CreateBinding();
                host.AddServiceEndpoint(typeof(IPerformaceCommandServer), binding, string.Empty);
                host.AddServiceEndpoint(typeof(ISamplingCommandServer), binding, string.Empty);
                host.AddServiceEndpoint(typeof(IMemoryCommandServer), binding, string.Empty);
                this.host.Open();

                FireCommandServerUpEvent("SamplingCommandServer", endPoint);
                retVal = 0;
            }
            catch (Exception exception)
            {
                retVal = 1;
                DebugConsole.OutputDebugString(exception.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Transport security is off, so the pipe carries messages without Windows authentication,
        /// signing or encryption. A client must use a binding with the same settings to connect.
        /// </summary>
        private static NetNamedPipeBinding CreateBinding()
        {
            return new NetNamedPipeBinding
            {
                Security =
                {
                    Transport = {ProtectionLevel = ProtectionLevel.None},
                    Mode = NetNamedPipeSecurityMode.None
                }
            };
        }

        /// <summary>
        /// The enable sampling.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.EnableSampling()
        {
            int retVal = -1;
            // -1 means no sampling profiler is configured; any other value comes from the
            // profiler. The next two methods follow the same rule.
            if (samplingProfiler != null)
            {
                retVal = samplingProfiler.EnableSampling();
            }
            return retVal;
            
        }

        /// <summary>
        /// The disable sampling.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.DisableSampling()
        {
            int retVal = -1;
            if (samplingProfiler != null)
            {
                retVal = samplingProfiler.DisableSampling();
            }
            return retVal;
        }

        /// <summary>
        /// The send profiled information.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.SendProfiledInformation()
        {
            int retVal = -1;
            if (samplingProfiler != null)
            {
                retVal = samplingProfiler.SendProfiledInformation();
            }
            return retVal;
        }

        /// <summary>
        /// The get sampling profiler snapshot.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.GetSamplingProfilerSnapshot()
        {
            // Unlike the other forwarding methods, this one catches exceptions from the COM call,
            // logs them and returns -1.
            DebugConsole.OutputDebugString("ISamplingCommandServer.GetSamplingProfilerSnapshot START");
            int retVal = -1;
            try
            {
                if (samplingProfiler != null)
                {
                    retVal = samplingProfiler.GetSnapshot();
                }
            }
            catch (Exception ex)
            {
                DebugConsole.OutputDebugString("ISamplingCommandServer.GetSamplingProfilerSnapshot ex: " + ex.ToString());
            }
            return retVal;
        }
        #endregion

        #region Implementation of IMemoryCommandServer

        /// <summary>
        /// The config WCF memory profiler relay.
        /// </summary>
        /// <returns>
        /// </returns>
        int IMemoryCommandServer.ConfigWCFMemoryProfilerRelay(Telerik.JustTrace.CommandServer.Interop.IMemoryProfiler profiler, int processId, int level, ref string endPoint)
        {
            // Memory variant of the same setup. The profiler is kept in memoryProfiler, which the
            // GetMemoryProfilerSnapshot methods on both classes read.
            this.profileeProcessId = processId;
            
            DebugConsole.OutputDebugString("IMemoryCommandServer.ConfigWCFRelay " + endPoint);

            // listen to the exit of the profilee process to take the command server down as well

            var profileeProcess = Process.GetProcessById(processId);
            profileeProcess.EnableRaisingEvents = true;
            profileeProcess.Exited += ProfileeExited;

            int retVal = -1;
            try
            {
                memoryProfiler = profiler;
                endPoint = this.GetUriString(level, ref endPoint);

                DebugConsole.OutputDebugString("Server URI: " + endPoint);

                this.host = new ServiceHost(typeof(WCFCommandService), new Uri[] { new Uri(endPoint) });
                NetNamedPipeBinding binding = CreateBinding();
                host.AddServiceEndpoint(typeof(IPerformaceCommandServer), binding, string.Empty);
                host.AddServiceEndpoint(typeof(ISamplingCommandServer), binding, string.Empty);
                host.AddServiceEndpoint(typeof(IMemoryCommandServer), binding, string.Empty);
                this.host.Open();

                FireCommandServerUpEvent("MemoryCommandServer", endPoint);
                retVal = 0;
            }
            catch (Exception exception)
            {
                retVal = 1;
                DebugConsole.OutputDebugString(exception.ToString());
            }
            return retVal;
        }
        #endregion
        /// <summary>
        /// Builds a security descriptor with one allow rule granting FullControl to the SID
        /// S-1-1-0; no other rule is added.
        /// </summary>
        private static EventWaitHandleSecurity CreateEveryoneACL()
        {
            var rule = new EventWaitHandleAccessRule(
                new SecurityIdentifier("S-1-1-0"),
                EventWaitHandleRights.FullControl,
                AccessControlType.Allow);

            var security = new EventWaitHandleSecurity();
            security.AddAccessRule(rule);
            return security;
        }

        /// <summary>
        /// Creates or opens the named manual-reset event, sets it and closes the handle. The name
        /// is Global\ plus the prefix plus the endpoint, e.g.
        /// Global\SamplingCommandServer&lt;endpoint&gt;, so a waiter must build the same string
        /// from the endpoint the Config call returned. createdNew is ignored, because an existing
        /// event is signalled just the same.
        /// </summary>
        private static void FireCommandServerUpEvent(string profilerPrefix, string endPoint)
        {
            bool createdNew;
            var name = @"Global\" + profilerPrefix + endPoint;
            var readyEvent = new EventWaitHandle(false, EventResetMode.ManualReset, name, out createdNew, CreateEveryoneACL());
            readyEvent.Set();
            readyEvent.Close();
        }

        /// <summary>
        /// Forwards to the memory profiler's DumpMemoryData, or returns -1 when none is configured.
        /// </summary>
        int IMemoryCommandServer.GetMemoryProfilerSnapshot()
        {
            int retVal;
            if (memoryProfiler != null)
            {
                retVal = memoryProfiler.DumpMemoryData();
            }
            else
            {
                retVal = -1;
            }
            return retVal;
        }

        /// <summary>
        /// Shared by the Process.Exited event and the timer poll, and both can fire for the same
        /// exit.
        /// </summary>
        private void ProfileeExited(object sender, EventArgs e)
        {
            this.CloseCommandServerHelper();
        }

        /// <summary>
        /// Each call yields a fresh net.pipe URI on localhost, ending in a new GUID in lowercase
        /// hyphenated form.
        /// </summary>
        private string GetAvailableEndPoint()
        {
            var id = Guid.NewGuid();
            return string.Format("net.pipe://localhost/JustTrace/{0}", id.ToString());
        }

        /// <summary>
        /// Level 0 or 1 keeps the caller's endpoint unchanged; level 2 or more replaces it with a
        /// generated one. The result is both assigned through ref and returned.
        /// </summary>
        private string GetUriString(int level, ref string endPoint)
        {
            if (level > 1)
            {
                endPoint = this.GetAvailableEndPoint();
            }

            return endPoint;
        }
    }

    /// <summary>
    /// WCF instantiates this class for pipe calls. Its operations forward to WCFCommandServer's
    /// static profiler fields. The close and configure operations throw NotSupportedException, and
    /// IncludeExceptionDetailInFaults sends that exception's details back to the client in the
    /// fault. ComVisible(false) keeps the class out of COM.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true), ComVisible(false)]
    public class WCFCommandService : IPerformaceCommandServer, ISamplingCommandServer, IMemoryCommandServer
    {
        #region IPerformaceCommandServer.ICommandServer
        /// <summary>
        /// The close performace command server.
        /// </summary>
        /// <returns>
        /// </returns>
        int IPerformaceCommandServer.ClosePerformaceCommandServer()
        {
            // Closing is available only on the COM object, not over the pipe.
            throw new NotSupportedException();
        }
        #endregion

        #region IPerformaceCommandServer

        /// <summary>
        /// The config WCF tracing profiler relay.
        /// </summary>
        /// <returns>
        /// </returns>
        int IPerformaceCommandServer.ConfigWCFTracingProfilerRelay(Telerik.JustTrace.CommandServer.Interop.IPerformanceProfiler profiler, int processId, int level, ref string endPoint)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The enable trace.
        /// </summary>
        /// <returns>
        /// </returns>
        int IPerformaceCommandServer.EnableTrace()
        {
            // There is no null check here. The call relies on ConfigWCFTracingProfilerRelay having
            // stored a tracing profiler; otherwise it throws NullReferenceException, which reaches
            // the client as a fault.
            return WCFCommandServer.performanceProfiler.EnableTrace();
        }

        /// <summary>
        /// The disable trace.
        /// </summary>
        /// <returns>
        /// </returns>
        int IPerformaceCommandServer.DisableTrace()
        {
            return WCFCommandServer.performanceProfiler.DisableTrace();
        }

        /// <summary>
        /// The get tracing profiler snapshot.
        /// </summary>
        /// <returns>
        /// </returns>
        int IPerformaceCommandServer.GetTracingProfilerSnapshot()
        {
            return WCFCommandServer.performanceProfiler.GetSnapshot();
        }
        #endregion

        #region ISamplingCommandServer.ICommandServer
        /// <summary>
        /// The close sampling command server.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.CloseSamplingCommandServer()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region ISamplingCommandServer

        /// <summary>
        /// The config WCF sampling profiler relay.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.ConfigWCFSamplingProfilerRelay(Telerik.JustTrace.CommandServer.Interop.ISamplingProfiler profiler, int processId, int level, ref string endPoint)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The enable sampling.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.EnableSampling()
        {
            // Requires a prior sampling configuration, in the same way the tracing methods above
            // require a tracing one.
            return WCFCommandServer.samplingProfiler.EnableSampling();
        }

        /// <summary>
        /// The disable sampling.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.DisableSampling()
        {
            return WCFCommandServer.samplingProfiler.DisableSampling();
        }

        /// <summary>
        /// The send profiled information.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.SendProfiledInformation()
        {
            return WCFCommandServer.samplingProfiler.SendProfiledInformation();
        }

        /// <summary>
        /// The get sampling profiler snapshot.
        /// </summary>
        /// <returns>
        /// </returns>
        int ISamplingCommandServer.GetSamplingProfilerSnapshot()
        {
            return WCFCommandServer.samplingProfiler.GetSnapshot();
        }
        #endregion

        #region IMemoryCommandServer.ICommandServer
        /// <summary>
        /// The close memory command server.
        /// </summary>
        /// <returns>
        /// </returns>
        int IMemoryCommandServer.CloseMemoryCommandServer()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IMemoryCommandServer

        /// <summary>
        /// The config WCF memory profiler relay.
        /// </summary>
        /// <returns>
        /// </returns>
        int IMemoryCommandServer.ConfigWCFMemoryProfilerRelay(Telerik.JustTrace.CommandServer.Interop.IMemoryProfiler profiler, int processId, int level, ref string endPoint)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The get memory profiler snapshot.
        /// </summary>
        /// <returns>
        /// </returns>
        int IMemoryCommandServer.GetMemoryProfilerSnapshot()
        {
            // Forwards to DumpMemoryData on the profiler stored by the memory relay call.
            return WCFCommandServer.memoryProfiler.DumpMemoryData();
        }
        #endregion
    }
}

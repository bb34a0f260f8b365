/*
 * Entry point of the server process. A single /reg or /unreg argument only writes or removes the
 * COM registration and exits; otherwise the process runs as a COM local server. In server mode it
 * hooks assembly resolution, publishes an AutoResetEvent in AppDomain data, registers
 * WCFCommandServer's class object and blocks on the event. When the server class sets that event,
 * on close or when the profiled process ends, Main unregisters the class object and returns, which
 * ends the process.
 */
using System;
using System.Threading;
using Telerik.JustTrace.CommandServer;

namespace Telerik.JustTrace.CommandServer
{
    internal static class Program
    {
        internal const string AutoResetEventKey = @"Telerik.JustTrace.CommandServer.AutoResetEventKey";

        /// <summary>
        /// Returns false after handling /reg or /unreg, which makes Main exit. The argument is
        /// compared after ToLower, so case does not matter. Any other single argument returns true.
        /// </summary>
        static bool ProcessArgs(string[] args)
        {
            var shutdownService = true;

            switch (args[0].ToLower())
            {
                case "/reg":
                    WCFCommandServer.RegisterFunction(typeof(WCFCommandServer));
                    shutdownService = false;
                    break;
                case "/unreg":
                    WCFCommandServer.UnregisterFunction(typeof(WCFCommandServer));
                    shutdownService = false;
                    break;
            }

            return shutdownService;
        }

        [MTAThread]
        static void Main(string[] args)
        {
            // A null array, or any argument count other than one, goes straight to server mode.
            if (args != null && args.Length == 1 && !Program.ProcessArgs(args))
            {
                return;
            }

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            var autoResetEvent = new AutoResetEvent(false);
            // Stored before registration so that a close request arriving on the very first call
            // can already find the event.
            AppDomain.CurrentDomain.SetData(AutoResetEventKey, autoResetEvent);

            System.Runtime.InteropServices.RegistrationServices serv =
                new System.Runtime.InteropServices.RegistrationServices();
            // SingleUse means the registered class object serves one activation.
            int cookie = serv.RegisterTypeForComClients(
                typeof(Telerik.JustTrace.CommandServer.WCFCommandServer),
                System.Runtime.InteropServices.RegistrationClassContext.LocalServer |
                System.Runtime.InteropServices.RegistrationClassContext.RemoteServer,
                System.Runtime.InteropServices.RegistrationConnectionType.SingleUse);

            autoResetEvent.WaitOne();

            serv.UnregisterTypeForComClients(cookie);
        }

        static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if ((args != null) && (args.Name != null) && args.Name.StartsWith("Telerik.JustTrace.Api"))
            {
                string[] nameSplits = args.Name.Split(',');
                // StartsWith only pre-filters. The text before the first comma must equal the name
                // exactly; otherwise null is returned.
                if (nameSplits[0] == "Telerik.JustTrace.Api")
                {
                    System.Reflection.Assembly apiAssembly = null;
                    try
                    {
                        string currentLoc = System.Reflection.Assembly.GetExecutingAssembly().Location;
                        // Looks one folder above the executable's folder: an exe in C:\P\Bin gives
                        // C:\P plus the DLL file name.
                        string assemblyPath = System.IO.Path.Combine(System.IO.Directory.GetParent(System.IO.Path.GetDirectoryName(currentLoc)).FullName, "Telerik.JustTrace.Api.dll");

                        DebugConsole.OutputDebugString("WCFCommandServer try resolve = " + assemblyPath);

                        apiAssembly = System.Reflection.Assembly.LoadFile(assemblyPath);

                        DebugConsole.OutputDebugString("Telerik.JustTrace.Api.dll resolved");
                    }
#pragma warning disable 168
                    catch (Exception exception)
#pragma warning restore 168
                    {
                        // Failures are logged and null is returned, so the runtime reports the
                        // load failure to the code that needed the assembly.
                        apiAssembly = null;
                        DebugConsole.OutputDebugString(exception.ToString());
                    }
                    return apiAssembly;
                }

                return null;
            }

            return null;
        }
    }
}

/*
 * Automates installed Visual Studio instances over COM to put .NET components onto a named Toolbox
 * tab. The constructor maps a DTEVersion to its ProgID through the Description attribute. It then
 * starts that instance and registers a message filter that retries calls the busy IDE rejects.
 * InstallComponent opens and discards a throwaway project, finds or adds the tab, and adds one
 * item per child element. Dispose quits the instance and revokes the filter. CloseVSQuestion,
 * called before any instance is created, keeps prompting while a devenv process is running.
 */
using System;
using EnvDTE;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using EnvDTE80;
using Process = System.Diagnostics.Process;

namespace ComponentInstaller
{
    /// <summary>
    /// Each member carries the ProgID of its Visual Studio automation object in a Description
    /// attribute, read by GetEnumDescription. The bit values do not follow release order, so
    /// Enum.GetValues yields None, VS2008, VS2005, VS2003, VS2010.
    /// </summary>
    [Flags()]
    public enum DTEVersion
    {
        None =0,
        [System.ComponentModel.Description("VisualStudio.DTE.7.0")]
        VS2003 = 1 << 2,
        [System.ComponentModel.Description("VisualStudio.DTE.8.0")]
        VS2005 = 1 << 1,
        [System.ComponentModel.Description("VisualStudio.DTE.9.0")]
        VS2008 = 1 << 0,
        [System.ComponentModel.Description("VisualStudio.DTE.10.0")]
        VS2010 = 1 << 3,
    }

    public class ComponentInstaller: IDisposable
    {
        #region Variables

        /// <summary>
        /// Null when the version's ProgID is not registered; InstallComponent and Dispose then
        /// return at once, so a missing Visual Studio version is not an error.
        /// </summary>
        private DTE dteObject = null;

        #endregion

        #region Constructor

        public ComponentInstaller(DTEVersion version)
        {    
            string progID = GetEnumDescription(version);

            Console.WriteLine(string.Format("Start installing components in {0}", version));

            // GetTypeFromProgID returns null rather than throwing when the ProgID is not
            // registered, which is the not-installed case handled below.
            Type type = Type.GetTypeFromProgID(progID);
            if (type == null)
            {
                Console.WriteLine(string.Format("Visual Studio version {0} not found", version));
                return;
            }

            dteObject = (DTE)Activator.CreateInstance(type, true);

            if (dteObject == null)
            {
                throw new Exception("Can`t create DTE instans");
            }

            // Registered only once an instance exists, so Dispose's early return never revokes a
            // filter that was not registered.
            MessageFilter.Register();
        }

        #endregion

        #region Public Methods
        public void InstallComponent(string tabName, string location, XmlElement xtab)
        {
            if (dteObject == null) return;
            Console.WriteLine(string.Format("Install components. Tab name: {0};",tabName));
            // Workaround for adding tabs. We create a dummy project from a template
            // before working with the toolbox.
            string tempFile = System.IO.Path.GetTempFileName();
            // Only the unique name is wanted; the empty file GetTempFileName creates is removed.
            System.IO.File.Delete(tempFile);
            // The temp file's name without extension, appended to the temp directory, gives a
            // fresh folder path; for example C:\Temp\tmp5.tmp becomes C:\Temp\tmp5. GetTempPath
            // ends with a separator, so plain concatenation works.
            string unknownProject = System.IO.Path.GetFileNameWithoutExtension(tempFile);
            String unknownProjectPath = String.Format("{0}{1}", 
                System.IO.Path.GetTempPath(),unknownProject);
            EnvDTE80.Solution2 soln2 = dteObject.Solution as EnvDTE80.Solution2;
            string TemplatePath = soln2.GetProjectTemplate("WindowsApplication.zip", "CSharp"); //you may need to change these since they are tied to the specific release of Visual Studio
            soln2.AddFromTemplate(TemplatePath, unknownProjectPath, "dummyproj", false);
            // The solution is closed without saving and the project folder is deleted recursively,
            // so nothing from the throwaway project stays on disk.
            soln2.Close(false);
            System.IO.Directory.Delete(unknownProjectPath, true);

            dteObject.ExecuteCommand("View.PropertiesWindow", "");

            // The Toolbox window is fetched and activated before its Object is cast to ToolBox to
            // reach the tab collection.
            Window toolbox = dteObject.Windows.Item(Constants.vsWindowKindToolbox);
            dteObject.Windows.Item(Constants.vsWindowKindProperties);
            toolbox.Activate();

            ToolBoxTabs toolTabs = (toolbox.Object as ToolBox).ToolBoxTabs;
            dteObject.ExecuteCommand("View.PropertiesWindow", "");

            // Null only if the Toolbox exposed no tab collection; then no items are added and the
            // method returns quietly.
            ToolBoxTab ourTab = FindOrCreateTab(toolTabs, tabName);

            if (ourTab != null)
            {
                ourTab.Activate();

                string name, file, path;
                // Only element children are components; comments and text nodes in the tab are
                // skipped.
                foreach (XmlElement compElement in xtab.SelectNodes("*"))
                {
                    // Each component element needs name and file attributes; if one is missing,
                    // the attribute indexer returns null and reading Value throws, which abandons
                    // the rest of this tab and reaches the caller.
                    name = compElement.Attributes["name"].Value;
                    file = compElement.Attributes["file"].Value;
                    // file is resolved against the setup XML's directory, so the XML lists paths
                    // relative to itself; an absolute file value replaces location in
                    // Path.Combine.
                    path = System.IO.Path.Combine(location, file);
                    ourTab.ToolBoxItems.Add(name, path, vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);            
                }
            }
       }

        #endregion

        #region Privates
        /// <summary>
        /// Toolbox collections are one-based, hence the loop from 1 to Count inclusive. Names are
        /// compared case-sensitively, so a tab differing only by case causes another tab to be
        /// added.
        /// </summary>
        private ToolBoxTab FindOrCreateTab(ToolBoxTabs tabs, string tabName)
        {
            if (tabs == null)
            {
                return null;
            }
            for (int i = 1; i <= tabs.Count; i ++)
            {
                ToolBoxTab t = tabs.Item(i);
                if (t != null && t.Name == tabName) {
                    return t;
                }
            }
            return tabs.Add(tabName); 
        }
        /// <summary>
        /// Reads the Description attribute from the enum field named by the value, falling back to
        /// the member name; for DTEVersion.None, which has no attribute, that is "None".
        /// </summary>
        private string GetEnumDescription(Enum value)
        {
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());

            System.ComponentModel.DescriptionAttribute[] attributes =
            (System.ComponentModel.DescriptionAttribute[])fi.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

            if (attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (dteObject == null) return;
            // Quit runs while the filter is still registered, so calls rejected by a busy IDE
            // during shutdown are still retried.
            dteObject.Quit();
            MessageFilter.Revoke();
        }

        #endregion

        /// <summary>
        /// Returns true only when the user cancels while a devenv process is still running. OK
        /// simply re-checks, so the prompt repeats until no such process remains or the user gives
        /// up.
        /// </summary>
        static public bool CloseVSQuestion()
        {
            while (IsOpenVS())
            {
                DialogResult result = MessageBox.Show(
                    "Setup has found that MS Visual Studio .NET is running.\r\n" + 
                    "Please close it and click the OK button to continue the installation process.\r\n" +
                    "To skip this operation click Cancel.",
                    "Setup Wizard", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                if (result == DialogResult.Cancel)
                {
                    return true;
                }
            }
            return false;
        }
            
        protected static bool IsOpenVS()
        {
            Process[] processes = Process.GetProcesses();

            foreach (Process p in processes)
            {
                // Matches the process name exactly, without extension, so any running process
                // named devenv counts.
                if (p.ProcessName == "devenv")
                {
                    return true;
                }
            }
            return false;
        }   
    }

    /// <summary>
    /// Register installs this filter for the calling thread and discards the previous filter
    /// returned in oldFilter; Revoke installs none.
    /// </summary>
    class MessageFilter : IOleMessageFilter
    {
        // Start the filter.
        public static void Register()
        {
            IOleMessageFilter newFilter = new MessageFilter();
            IOleMessageFilter oldFilter = null;
            CoRegisterMessageFilter(newFilter, out oldFilter);
        }

        // Done with the filter, close it.
        public static void Revoke()
        {
            IOleMessageFilter oldFilter = null;
            CoRegisterMessageFilter(null, out oldFilter);
        }

        // IOleMessageFilter functions.
        // Handle incoming thread requests.
        int IOleMessageFilter.HandleInComingCall(int dwCallType,
          System.IntPtr hTaskCaller, int dwTickCount, System.IntPtr
          lpInterfaceInfo)
        {
            //Return the flag SERVERCALL_ISHANDLED.
            return 0;
        }

        // Thread call was rejected, so try again.
        int IOleMessageFilter.RetryRejectedCall
          (System.IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            // Any reject type other than 2 ends the call, so the automation call fails in the
            // caller instead of waiting.
            if (dwRejectType == 2)
            // flag = SERVERCALL_RETRYLATER.
            {
                // Retry the thread call immediately if return >=0 & 
                // <100.
                return 99;
            }
            // Too busy; cancel call.
            return -1;
        }

        int IOleMessageFilter.MessagePending(System.IntPtr hTaskCallee,
          int dwTickCount, int dwPendingType)
        {
            //Return the flag PENDINGMSG_WAITDEFPROCESS.
            return 2;
        }

        [DllImport("Ole32.dll")]
        private static extern int
          CoRegisterMessageFilter(IOleMessageFilter newFilter, out
          IOleMessageFilter oldFilter);
    }

    /// <summary>
    /// Managed declaration of the COM interface; PreserveSig keeps each method's int return as the
    /// raw code COM reads instead of mapping it to exceptions.
    /// </summary>
    [ComImport(), Guid("00000016-0000-0000-C000-000000000046"),
   InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    interface IOleMessageFilter
    {
        [PreserveSig]
        int HandleInComingCall(
            int dwCallType,
            System.IntPtr hTaskCaller,
            int dwTickCount,
            System.IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(
            System.IntPtr hTaskCallee,
            int dwTickCount,
            int dwRejectType);

        [PreserveSig]
        int MessagePending(
            System.IntPtr hTaskCallee,
            int dwTickCount,
            int dwPendingType);
        }
}

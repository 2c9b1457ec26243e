/*
 * Tests ComponentInstaller against mocked automation objects, and runs its executable as a
 * separate process. Install builds a DTE whose Windows.Item returns a window wrapping a toolbox
 * with the given tabs. It then creates the installer without running its constructor, puts the DTE
 * into the private dteObject field, and calls InstallComponent with the Setup root's name as the
 * tab name and "lib" as the folder. The tab tests check which tab was created or reused, and that
 * each C element became exactly one toolbox item. The process tests read only standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using Moq;
using Xunit;
using Process = System.Diagnostics.Process;

namespace ComponentInstaller.Tests
{
    public class ComponentInstallerTests
    {
        /// <summary>
        /// The root name is the tab name; each C element names a component and gives a file
        /// relative to the folder, one of them inside a subfolder.
        /// </summary>
        private const string Setup = "<MEEL><C name=\"MathControl\" file=\"MEEL.dll\" /><C name=\"Other\" file=\"sub/Other.dll\" /></MEEL>";

        /// <summary>
        /// A field rather than a local, so a test can set up Add before Install and verify calls
        /// afterwards.
        /// </summary>
        private readonly Mock<ToolBoxTabs> tabs = new Mock<ToolBoxTabs>();

        private static Mock<ToolBoxTab> Tab(string name)
        {
            Mock<ToolBoxTab> tab = new Mock<ToolBoxTab>();
            tab.Setup(t => t.Name).Returns(name);
            // Each tab gets its own ToolBoxItems mock, which VerifyItems later retrieves through
            // Mock.Get.
            tab.Setup(t => t.ToolBoxItems).Returns(new Mock<ToolBoxItems>().Object);
            return tab;
        }

        private void Install(params Mock<ToolBoxTab>[] present)
        {
            Mock<ToolBox> toolbox = new Mock<ToolBox>();
            toolbox.Setup(b => b.ToolBoxTabs).Returns(tabs.Object);
            Mock<Window> window = new Mock<Window>();
            window.Setup(w => w.Object).Returns(toolbox.Object);
            Mock<DTE> dte = new Mock<DTE>();
            Mock<Solution> solution = new Mock<Solution>();
            // Adding the dummy project from its template creates its folder.
            solution.As<Solution2>().Setup(s => s.AddFromTemplate(It.IsAny<string>(), It.IsAny<string>(), "dummyproj", false))
                .Callback((string template, string folder, string name, bool exclusive) => Directory.CreateDirectory(folder));
            dte.Setup(d => d.Solution).Returns(solution.Object);
            dte.Setup(d => d.Windows.Item(It.IsAny<object>())).Returns(window.Object);
            // Count and the 1-based Item indexes expose the given tabs the way an automation
            // collection does.
            tabs.Setup(t => t.Count).Returns(present.Length);
            for (int i = 0; i < present.Length; i++)
            {
                tabs.Setup(t => t.Item(i + 1)).Returns(present[i].Object);
            }

            // The constructor needs Visual Studio over COM; the automation objects are handed in instead.
            ComponentInstaller installer = (ComponentInstaller)FormatterServices.GetUninitializedObject(typeof(ComponentInstaller));
            typeof(ComponentInstaller).GetField("dteObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(installer, dte.Object);
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(Setup);
            // Passes "MEEL" as the tab name and "lib" as the folder holding the files.
            installer.InstallComponent(xdoc.DocumentElement.Name, "lib", xdoc.DocumentElement);
        }

        private static void VerifyItems(Mock<ToolBoxTab> tab)
        {
            Mock<ToolBoxItems> items = Mock.Get(tab.Object.ToolBoxItems);
            // The file attribute is joined to "lib" as written, subfolder included.
            items.Verify(i => i.Add("MathControl", Path.Combine("lib", "MEEL.dll"), vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent));
            items.Verify(i => i.Add("Other", Path.Combine("lib", "sub/Other.dll"), vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent));
            // Exactly these two items, so no C element is skipped or added twice.
            items.VerifyNoOtherCalls();
        }

        [Fact]
        public void CreatesTabWhenNoneHasExactlyItsName()
        {
            Mock<ToolBoxTab> created = Tab("MEEL");
            tabs.Setup(t => t.Add("MEEL")).Returns(created.Object);
            // Neither "meel" nor "MEEL2" may count as the tab, so the name must match exactly,
            // case included, for the tab to be added once.
            Install(Tab("meel"), Tab("MEEL2"));
            tabs.Verify(t => t.Add("MEEL"), Times.Once());
            VerifyItems(created);
        }

        [Fact]
        public void ReusesExistingTabAtLastIndex()
        {
            Mock<ToolBoxTab> existing = Tab("MEEL");
            // The matching tab is at index 2 of 2, so the lookup has to reach the last index to
            // reuse it rather than add a new one.
            Install(Tab("General"), existing);
            tabs.Verify(t => t.Add(It.IsAny<string>()), Times.Never());
            existing.Verify(t => t.Activate());
            VerifyItems(existing);
        }

        private static string Run(string args)
        {
            // Runs the executable under mono from the test output directory.
            ProcessStartInfo info = new ProcessStartInfo("mono", "ComponentInstaller.exe " + args);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            using (Process process = Process.Start(info))
            {
                // Standard input is closed at once, so the final "Press any key" prompt reads end
                // of input and the process can exit.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void ProgramReportsMissingArgumentAndFile()
        {
            Assert.Contains("Error: Application input parametors not found", Run(""));
            // The expected message names setup.xml even though missing.xml is the argument passed.
            Assert.Contains("Can`t open the file: setup.xml; Exception:", Run("missing.xml"));
        }

        [Fact]
        public void ProgramTriesEachVisualStudioVersionInOrder()
        {
            // setup.xml starts with an XML declaration and holds its tab under a root element.
            string output = Run("setup.xml");
            int at = 0;
            foreach (string version in new[] { "VS2008", "VS2005", "VS2003", "VS2010" })
            {
                // Each search starts at the previous match, so the versions must appear in this
                // order, each attempt followed by an install error.
                at = output.IndexOf("Start installing components in " + version + "\nCan`t install components. Error: ", at);
                Assert.True(at >= 0, version + " not tried in order:\n" + output);
            }
            // After every attempt fails, the output must end with the overall error and the
            // prompt.
            Assert.EndsWith("Error: Component installer error!\nPress any key.\n", output);
        }
    }
}

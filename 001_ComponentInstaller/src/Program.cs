/*
 * Console entry point that takes the path of a setup XML file, loads it and makes sure Visual
 * Studio is closed. It then installs every tab the file describes into each DTEVersion in turn. An
 * error in one version is reported and counted without stopping the others. All failures end at
 * the outer handler, which prints the message and waits for a key.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace ComponentInstaller
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // args[0] is the setup XML; its directory is the base for every component file
                // path.
                if (args.Length > 0)
                {
                    string location = Path.GetDirectoryName(args[0]);
                    Console.WriteLine("Start instaling controls '{0}'", location);
                    XmlDocument xdoc = new XmlDocument();

                    try
                    {
                        xdoc.Load(args[0]);
                    }
                    catch (System.Exception ex)
                    {
                        Console.WriteLine("Can`t open the file: setup.xml; Exception: {0}", ex.Message);
                        Console.Read();
                        return;
                    }

                    // A cancelled prompt means Visual Studio is still open, which aborts through
                    // the outer handler before any instance is started.
                    if (ComponentInstaller.CloseVSQuestion())
                    {
                        throw new Exception("Visual Studio is runing!");
                    }

                    bool hasError = false;
                    // Values come in ascending numeric order, so versions are tried as VS2008,
                    // VS2005, VS2003, VS2010; None is skipped.
                    foreach (DTEVersion version in Enum.GetValues(typeof(DTEVersion)))
                    {
                        if (version != DTEVersion.None)
                        {
                            try
                            {
                                // Each element under the document's root element is a tab, and its
                                // name is used as the tab name; an XML declaration or comment is
                                // skipped.
                                foreach (XmlElement tab in xdoc.DocumentElement.SelectNodes("*"))
                                {
                                    string tabName = tab.Name;
                                    // A new instance is started and quit for every tab, so N tabs
                                    // across four versions launch the IDE up to 4N times; an
                                    // uninstalled version creates no instance and adds nothing.
                                    using (ComponentInstaller installer = new ComponentInstaller(version))
                                    {
                                        installer.InstallComponent(tabName, location, tab);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure drops the remaining tabs of this version only; the
                                // loop moves on and the error is raised once after all versions.
                                Console.WriteLine("Can`t install components. Error: " + ex.Message);
                                hasError = true;
                            }
                        }
                    }
                    if (hasError)
                    {
                        throw new Exception("Component installer error!");
                    }
                }
                else
                {
                    throw new Exception("Application input parametors not found");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Can`t install components to Visual Studio ToolBox. Error: " + ex.Message);
                Console.WriteLine("Press any key.");
                Console.Read();
            }
        }


    }
}

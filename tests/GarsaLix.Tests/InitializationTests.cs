/*
 * Checks the plug-in's Initialization entry point: after Initialize, an assembly in the plug-in's
 * own folder must load by full name when it could not before, and Terminate must write only its
 * cleaning-up line.
 */
using System;
using System.IO;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace GarsaLix.Tests
{
    public class InitializationTests
    {
        [Fact]
        public void Initialize_PassesOverTheUpdateCheckOfflineAndInstallsTheLocatorOnThePluginsFolder()
        {
            // The plug-in runs from the runner's shadow copy, a folder that the runtime doesn't probe.
            LocatorTests.WriteAssembly(Path.GetDirectoryName(typeof(Initialization).Assembly.Location), "PluginFolderProbe");
            // Shows the runtime alone can't find it, so the later load can only succeed through
            // what Initialize installs.
            Assert.Throws<FileNotFoundException>(() => Assembly.Load("PluginFolderProbe, Version=0.0.0.0"));

            IExtensionApplication application = new Initialization();
            application.Initialize();

            Assert.Equal("PluginFolderProbe", Assembly.Load("PluginFolderProbe, Version=0.0.0.0").GetName().Name);
        }

        [Fact]
        public void Terminate_SaysItIsCleaningUp()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);

            ((IExtensionApplication)new Initialization()).Terminate();

            Assert.Equal("Cleaning up..." + Environment.NewLine, output.ToString());
        }
    }
}

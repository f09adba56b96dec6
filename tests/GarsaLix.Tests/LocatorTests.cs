/*
 * Tests Locator.InstallLocator with a throwaway assembly written to a fresh temporary folder;
 * WriteAssembly, also used by InitializationTests, emits the empty assembly through
 * Reflection.Emit and saves it as name.dll.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace GarsaLix.Tests
{
    public class LocatorTests
    {
        /// <summary>
        /// Writes an empty assembly of that name into the folder.
        /// </summary>
        internal static void WriteAssembly(string folder, string assemblyName)
        {
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(assemblyName), AssemblyBuilderAccess.Save, folder);
            assembly.DefineDynamicModule(assemblyName, assemblyName + ".dll");
            assembly.Save(assemblyName + ".dll");
        }

        [Fact]
        public void Locator_ResolvesAnAssemblyFromTheFolderItWasInstalledOn()
        {
            // A new GUID-named folder keeps each run's probe assembly apart from earlier ones.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            WriteAssembly(folder, "LocatorProbe");
            Assert.Throws<FileNotFoundException>(() => Assembly.Load("LocatorProbe, Version=0.0.0.0"));

            new Locator().InstallLocator(folder);

            // A name without a comma is left to the runtime.
            Assert.Throws<FileNotFoundException>(() => Assembly.Load("LocatorProbe"));
            // Naming a version puts a comma in the name, so this load goes through the locator to
            // the folder.
            Assert.Equal("LocatorProbe", Assembly.Load("LocatorProbe, Version=0.0.0.0").GetName().Name);
        }
    }
}

// Example host: plays AutoCAD's part for the plug-in, on the AutoCAD stand-in in stubs/AutoCAD.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace GarsaLix.Example
{
    static class Program
    {
        /// <summary>
        /// Loads the plug-in from the path given (as NETLOAD does) and starts it, runs the commands
        /// read from the command line, one a line, then stops the plug-in.
        /// </summary>
        static void Main(string[] args)
        {
            Assembly plugin = Assembly.LoadFrom(args[0]);
            Type[] types;
            try
            {
                types = plugin.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(type => type != null).ToArray();
            }
            IExtensionApplication application = (IExtensionApplication)Activator.CreateInstance(
                types.First(type => typeof(IExtensionApplication).IsAssignableFrom(type)));
            application.Initialize();

            Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (MethodInfo method in types.SelectMany(type => type.GetMethods()))
            {
                try
                {
                    CommandMethodAttribute command = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (command != null) commands[command.GlobalName] = method;
                }
                catch (System.IO.FileNotFoundException)
                {
                    // A method whose signature names an assembly that isn't here (WPF under Mono) is no command.
                }
            }

            string line;
            while ((line = CommandLine.ReadLine()) != null)
            {
                string name = line.Trim();
                if (name.Length == 0) continue;
                if (!commands.TryGetValue(name, out MethodInfo method))
                {
                    Console.WriteLine("Unknown command \"" + name + "\".");
                    continue;
                }
                try
                {
                    method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                }
                catch (System.Exception ex)
                {
                    System.Exception error = ex is TargetInvocationException ? ex.InnerException : ex;
                    Console.WriteLine(error.GetType().FullName + ": " + error.Message);
                }
            }
            application.Terminate();
        }
    }
}

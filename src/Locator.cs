using System;
using System.IO;
using System.Reflection;

namespace GarsaLix
{
	/// <summary>
	/// Locator class
	/// </summary>
	class Locator
	{
		private string _path;

		/// <summary>
		/// Constructor de la clase Locator
		/// </summary>
		public Locator()
		{
		}

		/// <summary>
		/// El método se emplea para instalar el localizador utilizado por
		/// LoadAssemblies. Permite el cargado de los ensamblados en el caso de que se instale
		/// la aplicación en el servidor de red
		/// </summary>
        public void InstallLocator(string path)
        {
			_path = path;
			AppDomain.CurrentDomain.AssemblyResolve -= AssemblyResolve;
			AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;
        }

		/// <summary>
		/// Método privado para resolver el lugar del ensamblado que se quiere
		/// cargar
		/// </summary>
		private Assembly AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// The display name has the form "Simple, Version=..., ..."; only the simple name
			// before the first comma names the DLL. Names without a comma are not resolved.
			int index = args.Name.IndexOf(",");
			if (index > -1)
			{
				try
				{
					string simpleName = args.Name.Substring(0, index);
					string path = _path + "\\" + simpleName + ".dll";
					if (File.Exists(path))
						return Assembly.LoadFrom(path);
				}
				catch (Exception ex)
				{
					System.Diagnostics.Debug.WriteLine(ex.Message);
				}
			}
			// Null tells the runtime this handler did not find the assembly.
			return null;
		}
	}
}

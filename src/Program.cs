/*
 * Custom entry point that registers an AssemblyResolve handler before starting the WPF
 * application. Assemblies that cannot be found on disk are then loaded from resources embedded in
 * this executable.
 */
using System.Reflection;
using System.IO;
using System;

namespace WebFlashHub
{
    public class Program
    {
        [STAThread]
        public static void Main()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnResolveAssembly);
            App.Main();
        }

        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            //Get the Name of the AssemblyFile
            var assemblyName = new AssemblyName(args.Name);
            var path = assemblyName.Name + ".dll";
            // Satellite assemblies are looked up under their culture, so a French resource
            // assembly named Foo maps to "fr\Foo.dll"; neutral assemblies use just "Foo.dll".
            if (assemblyName.CultureInfo.Equals(System.Globalization.CultureInfo.InvariantCulture) == false) path = $@"{assemblyName.CultureInfo}\{path}";

            using (Stream stream = thisAssembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                    return null;

                byte[] assemblyRawBytes = new byte[stream.Length];
                stream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);
                return Assembly.Load(assemblyRawBytes);
            }
        }
    }
}

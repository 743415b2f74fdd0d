using System;
using System.Linq;
using System.IO;
using System.Reflection;
using WSModule;

namespace Firmware.Management
{
    class EmbeddedAssemblyLoader
    {

        // Load the original assembly from the resources
        static readonly Assembly resourceAssembly;

        /// <summary>
        /// Handlers are registered before the resource assembly is loaded. That way, resolve
        /// requests raised during that load already reach them.
        /// </summary>
        static EmbeddedAssemblyLoader()
        {
            AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

            // The name of the assembly that contains the resources
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string name = GetResourceName(executingAssembly);
            // Assembly.Load throws if no assembly has this name, and then the type cannot be used
            // at all.
            resourceAssembly = Assembly.Load(name);
            return;
        }

        /// <summary>
        /// Calling this method runs the static constructor, which registers the resolve handlers.
        /// </summary>
        internal static void EnsureLoaded()
        {
        }

        /// <summary>
        /// Only requests whose name starts with this assembly's short name plus '&amp;' are served.
        /// Every other request returns null and falls through to the default probing.
        /// </summary>
        private static Assembly OnAssemblyResolve(Object sender, ResolveEventArgs args)
        {
            // The resources assembly
            Assembly executingAssembly = Assembly.GetExecutingAssembly();

            // The resource name
            string text = GetResourceName(executingAssembly);

            // Is the requested assembly the embedded one?
            if (args.Name.StartsWith(text))
            {

                // The stream of the embedded assembly
                using Stream stream = executingAssembly.GetManifestResourceStream(text);

                // Decode the assembly
                byte[] array = ResourceDecoder.Decode(97L, stream);

                // Load the original .NET assembly
                return System.Reflection.Assembly.Load(array);
            }

            return null;
        }


        private static string GetResourceName(Assembly assembly)
        {
            string name = assembly.FullName;
            int index = name.IndexOf(',');
            if (index >= 0)
            {
                name = name.Substring(0, index);
            }
            return name + '&';
        }

        /// <summary>
        /// The resource assembly is returned only when it lists a resource with exactly the
        /// requested name. The match is ordinal and case-sensitive.
        /// </summary>
        private static Assembly OnResourceResolve(Object sender, ResolveEventArgs args)
        {
            if (resourceAssembly != null)
            {
                foreach (string resourceName in resourceAssembly.GetManifestResourceNames())
                {
                    if (resourceName == args.Name)
                    {
                        return resourceAssembly;
                    }
                }
                return null;
            }
            // When the resource assembly is null, returning it here is the same as returning null.
            return resourceAssembly;
        }
    }
}

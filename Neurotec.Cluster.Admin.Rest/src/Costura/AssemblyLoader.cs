/*
 * Resolves assemblies the runtime cannot find by loading them from resources embedded in the
 * executing assembly. Attach subscribes ResolveAssembly to the current AppDomain's AssemblyResolve
 * event. Each request first checks a cache of names already known to fail. It then looks for a
 * loaded assembly with the same name and culture, and only after that reads the embedded resource
 * bytes. The static constructor fills the name-to-resource map, and nothing in this class adds to
 * the symbol map, so loads use the bytes-only overload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;


namespace Costura
{
    static class AssemblyLoader
    {
        /// <summary>
        /// AssemblyResolve can be raised on several threads at once, so every read and write of
        /// nullCache takes this lock.
        /// </summary>
        static readonly object nullCacheLock = new object();
        /// <summary>
        /// Keyed by the full display name from the event; only the key matters, so it works as a
        /// set of names that resolved to nothing.
        /// </summary>
        static readonly Dictionary<string, bool> nullCache = new Dictionary<string, bool>();
        /// <summary>
        /// Maps a lowercase simple name, with the culture name as a prefix for culture-specific
        /// assemblies, to a manifest resource name.
        /// </summary>
        static readonly Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        static readonly Dictionary<string, string> symbolNames = new Dictionary<string, string>();


        #region RemoveGlobalNamespace
        /// <summary>
        /// The invariant culture has an empty Name, so a null culture and the invariant culture
        /// compare equal as "".
        /// </summary>
        static string CultureToString(CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }
            return culture.Name;
        }
        #endregion

        /// <summary>
        /// Compares only the simple name and culture, both case-insensitively, and ignores version
        /// and public key, so any loaded assembly with that name and culture satisfies the request.
        /// </summary>
        static Assembly ReadExistingAssembly(AssemblyName name)
        {
#pragma warning disable CS0618 // Type or member is obsolete
            var currentDomain = AppDomain.CurrentDomain;
#pragma warning restore CS0618 // Type or member is obsolete
            var assemblies = currentDomain.GetAssemblies();

            foreach (var assembly in assemblies)
            {
                var assemblyName = assembly.GetName();
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return assembly;
                }
            }

            return null;
        }

        #region RemoveGlobalNamespace
        static void CopyTo(Stream source, Stream destination)
        {
            // Copies in 81920-byte chunks until Read returns 0, which marks the end of the source.
            var buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }
        #endregion

        #region ReferenceInnerLoadStream
        static Stream LoadStream(string fullname)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            // A resource whose name ends in ".compressed" is inflated completely into memory; any
            // other name is returned as the raw manifest stream.
            if (fullname.EndsWith(".compressed"))
            {
                using (var gzipStream = executingAssembly.GetManifestResourceStream(fullname))
                using (var deflateStream = new DeflateStream(gzipStream, CompressionMode.Decompress))
                {
                    var memoryStream = new MemoryStream();
                    CopyTo(deflateStream, memoryStream);
                    // Rewinds so the caller reads from the start; disposing the wrapping streams
                    // leaves memoryStream open.
                    memoryStream.Position = 0;
                    return memoryStream;
                }
            }
            return executingAssembly.GetManifestResourceStream(fullname);
        }
        #endregion

        #region RemoveGlobalNamespace
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            // Returns null when the name has no entry in the map, and the caller treats that as
            // not found.
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }
            return null;
        }
        #endregion

        #region RemoveGlobalNamespace
        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }
        #endregion

        #region RemoveGlobalNamespace
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            // With culture "fr" and name "RestSharp" the key becomes "fr.restsharp"; with a
            // neutral culture it stays "restsharp", which matches a key added in the static
            // constructor.
            var assemblyName = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !String.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
            {
                assemblyName = String.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, assemblyName);
            }

            byte[] assemblyData;
            using (var stream = LoadStream(assemblyNames, assemblyName))
            {
                if (stream == null)
                {
                    return null;
                }

                assemblyData = ReadStream(stream);
            }
            // Symbols are optional: the assembly and symbols are loaded together only if a symbol
            // resource exists.
            using (var stream = LoadStream(symbolNames, assemblyName))
            {
                if (stream != null)
                {
                    var symbolData = ReadStream(stream);
#pragma warning disable CS0618 // Type or member is obsolete
                    return Assembly.Load(assemblyData, symbolData);
#pragma warning restore CS0618 // Type or member is obsolete
                }
            }
#pragma warning disable CS0618 // Type or member is obsolete
            return Assembly.Load(assemblyData);
#pragma warning restore CS0618 // Type or member is obsolete
        }
        #endregion


        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                // This check runs before the name is parsed, so a name that failed once never
                // repeats the resource lookup.
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            var requestedAssemblyName = new AssemblyName(e.Name);

            // Returning an already loaded assembly avoids loading a second copy from the resource
            // bytes.
            var assembly = ReadExistingAssembly(requestedAssemblyName);
            if (assembly != null)
            {
                return assembly;
            }

            assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    nullCache[e.Name] = true;
                }
                #region LoadsIntellisense
                // The name is already cached as a failure, so after this fallback a later request
                // for the same name returns null at the cache check.
                if (requestedAssemblyName.Flags == AssemblyNameFlags.Retargetable)
                {
                    // This is needed to load retargetable assemblies
                    // See http://blogs.msdn.com/b/suzcook/archive/2003/05/29/57143.aspx
#pragma warning disable CS0618 // Type or member is obsolete
                    return Assembly.Load(requestedAssemblyName);
#pragma warning restore CS0618 // Type or member is obsolete
                }
                #endregion
            }
            return assembly;
        }


        static AssemblyLoader()
        {
            // Keys are lowercase because ReadFromEmbeddedResources lowercases the requested name
            // before the lookup.
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.compressed");
            assemblyNames.Add("restsharp", "costura.restsharp.dll.compressed");
        }

        static int isAttached;
        public static void Attach()
        {
            #region PreventMultipleAttach
            // Exchange returns the previous value, so only the first caller subscribes the
            // handler; later calls do nothing and no duplicate handler is added.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }
            #endregion

            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}

/*
 * Reflection helpers for locating the running assembly's folder and creating an object by class
 * name from an assembly file.
 */
using System;
using System.Reflection;
using System.IO;
using Microsoft.Win32;

namespace AllaRia.ScanLib
{
    public static class Utils
    {
        public static String GetCurrentDirectory()
        {
            // This takes the folder of the file behind the executing assembly's first module, not
            // the process working directory.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        }

        /// <summary>
        /// Loads the assembly at libFileName and creates the first type whose simple Name equals
        /// className with an ordinal, case-sensitive comparison, ignoring namespaces.
        /// </summary>
        public static object LoadClassFromLib(String libFileName, String className)
        {
            try
            {
                // A missing file raises FileNotFoundException, which is an IOException, so the
                // catch below turns it into an Exception naming the file.
                Assembly assembly = Assembly.LoadFrom(libFileName);
                Type initClass = null;
                foreach (var type in assembly.GetTypes())
                {
                    if (type.Name == className)
                    {
                        initClass = type;
                        break;
                    }
                }
                if (initClass != null)
                {
                    // This needs a public parameterless constructor; otherwise Activator throws,
                    // and that exception is not caught here.
                    return Activator.CreateInstance(initClass);
                }
                else throw new Exception("Файл библиотеки " + libFileName + " не содержит определения класса " + className);

            }
            catch (System.IO.IOException)
            {
                // Only IOException is rewrapped; the "class not found" Exception and reflection
                // errors propagate unchanged.
                throw new Exception("Файл не найден \n" + libFileName);
            }
        }
    }
}

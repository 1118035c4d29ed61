/*
 * Computes the per-user data folders under the application-data folder through swappable static
 * Environment and FileSystem abstractions.
 */
using System;
using System.IO.Abstractions;

namespace JaldeVia.Core.IO
{
    public static class DefaultPaths
    {
        /// <summary>
        /// Settable, and every path property reads it on each access, so a replacement takes effect
        /// at once.
        /// </summary>
        public static IEnvironment Environment { get; set; }

        public static IFileSystem FileSystem { get; set; }


        static DefaultPaths()
        {
            Environment = new Environment();
            FileSystem = new FileSystem();
        }

        public static string AppDataPath =>
            Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);


        /// <summary>
        /// All other paths nest under this folder, giving for example &lt;app data&gt;/&lt;this
        /// folder&gt;/plugins.
        /// </summary>
        public static string RICBoxDataPath =>
            FileSystem.Path.Combine(AppDataPath, "RICBox");

        public static string RICBoxPythonEnvironmentsPath =>
            FileSystem.Path.Combine(RICBoxDataPath, "pyenvs");


        public static string RICBoxProductPluginPath =>
            FileSystem.Path.Combine(RICBoxDataPath, "plugins");

        public static string RICBoxToolPluginPath =>
            FileSystem.Path.Combine(RICBoxDataPath, "tools");

        public static string RICBoxLogPath => FileSystem.Path.Combine(RICBoxDataPath, "logs");
    }
}

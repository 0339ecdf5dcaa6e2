using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

using Bespoke.Common;

namespace Bespoke.MultiTouch.Framework
{
    /// <summary>
    /// Represents settings that are configurable in the Bespoke.MultiTouch.Framework.config configuration file.
    /// </summary>
    public static class Configuration
    {
        static Configuration()
        {
            // The settings file is looked up next to the executing assembly, not in the current
            // working directory.
            sBasePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            ConfigFileName = Path.Combine(sBasePath, "Bespoke.MultiTouch.Framework.config");
        }

        private static readonly String ConfigFileName;

        private static String sBasePath;
        private static Boolean sIsInitialized;
        private static SurfaceElement sSurfaceElement;

        /// <summary>
        /// Gets the configuration element for the surface.
        /// </summary>
        public static SurfaceElement Surface
        {
            get
            {
                // Parsing is deferred until first read; after Clear or a failed parse, the next
                // read loads the file again.
                if (!sIsInitialized)
                    ParseConfig();

                return sSurfaceElement;
            }
        }

        /// <summary>
        /// Gets the base path, which is the directory containing the executing assembly.
        /// </summary>
        public static String BasePath
        {
            get { return sBasePath; }
        }

        /// <summary>
        /// Clears all of the config options.
        /// </summary>
        public static void Clear()
        {
            // Clear only resets fields and the flag; the file is not reread until Surface is next
            // accessed.
            if (sSurfaceElement != null)
                sSurfaceElement.Clear();

            sIsInitialized = false;
        }

        /// <summary>
        /// Saves the configuration elements to the default configuration file.
        /// </summary>
        public static void Save()
        {
            Save(ConfigFileName);
        }

        /// <summary>
        /// Saves the configuration elements to the specified file.
        /// </summary>
        /// <param name="fileName">The name of the file in which to save the configuration elements.</param>
        public static void Save(String fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = true;
            settings.Encoding = Encoding.UTF8;
            // The using closes the file also when the save throws.
            using XmlWriter writer = XmlWriter.Create(fileName, settings);
            // Throws if Surface was never read successfully, because sSurfaceElement is still null
            // then.
            sSurfaceElement.Save(writer);
            writer.Close();
        }

        private static void ParseConfig()
        {
            // If the config file does not exist, we won't use any default values
            // The developer will need to create an application config file from which
            // the settings will be read from
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With a null resolver, external DTDs and entities in the file are never fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(ConfigFileName);

                sSurfaceElement = new SurfaceElement(xmlDoc.DocumentElement);

                sIsInitialized = true;
            }
            catch (Exception ex)
            {
                // The flag is reset so a later Surface access retries parsing instead of returning
                // a partial element.
                Configuration.Clear();
                Trace.WriteLine(ex.Message);
                // "throw ex" resets the stack trace to this method.
                throw ex;
            }
        }
    }
}

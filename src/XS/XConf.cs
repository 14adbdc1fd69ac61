/*
 * Gives static access to the XConf settings program: its folder layout, loading and saving of
 * config files, and a per-application record of install locations. Paths go through the shared
 * xsconf instance's RelativeTo, where a leading '#' selects the all-users folder instead of the
 * user's own. EnsureXConf creates those folders and files; the other members only read or write
 * under them.
 */
using System;
using System.IO;

using BaseTools.Configuration;
using BaseTools.Configuration.Parsers;
using BaseTools.Helpers;

namespace BaseTools.XS
{
    public class XConf
    {
        public static XSettings XConfSettings { get { return xsconf; } }
        private static XSettings xsconf = new XSettings("XConf");

        /// <summary>
        /// Indexer front end for install locations; instances hold no state.
        /// </summary>
        public class PropInstalled
        {
            public string this[string app]
            {
                get { return GetInstalledLocation(app); }
                set { SetInstalledLocation(app, value); }
            }
        }

        /// <summary>
        /// Creates the folders, writes the default image and the program information, and makes the
        /// all-users "software" subfolder. The program information is overwritten on every call.
        /// </summary>
        public static void EnsureXConf()
        {
            xsconf.EnsureProgramGlobal();
            // The getter opens a new Bitmap from the image file each time, so an existing image is
            // disposed right away. Only a missing image is written from the embedded resources.
            System.Drawing.Image image = xsconf.ProgramImage;
            if (image == null)
            {
                //Write Image
                System.Resources.ResourceManager manager = new System.Resources.ResourceManager("BaseTools.Images", System.Reflection.Assembly.GetExecutingAssembly());
                System.Drawing.Bitmap bm = (System.Drawing.Bitmap)manager.GetObject("xbasetools");
                xsconf.ProgramImage = bm;
            }
            else
            {
                image.Dispose();
            }
            xsconf.ProgramInfo=new XSInfo("XConf","Jane \"Example\" Doe","XSettings subset for Configurations", System.Reflection.Assembly.GetExecutingAssembly().Location);
            // '#software' resolves under the all-users program folder and holds one .xbt file per
            // installed app.
            DirectoryInfo dirInfo = new DirectoryInfo(xsconf.RelativeTo("#software"));
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
            }
            XVars.EnsureXVars();
        }

        #region File Handling Wrappers
        public static bool DirectoryExists(string filename)
        {
            DirectoryInfo info = new DirectoryInfo(xsconf.RelativeTo(filename));
            return (info.Exists);
        }
        public static bool FileExists(string filename)
        {
            FileInfo info = new FileInfo(xsconf.RelativeTo(filename));
            return (info.Exists);
        }
        /// <summary>
        /// Returns true if the folder was already there and false if this call created it.
        /// </summary>
        public static bool EnsureDirectory(string dirname)
        {
            DirectoryInfo info = new DirectoryInfo(xsconf.RelativeTo(dirname));
            if(info.Exists)
            {
                return true;
            }
            info.Create();
            return false;
        }
        /// <summary>
        /// The file path and the parser both come from a ProtocolInfo built from url.
        /// </summary>
        public static ConfigList ProtocolRead(string url)
        {
            ProtocolInfo pi = new ProtocolInfo(url);
            return LoadConfig(pi.Path, pi.DefaultConfig);
        }

        public static void ProtocolSave(string url, ConfigList lst)
        {
            ProtocolInfo pi = new ProtocolInfo(url);
            SaveConfig(pi.Path, lst, pi.DefaultConfig);
        }

        /// <summary>
        /// A missing file yields a new empty ConfigList without calling io.
        /// </summary>
        public static ConfigList LoadConfig(string filename, IConfig io)
        {
            string loc = xsconf.RelativeTo(filename);
            FileInfo info = new FileInfo(loc);
            if (info.Exists)
            {
                return io.LoadConfiguration(loc);
            }
            return new ConfigList();
        }

        [Obsolete("Use LoadConfig instead")]
        public static ConfigList ReadConfig(string filename)
        {
            return LoadConfig(filename);
        }

       [Obsolete("Use LoadConfig instead")]
        public static ConfigList ReadConfig(string filename, IConfig io)
        {
            return LoadConfig(filename, io);
        }

        /// <summary>
        /// Uses GeneralConfig as the parser. SaveConfig without io does the same, so files written
        /// by one are read by the other.
        /// </summary>
        public static ConfigList LoadConfig(string filename)
        {
            return LoadConfig(filename, new GeneralConfig());
        }

        public static void SaveConfig(string filename, ConfigList lst, IConfig io)
        {
            io.SaveConfiguration(xsconf.RelativeTo(filename), lst);
        }

        public static void SaveConfig(string filename, ConfigList lst)
        {
            SaveConfig(filename, lst, new GeneralConfig());
        }
        #endregion

        #region Installation Locations
        //Returns null if not installed, else returns location of software
        public static string GetInstalledLocation(string app)
        {
            // Each app's location lives in its own file, #software\<app>.xbt, under the key
            // Location.
            ConfigList lst = LoadConfig("#software\\" + app + ".xbt");
            if (lst == null) { return null; }
            return lst["Location"];
        }
        // shortcut to xsconf.RelativeTo
        public static string RelativeTo(string location)
        {
            return xsconf.RelativeTo(location);
        }

        /// <summary>
        /// Loads the existing file so its other keys are kept, sets Location and writes the whole
        /// list back.
        /// </summary>
        public static void SetInstalledLocation(string app, string val)
        {
            ConfigList lst = LoadConfig("#software\\" + app + ".xbt");
            if (lst == null) { lst = new ConfigList(); }
            lst["Location"] = val;
            SaveConfig("#software\\" + app + ".xbt", lst);
        }

        public static PropInstalled InstalledLocation { get { return new PropInstalled(); } }
        #endregion
    }
}

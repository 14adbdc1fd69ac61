/*
 * Manages per-program settings folders. Each program named in the constructor has a folder under a
 * per-user root, which defaults to XSettings in the personal folder and can be changed, and a
 * second folder under XSettings in the all-users application data folder. RelativeTo maps a file
 * name into one of them, with a leading '#' choosing the all-users side. Static members create and
 * list the roots; instance members create, delete and list a program's folder and read or write
 * its image and ProgramInfo files. Paths are recomputed on each access, so a change to
 * SettingsFolder affects existing instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Reflection;
using BaseTools.Configuration;
using BaseTools.Configuration.Parsers;
using BaseTools.Helpers;

namespace BaseTools.XS
{
    public class XSettings
    {
        private string xprogram;

        /// <summary>
        /// Sets the default per-user root once, before any static member is used.
        /// </summary>
        static XSettings()
        {
            RealSettingsFolder = IOHelper.RelativeTo(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "XSettings");
        }

        #region Static Properties
        #region Settings Folder Locations
        private static string RealSettingsFolder;
        public static string SettingsFolder
        {
            get { return RealSettingsFolder; }
            // Assigning null restores the default root; any other value is used as given.
            set
            {
                if (value == null)
                {
                    RealSettingsFolder = IOHelper.RelativeTo(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "XSettings");
                }
                else
                {
                    RealSettingsFolder = value;
                }
            }
        }
        public static string GlobalSettingsFolder
        {
            get
            {
                return IOHelper.RelativeTo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"XSettings");
            }
        }
        #endregion
        #region Settings Directory Locations
        public static DirectoryInfo SettingsDirectory
        {
            get { return new DirectoryInfo(SettingsFolder); }
        }

        public static DirectoryInfo GlobalSettingsDirectory
        {
            get { return new DirectoryInfo(GlobalSettingsFolder); }
        }
        #endregion
        #region List of Settings
        /// <summary>
        /// Builds one XSettings per subfolder of the per-user root, named after the folder. It
        /// throws if the root does not exist, as DirectoryInfo.GetDirectories does.
        /// </summary>
        public static XSettings[] GetPrograms()
        {
            DirectoryInfo[] diPs = SettingsDirectory.GetDirectories();
            XSettings[] settings = new XSettings[diPs.Length];
            for (int i = 0; i < diPs.Length; i++)
            {
                settings[i] = new XSettings(diPs[i].Name);
            }
            return settings;
        }
        /// <summary>
        /// Builds XSettings from the subfolder names of the all-users root. An instance keeps only
        /// the name, so both its per-user and all-users paths come from that name.
        /// </summary>
        public static XSettings[] GetGlobalPrograms()
        {
            DirectoryInfo[] diPs = GlobalSettingsDirectory.GetDirectories();
            XSettings[] settings = new XSettings[diPs.Length];
            for (int i = 0; i < diPs.Length; i++)
            {
                settings[i] = new XSettings(diPs[i].Name);
            }
            return settings;
        }
        #endregion
        public static bool SettingsExists { get { return new DirectoryInfo(SettingsFolder).Exists; } }

        // ensures settings directories and desktop.ini
        public static void EnsureSettings()
        {
            // Any exception is caught and ignored, so a failure at one step skips the steps after
            // it and reports no error.
            try
            {
                if (!SettingsDirectory.Exists)
                {
                    SettingsDirectory.Create();
                }
                // EnsureIcon runs only after the per-user root exists, since it sets attributes on
                // that folder.
                EnsureIcon();
                if (!GlobalSettingsDirectory.Exists)
                {
                    GlobalSettingsDirectory.Create();
                }
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Marking the folder as a system folder makes the shell read desktop.ini for its icon. The
        /// ini and icon are written only when desktop.ini is missing; an existing xbt.ico is
        /// overwritten.
        /// </summary>
        public static void EnsureIcon()
        {
            string desktop = IOHelper.RelativeTo(SettingsFolder, "desktop.ini");
            if ((File.GetAttributes(SettingsFolder) & FileAttributes.System) != FileAttributes.System)
            {
                File.SetAttributes(SettingsFolder, File.GetAttributes(SettingsFolder) | FileAttributes.System);
            }
            if (!File.Exists(desktop))
            {
                // IconFile and IconResource both point at the xbt.ico written below. The ini is
                // then made hidden and system so the shell treats it as folder settings.
                File.WriteAllText(desktop, "[.ShellClassInfo]\r\nIconFile=" + IOHelper.RelativeTo(SettingsFolder, "xbt.ico") + "\r\nIconIndex=1\r\nInfoTip=XBaseTools Settings Folder\r\nIconResource=" + IOHelper.RelativeTo(SettingsFolder, "xbt.ico") + ",0\r\n");
                if ((File.GetAttributes(desktop) & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    File.SetAttributes(desktop, File.GetAttributes(desktop) | FileAttributes.Hidden);
                }
                if ((File.GetAttributes(desktop) & FileAttributes.System) != FileAttributes.System)
                {
                    File.SetAttributes(desktop, File.GetAttributes(desktop) | FileAttributes.System);
                }
                ResourceManager manager = new ResourceManager("BaseTools.Images", Assembly.GetExecutingAssembly());
                Icon ic = (Icon)manager.GetObject("xbt");
                // FileMode.Create truncates any existing xbt.ico before the icon is saved.
                Stream fs = new FileStream(IOHelper.RelativeTo(SettingsFolder, "xbt.ico"), FileMode.Create);
                ic.Save(fs);
                fs.Close();
            }
        }
        #endregion

        #region Instance Properties
        /// <summary>
        /// Recomputed from SettingsFolder on every access.
        /// </summary>
        public string ProgramFolder { get { return IOHelper.RelativeTo(SettingsFolder, xprogram); } }

        public DirectoryInfo ProgramDirectory { get { return new DirectoryInfo(ProgramFolder); } }

        public string GlobalProgramFolder { get { return IOHelper.RelativeTo(GlobalSettingsFolder, xprogram); } }

        public DirectoryInfo GlobalProgramDirectory { get { return new DirectoryInfo(GlobalProgramFolder); } }

        /// <summary>
        /// Only the per-user folder is checked; the all-users folder is not considered.
        /// </summary>
        public bool Exists { get { return (ProgramDirectory.Exists); } }
        #endregion

        public XSettings(string program)
        {
            xprogram = program;
        }
        #region Instance Methods
        /// <summary>
        /// Creates the roots and icon, then this program's per-user folder. Unlike
        /// EnsureProgramGlobal, errors from Create reach the caller.
        /// </summary>
        public void EnsureProgram()
        {
            EnsureSettings();
            Create();
        }

        /// <summary>
        /// Also adds the all-users program folder. All errors here, including those from Create,
        /// are caught and ignored.
        /// </summary>
        public void EnsureProgramGlobal()
        {
            try
            {
                EnsureSettings();
                Create();
                if (!GlobalProgramDirectory.Exists)
                {
                    GlobalProgramDirectory.Create();
                }
            }
            catch (Exception)
            {
                
            }
        }

        public void Create()
        {
            if (!Exists)
            {
                ProgramDirectory.Create();
            }
        }

        /// <summary>
        /// Deletes the per-user program folder with all its contents, and does nothing if the
        /// folder is missing.
        /// </summary>
        public void Delete()
        {
            if (Exists)
            {
                ProgramDirectory.Delete(true);
            }
        }
        public FileInfo[] GetFiles()
        {
            return ProgramDirectory.GetFiles();
        }
        public FileInfo[] GetFiles(string searchPattern)
        {
            return ProgramDirectory.GetFiles(searchPattern);
        }
        public FileInfo[] GetFiles(string searchPattern, SearchOption searchOption)
        {
            return ProgramDirectory.GetFiles(searchPattern,searchOption);
        }
        public DirectoryInfo[] GetDirectories()
        {
            return ProgramDirectory.GetDirectories();
        }
        public DirectoryInfo[] GetDirectories(string searchPattern)
        {
            return ProgramDirectory.GetDirectories(searchPattern);
        }
        public DirectoryInfo[] GetDirectories(string searchPattern, SearchOption searchOption)
        {
            return ProgramDirectory.GetDirectories(searchPattern, searchOption);
        }
        /// <summary>
        /// For example, "#software" maps to software inside GlobalProgramFolder, and
        /// "ProgramInfo.xbt" maps into ProgramFolder.
        /// </summary>
        public string RelativeTo(string s)
        {
            if (s.StartsWith("#"))
            {
                return IOHelper.RelativeTo(GlobalProgramFolder, s.Substring(1));
            }
            else
            {
                return IOHelper.RelativeTo(ProgramFolder, s);
            }
        }

        /// <summary>
        /// Returns the first name, in list order, whose file exists after RelativeTo. It returns
        /// the name as given, not the full path, or null if none exists.
        /// </summary>
        private string ChooseInList(string[] str)
        {
            foreach (string item in str)
            {
                FileInfo iinfo = new FileInfo(RelativeTo(item));
                if (iinfo.Exists)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Missing keys read as an empty string rather than throwing.
        /// </summary>
        private string ReadDict(Dictionary<string, string> dict, string key)
        {
            if (!dict.ContainsKey(key))
            {
                return "";
            }
            return dict[key];
        }
        #endregion

        #region Instance Properties
        public System.Drawing.Image ProgramImage
        {
            get
            {
                // Checks png, bmp, jpg and jpeg in that order and returns a new Bitmap of the
                // first one found, or null if none. The caller owns the Bitmap and should dispose
                // it, as EnsureXConf does.
                string ch = ChooseInList(new string[] { "ProgramImage.png", "ProgramImage.bmp", "ProgramImage.jpg", "ProgramImage.jpeg" });
                if (ch != null)
                {
                    return new Bitmap(RelativeTo(ch));
                }
                return null;
            }
            set
            {
                // Overwrites whichever image file the getter would pick, keeping its name, or
                // creates ProgramImage.png when there is none.
                string ch = ChooseInList(new string[] { "ProgramImage.png", "ProgramImage.bmp", "ProgramImage.jpg", "ProgramImage.jpeg" });
                if (ch == null)
                {
                    ch = "ProgramImage.png";
                }
                value.Save(RelativeTo(ch));
            }
        }

        public XSInfo ProgramInfo
        {
            get
            {
                // ProgramInfo.xbt is used before ProgramInfo.cfg; with neither, every field is
                // empty.
                if (new FileInfo(RelativeTo("ProgramInfo.xbt")).Exists)
                {
                    Dictionary<string, string> dict = GenericConverter.ReadSection(new GeneralConfig().LoadConfiguration(RelativeTo("ProgramInfo.xbt")));
                    return new XSInfo(ReadDict(dict,"Name"), ReadDict(dict,"Author"), ReadDict(dict,"Description"), ReadDict(dict,"Launch"));
                }
                else if (new FileInfo(RelativeTo("ProgramInfo.cfg")).Exists)
                {
                    Dictionary<string, string> dict = GenericConverter.ReadSection(new GeneralConfig().LoadConfiguration(RelativeTo("ProgramInfo.cfg")));
                    return new XSInfo(ReadDict(dict, "Name"), ReadDict(dict, "Author"), ReadDict(dict, "Description"), ReadDict(dict, "Launch"));
                }
                else
                {
                    return new XSInfo("", "", "", "");
                }
            }
            // Always writes ProgramInfo.xbt and replaces its contents, so from then on the getter
            // ignores any .cfg file.
            set
            {
                ConfigList cn = new ConfigList();
                cn.AddString("Name", value.Name);
                cn.AddString("Author", value.Author);
                cn.AddString("Description", value.Description);
                cn.AddString("Launch", value.Launch);
                new GeneralConfig().SaveConfiguration(RelativeTo("ProgramInfo.xbt"), cn);
            }
        }
        /// <summary>
        /// The program name passed to the constructor, which is also the folder name.
        /// </summary>
        public string Name { get { return xprogram; } }
        #endregion
    }
}

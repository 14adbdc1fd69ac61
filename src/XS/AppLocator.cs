/*
 * Keeps a registry of applications in the applocator.xbt file of the XConf settings folder and
 * turns entries into ProcessStartInfo objects. Each app is a section with a Location string and a
 * Commands subsection of argument strings. Every read and write loads the whole file, and
 * SetAppInfo saves it back whole. Argument templates can be filled in by CreateFormat, which
 * expands %name% variables and ^ escapes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using BaseTools.Helpers;
using BaseTools.Searching;
using BaseTools.Configuration;

namespace BaseTools.XS
{
    public class AppLocator
    {
        public const string APPFILE = "applocator.xbt";

        #region Static Functions
        public static void SetAppInfo(string app, AppInfo appinfo)
        {
            //Current
            ConfigList list = XConf.LoadConfig(APPFILE);
            ConfigList applist;
            // An existing section keeps its other keys. Only Location and Commands are replaced,
            // and Commands is removed before it is added again so the section holds just the new
            // table.
            if (list.HasSection(new StringValidator(app)))
            {
                applist= list.GetSection(app);
                //Overrite
                applist.SetString("Location", appinfo.Location);
                applist.RemoveKey("Commands");
                applist.AddSection("Commands", GenericConverter.WriteSection(appinfo.Commands));
            }
            else
            {
                //Add
                applist = new ConfigList();
                applist.AddString("Location", appinfo.Location);
                applist.AddSection("Commands", GenericConverter.WriteSection(appinfo.Commands));

                list.AddSection(app, applist);
            }
            XConf.SaveConfig(APPFILE, list);
        }

        public static AppInfo GetAppInfo(string app)
        {
            //Current
            ConfigList list = XConf.LoadConfig(APPFILE);
            // Returns null when GetSection gives null for the app.
            ConfigList applist = list.GetSection(app);
            if (applist != null)
            {
                return new AppInfo(applist["Location"], GenericConverter.ReadSection(applist.GetSection("Commands")));
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Static Properties
        /// <summary>
        /// Each access builds a new stateless PropAppInfo, so AppLocator.Info[app] reads or writes
        /// the file on every use.
        /// </summary>
        public static PropAppInfo Info { get { return new PropAppInfo(); } }

        public class PropAppInfo
        {
            public AppInfo this[string app]
            {
                get { return GetAppInfo(app); }
                set { SetAppInfo(app, value); }
            }
        }
        #endregion

        public static string CreateFormat(string Data, ConfigList Variables)
        {
            return CreateFormat(Data, GenericConverter.ReadSection(Variables));
        }
        /// <summary>
        /// Scans Data once. A ^ escapes the next character: ^n, ^r and ^t become newline, carriage
        /// return and tab, and any other character is kept, so ^% gives %. %name% is replaced by
        /// the variable's value, or by nothing if the name is unknown, and %% gives a single %.
        /// Escapes are checked first, so an escaped character inside %...% goes to the output, not
        /// the name. An unclosed % drops its collected name, and a trailing ^ is dropped. Example:
        /// "run %f% ^t%%" with f=a.txt gives "run a.txt\t%".
        /// </summary>
        public static string CreateFormat(string Data, Dictionary<string,string> Variables)
        {
            string Output, Var;
            bool isEscaped = false;
            char curChar;
            bool isVar = false;
            Output = "";
            Var = "";
            for (int i = 0; i < Data.Length; i++)
            {
                curChar = Data[i];
                if (isEscaped)
                {
                    switch (curChar)
                    {
                        case 'n':
                            Output += '\n';
                            break;
                        case 'r':
                            Output += '\r';
                            break;
                        case 't':
                            Output += '\t';
                            break;
                        default:
                            Output += curChar;
                            break;
                    }
                    isEscaped = false;
                }
                else
                {
                    if (curChar == '^')
                    {
                        isEscaped = true;
                    }
                    else if (curChar == '%')
                    {
                        if (isVar)
                        {
                            if (Var.Length == 0)
                            {
                                Output += "%";
                            }
                            else
                            {
                                if (Variables.ContainsKey(Var))
                                {
                                    Output += Variables[Var];
                                }
                            }
                            Var = "";
                            isVar = false;
                        }
                        else
                        {
                            isVar = true;
                        }
                    }
                    else
                    {
                        if (isVar)
                        {
                            Var += curChar;
                        }
                        else
                        {
                            Output += curChar;
                        }
                    }
                }

            }
            return Output;
        }

        /// <summary>
        /// Returns null when the app is not registered; otherwise the Location becomes the file to
        /// start.
        /// </summary>
        public static ProcessStartInfo GetStartInfo(string app)
        {
            AppInfo rinfo = GetAppInfo(app);
            if (rinfo != null)
            {
                return new ProcessStartInfo(rinfo.Location);
            }
            return null;
        }

        /// <summary>
        /// An unknown command gives empty arguments rather than null, and a known command's
        /// argument string is used as stored.
        /// </summary>
        public static ProcessStartInfo GetStartInfo(string app, string command)
        {
            AppInfo rinfo = GetAppInfo(app);
            if (rinfo != null)
            {
                string data = "";
                if (rinfo.Commands.ContainsKey(command))
                {
                    data = rinfo.Commands[command];
                }
                return new ProcessStartInfo(rinfo.Location, data);
            }
            return null;
        }

        /// <summary>
        /// Works like the two-argument overload, except that the stored arguments go through
        /// CreateFormat with vars first.
        /// </summary>
        public static ProcessStartInfo GetStartInfo(string app, string command, Dictionary<string, string> vars)
        {
            AppInfo rinfo = GetAppInfo(app);
            if (rinfo != null)
            {
                string data = "";
                if (rinfo.Commands.ContainsKey(command))
                {
                    data = CreateFormat(rinfo.Commands[command], vars);
                }
                return new ProcessStartInfo(rinfo.Location, data);
            }
            return null;
        }
    }
}

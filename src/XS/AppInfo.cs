/*
 * Holds where an application lives and its named command argument strings, as AppLocator stores
 * and reads them.
 */
using System.Collections.Generic;
using BaseTools.Configuration;
using BaseTools.Helpers;

namespace BaseTools.XS
{
    public class AppInfo
    {
        public string Location;
        public Dictionary<string, string> Commands; // name, args

        public AppInfo(string location, Dictionary<string, string> commands)
        {
            Location = location;
            Commands = commands;
        }

        /// <summary>
        /// Starts with an empty command table so callers can add to Commands without a null check.
        /// </summary>
        public AppInfo(string location)
        {
            Location = location;
            Commands = new Dictionary<string, string>();
        }
    }
}

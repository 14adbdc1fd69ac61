using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using BaseTools.Helpers;

namespace BaseTools.Configuration.Parsers
{
    /// <summary>
    /// An ini config file.<para/>
    /// Simply a bunch of string = string lines, and sections declared with [sectionname ]<para/>
    /// All content within a section is within a Config List, and is accessable as such.
    /// </summary>
    public class IniConfig : IConfig
    {
        /// <summary> Saves the Configuration to File </summary>
        public void SaveConfiguration(string filename, ConfigList lst)
        {
            File.WriteAllText(filename, this.WriteConfiguration(lst));
        }
        /// <summary> Writes the Configuration to a String </summary>
        /// <returns> Text Data for the Ini File </returns>
        public string WriteConfiguration(ConfigList lst)
        {
            StringBuilder sb = new StringBuilder();
            // All top-level string pairs are written first, before any section header, because INI
            // has no way to return to the global part after a section.
            foreach (ConfigPair pair in lst) if (pair.DataIsString)
                {
                    sb.Append(pair.Key).Append('=').AppendLine(pair.DataAsString);
                }
            // Only string values survive; numbers, booleans, arrays and sections nested deeper are
            // dropped from INI output.
            foreach (ConfigPair pair2 in lst) if (pair2.DataIsList)
                {
                    sb.Append('[').Append(pair2.Key).AppendLine("]");
                    WriteSection(pair2.DataAsList, sb);
                    sb.AppendLine();
                }
            return sb.ToString();
        }
        private void WriteSection(ConfigList lst, StringBuilder sb)
        {
            foreach (ConfigPair pair in lst) if (pair.DataIsString)
                {
                    sb.Append(pair.Key).Append('=').AppendLine(pair.DataAsString);
                }
        }

        /// <summary> Loads the Ini File (and sub parts) </summary>
        /// <param name="filename"> File to Load Config From </param>
        /// <returns> Loaded Configuration </returns>
        public ConfigList LoadConfiguration(string filename)
        {
            return ReadConfiguration(File.ReadAllText(IOHelper.CleanPath(filename)));
        }
        /// <summary> Reads the contents of an Ini file </summary>
        /// <param name="data"> file Data </param>
        /// <returns> Loaded Configuration </returns>
        public ConfigList ReadConfiguration(string data)
        {
            ConfigList currentSection = new ConfigList();
            ConfigList Global = currentSection;

            // Normalizing CRLF first means a lone '\n' split handles both Windows and Unix line
            // endings.
            string[] lines = data.Replace("\r\n", "\n").Split('\n');
            foreach (string line in lines)
            {
                string trimmed = line.Trim();
                if (trimmed.Length > 0)
                {
                    // Comment lines are recognised only at the start after trimming; a ';' in the
                    // middle of a value is kept.
                    if (trimmed.StartsWith("#") || trimmed.StartsWith(";"))
                    {
                    }
                    else if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                    {
                        // Each section is added to Global, never nested, and later keys go into
                        // it. A repeated section name creates a second section; whatever
                        // AddSection does with duplicates decides the outcome.
                        Global.AddSection(trimmed.Substring(1, trimmed.Length - 2), currentSection = new ConfigList());
                    }
                    else
                    {
                        // The split is limited to 2 parts, so "a=b=c" gives key "a" with value
                        // "b=c". Neither side is trimmed, so "a = b" keeps its spaces. Lines
                        // without '=' are dropped.
                        string[] LineData = trimmed.Split(new char[] { '=' }, 2);
                        if (LineData.Length == 2) currentSection.AddString(LineData[0], LineData[1]);
                    }
                }
            }

            return Global;
        }
    }
}

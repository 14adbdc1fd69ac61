using System.Collections.Generic;
using System.Linq;
using BaseTools.Configuration;

namespace BaseTools.Helpers {
    /// <summary>
    /// Provides a way to convert ConfigLists to and from Dictionaries.
    /// </summary>
    public static class GenericConverter {
        /// <summary>
        /// Takes a ConfigList section and returns it as a dictionary of string -> string
        /// </summary>
        /// <param name="section">Section to read</param>
        public static Dictionary<string, string> ReadSection(ConfigList section) {
            // Duplicate keys keep the first value; later ones are ignored.
            Dictionary<string, string> outp = new Dictionary<string, string>();
            List<ConfigPair> pairs = section.GetList();
            foreach(ConfigPair pair in pairs) {
                // Null data is skipped; section data still goes in as its ToString text, not as
                // nested values.
                if(pair.Data != null && !outp.ContainsKey(pair.Key)) {
                    // A null key throws here, since Dictionary rejects null keys.
                    outp.Add(pair.Key, pair.Data.ToString());
                }
            }
            return outp;
        }

        /// <summary>
        /// Takes a ConfigList which has sections and returns it as a dictionary of Dictionary of string -> a dictionary of string
        /// </summary>
        /// <param name="application">Application to read</param>
        public static Dictionary<string, Dictionary<string, string>> ReadApplication(ConfigList application) {
            // Only section pairs are read; top-level string pairs are ignored, and the first
            // section wins on duplicate keys.
            Dictionary<string, Dictionary<string, string>> outp = new Dictionary<string, Dictionary<string, string>>();
            List<ConfigPair> pairs = application.GetList();
            foreach(ConfigPair pair in pairs) {
                if(pair.DataIsList && !outp.ContainsKey(pair.Key)) {
                    outp.Add(pair.Key, ReadSection(pair.DataAsList));
                }
            }
            return outp;
        }

        /// <summary>
        /// Takes a dictionary of string -> string and returns it as a ConfigList.
        /// </summary>
        /// <param name="section">The dictionary to write</param>
        public static ConfigList WriteSection(Dictionary<string, string> section) {
            ConfigList list = new ConfigList();
            foreach(KeyValuePair<string, string> kvp in section) {
                // Dictionary order is not guaranteed, so the written key order may differ from
                // insertion order.
                list.AddString(kvp.Key, kvp.Value);
            }
            return list;
        }

        /// <summary>
        /// Takes a dictionary of string -> dictionary of string and returns it as a ConfigList.
        /// </summary>
        /// <param name="application">The dictionary to write</param>
        public static ConfigList WriteApplication(Dictionary<string, Dictionary<string, string>> application) {
            ConfigList list = new ConfigList();
            foreach(KeyValuePair<string, Dictionary<string, string>> kvp in application) {
                list.AddSection(kvp.Key, WriteSection(kvp.Value));
            }
            return list;
        }

    }
}

/*
 * Contract for persisting nested string dictionaries; WriteConfiguration and ReadConfiguration
 * work on text, while SaveConfiguration and LoadConfiguration take a filename.
 */
using System.Collections.Generic;

namespace BaseTools.Configuration
{
    public interface IIni
    {
        void SaveConfiguration(string filename, Dictionary<string, Dictionary<string, string>> lst);

        string WriteConfiguration(Dictionary<string, Dictionary<string, string>> lst);

        Dictionary<string, Dictionary<string, string>> LoadConfiguration(string filename);
        Dictionary<string, Dictionary<string, string>> ReadConfiguration(string data);
    }
}

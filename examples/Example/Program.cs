using System;
using BaseTools.Configuration.Parsers;
using BaseTools.Dialog;
using BaseTools.Helpers;

namespace Example
{
    /// <summary>
    /// Prints the config file that a protocol url names (ini://, source://, general:// or a plain
    /// path) as JSON. With no argument it asks for the url; Cancel ends it quietly.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : InputBox.Show("Example", "Config file url, e.g. ini://app.ini:");
            if (url == null) { return 0; }
            ProtocolInfo info = IOHelper.Protocolify(url);
            Console.Write(new JSONConfig().WriteConfiguration(info.DefaultConfig.LoadConfiguration(info.Path)));
            return 0;
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Reflection;

using BaseTools.Configuration;
using BaseTools.Configuration.Parsers;

namespace BaseTools.Helpers {
  public class ProtocolInfo {
    private string protocol, path;

    public string Protocol { get { return protocol; } }

    public string Path { get { return path; } }

    public ProtocolInfo(string url) {
      if(url.Contains("://")) {
        string[] split = url.Split(new string[] { "://" }, 2, System.StringSplitOptions.None);

        protocol = split[0];
        path = split[1];
      } else {
        protocol = "";
        path = url;
      }
    }

    public ProtocolInfo(string protocol, string path) {
      this.protocol = protocol;
      this.path = path;
    }
    /// <summary>
    /// Gets the config type that the protocol of this object uses.
    /// </summary>
    public IConfig DefaultConfig {
      get {
        return IOHelper.DefaultProtocol(protocol);
      }
    }
  }

  /// <summary>
  /// Path helpers choose the separator from the running OS, worked out once at type load.
  /// </summary>
  public static class IOHelper {
    /// <summary>
    /// Returns a reference to the Images folder in the dll
    /// </summary>
    public static ResourceManager BaseToolsImages() {
      return new ResourceManager("BaseTools.Images", Assembly.GetExecutingAssembly());
    }

    #region Paths

    /// <summary>
    /// Unix, MacOSX and the value 128 are treated as non-Windows; any other platform counts as
    /// Windows.
    /// </summary>
    private static System.PlatformID platform = System.Environment.OSVersion.Platform;
    private static bool IsWin = platform != System.PlatformID.Unix && platform != System.PlatformID.MacOSX && (int)platform != 128;

    private static string sSlash = IsWin ? "\\" : "/";
    private static string sSlashR = IsWin ? "/" : "\\";

    private static char cSlash = IsWin ? '\\' : '/';
    private static char cSlashR = IsWin ? '/' : '\\';

    /// <summary>
    /// Returns whether or not the OS is Windows.
    /// </summary>
    public static bool OSType { get { return IsWin; } }

    /// <summary>
    /// Converts protocol://path, returns as a ProtocolInfo class with the protocol filled.
    /// </summary>
    public static ProtocolInfo Protocolify(string url) {
      // Same split as the ProtocolInfo string constructor: first "://" only.
      if(url.Contains("://")) {
        string[] split = url.Split(new string[] { "://" }, 2, System.StringSplitOptions.None);
        return new ProtocolInfo(split[0], split[1]);
      } else {
        return new ProtocolInfo("", url);
      }
    }

    /// <summary>
    /// Returns the config type that a protocol uses.
    /// </summary>
    public static IConfig DefaultProtocol(ProtocolInfo protocol) {
      return DefaultProtocol(protocol.Protocol);
    }
    /// <summary>
    /// Returns the config type that a protocol uses.
    /// </summary>
    public static IConfig DefaultProtocol(string protocol) {
      // Unknown or empty protocols fall back to GeneralConfig.
      switch(protocol) {
        case "source":
          return new SourceConfig();
        case "general":
          return new GeneralConfig();
        case "ini":
          return new IniConfig();
      }
      return new GeneralConfig();
    }

    /// <summary>
    /// Cleans a path with the \ or / specified for the particular OS.
    ///  Leaves the trailing slash. Returns a CLEANED string.
    /// After this function is called, the string is guarenteed to be
    /// /path/to/file for Unix or \path\to\file for Windows.
    /// </summary>
    /// <param name="path">Path to clean</param>
    /// <returns>Path in \ or / format</returns>
    public static string CleanPath(string path) {
      // Trailing separators are trimmed, e.g. "a/b/" becomes "a\b" on Windows; a root "/" becomes
      // empty.
      string clean = path.Replace(cSlashR, cSlash).TrimEnd(cSlash);
      // On Windows a single leading backslash is dropped, but a double one is kept so network
      // paths survive.
      if(clean.StartsWith("\\") && !clean.StartsWith("\\\\") && IsWin) {
        clean = clean.Substring(1);
      } else if((clean.StartsWith("."+sSlash))) {
        clean = clean.Substring(2);
      }
      return clean;
    }

    /// <summary>
    /// Checks whether a single character string is a letter between A-Z
    /// </summary>
    /// <param name="letter">Character to check if drive letter</param>
    /// <returns>Whether the drive is a valid drive letter</returns>
    public static bool IsDriveLetter(string letter) {
      // Any input other than one letter, including longer strings, returns false.
      switch(letter.ToLower()) {
        case "a": case "b":
        case "c": case "d":
        case "e": case "f":
        case "g": case "h":
        case "i": case "j":
        case "k": case "l":
        case "m": case "n":
        case "o": case "p":
        case "q": case "r":
        case "s": case "t":
        case "u": case "v":
        case "w": case "x":
        case "y": case "z":
          return true;
      }
      return false;
    }

    /// <summary>
    /// What the position of the path is.
    /// </summary>
    /// <param name="path">Path to verify</param>
    public static PathInfo PathPosition(string path) {
      string clean = CleanPath(path);

      // Checked before drive letters; on non-Windows a "\\" prefix has already been rewritten to
      // "//" and will not match.
      if(clean.StartsWith("\\\\")) {
        return PathInfo.Network;
      } else if(!IsWin && clean.StartsWith("/")) {
        return PathInfo.Absolute;
      } else if(clean.Length >= 2) {
        // Length is checked above so clean[1] exists; "C:" with nothing after still counts as
        // absolute.
        if(IsDriveLetter(clean[0].ToString()) && clean[1] == ':') {
          return PathInfo.Absolute;
        }
      }
      return PathInfo.Relative;
    }

    /// <summary>
    /// Returns a list of directories inside the specified directory
    /// </summary>
    public static List<string> ListDirectories(string directory) {
      List<string> directories = new List<string>();
      DirectoryInfo dir = new DirectoryInfo(directory);
      DirectoryInfo[] subdirs = dir.GetDirectories();
      foreach(DirectoryInfo d in subdirs) {
        directories.Add(d.Name);
      }
      return directories;
    }

    /// <summary>
    /// Returns a list of files inside the specified directory
    /// </summary>
    /// <param name="filter">Searches for filenames containing this string</param>
    public static List<string> ListFiles(string directory, string filter) {
      List<string> files = new List<string>();
      DirectoryInfo dir = new DirectoryInfo(directory);
      // The filter is a GetFiles search pattern, so wildcards such as "*.cfg" apply.
      FileInfo[] subfiles = dir.GetFiles(filter);
      foreach(FileInfo f in subfiles) {
        files.Add(f.Name);
      }
      return files;
    }

    /// <summary>
    /// Resolves a to be relative to b, but does not deal with resolving "..." or "."
    /// </summary>
    public static string RelativeTo(string a, string b) {
      a = CleanPath(a); b = CleanPath(b);
      // An empty base returns b already cleaned.
      if(a.Length == 0) { return b; }
      // b is appended as-is, e.g. "dir" and "f.txt" give "dir\f.txt" on Windows.
      return a + sSlash + b;
    }

    #endregion
  }
}

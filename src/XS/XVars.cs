/*
 * Keeps named string variables in environ.xbt through XConf; every call reloads the file, GetVar
 * looks up a pair, and SetVar updates or appends one and then saves.
 */
using System.IO;

using BaseTools.Configuration;
using BaseTools.Helpers;
using BaseTools.Searching;

namespace BaseTools.XS
{
	public class XVars
	{
		public static void EnsureXVars()
		{
			// Writes an empty file only when it is missing, so existing contents stay untouched.
			if(!XConf.FileExists("environ.xbt"))
				File.WriteAllText(XConf.RelativeTo("environ.xbt"), "");
		}

		public static string GetVar(string name)
		{
			ConfigList c = XConf.LoadConfig("environ.xbt");
			ConfigPair p = c.GetPair(new StringValidator(name));

			// An unknown name yields null rather than an exception.
			if(p != null)
				return p.DataAsString;
			else
				return null;
		}

		public static void SetVar(string name, string data)
		{
			ConfigList c = XConf.LoadConfig("environ.xbt");
			ConfigPair p = c.GetPair(new StringValidator(name));

			if(p != null)
				p.Data = data;
			else
				c.AddPair(new ConfigPair(name, data));

			XConf.SaveConfig("environ.xbt", c);
		}
	}
}

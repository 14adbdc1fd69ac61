/*
 * Tests the XSettings folder model and the XConf, XVars and AppLocator helpers built on it.
 * SettingsTest gives each test a fresh temporary folder by setting the static
 * XSettings.SettingsFolder in its constructor and clearing it in Dispose. Because that setting is
 * shared by the whole process, both derived classes join the XSettings collection, which stops
 * xUnit from running them in parallel. XConf tests call EnsureXConf first, so its program folder
 * exists before configs, variables and app entries are loaded or saved there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using BaseTools.Configuration;
using BaseTools.Helpers;
using BaseTools.XS;
using Xunit;

namespace BaseTools.Tests
{
    /// <summary>
    /// Test classes in one collection run one after another, which the shared static folder
    /// requires.
    /// </summary>
    [CollectionDefinition("XSettings")]
    public class XSettingsCollection { }

    /// <summary>
    /// Points the user settings folder at a new temporary folder for each test.
    /// </summary>
    public abstract class SettingsTest : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a folder named by its own
        /// GUID.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        protected SettingsTest()
        {
            XSettings.SettingsFolder = Folder;
        }

        public void Dispose()
        {
            // The folder is deleted only if the test created it.
            XSettings.SettingsFolder = null;
            if (Directory.Exists(Folder)) { Directory.Delete(Folder, true); }
        }
    }

    [Collection("XSettings")]
    public class XSettingsTests : SettingsTest
    {
        [Fact]
        public void ProgramsGetFoldersInfoAndImage()
        {
            XSettings one = new XSettings("One");
            one.EnsureProgram();
            new XSettings("Two").EnsureProgram();
            // Paths resolve under the program's folder; a leading # resolves under
            // GlobalSettingsFolder instead.
            Assert.Equal(Path.Combine(Folder, "One", "a.cfg"), one.RelativeTo("a.cfg"));
            Assert.Equal(Path.Combine(XSettings.GlobalSettingsFolder, "One", "b.cfg"), one.RelativeTo("#b.cfg"));
            // GetPrograms lists the programs whose folders exist under SettingsFolder.
            Assert.Equal(new[] { "One", "Two" }, XSettings.GetPrograms().Select(p => p.Name).OrderBy(n => n));

            // Before ProgramInfo is set, its Name reads as empty.
            Assert.Equal("", one.ProgramInfo.Name);
            // Quotes and newlines in the fields are expected to survive storing and reading back.
            one.ProgramInfo = new XSInfo("One", "A \"B\" C", "Line one\nline two", "/bin/one");
            XSInfo info = one.ProgramInfo;
            Assert.Equal(new[] { "One", "A \"B\" C", "Line one\nline two", "/bin/one" },
                new[] { info.Name, info.Author, info.Description, info.Launch });

            // There is no image until one is set; the stored 3x2 bitmap loads back with the same
            // size.
            Assert.Null(one.ProgramImage);
            one.ProgramImage = new Bitmap(3, 2);
            using (Image image = one.ProgramImage) { Assert.Equal(new Size(3, 2), image.Size); }

            // After Delete, Exists is false and the program drops out of the list.
            one.Delete();
            Assert.False(one.Exists);
            Assert.Equal(new[] { "Two" }, XSettings.GetPrograms().Select(p => p.Name));
        }

        [Fact]
        public void LibraryImagesAreABitmapAndAnIcon()
        {
            // Images embedded in the library: xbasetools loads as a Bitmap and xbt as an Icon.
            Assert.IsType<Bitmap>(IOHelper.BaseToolsImages().GetObject("xbasetools"));
            Assert.IsType<Icon>(IOHelper.BaseToolsImages().GetObject("xbt"));
        }

        [Fact]
        public void EnsureXConfSetsUpItsFolderAndTheFolderIcon()
        {
            // Creates the XConf folder with ProgramImage.png, ProgramInfo.xbt and environ.xbt,
            // plus desktop.ini and xbt.ico in the settings folder; the second call checks it can
            // run again over an existing setup.
            XConf.EnsureXConf();
            string xconf = Path.Combine(Folder, "XConf");
            foreach (string file in new[] { "ProgramImage.png", "ProgramInfo.xbt", "environ.xbt" })
            {
                Assert.True(File.Exists(Path.Combine(xconf, file)), file);
            }
            Assert.Equal("XConf", XConf.XConfSettings.ProgramInfo.Name);
            Assert.True(File.Exists(Path.Combine(Folder, "desktop.ini")));
            Assert.True(File.Exists(Path.Combine(Folder, "xbt.ico")));
            XConf.EnsureXConf();
        }
    }

    [Collection("XSettings")]
    public class XConfTests : SettingsTest
    {
        [Fact]
        public void RemembersInstalledLocations()
        {
            // EnsureXConf must make the all-users software folder; an empty one left by an earlier run goes first.
            string software = XConf.RelativeTo("#software");
            if (Directory.Exists(software) && !Directory.EnumerateFileSystemEntries(software).Any()) { Directory.Delete(software); }
            XConf.EnsureXConf();
            // The all-users software folder is not the per-test temporary folder, so random names
            // keep entries from clashing with other runs, and their .xbt files are deleted at the
            // end.
            string app = "app" + Guid.NewGuid().ToString("N");
            XConf.SetInstalledLocation(app + "a", "/usr/bin/a");
            XConf.InstalledLocation[app + "b"] = "/opt/b";
            Assert.Equal("/usr/bin/a", XConf.InstalledLocation[app + "a"]);
            Assert.Equal("/opt/b", XConf.GetInstalledLocation(app + "b"));
            // An unknown name gives null.
            Assert.Null(XConf.GetInstalledLocation(app + "never"));
            File.Delete(XConf.RelativeTo("#software/" + app + "a.xbt"));
            File.Delete(XConf.RelativeTo("#software/" + app + "b.xbt"));
        }

        [Fact]
        public void LoadsAndSavesConfigsInItsFolder()
        {
            XConf.EnsureXConf();
            // EnsureDirectory returns false for a folder that did not exist yet, and the folder
            // exists afterwards; loading a missing file gives an empty list.
            Assert.False(XConf.EnsureDirectory("sub"));
            Assert.True(XConf.DirectoryExists("sub"));
            Assert.Empty(XConf.LoadConfig("sub/none.cfg"));

            ConfigList list = new ConfigList();
            list.AddString("a", "1");
            list.AddSection("part", new ConfigList(new ConfigPair("b", "2")));
            XConf.ProtocolSave("ini://sub/app.ini", list);
            Assert.Equal("[part]", File.ReadAllLines(Path.Combine(Folder, "XConf", "sub", "app.ini"))[1]);
            ConfigList read = XConf.ProtocolRead("ini://sub/app.ini");
            Assert.Equal("2", ConfigList.FindPath(read, "part/b"));

            XConf.SaveConfig("sub/app.cfg", list);
            Assert.True(XConf.FileExists("sub/app.cfg"));
            Assert.Equal("1", XConf.LoadConfig("sub/app.cfg")["a"]);
        }

        [Fact]
        public void VariablesAreKeptInEnviron()
        {
            XConf.EnsureXConf();
            // Setting an existing name replaces its value, names are case-sensitive, and
            // environ.xbt holds one entry per variable.
            XVars.SetVar("editor", "vi");
            XVars.SetVar("shell", "bash");
            XVars.SetVar("editor", "nano");
            Assert.Equal("nano", XVars.GetVar("editor"));
            Assert.Equal("bash", XVars.GetVar("shell"));
            Assert.Null(XVars.GetVar("Editor"));
            Assert.Equal(2, XConf.LoadConfig("environ.xbt").Count());
        }

        [Fact]
        public void AppLocatorStoresAppsAndBuildsStartInfo()
        {
            XConf.EnsureXConf();
            // Setting an app again replaces location and commands together, so the old command is
            // gone.
            AppLocator.SetAppInfo("edit", new AppInfo("/bin/old", new Dictionary<string, string> { { "old", "x" } }));
            AppLocator.Info["edit"] = new AppInfo("/bin/edit", new Dictionary<string, string> { { "open", "-o %file% ^%" } });
            AppLocator.SetAppInfo("other", new AppInfo("/bin/other"));
            AppInfo info = AppLocator.GetAppInfo("edit");
            Assert.Equal("/bin/edit", info.Location);
            Assert.Equal(new Dictionary<string, string> { { "open", "-o %file% ^%" } }, info.Commands);
            // An unknown app gives null through Info.
            Assert.Null(AppLocator.Info["unknown"]);
            Assert.Equal("/bin/other", AppLocator.GetAppInfo("other").Location);

            ProcessStartInfo start = AppLocator.GetStartInfo("edit");
            Assert.Equal("/bin/edit", start.FileName);
            Assert.Equal("-o %file% ^%", AppLocator.GetStartInfo("edit", "open").Arguments);
            Assert.Equal("", AppLocator.GetStartInfo("edit", "missing").Arguments);
            // Without variables the command text comes back as stored; with them %file% is
            // replaced and ^% becomes a plain %, and an unknown command gives empty arguments.
            start = AppLocator.GetStartInfo("edit", "open", new Dictionary<string, string> { { "file", "a.txt" } });
            Assert.Equal(new[] { "/bin/edit", "-o a.txt %" }, new[] { start.FileName, start.Arguments });
            // An unknown app gives no start info.
            Assert.Null(AppLocator.GetStartInfo("unknown", "open"));
        }

        [Fact]
        public void CreateFormatExpandsVariablesAndEscapes()
        {
            ConfigList vars = new ConfigList();
            vars.AddString("name", "x");
            vars.AddString("n", "y");
            // %name% and %n% expand from vars, %% is a plain %, an unknown %none% becomes empty,
            // ^^, ^n, ^t and ^% give caret, newline, tab and percent so ^%n^% stays as text, and
            // the unclosed %open at the end is dropped.
            Assert.Equal("a x y 100% [] ^\n\t%n% ", AppLocator.CreateFormat("a %name% %n% 100%% [%none%] ^^^n^t^%n^% %open", vars));
        }
    }
}

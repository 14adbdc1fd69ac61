/*
 * Checks the static path helpers of IOHelper: cleaning and joining paths, telling absolute from
 * relative, listing files and folders, and splitting a protocol url into protocol, path and the
 * config class that reads it.
 */
using System;
using System.IO;
using BaseTools.Configuration.Parsers;
using BaseTools.Helpers;
using Xunit;

namespace BaseTools.Tests
{
    public class IOHelperTests
    {
        [Fact]
        public void PathsAreCleanedClassifiedAndJoined()
        {
            Assert.False(IOHelper.OSType);
            // CleanPath turns backslashes into slashes and drops a leading ./ and a trailing
            // slash.
            Assert.Equal("a/b/c", IOHelper.CleanPath("./a\\b/c/"));
            Assert.Equal(PathInfo.Absolute, IOHelper.PathPosition("/usr/lib"));
            Assert.Equal(PathInfo.Absolute, IOHelper.PathPosition("c:\\temp"));
            // Only a letter before :\ makes a drive path, so 1:\temp counts as relative.
            Assert.Equal(PathInfo.Relative, IOHelper.PathPosition("1:\\temp"));
            Assert.Equal(PathInfo.Relative, IOHelper.PathPosition("docs\\a.txt"));
            Assert.Equal("dir/sub/f.txt", IOHelper.RelativeTo("dir\\", "sub\\f.txt"));
            // With an empty base, RelativeTo only cleans the second path.
            Assert.Equal("sub/f.txt", IOHelper.RelativeTo("", "sub\\f.txt/"));
            Assert.True(IOHelper.IsDriveLetter("Z"));
            Assert.False(IOHelper.IsDriveLetter("cd"));
            Assert.False(IOHelper.IsDriveLetter("1"));
        }

        [Fact]
        public void ListsFilesByPatternAndFolders()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(dir, "one"));
            Directory.CreateDirectory(Path.Combine(dir, "two"));
            File.WriteAllText(Path.Combine(dir, "a.cfg"), "");
            File.WriteAllText(Path.Combine(dir, "b.cfg"), "");
            File.WriteAllText(Path.Combine(dir, "c.txt"), "");
            // Both listings return bare names and their order is not fixed, so they are sorted;
            // the folder is deleted before the assertions run.
            var files = IOHelper.ListFiles(dir, "*.cfg");
            files.Sort();
            var dirs = IOHelper.ListDirectories(dir);
            dirs.Sort();
            Directory.Delete(dir, true);
            Assert.Equal(new[] { "a.cfg", "b.cfg" }, files);
            Assert.Equal(new[] { "one", "two" }, dirs);
        }

        [Theory]
        [InlineData("ini://app.ini", "ini", "app.ini", typeof(IniConfig))]
        [InlineData("source://a://b.cfg", "source", "a://b.cfg", typeof(SourceConfig))]
        [InlineData("general://a.cfg", "general", "a.cfg", typeof(GeneralConfig))]
        [InlineData("json://a.json", "json", "a.json", typeof(GeneralConfig))]
        [InlineData("plain/a.cfg", "", "plain/a.cfg", typeof(GeneralConfig))]
        public void ProtocolPicksTheConfigFormat(string url, string protocol, string path, Type format)
        {
            ProtocolInfo info = IOHelper.Protocolify(url);
            Assert.Equal(protocol, info.Protocol);
            Assert.Equal(path, info.Path);
            Assert.IsType(format, info.DefaultConfig);
            Assert.IsType(format, IOHelper.DefaultProtocol(new ProtocolInfo(url)));
        }
    }
}

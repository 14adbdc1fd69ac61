/*
 * Round-trips configuration trees through the text formats GeneralConfig, JSONConfig,
 * SourceConfig, IniConfig and BuilderConfig. Each format test parses a sample text and checks the
 * tree with a format-specific Assert helper. It then writes the tree back and parses that output
 * again, and for some formats also saves to and loads from a temporary file. Shared helpers check
 * three more things: keys and data written unquoted still read back, doubles survive a culture
 * that writes a comma as decimal mark, and two sections that hold each other can be written.
 * Further tests pin down what each parser does with text it cannot read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BaseTools.Configuration;
using BaseTools.Configuration.Parsers;
using Xunit;

namespace BaseTools.Tests
{
    public class FormatTests
    {
        /// <summary>
        /// Writes list to text and parses that text with the same config, so a loss in either
        /// direction shows up.
        /// </summary>
        static ConfigList RoundTrip(IConfig config, ConfigList list)
        {
            return config.ReadConfiguration(config.WriteConfiguration(list));
        }

        /// <summary>
        /// Writes each text as an unquoted key with itself as unquoted data, and reads it back.
        /// </summary>
        static void AssertUnquotedRoundTrip(IConfig config, params string[] texts)
        {
            ConfigList list = new ConfigList();
            // The two false arguments mark key and data as unquoted; the texts hold brackets,
            // slashes, colons or commas that the formats use as syntax, and each is expected back
            // as the same key and the same data.
            foreach (string text in texts) { list.AddPair(new ConfigPair(text, text, false, false)); }
            ConfigList read = RoundTrip(config, list);
            Assert.Equal(texts, read.Select(p => p.Key));
            Assert.Equal(texts, read.Select(p => p.DataAsString));
        }

        static void AssertNumbersRoundTripUnderACommaCulture(IConfig config)
        {
            // Under de-DE the current culture formats 2.5 as 2,5; the round trip must still give
            // 2.5 and 3.0 as doubles, the nested array intact and the trailing int 1 unchanged.
            ConfigList list = new ConfigList(new ConfigPair("d", 2.5), new ConfigPair("w", 3.0),
                new ConfigPair("a", new object[] { 1.5, 2.0 }), new ConfigPair("after", 1));
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(new object[] { 2.5, 3.0, new object[] { 1.5, 2.0 }, 1 }, RoundTrip(config, list).Select(p => p.Data));
            }
            finally
            {
                // Restoring the culture in finally keeps the comma culture from reaching later
                // code on this thread even when an assertion fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        static void AssertListsThatContainEachOtherAreWritten(IConfig config)
        {
            // x and y hold each other, so the tree is cyclic; writing must finish and the result
            // must nest at least as deep as y/x/y/x.
            ConfigList x = new ConfigList(), y = new ConfigList();
            x.AddSection("y", y);
            y.AddSection("x", x);
            Assert.NotNull(ConfigList.FindPath(RoundTrip(config, x), "y/x/y/x"));
        }

        static object Data(ConfigList list, string path)
        {
            // Splits at the last slash: the part before is walked with FindPath to a section and
            // the last part names the pair, so "section/deeper/leaf" reads leaf in section/deeper,
            // and a path without a slash (cut is -1) reads from list itself.
            int cut = path.LastIndexOf('/');
            ConfigList section = cut < 0 ? list : (ConfigList)ConfigList.FindPath(list, path.Substring(0, cut));
            return section.GetPair(path.Substring(cut + 1)).Data;
        }

        static void AssertGeneral(ConfigList list)
        {
            // Types matter in these comparisons: whole numbers come back as int, 2.5 and 3.0 as
            // double, true and FALSE as bool, and ?null as a real null.
            Assert.Equal("Jane \"J\" Doe\nA", Data(list, "name"));
            Assert.Equal(42, Data(list, "count"));
            Assert.Equal(2.5, Data(list, "ratio"));
            Assert.Equal(3.0, Data(list, "whole"));
            Assert.Equal(true, Data(list, "on"));
            Assert.Equal(false, Data(list, "off"));
            Assert.Null(Data(list, "nothing"));
            Assert.Equal(new object[] { 1, "two", 3.5, new object[] { false }, null }, (object[])Data(list, "list"));
            Assert.Equal("x", Data(list, "section/inner key"));
            Assert.Equal(7, Data(list, "section/deeper/leaf"));
            // Nine top-level pairs, since the line and block comments add no entries.
            Assert.Equal(9, list.GetList().Count);
        }

        [Fact]
        public void GeneralReadsEveryKindAndWritesItBack()
        {
            string text = "// comment\nname \"Jane ?\"J?\" Doe?n?65\"\ncount 42\nratio 2.5\nwhole 3.0\non true\noff FALSE\n"
                + "nothing ?null\nlist [ 1 \"two\" 3.5 [ false ] ?null ]\n/* block\ncomment */\n"
                + "section\n{\n\t\"inner key\" \"x\"\n\tdeeper { leaf 7 }\n}\n";
            GeneralConfig config = new GeneralConfig();
            ConfigList list = config.ReadConfiguration(text);
            AssertGeneral(list);
            AssertGeneral(RoundTrip(config, list));

            // Saving and loading go through a real file, deleted once read.
            string file = Path.GetTempFileName();
            config.SaveConfiguration(file, list);
            AssertGeneral(config.LoadConfiguration(file));
            File.Delete(file);

            AssertUnquotedRoundTrip(config, "a[0]", "]", "//b", "c/*d");
            AssertNumbersRoundTripUnderACommaCulture(config);
            AssertListsThatContainEachOtherAreWritten(config);
        }

        [Fact]
        public void GeneralDropsOrNullsValuesItCannotRead()
        {
            // A malformed number such as 1.2.3 keeps its key with null data, odd followed by ?x
            // leaves no pair odd, and reading picks up again at after; the three array items yield
            // only two nulls.
            ConfigList list = new GeneralConfig().ReadConfiguration("bad 1.2.3 odd ?x after \"v\" list [ 1.2.3 ?x nope ] end");
            Assert.Null(Data(list, "bad"));
            Assert.Null(list.GetPair("odd"));
            Assert.Equal("v", Data(list, "after"));
            Assert.Equal(new object[] { null, null }, (object[])Data(list, "list"));
        }

        static void AssertJson(ConfigList list)
        {
            Assert.Equal("a\"b\\c\nd", Data(list, "name"));
            Assert.Equal("it's", Data(list, "single"));
            Assert.Equal(5, Data(list, "count"));
            Assert.Equal(0.25, Data(list, "ratio"));
            Assert.Equal(true, Data(list, "flag"));
            Assert.Null(Data(list, "none"));
            object[] arr = (object[])Data(list, "arr");
            // The first five items are compared as a segment because the sixth is a ConfigList,
            // checked through its k entry.
            Assert.Equal(new object[] { 1, "s", 2.5, new object[] { true }, null }, new ArraySegment<object>(arr, 0, 5));
            Assert.Equal("v", ((ConfigList)arr[5]).GetString("k"));
            Assert.Equal(false, Data(list, "obj/inner"));
            Assert.Equal(-3, Data(list, "obj/deep/n"));
            Assert.Equal(8, list.GetList().Count);
        }

        [Fact]
        public void JsonReadsEveryKindAndWritesItBack()
        {
            string text = "{\n  \"name\": \"a\\\"b\\\\c\\nd\", // comment\n  'single': 'it\\'s',\n  count: 5,\n  \"ratio\": 0.25,\n"
                + "  \"flag\": true, \"none\": null,\n  \"arr\": [1, \"s\", 2.5, [true], null, {\"k\": \"v\"}],\n"
                + "  /* block */ \"obj\": {\"inner\": false, \"deep\": {\"n\": -3}}\n}";
            JSONConfig config = new JSONConfig();
            ConfigList list = config.ReadConfiguration(text);
            AssertJson(list);
            AssertJson(RoundTrip(config, list));
            // The tree written by JSONConfig(false) must read back the same as the default
            // writer's output; the unquoted round trip uses that setting too.
            AssertJson(RoundTrip(new JSONConfig(false), list));

            AssertUnquotedRoundTrip(new JSONConfig(false), "a:b", "c,d", "[e]", "//f");
            AssertNumbersRoundTripUnderACommaCulture(config);
            AssertListsThatContainEachOtherAreWritten(config);
        }

        [Fact]
        public void JsonKeepsQuotedNumbersAsTextAndNullsUnknownWords()
        {
            // A quoted "123" stays text, while unknown bare words become null both as a value and
            // as an array item.
            ConfigList list = new JSONConfig().ReadConfiguration("{\"n\": \"123\", \"w\": maybe, \"a\": [oops, 1]}");
            Assert.Equal("123", Data(list, "n"));
            Assert.Null(Data(list, "w"));
            Assert.Equal(new object[] { null, 1 }, (object[])Data(list, "a"));
        }

        static void AssertSource(ConfigList list)
        {
            // Source format escapes with ^: ^n is a newline, ^" a quote and ^^ a caret.
            Assert.Equal("value\nwith \"quote\" and ^", Data(list, "key one"));
            Assert.Equal("word", Data(list, "plain"));
            Assert.Equal("x y", Data(list, "section/inner"));
            Assert.Equal("b", Data(list, "section/sub/a"));
            Assert.Equal(3, list.GetList().Count);
        }

        [Fact]
        public void SourceReadsPairsAndSectionsAndWritesThemBack()
        {
            // The trailing key dangling has no value and adds no pair, leaving three top-level
            // entries.
            string text = "// comment\n\"key one\" \"value^nwith ^\"quote^\" and ^^\"\nplain word /* block */\n"
                + "section\n{\n\tinner \"x y\"\n\tsub { a b }\n}\ndangling";
            SourceConfig config = new SourceConfig();
            ConfigList list = config.ReadConfiguration(text);
            AssertSource(list);
            // Data read from a bare word is marked as unquoted.
            Assert.False(list.GetPair("plain").DataQuoted);
            AssertSource(RoundTrip(config, list));

            // The url contains //, a comment marker in this format, and is expected back whole.
            AssertUnquotedRoundTrip(config, "http://example.org/a", "/*b", "c");
            AssertListsThatContainEachOtherAreWritten(config);
        }

        static void AssertIni(ConfigList list)
        {
            // INI data is always text. Lines starting with ; or # after spaces are comments. Only
            // the first = splits a line, so b is y=z, and around = the key keeps its trailing
            // space while the value keeps its leading one.
            Assert.Equal("1", Data(list, "top"));
            Assert.Equal("x", Data(list, "first/a"));
            Assert.Equal("y=z", Data(list, "first/b"));
            Assert.Equal(" spaced", Data(list, "second/c "));
            Assert.Equal(3, list.GetList().Count);
        }

        [Fact]
        public void IniReadsKeysSectionsAndCommentsAndWritesThemBack()
        {
            string text = "; comment\r\ntop=1\r\n[first]\r\na=x\r\n  # another\r\nb=y=z\r\nno equals\r\n[second]\r\nc = spaced\r\n";
            IniConfig config = new IniConfig();
            ConfigList list = config.ReadConfiguration(text);
            AssertIni(list);
            AssertIni(RoundTrip(config, list));

            string file = Path.GetTempFileName();
            config.SaveConfiguration(file, list);
            AssertIni(config.LoadConfiguration(file));
            File.Delete(file);
        }

        static void AssertBuilder(ConfigList list)
        {
            // Builder statements are key = value; with backslash escapes, an f suffix for floats
            // and a bare key giving null.
            Assert.Equal("a \"b\"\n", Data(list, "name"));
            Assert.Equal(3, Data(list, "count"));
            Assert.Equal(2.5, Data(list, "ratio"));
            Assert.Equal(true, Data(list, "flag"));
            Assert.Null(Data(list, "bare"));
            Assert.Equal(false, Data(list, "section/inner"));
            Assert.Equal(1, Data(list, "section/deep/n"));
            Assert.Equal(4, Data(list, "after"));
        }

        [Fact]
        public void BuilderReadsStatementsAndNestedListsAndWritesThemBack()
        {
            string text = "// comment\nname = \"a \\\"b\\\"\\n\";\ncount = 3;\nratio = 2.5f;\nflag = true;\nbare;\n"
                + "section\n{\n\tinner = false;\n\t/* note */\n\tdeep { n = 1; }\n}\nafter = 4;\n";
            BuilderConfig config = new BuilderConfig();
            ConfigList list = config.ReadConfiguration(text);
            AssertBuilder(list);
            // Seven entries: name, count, ratio, flag, bare, section and after.
            Assert.Equal(7, list.GetList().Count);
            AssertBuilder(RoundTrip(config, list));
            AssertListsThatContainEachOtherAreWritten(config);
        }

        [Fact]
        public void BuilderNamesAnonymousListsAndDropsMalformedStatements()
        {
            // A section without a name is keyed Undefined, a statement with two values is dropped,
            // the bare word value gives 0, and badf, which carries the float suffix, gives decimal
            // -1.
            ConfigList list = new BuilderConfig().ReadConfiguration("{ a = 1; } x = 1 2; y = word; z = badf;");
            Assert.Equal(1, list.GetSection("Undefined").GetPair("a").Data);
            Assert.Null(list.GetPair("x"));
            Assert.Equal(0, Data(list, "y"));
            Assert.Equal(-1m, Data(list, "z"));
        }
    }
}

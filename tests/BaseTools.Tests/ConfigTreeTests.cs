/*
 * Exercises ConfigList, a list of keyed pairs whose data may be a string, a number or a nested
 * ConfigList. Most tests start from the same three-level tree built by Sample. They check lookups
 * by exact or case-ignoring key, path walks, string merging, deep cloning, the typed accessors of
 * ConfigPair, and the validator classes the Find methods take. They also check conversion to and
 * from nested string dictionaries through GenericConverter. Several assertions compare key order,
 * so appended pairs go last and replaced ones keep their place.
 */
using System.Collections.Generic;
using System.Linq;
using BaseTools.Configuration;
using BaseTools.Helpers;
using BaseTools.Searching;
using Xunit;

namespace BaseTools.Tests
{
    public class ConfigTreeTests
    {
        /// <summary>
        /// Builds root with pairs in the order Title, inner (a section), count; inner holds the
        /// section deep and then Name, and deep holds the single string leaf. Later index
        /// assertions rely on these positions, e.g. count at index 2.
        /// </summary>
        static ConfigList Sample()
        {
            ConfigList deep = new ConfigList();
            deep.AddString("leaf", "green");
            ConfigList inner = new ConfigList();
            inner.AddSection("deep", deep);
            inner.AddString("Name", "inner");
            ConfigList root = new ConfigList();
            root.AddString("Title", "root");
            root.AddSection("inner", inner);
            root.AddPair("count", 3);
            return root;
        }

        [Fact]
        public void ListsAddGetSetAndRemoveByKey()
        {
            ConfigList list = Sample();
            Assert.Equal("root", list.GetString("Title"));
            // Key lookup is case-sensitive by default, and the false argument makes it ignore
            // case. GetString on a key whose data is a section gives null, not text.
            Assert.Null(list.GetString("title"));
            Assert.Equal("root", list.GetString("title", false));
            Assert.Null(list.GetString("inner"));
            Assert.Equal("inner", list.GetSection("INNER", false).GetString("Name"));

            Assert.True(list.SetString("Title", "changed"));
            // No pair is keyed exactly "title", so this appends a second pair instead of
            // replacing; the case-ignoring GetStrings then returns both values in list order.
            list.SetString("title", "added");
            Assert.Equal(new[] { "changed", "added" }, list.GetStrings(new StringValidator("title", false)));
            list.SetPair("count", new ConfigPair("count", 4));
            Assert.Equal(4, list.GetPair("count").DataAsInteger);
            // Indices 0 and 3: Title is first, and the appended title follows inner and count.
            Assert.Equal(new List<int> { 0, 3 }, list.FindPairsIndex("TITLE", false));

            // A value written through "TITLE" reads back through "title", and setting an absent
            // key through the indexer adds it.
            list["TITLE"] = "indexed";
            Assert.Equal("indexed", list["title"]);
            list["fresh"] = "new";
            Assert.Equal("new", list.GetString("fresh"));

            // With false, RemoveKey drops every pair whose key matches ignoring case; without it
            // "Count" does not match "count", so that pair stays and the order ends as inner,
            // count, fresh.
            list.RemoveKey("title", false);
            Assert.False(list.HasString(new StringValidator("title", false)));
            list.RemoveKey("Count");
            Assert.NotNull(list.GetPair("count"));
            Assert.Equal(new[] { "inner", "count", "fresh" }, list.Select(p => p.Key));
        }

        [Fact]
        public void FindPathWalksSectionsToAStringOrNull()
        {
            ConfigList list = Sample();
            // FindPath walks sections along the slashes: "/" gives the root itself, a path ending
            // at a section gives that ConfigList, one ending at a string gives the text, and a
            // missing step anywhere gives null.
            Assert.Same(list, ConfigList.FindPath(list, "/"));
            Assert.Same(list.GetSection("inner").GetSection("deep"), ConfigList.FindPath(list, "inner/deep"));
            Assert.Equal("green", ConfigList.FindPath(list, "inner/deep/leaf"));
            Assert.Null(ConfigList.FindPath(list, "inner/deep/none"));
            Assert.Null(ConfigList.FindPath(list, "missing/deep/leaf"));
        }

        [Fact]
        public void MergeStringsOverwritesAndAppends()
        {
            ConfigList list = Sample();
            // list now holds both a section and a string named inner, so the merge must tell them
            // apart.
            list.AddString("inner", "text");
            ConfigList other = new ConfigList();
            other.AddString("TITLE", "merged");
            other.AddString("extra", "more");
            other.AddString("Inner", "string");
            other.AddSection("skipped");
            // Only string pairs of other are merged: TITLE overwrites Title ignoring case, Inner
            // overwrites the string inner but not the section of the same name, extra is appended,
            // and the section skipped is ignored.
            list.MergeStrings(other);
            Assert.Equal("merged", list.GetString("Title"));
            Assert.Equal("more", list.GetString("extra"));
            Assert.Equal("string", list.GetString("inner"));
            Assert.Equal("inner", list.GetSection("inner").GetString("Name"));
            Assert.Equal(new[] { "Title", "inner", "count", "inner", "extra" }, list.Select(p => p.Key));
        }

        [Fact]
        public void CloneCopiesNestedSections()
        {
            ConfigList list = Sample();
            // Clone copies nested sections as well, so edits to the copy's inner, its deep section
            // and its top string leave the original unchanged.
            ConfigList copy = (ConfigList)list.Clone();
            copy.GetSection("inner").SetString("Name", "copy");
            ((ConfigList)ConfigList.FindPath(copy, "inner/deep")).AddString("more", "x");
            copy["Title"] = "other";
            Assert.Equal("inner", list.GetSection("inner").GetString("Name"));
            Assert.Single(list.GetSection("inner").GetSection("deep").GetList());
            Assert.Equal("root", list["Title"]);
            Assert.Equal("copy", copy.GetSection("inner").GetString("Name"));
        }

        [Fact]
        public void TypedAccessorsFallBackForOtherData()
        {
            // Each typed accessor gives a fallback when the data is of another kind: -1 for
            // integer and decimal, false for boolean, null for string and list. A short still
            // reads as an integer, and both float and decimal data read through DataAsDecimal.
            ConfigPair number = new ConfigPair("n", (short)5);
            ConfigPair text = new ConfigPair("t", "5");
            Assert.Equal(5, number.DataAsInteger);
            Assert.Equal(-1, text.DataAsInteger);
            Assert.Equal(2.5, new ConfigPair("d", 2.5f).DataAsDecimal);
            Assert.Equal(1.25, new ConfigPair("d", 1.25m).DataAsDecimal);
            Assert.Equal(-1, text.DataAsDecimal);
            Assert.False(text.DataAsBoolean);
            Assert.Null(number.DataAsString);
            Assert.Null(text.DataAsList);
        }

        [Fact]
        public void ValidatorsMatchKeysAndPairs()
        {
            // The order is now Title, inner, count, title, other, giving the section indices 1 and
            // 3 asserted at the end.
            ConfigList list = Sample();
            list.AddSection("title");
            list.AddString("other", "x");
            // StringValidator matches keys only, whatever the data, case-sensitive unless false is
            // passed; PairValidator with default case finds nothing for "TITLE".
            Assert.Single(list.FindPairs(new StringValidator("title")));
            Assert.Equal(2, list.FindPairs(new StringValidator("title", false)).Count);
            Assert.Equal(2, list.FindPairs(new PairValidator("TITLE", false)).Count);
            Assert.Empty(list.FindPairs(new PairValidator("TITLE")));
            // The third and fourth flags pick out, of the two title pairs, the one holding a
            // section and the one holding a string.
            Assert.True(list.FindPair(new PairValidator("title", false, false, true)).DataIsString);
            Assert.True(list.FindPair(new PairValidator("title", false, true, false)).DataIsList);
            Assert.Single(list.FindPairs(new PairValidator("count", true, false, false)));
            // PairStringValidator selects string-valued pairs and PairListValidator section-valued
            // ones, both in list order.
            Assert.Equal(new[] { "Title", "other" }, list.FindPairsV(new PairStringValidator()).Select(p => p.Key));
            Assert.Equal(new[] { "inner", "title" }, list.FindPairs(new PairListValidator()).Select(p => p.Key));
            Assert.Equal(new List<int> { 1, 3 }, list.FindPairsIndex(new PairListValidator()));
        }

        [Fact]
        public void ConvertsTreesToAndFromDictionaries()
        {
            // Two sections of string pairs become a tree of sections; the top-level string added
            // afterwards is not part of what ReadApplication returns, so the result equals app
            // again.
            Dictionary<string, Dictionary<string, string>> app = new Dictionary<string, Dictionary<string, string>>
            {
                { "one", new Dictionary<string, string> { { "a", "1" }, { "b", "2" } } },
                { "two", new Dictionary<string, string> { { "c", "3" } } }
            };
            ConfigList list = GenericConverter.WriteApplication(app);
            Assert.Equal("2", ConfigList.FindPath(list, "one/b"));
            list.AddString("top", "ignored");
            Assert.Equal(app, GenericConverter.ReadApplication(list));

            // ReadSection keeps the first value of a duplicate key, skips null data and turns
            // other data into text, so 7 becomes "7".
            ConfigList section = new ConfigList();
            section.AddString("k", "first");
            section.AddString("k", "second");
            section.AddPair("empty", null);
            section.AddPair("n", 7);
            Assert.Equal(new Dictionary<string, string> { { "k", "first" }, { "n", "7" } }, GenericConverter.ReadSection(section));
        }
    }
}

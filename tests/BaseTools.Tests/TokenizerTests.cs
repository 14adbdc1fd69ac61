/*
 * Tests StringParser, which splits a character stream into StringBlock tokens using a ParseInfo
 * table. Tokens drains a parser block by block and drops empty blocks. The token lists are
 * compared, data and quoted flag together, for tables from GeneralConfig, SourceConfig and
 * JSONConfig and for small hand-built tables. Cases cover escapes, comments, quotes left open,
 * special sequences, line counting and the partial-match state kept by ParseSequence.
 */
using System.Collections.Generic;
using System.IO;
using BaseTools.Configuration.Parsers;
using BaseTools.Strings;
using Xunit;

namespace BaseTools.Tests
{
    public class TokenizerTests
    {
        internal static List<StringBlock> Tokens(ParseInfo info, ICharStream stream)
        {
            List<StringBlock> blocks = new List<StringBlock>();
            StringParser parser = new StringParser(info, stream);
            // Empty blocks are skipped so the expected lists hold only real tokens; an empty
            // quoted string is still expected, so IsEmpty is false for it.
            while (parser.Available())
            {
                StringBlock block = parser.ReadBlock();
                if (!block.IsEmpty) { blocks.Add(block); }
            }
            return blocks;
        }

        static List<StringBlock> Tokens(ParseInfo info, string text)
        {
            return Tokens(info, new StringCharStream(text));
        }

        static StringBlock B(string data, bool quoted)
        {
            return new StringBlock(data, quoted);
        }

        [Fact]
        public void TokenizesGeneralTableFromStringAndReader()
        {
            // In the General table ?n, ?", ?65 and ?66 give newline, quote, A and B; both comments
            // vanish, and { [ ] } each come out as single unquoted tokens.
            string text = "key \"a?nb?\"c?65?66x\" // note\r\n/* block\n comment */ {word[ \"\" ]}";
            StringBlock[] expected =
            {
                B("key", false), B("a\nb\"cABx", true), B("{", false), B("word", false),
                B("[", false), B("", true), B("]", false), B("}", false)
            };
            Assert.Equal(expected, Tokens(GeneralConfig.AdvancedParseInfo(), text));
            // A TextCharStream over a reader must give the same tokens as a StringCharStream over
            // the text.
            Assert.Equal(expected, Tokens(GeneralConfig.AdvancedParseInfo(), new TextCharStream(new StringReader(text))));
        }

        [Fact]
        public void GetLineCountsNewlinesBeforePosition()
        {
            StringCharStream stream = new StringCharStream("a\nb\nc");
            Assert.Equal(1, StringCharStream.GetLine(stream));
            for (int i = 0; i < 4; i++) { stream.Next(); }
            Assert.Equal(3, StringCharStream.GetLine((ICharStream)stream));
            Assert.Equal(0, StringCharStream.GetLine(new TextCharStream(new StringReader("a\nb"))));
        }

        [Fact]
        public void SequenceRestartsOnMismatchAndReportsOnlyFullMatch()
        {
            // Each call checks one character; a mismatch restarts, so the second 'a' begins the
            // match again, 'b' completes "ab" and returns true, and a further 'b' starts nothing.
            ParseSequence seq = new ParseSequence("ab", ParseType.Special);
            Assert.False(seq.TestSequence('a'));
            Assert.False(seq.TestSequence('a'));
            Assert.True(seq.TestSequence('b'));
            Assert.False(seq.TestSequence('b'));

            ParseSequence[] seqs = { new ParseSequence("xy", ParseType.None), new ParseSequence("y", ParseType.Special) };
            // FindSequence gives -1 for 'x' because it only begins "xy"; the static TestSequence
            // returns the sequence that completes on 'y', here "xy", listed before "y", and null
            // when none completes.
            Assert.Equal(-1, ParseSequence.FindSequence(seqs, 'x'));
            Assert.Same(seqs[0], ParseSequence.TestSequence(seqs, 'y'));
            Assert.Null(ParseSequence.TestSequence(seqs, 'q'));
        }

        [Fact]
        public void EscapesApplyOnlyInsideQuotes()
        {
            // Unknown escapes give the character itself; without numeral escapes digits are plain.
            Assert.Equal(new[] { B("a?n", false), B("x\n", true) }, Tokens(GeneralConfig.AdvancedParseInfo(), "a?n \"?x?n\""));
            Assert.Equal(new[] { B("65\n", true) }, Tokens(SourceConfig.AdvancedParseInfo(), "\"^65^n\""));
            // JSON takes ' as a quote and escapes with a backslash.
            Assert.Equal(new[] { B("it's", true) }, Tokens(JSONConfig.AdvancedParseInfo(), "'it\\'s'"));
        }

        [Fact]
        public void QuotesCloseOnOpenerOrCloseQuoteAndMayStayOpen()
        {
            ParseInfo info = new ParseInfo(new ParseSequence[0], new[]
            {
                new ParseChar('<', ParseType.OpenQuote),
                new ParseChar('>', ParseType.CloseQuote),
                new ParseChar(' ', ParseType.Whitespace)
            }, new EscapeSequence[0]);
            // < opens and > closes: "a b" keeps its space, a second < closes the open quote so c
            // stands alone, the following > outside quotes is a plain token, and the unclosed
            // <open still yields a quoted token.
            Assert.Equal(new[] { B("a b", true), B("c", true), B(">", false), B("open", true) }, Tokens(info, "<a b> <c<> <open"));
        }

        [Fact]
        public void CommentsEndTokensAndAnUnclosedCommentEndsInput()
        {
            ParseInfo info = GeneralConfig.AdvancedParseInfo();
            // Comments split ab from cd, and a line comment ends at the newline; an unclosed block
            // comment swallows the rest of the input, quoted text included.
            Assert.Equal(new[] { B("ab", false), B("cd", false), B("e", false) }, Tokens(info, "ab/* x */cd// y\ne"));
            Assert.Equal(new[] { B("a", false) }, Tokens(info, "a /* never closed \"b\""));
            // A half match at the end of one token does not carry into the next.
            Assert.Equal(new[] { B("a/", false), B("/b", false) }, Tokens(info, "a/ /b"));
        }

        [Fact]
        public void SpecialSequencesAndNewlinesBecomeTokens()
        {
            ParseInfo info = new ParseInfo(new[]
            {
                new ParseSequence("->", ParseType.Special),
                new ParseSequence("#", ParseType.LineComment),
                new ParseSequence("~~", ParseType.None)
            }, new[]
            {
                new ParseChar('\n', ParseType.Newline | ParseType.Special),
                new ParseChar(' ', ParseType.Whitespace)
            }, new EscapeSequence[0]);
            // A line comment after text queues the newline; a typeless sequence drops its last character.
            Assert.Equal(new[] { B("a", false), B("->", false), B("b", false), B("\n", false), B("c~d", false) },
                Tokens(info, "a->b# note\nc~~d"));
            // A line comment with no text before it yields only the newline token.
            Assert.Equal(new[] { B("\n", false), B("x", false) }, Tokens(info, "# only\nx"));
        }
    }
}

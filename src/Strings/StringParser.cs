/*
 * Splits a character stream into StringBlock tokens under the rules in a ParseInfo. The
 * constructor sorts each ParseChar into per-role lists by its flag bits, so one character may land
 * in several lists, and keeps the CloseComment sequences apart for skipping comments. ReadBlock
 * skips whitespace, collects text, handles quotes and the escapes inside them, cuts blocks at
 * whitespace or special characters, and drops comments. When one read finds two tokens, the second
 * waits in blockBuffer and is returned by the next ReadBlock before any more input is read.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BaseTools.Strings
{
    public class StringParser
    {
        private ParseInfo adv;

        private List<char> ws;
        private List<char> esc;
        private List<char> oq;
        private List<char> cq;
        private List<char> tq;
        private List<char> sp;
        private List<char> nl;

        private ParseSequence[] closer;
        private ICharStream stream;
        /// <summary>
        /// Blocks already split off but not yet returned. ReadBlock drains this queue first, which
        /// is why Available also counts it.
        /// </summary>
        private Queue<StringBlock> blockBuffer;

        public StringParser(ParseInfo advi, ICharStream stream)
        {
            blockBuffer = new Queue<StringBlock>();
            this.stream = stream;
            this.adv = advi;
            ws = new List<char>();
            esc = new List<char>();
            oq = new List<char>();
            cq = new List<char>();
            tq = new List<char>();
            sp = new List<char>();
            nl = new List<char>();

            foreach (ParseChar item in adv.ParseChars)
            {
                if ((item.Type & ParseType.Whitespace) == ParseType.Whitespace) { ws.Add(item.Sequence); }
                if ((item.Type & ParseType.BeginEscape) == ParseType.BeginEscape) { esc.Add(item.Sequence); }
                if ((item.Type & ParseType.OpenQuote) == ParseType.OpenQuote) { oq.Add(item.Sequence); }
                if ((item.Type & ParseType.CloseQuote) == ParseType.CloseQuote) { cq.Add(item.Sequence); }
                if ((item.Type & ParseType.ToggleQuote) == ParseType.ToggleQuote) { tq.Add(item.Sequence); }
                if ((item.Type & ParseType.Special) == ParseType.Special) { sp.Add(item.Sequence); }
                if ((item.Type & ParseType.Newline) == ParseType.Newline) { nl.Add(item.Sequence); }
            }

            List<ParseSequence> tcloser = new List<ParseSequence>();

            foreach (ParseSequence item in adv.Parses)
            {
                if ((item.Type & ParseType.CloseComment) == ParseType.CloseComment) { tcloser.Add(item); }
            }

            closer = tcloser.ToArray();
        }

        public bool Available()
        {
            return stream.Available() || blockBuffer.Count > 0;
        }

        /// <summary>
        /// Consumes whitespace and steps back over the first other character so it is read again
        /// next. This relies on the stream's one-step Unread.
        /// </summary>
        public void SkipWhitespace()
        {
            while (stream.Available())
            {
                char npChar = stream.Next();
                if (!ws.Contains(npChar))
                {
                    stream.Unread();
                    return;
                }
            }
        }

        /// <summary>
        /// Rewinds every closer so that partial matches left over from an earlier comment do not
        /// count. It then discards input until one closer completes, and at end of input it simply
        /// stops.
        /// </summary>
        private void SkipComment()
        {
            for (int i = 0; i < closer.Length; i++)
            {
                closer[i].CharStream.Restart();
            }

            while (stream.Available())
            {
                char c = stream.Next();
                int find = ParseSequence.FindSequence(closer, c);
                if (find != -1)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Discards input through the next newline character and returns that character's index in
        /// the special list. It returns -1 when the newline is not special or input ends first, and
        /// ReadBlock uses the index to emit the newline as its own block.
        /// </summary>
        public int SkipLine()
        {
            while (stream.Available())
            {
                char c = stream.Next();
                if (nl.Contains(c))
                {
                    return sp.IndexOf(c);
                }
            }
            return -1;
        }

        public StringBlock ReadBlock()
        {
            if (blockBuffer.Count > 0)
            {
                return blockBuffer.Dequeue();
            }
            adv.Reset();
            SkipWhitespace();
            StringBuilder curSB = new StringBuilder();

            // quoteChar holds the character that opened the quote so the same character can close
            // it. hasContent decides whether a special character is split off from pending text or
            // returned alone.
            bool quoted = false;
            bool isEscape = false;
            bool hasContent = false;
            char quoteChar = '\0';

            while (stream.Available())
            {
                char c = stream.Next();

                if (isEscape)
                {
                    // A numeric escape takes the first digit and up to two more as a decimal
                    // character code. For example, after the escape character, 65x reads 6 and 5,
                    // steps back over x and appends the character with code 65.
                    if (adv.AllowNumeralEscape && "0123456789".IndexOf(c) != -1)
                    {
                        int num = "0123456789".IndexOf(c);
                        for (int j = 0; j < 2 && stream.Available(); j++)
                        {
                            int opt = "0123456789".IndexOf(stream.Next());
                            if (opt != -1)
                            {
                                num *= 10;
                                num += opt;
                            }
                            else
                            {
                                stream.Unread();
                                break;
                            }
                        }
                        curSB.Append(Convert.ToChar(num, System.Globalization.CultureInfo.InvariantCulture));
                        isEscape = false;
                        hasContent = true;
                        continue;
                    }

                    // Other escapes map through adv.Escapes, and an unknown one keeps the
                    // character itself, so an escaped quote is added literally.
                    int index = EscapeSequence.FindBySequence(adv.Escapes, c);
                    if (index == -1)
                    {
                        curSB.Append(c);
                    }
                    else
                    {
                        curSB.Append(adv.Escapes[index].Output);
                    }
                    isEscape = false;
                    hasContent = true;
                    continue;
                }

                // Escape characters are active only inside quotes; outside them they are ordinary
                // text.
                if (quoted && esc.Contains(c))
                {
                    isEscape = true;
                    hasContent = true;
                    continue;
                }
                // A quote ends on its own opening character or on any close-quote character, and
                // the block returns at once. So "ab"cd yields ab and then cd as separate blocks.
                if (quoted && (quoteChar == c || cq.Contains(c)))
                {
                    return new StringBlock(curSB.ToString(), true);
                }
                if (!quoted && (tq.Contains(c) || oq.Contains(c)))
                {
                    quoteChar = c;
                    quoted = true;
                    hasContent = true;
                    continue;
                }
                if (!quoted && ws.Contains(c))
                {
                    return new StringBlock(curSB.ToString(), false);
                }
                // With content pending, the special character is pushed back and returned alone by
                // the next call; otherwise it is the whole block. With ',' as special, a,b gives
                // a, then ',', then b.
                if (!quoted && sp.Contains(c))
                {
                    if (hasContent) { stream.Unread(); } else { curSB.Append(c); }
                    return new StringBlock(curSB.ToString(), false);
                }
                if (!quoted)
                {
                    // Each unquoted character is fed to the sequence matchers until one completes.
                    // The earlier characters of that sequence were already appended; the
                    // completing one is not.
                    ParseSequence testSeq = ParseSequence.TestSequence(adv.Parses, c);
                    if (testSeq != null)
                    {
                        if ((testSeq.Type & ParseType.OpenComment) == ParseType.OpenComment)
                        {
                            SkipComment();
                            SkipWhitespace();
                            hasContent = false;
                            if (curSB.Length >= testSeq.Sequence.Length)
                            {
                                return new StringBlock(curSB.Remove(curSB.Length - testSeq.Sequence.Length + 1,
                                    testSeq.Sequence.Length - 1).ToString(), false);
                            }
                            curSB = new StringBuilder();
                            adv.Reset();
                            continue;
                        }
                        if ((testSeq.Type & ParseType.LineComment) == ParseType.LineComment)
                        {
                            int nlIndex = SkipLine();
                            SkipWhitespace();
                            hasContent = false;
                            if (curSB.Length >= testSeq.Sequence.Length)
                            {
                                // When the newline that ended a line comment is a special
                                // character, it is queued behind the text, or returned directly
                                // below if no text came first.
                                if (nlIndex != -1) { blockBuffer.Enqueue(new StringBlock(sp[nlIndex].ToString(), false)); }
                                return new StringBlock(curSB.Remove(curSB.Length - testSeq.Sequence.Length + 1,
                                    testSeq.Sequence.Length - 1).ToString(), false);
                            }
                            if (nlIndex != -1)
                            {
                                return new StringBlock(sp[nlIndex].ToString(), false);
                            }
                            adv.Reset();
                            curSB = new StringBuilder();
                            continue;
                        }
                        // A special sequence is queued as its own block, and the text before it,
                        // minus the prefix already appended, is returned now.
                        if ((testSeq.Type & ParseType.Special) == ParseType.Special)
                        {
                            blockBuffer.Enqueue(new StringBlock(testSeq.Sequence, false));
                            return new StringBlock(curSB.Remove(curSB.Length - testSeq.Sequence.Length + 1,
                                testSeq.Sequence.Length - 1).ToString(), false);
                        }
                        // Any other completed sequence only skips its final character; its earlier
                        // characters stay in the block.
                        hasContent = true;
                        continue;
                    }
                }
                curSB.Append(c);
                hasContent = true;
            }
            // At end of input the collected text is returned with the quoted flag as it stands, so
            // an unclosed quote still yields a quoted block.
            return new StringBlock(curSB.ToString(), quoted);
        }
    }
}

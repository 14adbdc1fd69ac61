/*
 * Matches a multi-character sequence one input character at a time. Its progress is kept in a
 * StringCharStream over the sequence text, so a caller feeds characters as they arrive and learns
 * when the whole sequence has just completed.
 */
using System;

namespace BaseTools.Strings
{
    public class ParseSequence
    {
        public ParseType Type;
        public string Sequence;
        public StringCharStream CharStream;

        public ParseSequence(string sequence, ParseType type)
        {
            Type = type;
            Sequence = sequence;
            CharStream = new StringCharStream(sequence);
        }

        public bool TestSequence(char c)
        {
            if (CharStream.Next() == c)
            {
                if (!CharStream.Available())
                {
                    CharStream.Restart();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                CharStream.Restart();
                if (CharStream.Next() != c)
                {
                    CharStream.Restart();
                }
                return false;
            }
        }

        /// <summary>
        /// Stops at the first sequence that completes, so sequences later in the array are not fed
        /// c on that call and keep their earlier progress.
        /// </summary>
        public static int FindSequence(ParseSequence[] seqs, char c)
        {
            for (int i = 0; i < seqs.Length; i++)
            {
                if (seqs[i].TestSequence(c))
                {
                    return i;
                }
            }
            return -1;
        }

        public static ParseSequence TestSequence(ParseSequence[] seqs, char c)
        {
            int test = FindSequence(seqs, c);
            if (test == -1)
            {
                return null;
            }
            else
            {
                return seqs[test];
            }
        }
    }
}

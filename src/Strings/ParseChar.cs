/*
 * Pairs a single character with its ParseType flags and finds the first entry in an array that
 * equals a given character. The static FindSequence returns that index, or -1 when nothing
 * matches, and the static TestSequence returns the entry itself or null.
 */
using System;

namespace BaseTools.Strings
{
    public class ParseChar
    {
        public ParseType Type;
        public char Sequence;

        public ParseChar(char sequence, ParseType type)
        {
            Type = type;
            Sequence = sequence;
        }

        public bool TestSequence(char c)
        {
            return (Sequence == c);
        }

        public static int FindSequence(ParseChar[] seqs, char c)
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

        public static ParseChar TestSequence(ParseChar[] seqs, char c)
        {
            int pos = FindSequence(seqs, c);
            if (pos == -1)
            {
                return null;
            }
            else
            {
                return seqs[pos];
            }
        }
    }
}

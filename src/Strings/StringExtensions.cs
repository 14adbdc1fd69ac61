using System;
using System.Text;
using System.Text.RegularExpressions;
using Encoding = System.Text.Encoding;

namespace BaseTools.Strings
{
    /// <summary>
    /// Escape sequence and its respective output
    /// </summary>
    public struct EscapeSequence : IEquatable<EscapeSequence>
    {
        public char Sequence, Output;

        public EscapeSequence(char Sequence, char Output)
        {
            this.Sequence = Sequence;
            this.Output   = Output;
        }

        /// <summary>
        /// Finds the index of an escape sequence by its sequence character
        /// </summary>
        /// <param name="list">The list to search</param>
        /// <param name="sequence">The sequence to search for</param>
        /// <returns>The index of the escape sequence</returns>
        public static int FindBySequence(EscapeSequence[] list, char sequence)
        {
            // Returns the first match, so with duplicate sequence characters earlier entries win.
            // Returns -1 when nothing matches.
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].Sequence == sequence) return i;
            }

            return -1;
        }

        /// <summary>
        /// Finds the index of the escape sequence by its output character
        /// </summary>
        /// <param name="list">The list to search</param>
        /// <param name="output">The output to search for</param>
        /// <returns>The index of the escape sequence</returns>
        public static int FindByOutput(EscapeSequence[] list, char output)
        {
            // As with FindBySequence, the first matching output wins.
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].Output == output) return i;
            }

            return -1;
        }

        public override bool Equals(object obj)
        {
            return obj is EscapeSequence && Equals((EscapeSequence) obj);
        }

        public bool Equals(EscapeSequence other)
        {
            return Sequence == other.Sequence && Output == other.Output;
        }

        public override int GetHashCode()
        {
            // XOR makes swapped pairs collide, for example ('n','\n') and ('\n','n').
            return Sequence.GetHashCode() ^ Output.GetHashCode();
        }

        public static bool operator ==(EscapeSequence lhs, EscapeSequence rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(EscapeSequence lhs, EscapeSequence rhs)
        {
            return !lhs.Equals(rhs);
        }
    }

    public struct StringBlock : IEquatable<StringBlock>
    {
        public string Data;
        public bool Quoted;

        public bool IsEmpty
        {
            // A quoted empty block ("") is not empty, so an explicit empty argument is kept apart
            // from missing input. Data must not be null, which also holds for GetHashCode.
            get { return Data.Length == 0 && !Quoted; }
        }

        public bool Match(string str)
        {
            // Ignores case using the current culture, unlike Equals, which is case-sensitive and
            // also compares Quoted.
            return string.Compare(Data, str, true) == 0;
        }

        public static implicit operator string(StringBlock sb)
        {
            // The conversion drops Quoted, so a quoted and an unquoted block with the same text
            // give the same string.
            return sb.Data;
        }

        public StringBlock(string Data, bool Quoted)
        {
            this.Data   = Data;
            this.Quoted = Quoted;
        }

        public override bool Equals(object obj)
        {
            return obj is StringBlock && Equals((StringBlock) obj);
        }

        public bool Equals(StringBlock other)
        {
            return Data == other.Data && Quoted == other.Quoted;
        }

        public override int GetHashCode()
        {
            return Data.GetHashCode() ^ Quoted.GetHashCode();
        }

        public static bool operator ==(StringBlock lhs, StringBlock rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(StringBlock lhs, StringBlock rhs)
        {
            return !lhs.Equals(rhs);
        }
    }
}

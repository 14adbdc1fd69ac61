using System.IO;

namespace BaseTools.Strings
{
    /// <summary>
    /// An ICharStream over a TextReader. It reads one character ahead so that Available can answer
    /// without blocking on the end of input.
    /// </summary>
    public class TextCharStream : ICharStream
    {
        private bool useBuffer;
        private char bufferChar;
        private char prevChar;
        private TextReader inputReader;
        /// <summary>
        /// at_eof means the reader was empty at construction. at_eof2 means no character is left to
        /// return.
        /// </summary>
        private bool at_eof;
        private bool at_eof2;

        public TextCharStream(TextReader sr)
        {
            inputReader = sr;
            int res = sr.Read();
            if (res == -1)
            {
                at_eof = true;
                at_eof2 = true;
            }
            else
            {
                prevChar = (char)res;
            }
        }

        public bool Available()
        {
            return (useBuffer || !at_eof2);
        }

        public char Next()
        {
            if (useBuffer)
            {
                useBuffer = false;
                return bufferChar;
            }
            if (at_eof2)
            {
                return '\0';
            }
            bufferChar = prevChar;
            if (!at_eof)
            {
                int res = inputReader.Read();
                if (res == -1)
                {
                    at_eof2 = true;
                }
                else
                {
                    prevChar = (char)res;
                }
            }
            else
            {
                at_eof2 = true;
            }
            return bufferChar;
        }

        /// <summary>
        /// Only one character can be pushed back. Calling this twice in a row still replays just
        /// the last character returned.
        /// </summary>
        public void Unread()
        {
            useBuffer = true;
        }
    }
}

/*
 * Wraps a TextReader as a character stream with one character of look-ahead and one of pushback.
 * The constructor reads the first character into nextChar so Available can tell whether input
 * remains. Each Next returns that look-ahead, remembers it in bufferChar for Unread, and reads the
 * following character.
 */
using System.IO;

namespace BaseTools.Strings
{
    public class TextCharStream : ICharStream
    {
        private bool useBuffer;
        private char bufferChar;
        private char nextChar;
        private TextReader inputReader;
        /// <summary>
        /// emptyInput means the reader was empty at construction. atEnd means no character is left
        /// to return.
        /// </summary>
        private bool emptyInput;
        private bool atEnd;

        public TextCharStream(TextReader sr)
        {
            inputReader = sr;
            int res = sr.Read();
            if (res == -1)
            {
                emptyInput = true;
                atEnd = true;
            }
            else
            {
                nextChar = (char)res;
            }
        }

        public bool Available()
        {
            return (useBuffer || !atEnd);
        }

        public char Next()
        {
            if (useBuffer)
            {
                useBuffer = false;
                return bufferChar;
            }
            if (atEnd)
            {
                return '\0';
            }
            bufferChar = nextChar;
            if (!emptyInput)
            {
                int res = inputReader.Read();
                if (res == -1)
                {
                    atEnd = true;
                }
                else
                {
                    nextChar = (char)res;
                }
            }
            else
            {
                atEnd = true;
            }
            return bufferChar;
        }

        /// <summary>
        /// Replays only the last returned character. Repeated calls before the next Next still
        /// replay it once, and a call before any Next replays '\0'.
        /// </summary>
        public void Unread()
        {
            useBuffer = true;
        }
    }
}

/*
 * Reads a string one character at a time with a position that can be stepped back, reset to zero
 * or queried, and returns '\0' once the string is used up.
 */
namespace BaseTools.Strings
{
    public class StringCharStream : ICharStream
    {
        private string strData;
        private int pos;

        public StringCharStream(string s)
        {
            strData = s;
            pos = 0;
        }

        public bool Available()
        {
            return pos < strData.Length;
        }

        public char Next()
        {
            if (Available())
            {
                return strData[pos++];
            }
            else
            {
                return '\0';
            }
        }

        public void Unread()
        {
            if (pos > 0) { pos--; }
        }

        public void Restart()
        {
            pos = 0;
        }

        public int GetPosition()
        {
            return pos;
        }

        public override string ToString()
        {
            return strData;
        }

        public static int GetLine(ICharStream str)
        {
            if (str is StringCharStream)
            {
                return GetLine((StringCharStream)str);
            }
            return 0;
        }

        /// <summary>
        /// Counts the '\n' characters before the stream's current position on a fresh copy, so the
        /// original position is untouched. Lines start at 1, so "a\nb" at position 3 gives 2. The
        /// ICharStream overload returns 0 for any other stream type.
        /// </summary>
        public static int GetLine(StringCharStream str)
        {
            StringCharStream s = new StringCharStream(str.ToString());
            int line = 1;
            for (int i = 0; i < str.GetPosition(); i++)
            {
                if (s.Next() == '\n')
                {
                    line++;
                }
            }
            return line;
        }
    }
}

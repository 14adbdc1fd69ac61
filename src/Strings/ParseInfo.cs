using System.Text;

namespace BaseTools.Strings
{
    /// <summary>
    /// The parse table a StringParser works from: multi-character sequences, character roles and
    /// the escapes that apply inside quotes.
    /// </summary>
    public class ParseInfo
    {
        public ParseSequence[] Parses;
        public ParseChar[] ParseChars;
        public EscapeSequence[] Escapes;
        public bool AllowNumeralEscape;

        public ParseInfo(ParseSequence[] parses, ParseChar[] parseChars, EscapeSequence[] escapes, bool allowNumeralEscape)
        {
            Parses = parses;
            ParseChars = parseChars;
            Escapes = escapes;
            AllowNumeralEscape = allowNumeralEscape;
        }

        public ParseInfo(ParseSequence[] parses, ParseChar[] parseChars, EscapeSequence[] escapes)
            : this(parses, parseChars, escapes, false)
        {
        }

        /// <summary>
        /// Restarts the match position of every sequence.
        /// </summary>
        public void Reset()
        {
            foreach (ParseSequence item in Parses)
            {
                item.CharStream.Restart();
            }
        }

        /// <summary>
        /// Appends text so that it reads back unchanged between quotes: a character that is the
        /// output of an escape is written as the escape character and that escape's sequence.
        /// </summary>
        public void EncodeString(string text, StringBuilder output)
        {
            char escape = '\0';
            foreach (ParseChar item in ParseChars)
            {
                if ((item.Type & ParseType.BeginEscape) == ParseType.BeginEscape)
                {
                    escape = item.Sequence;
                    break;
                }
            }
            foreach (char c in text)
            {
                int index = EscapeSequence.FindByOutput(Escapes, c);
                if (index == -1)
                {
                    output.Append(c);
                }
                else
                {
                    output.Append(escape).Append(Escapes[index].Sequence);
                }
            }
        }
    }
}

/*
 * Reads and writes JSON-style text into and out of ConfigList trees, also accepting comments,
 * single quotes and bare keys. Writing walks a ConfigList recursively with one tab per level,
 * writing each keyed pair as key, colon and value. Every member except the last is followed by a
 * comma, and the root's members are written without enclosing braces. Reading splits the text with
 * a StringParser built from AdvancedParseInfo, and a state machine driven by ':' and ',' blocks
 * assigns keys and values, recursing on '{' and '['. ForceQuotes, set at construction, decides
 * whether every key is quoted on output.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using BaseTools.Strings;
using BaseTools.Helpers;

namespace BaseTools.Configuration.Parsers
{
    /// <summary>
    /// Adaptive JSON config File
    /// </summary>
    public class JSONConfig : IConfig
    {
        /// <summary>
        /// When true, autokey quotes every key, whatever ShouldQuote says.
        /// </summary>
        private bool ForceQuotes;

        /// <summary> Quick hand to making a Config that writes all keys with quotes </summary>
        public JSONConfig()
        {
            // The parameterless constructor quotes all keys, e.g. port is written "port":.
            ForceQuotes = true;
        }

        /// <summary></summary>
        /// <param name="fq">Sets whether or not all keys are written with quotes.</param>
        public JSONConfig(bool fq)
        {
            // With false, a key is quoted only when the pair was read quoted or ShouldQuote asks
            // for it.
            this.ForceQuotes = fq;
        }

        /// <summary>
        /// The Default Advanced Parsing Information
        /// </summary>
        public static ParseInfo AdvancedParseInfo()
        {
            ParseSequence[] sequences = new ParseSequence[] 
            {
                new ParseSequence("//", ParseType.LineComment),
                new ParseSequence("/*", ParseType.OpenComment),
                new ParseSequence("*/", ParseType.CloseComment)
            };

            // Both kinds of quote toggle quoting and backslash begins an escape. ':' and ',' are
            // Special alongside braces and brackets, so the reader gets them as blocks of their
            // own; its state machine depends on that. Carriage return and line feed count as
            // whitespace and as newlines.
            ParseChar[] chars = new ParseChar[] 
            {
                new ParseChar('\"', ParseType.ToggleQuote),
                new ParseChar('\'', ParseType.ToggleQuote),
                new ParseChar('\\', ParseType.BeginEscape),
                new ParseChar(':', ParseType.Special),
                new ParseChar(',', ParseType.Special),
                new ParseChar('{', ParseType.Special),
                new ParseChar('}', ParseType.Special),
                new ParseChar('[', ParseType.Special),
                new ParseChar(']', ParseType.Special),
                new ParseChar('\r', ParseType.Whitespace | ParseType.Newline),
                new ParseChar('\n', ParseType.Whitespace | ParseType.Newline),
                new ParseChar(' ', ParseType.Whitespace),
                new ParseChar('\t', ParseType.Whitespace)
            };

            // Maps the character after a backslash to the one it stands for, e.g. '\n' to a line
            // feed and '\b' to a backspace.
            EscapeSequence[] escapes = new EscapeSequence[]
            {
                new EscapeSequence('r', '\r'),
                new EscapeSequence('n', '\n'),
                new EscapeSequence('t', '\t'),
                new EscapeSequence('\'', '\''),
                new EscapeSequence('\"', '\"'),
                new EscapeSequence('\\', '\\'),
                new EscapeSequence('b', '\b')
            };
            return new ParseInfo(sequences, chars, escapes, true);
        }

        /// <summary> Saves the Configuration's Data to File  </summary>
        /// <param name="filename"> File to Save Config to </param>
        /// <param name="lst"> Config Instance to Save </param>
        public void SaveConfiguration(string filename, ConfigList lst)
        {
            // The whole text is built in memory first and then written in one call, replacing any
            // existing file at the cleaned path.
            File.WriteAllText(IOHelper.CleanPath(filename), WriteConfiguration(lst));
        }
        /// <summary> Writes Data for the Configuration to a string </summary>
        /// <param name="lst"> Config Instance to get Information From </param>
        /// <returns>Configuration Text</returns>
        public string WriteConfiguration(ConfigList lst)
        {
            return WriteConfiguration(lst, 0);
        }
        /// <summary> Writes Data for the Configuration to a string </summary>
        /// <param name="lst"> Config Instance to get Information From </param>
        /// <param name="Scope"> Current Scope </param>
        /// <returns> Configuration Text </returns>

        private string WriteConfiguration(ConfigList config, int scope)
        {
            // One StringBuilder is shared by every recursive call; the walk begins at the top
            // level with no indent.
            StringBuilder sb = new StringBuilder();
            WriteConfiguration(config, 0, sb);
            return sb.ToString();
        }

        private void WriteConfiguration(ConfigList config, int scope, StringBuilder outputData)
        {
            // Past byte.MaxValue nesting levels, as in lists that contain each other, the branch is
            // dropped instead of overflowing the stack.
            if (scope > byte.MaxValue)
            {
                // ERROR in Data
                return;
            }
            // One tab per nesting level, e.g. scope 1 puts one tab before each member of a nested
            // list.
            string indent = new string('\t', scope);
            List<ConfigPair> lst = config.GetList();
            // Starts true and is cleared at the last index, e.g. with three pairs only indices 0
            // and 1 get a trailing ','.
            bool CommaFollows = true;
            for (int i = 0; i < lst.Count; i++)
            {
                ConfigPair pair = lst[i];
                // No comma is written after the last member.
                if (i == lst.Count - 1) CommaFollows = false;
                // Pairs with a null key produce no text.
                if (pair.Key != null)
                {
                    if (pair.Data == null)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        // A null value is written as the JSON literal null, which the reader turns
                        // back into a null pair.
                        outputData.Append(" null");
                        if (CommaFollows) outputData.Append(',');
                        outputData.AppendLine();
                    }
                    else if (pair.DataIsString)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        // autokey has already written the colon, so each value starts with a
                        // space, e.g. "name": "x".
                        outputData.Append(" \"");
                        adv.EncodeString(pair.DataAsString, outputData);
                        outputData.Append('\"');
                        if (CommaFollows) outputData.Append(',');
                        outputData.AppendLine();
                    }
                    else if (pair.DataIsInteger)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        outputData.Append(' ').Append(pair.Data.ToString());
                        if (CommaFollows) outputData.Append(',');
                        outputData.AppendLine();
                    }
                    else if (pair.DataIsDecimal)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        double value = pair.DataAsDecimal;
                        // Numbers use the invariant culture, whose decimal mark is '.'.
                        if ((value % 1.0) != 0.0)
                        {
                            outputData.Append(' ').Append(value.ToString(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            // A whole value keeps two decimals, e.g. 3.0 is written 3.00, so the
                            // reader's '.' check loads it back as a double rather than an int.
                            outputData.Append(' ').Append(value.ToString("F2", CultureInfo.InvariantCulture));
                        }
                        if (CommaFollows) outputData.Append(',');
                        outputData.AppendLine();
                    }
                    else if (pair.DataIsBoolean)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        // Lowercase as in JSON; the reader accepts any case.
                        outputData.Append(' ').Append(pair.DataAsBoolean ? "true" : "false");
                        if (CommaFollows) outputData.Append(',');
                        outputData.AppendLine();
                    }
                    else if (pair.DataIsArray)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        // The key and colon end their line and the '[' follows on the next at the
                        // same indent; the comma, if any, goes after the closing ']'.
                        outputData.AppendLine();
                        outputData.Append(indent).Append('[').AppendLine();
                        this.WriteConfiguration(pair.DataAsArray, scope + 1, outputData);
                        outputData.Append(indent).Append(']');
                        if (CommaFollows) outputData.Append(',');
                        outputData.AppendLine();
                    }
                    else if (pair.DataIsList && pair.DataAsList != config)
                    {
                        // Reached only for a list other than the one being written, so a list that
                        // holds itself directly is skipped, and deeper cycles end at the depth
                        // guard.
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        outputData.AppendLine();
                        outputData.Append(indent).Append('{').AppendLine();
                        this.WriteConfiguration(pair.DataAsList, scope + 1, outputData);
                        outputData.Append(indent).Append('}');
                        if (CommaFollows) outputData.Append(',');
                        outputData.AppendLine();
                    }
                }
            }
        }

        /// <summary>
        /// Writes an object[] one item per line with no keys, using the same value forms and comma
        /// rule as the pair writer. Scope counts array and list levels together. An item that
        /// matches none of the branches produces no text, though it still counts for the comma
        /// rule.
        /// </summary>
        private void WriteConfiguration(object[] arr, int scope, StringBuilder outputData)
        {
            if (scope > byte.MaxValue)
            {
                // ERROR in Data
                return;
            }
            string indent = new string('\t', scope);
            bool CommaFollows = true;
            for (int i = 0; i < arr.Length; i++)
            {
                if (i == arr.Length - 1) CommaFollows = false;
                object data = arr[i];
                if (data == null)
                {
                    outputData.Append(indent);
                    outputData.Append("null");
                    if (CommaFollows) outputData.Append(',');
                    outputData.AppendLine();
                }
                else if (data is string)
                {
                    outputData.Append(indent).Append('\"');
                    adv.EncodeString(data.ToString(), outputData);
                    outputData.Append('\"');
                    if (CommaFollows) outputData.Append(',');
                    outputData.AppendLine();
                }
                else if (data is int || data is short)
                {
                    // Only int and short are written bare here; any other value goes on to the
                    // decimal check.
                    outputData.Append(indent).Append(data.ToString());
                    if (CommaFollows) outputData.Append(',');
                    outputData.AppendLine();
                }
                else if (ConfigPair.CheckIsDecimal(data))
                {
                    outputData.Append(indent);
                    double value = ConfigPair.ConvertToDecimal(data);
                    if ((value % 1.0) != 0.0)
                    {
                        outputData.Append(value.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        outputData.Append(value.ToString("F2", CultureInfo.InvariantCulture));
                    }
                    if (CommaFollows) outputData.Append(',');
                    outputData.AppendLine();
                }
                else if (data is bool)
                {
                    outputData.Append(indent);
                    outputData.Append((bool)data ? "true" : "false");
                    if (CommaFollows) outputData.Append(',');
                    outputData.AppendLine();
                }
                else if (data is object[]) // C# Style arrays
                {
                    // An array that contains itself as an item is skipped instead of recursing
                    // forever.
                    if (data != arr)
                    {
                        outputData.Append(indent).Append('[').AppendLine();
                        this.WriteConfiguration((object[])data, scope + 1, outputData);
                        outputData.Append(indent).Append(']');
                        if (CommaFollows) outputData.Append(',');
                        outputData.AppendLine();
                    }
                }
                else if (data is ConfigList)
                {
                    // A ConfigList item is written as an unnamed braced object, one level deeper.
                    outputData.Append(indent).Append('{').AppendLine();
                    this.WriteConfiguration((ConfigList)data, scope + 1, outputData);
                    outputData.Append(indent).Append('}');
                    if (CommaFollows) outputData.Append(',');
                    outputData.AppendLine();
                }
            }
        }

        /// <summary>
        /// Writes the key and its colon. The key is quoted if it was read quoted, if ShouldQuote
        /// asks for it, or if ForceQuotes is set. E.g. with ForceQuotes false, port gives port: and
        /// max size gives "max size":.
        /// </summary>
        private void autokey(ConfigPair pair, StringBuilder sb)
        {
            if (pair.KeyQuoted || ShouldQuote(pair.Key) || ForceQuotes)
            {
                sb.Append('\"');
                adv.EncodeString(pair.Key, sb);
                sb.Append("\":");
            }
            else
            {
                sb.Append(pair.Key).Append(':');
            }
        }

        private bool ShouldQuote(string data)
        {
            // Quotes an empty key, which bare would write nothing. Also quotes keys holding
            // whitespace, a backslash, either quote, ':' or ',', a brace or bracket, or a comment
            // opener or closer, any of which the parser would split on or treat as special.
            return data.Length == 0
                    || data.Contains(" ")
                    || data.Contains("\t")
                    || data.Contains("\r")
                    || data.Contains("\n")
                    || data.Contains("\\")
                    || data.Contains("{")
                    || data.Contains("}")
                    || data.Contains("\"")
                    || data.Contains("\'")
                    || data.Contains(":")
                    || data.Contains(",")
                    || data.Contains("[")
                    || data.Contains("]")
                    || data.Contains("//")
                    || data.Contains("/*")
                    || data.Contains("*/");
        }

        /// <summary> Loads the Configuration File (and sub parts) </summary>
        /// <param name="filename"> File to Load Config From </param>
        public ConfigList LoadConfiguration(string filename)
        {
            // The reader is disposed only after ReadConfiguration has consumed the whole stream
            // inside the using block.
            using (TextReader tr = new StreamReader(IOHelper.CleanPath(filename)))
            {
                return ReadConfiguration(new TextCharStream(tr));
            }
        }
        /// <summary> Reads </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public ConfigList ReadConfiguration(string data)
        {
            // Parses text already in memory through the same path as file loading.
            return ReadConfiguration(new StringCharStream(data));
        }

        /// <summary>
        /// Called just after a '[' has been read; collects items until an unquoted ']' or the end
        /// of input, skipping unquoted ',' separators. Quoted blocks become strings. Unquoted ones
        /// become null for the word null, a double when they hold '.', a bool for true or false in
        /// any case, and otherwise an int, with null when parsing fails. E.g. [1, 2.5, x] gives 1,
        /// 2.5 and null.
        /// </summary>
        private object[] ReadArray(StringParser SourceParser)
        {
            List<object> data = new List<object>();
            while (SourceParser.Available())
            {
                StringBlock block = SourceParser.ReadBlock();
                if ((!block.Quoted) && block.Data == "{")
                {
                    data.Add(this.ReadConfiguration(SourceParser));
                }
                else if ((!block.Quoted) && block.Data == "[")
                {
                    data.Add(this.ReadArray(SourceParser));
                }
                else if ((!block.Quoted) && block.Data == "]")
                {
                    return data.ToArray();
                }
                else if (block.Quoted || block.Data != ",")
                {
                    // Everything except an unquoted ',' is an item, so a quoted "," is kept as a
                    // string.
                    if (!block.Quoted)
                    {
                        if (block.Data == "null")
                        {
                            data.Add(null);
                        }
                        else if (block.Data.Contains("."))
                        {
                            double db = 0.0;
                            if (double.TryParse(block.Data, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out db))
                            {
                                data.Add(db);
                            }
                            else
                            {
                                data.Add(null);
                            }
                        }
                        else if (string.Compare(block.Data, "true", true) == 0)
                        {
                            data.Add(true);
                        }
                        else if (string.Compare(block.Data, "false", true) == 0)
                        {
                            data.Add(false);
                        }
                        else
                        {
                            int integer = 0;
                            if (int.TryParse(block.Data, out integer))
                            {
                                data.Add(integer);
                            }
                            else
                            {
                                data.Add(null);
                            }
                        }
                    }
                    else
                    {
                        data.Add(block.Data);
                    }
                }
            }
            return data.ToArray();
        }

        private ConfigList ReadConfiguration(ICharStream stream)
        {
            // Each read builds a fresh ParseInfo rather than using the shared adv.
            StringParser SourceParser = new StringParser(AdvancedParseInfo(), stream);
            return ReadConfiguration(SourceParser);
        }
        /// <summary>
        /// Reads members into a new ConfigList until an unquoted '}' or the end of input. Name is
        /// true while a key is expected: ':' clears it and ',' sets it again, so the separators,
        /// not the order of blocks, tell keys from values. E.g. "a": 1, "b": "x" sets Key to a,
        /// adds a=1 as an int, then after ',' sets Key to b and adds b="x" as a quoted string.
        /// </summary>
        private ConfigList ReadConfiguration(StringParser SourceParser)
        {
            // Self made FSM
            bool Name = true; bool KeyQuoted = false; string Key = null;
            ConfigList List = new ConfigList();
            while (SourceParser.Available())
            {
                StringBlock block = SourceParser.ReadBlock();
                // Trailing whitespace or a comment at the end of input gives an empty block, which
                // is no value for the last key.
                if (block.IsEmpty) continue;
                if ((!block.Quoted) && block.Data == "{")
                {
                    // A '{' with no pending key, as at the start of a document, opens nothing: its
                    // members go into this list and its '}' ends this call. This is how both a
                    // braced root and the brace-less root the writer produces load.
                    if (!Name)
                    {
                        List.AddPair(new ConfigPair(Key, this.ReadConfiguration(SourceParser), KeyQuoted, false));
                    }
                }
                else if ((!block.Quoted) && block.Data == "}")
                {
                    // Closes the list opened by the caller's '{', returning control with the
                    // parser just past the brace.
                    return List;
                }
                else if ((!block.Quoted) && block.Data == "[")
                {
                    if (!Name)
                    {
                        List.AddPair(new ConfigPair(Key, this.ReadArray(SourceParser), KeyQuoted, false));
                    }
                    // After an array value, the next block is taken as a key even before a ','.
                    Name = true;
                }
                else if ((!block.Quoted) && block.Data == ":")
                {
                    Name = false;
                }
                else if ((!block.Quoted) && block.Data == ",")
                {
                    Name = true;
                }
                else if ((!block.Quoted) && !Name)
                {
                    // Unquoted values are typed in the same order as in ReadArray; Name stays
                    // false until the next ','.
                    if (block.Data == "null")
                    {
                        List.AddPair(new ConfigPair(Key, null, KeyQuoted, false));
                    }
                    else if (block.Data.Contains("."))
                    {
                        double db = 0.0;
                        if (double.TryParse(block.Data, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out db))
                        {
                            List.AddPair(new ConfigPair(Key, db, KeyQuoted, false));
                        }
                        else
                        {
                            List.AddPair(new ConfigPair(Key, null, KeyQuoted, false));
                        }
                    }
                    else if (string.Compare(block.Data, "true", true) == 0)
                    {
                        List.AddPair(new ConfigPair(Key, true, KeyQuoted, false));
                    }
                    else if (string.Compare(block.Data, "false", true) == 0)
                    {
                        List.AddPair(new ConfigPair(Key, false, KeyQuoted, false));
                    }
                    else
                    {
                        int integer = 0;
                        if (int.TryParse(block.Data, out integer))
                        {
                            List.AddPair(new ConfigPair(Key, integer, KeyQuoted, false));
                        }
                        else
                        {
                            List.AddPair(new ConfigPair(Key, null, KeyQuoted, false));
                        }
                    }
                }
                else if(Name)
                {
                    // Records the key and whether it was quoted, so autokey can write it back the
                    // same way; a second key block before ':' replaces the first.
                    Key = block.Data;
                    KeyQuoted = block.Quoted;
                }
                else
                {
                    // A quoted value while a value is expected becomes a string pair flagged as
                    // quoted, so "12" stays the string 12.
                    List.AddPair(new ConfigPair(Key, block.Data, KeyQuoted, block.Quoted));
                }
            }
            return List;
        }

        /// <summary>
        /// Shared by the writers for escaping; it is built once, when the class is first used.
        /// </summary>
        private static ParseInfo adv = AdvancedParseInfo();
    }
}

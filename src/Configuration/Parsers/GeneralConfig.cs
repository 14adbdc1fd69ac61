/*
 * Reads and writes a text format of key/value pairs, with lists in braces and arrays in brackets,
 * into and out of ConfigList trees. Writing walks a ConfigList recursively with one tab of indent
 * per nesting level. Each keyed pair becomes a key, a space and a typed value, and nested lists
 * and object[] arrays open their brackets on lines of their own. Reading splits the text into
 * blocks with a StringParser built from AdvancedParseInfo. A small state machine then alternates
 * between key and value, recursing on '{' and '['. The static adv ParseInfo is shared by the
 * writers to escape strings and keys.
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
    /// General Formatted config file. <para/>
    /// Similar to JSON, but without { quotes or commas  }.<para/>
    /// This makes it ideal for a human written config file.
    /// </summary>
    public class GeneralConfig : IConfig
    {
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

            // The double quote toggles quoting and '?' begins an escape, which is why the writer
            // quotes any key that holds either of them. Braces and brackets are Special so the
            // reader can compare them as blocks of their own. Carriage return and line feed count
            // as both whitespace and newlines, while space and tab are only whitespace.
            ParseChar[] chars = new ParseChar[]
            {
                new ParseChar('\"', ParseType.ToggleQuote),
                new ParseChar('?', ParseType.BeginEscape),
                new ParseChar('{', ParseType.Special),
                new ParseChar('}', ParseType.Special),
                new ParseChar('[', ParseType.Special),
                new ParseChar(']', ParseType.Special),
                new ParseChar('\r', ParseType.Whitespace | ParseType.Newline),
                new ParseChar('\n', ParseType.Whitespace | ParseType.Newline),
                new ParseChar(' ', ParseType.Whitespace),
                new ParseChar('\t', ParseType.Whitespace)
            };

            // Each entry maps the character after '?' to the one it stands for, e.g. '?n' to a
            // line feed and '??' to a literal '?'.
            EscapeSequence[] escapes = new EscapeSequence[]
            {
                new EscapeSequence('r', '\r'),
                new EscapeSequence('n', '\n'),
                new EscapeSequence('t', '\t'),
                new EscapeSequence('?', '?'),
                new EscapeSequence('"', '"')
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
            // One StringBuilder is shared by every recursive call, so nested lists and arrays
            // append in place; the walk begins at the top level with no indent.
            StringBuilder sb = new StringBuilder();
            WriteConfiguration(config, 0, sb);
            return sb.ToString();
        }

        private void WriteConfiguration(ConfigList config, int scope, StringBuilder outputData)
        {
            // Depth guard: past byte.MaxValue nesting levels, as in lists that contain each other,
            // the branch is dropped silently instead of overflowing the stack.
            if (scope > byte.MaxValue)
            {
                // ERROR in Data
                return;
            }
            // One tab per nesting level, e.g. scope 2 puts two tabs before each key and each
            // bracket at that level.
            string indent = new string('\t', scope);
            List<ConfigPair> lst = config.GetList();
            foreach (ConfigPair pair in lst)
            {
                // Pairs with a null key produce no text at all.
                if (pair.Key != null)
                {
                    // A null value is written as the bare word ?null, which ReadConfiguration
                    // turns back into a null pair, e.g. key timeout with no data gives the line
                    // 'timeout ?null'.
                    if (pair.Data == null)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        outputData.AppendLine(" ?null");
                    }
                    else if (pair.DataIsString)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        // String values are always quoted, so text such as 12 or true reads back
                        // as a string; the reader applies number and boolean typing only to
                        // unquoted blocks.
                        outputData.Append(" \"");
                        adv.EncodeString(pair.DataAsString, outputData);
                        outputData.Append('\"').AppendLine();
                    }
                    else if (pair.DataIsInteger)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        // Integers are written bare, and the reader, seeing no '.' and no '?',
                        // gets them back through int.TryParse.
                        outputData.Append(' ').Append(pair.Data.ToString()).AppendLine();
                    }
                    else if (pair.DataIsDecimal)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        double value = pair.DataAsDecimal;
                        // A whole number is written with two decimals, e.g. 3.0 is written "3.00",
                        // so the reader still sees a '.' and loads it back as a double rather than
                        // an int. Numbers use the invariant culture, whose decimal mark is '.'.
                        if ((value % 1.0) != 0.0)
                        {
                            outputData.Append(' ').Append(value.ToString(CultureInfo.InvariantCulture)).AppendLine();
                        }
                        else
                        {
                            outputData.Append(' ').AppendLine(value.ToString("F2", CultureInfo.InvariantCulture));
                        }
                    }
                    else if (pair.DataIsBoolean)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        // Written capitalised; the reader compares case-insensitively, so True and
                        // true both load as booleans.
                        outputData.Append(' ').AppendLine(pair.DataAsBoolean ? "True" : "False");
                    }
                    else if (pair.DataIsArray)
                    {
                        outputData.Append(indent);
                        autokey(pair, outputData);
                        // The key ends its own line and the '[' follows on the next at the same
                        // indent, with the items one level deeper.
                        outputData.AppendLine();
                        outputData.Append(indent).Append('[').AppendLine();
                        this.WriteConfiguration(pair.DataAsArray, scope + 1, outputData);
                        outputData.Append(indent).Append(']').AppendLine();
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
                        outputData.Append(indent).Append('}').AppendLine();
                    }
                }
            }
        }

        /// <summary>
        /// Writes an object[] one item per line with no keys, in the same value forms as the pair
        /// writer. Scope counts array and list levels together, so the depth limit covers mixed
        /// nesting. An item that matches none of the branches produces no text.
        /// </summary>
        private void WriteConfiguration(object[] arr, int scope, StringBuilder outputData)
        {
            if (scope > byte.MaxValue)
            {
                // ERROR in Data
                return;
            }
            string indent = new string('\t', scope);
            foreach (object data in arr)
            {
                if (data == null)
                {
                    // The null marker stands alone here, e.g. the items 1 and null give the lines
                    // '1' and '?null'.
                    outputData.Append(indent).AppendLine("?null");
                }
                else if (data is string)
                {
                    outputData.Append(indent).Append('\"');
                    adv.EncodeString(data.ToString(), outputData);
                    outputData.Append('\"').AppendLine();
                }
                else if (data is int || data is short)
                {
                    // Only int and short are written bare here; any other value goes on to the
                    // decimal check.
                    outputData.Append(indent).AppendLine(data.ToString());
                }
                else if (ConfigPair.CheckIsDecimal(data))
                {
                    outputData.Append(indent);
                    double value = ConfigPair.ConvertToDecimal(data);
                    if ((value % 1.0) != 0.0)
                    {
                        outputData.AppendLine(value.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        outputData.AppendLine(value.ToString("F2", CultureInfo.InvariantCulture));
                    }
                }
                else if (data is bool)
                {
                    outputData.Append(indent).AppendLine((bool)data ? "True" : "False");
                }
                else if (data is object[]) // C# Style arrays
                {
                    // An array that contains itself as an item is skipped instead of recursing
                    // forever.
                    if (data != arr)
                    {
                        outputData.Append(indent).Append('[').AppendLine();
                        this.WriteConfiguration((object[])data, scope + 1, outputData);
                        outputData.Append(indent).Append(']').AppendLine();
                    }
                }
                else if (data is ConfigList)
                {
                    outputData.Append(indent).Append('{').AppendLine();
                    this.WriteConfiguration((ConfigList)data, scope + 1, outputData);
                    outputData.Append(indent).Append('}').AppendLine();
                }
            }
        }

        /// <summary>
        /// A key is written bare when it reads back as one block, and otherwise quoted and escaped
        /// through adv. A key that was quoted when read stays quoted, so its original style
        /// survives a round trip.
        /// </summary>
        private void autokey(ConfigPair pair, StringBuilder sb)
        {
            if (pair.KeyQuoted || ShouldQuote(pair.Key))
            {
                sb.Append('\"');
                adv.EncodeString(pair.Key, sb);
                sb.Append('\"');
            }
            else
            {
                sb.Append(pair.Key);
            }
        }

        private bool ShouldQuote(string data)
        {
            // Quotes an empty key, which bare would write nothing. Also quotes keys holding
            // whitespace, the escape '?', the quote, a brace or bracket, or a comment opener or
            // closer, any of which the parser would split on or treat as special. E.g. 'max size'
            // is quoted and 'max_size' is written bare.
            return data.Length == 0
                    || data.Contains(" ")
                    || data.Contains("\t")
                    || data.Contains("\r")
                    || data.Contains("\n")
                    || data.Contains("?")
                    || data.Contains("{")
                    || data.Contains("}")
                    || data.Contains("[")
                    || data.Contains("]")
                    || data.Contains("//")
                    || data.Contains("/*")
                    || data.Contains("*/")
                    || data.Contains("\"");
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
            return ReadConfiguration(new StringCharStream(data));
        }

        /// <summary>
        /// Called just after a '[' has been read; collects items until an unquoted ']' or the end
        /// of input. Quoted blocks become strings. Unquoted ones are tried in order as ?null, a
        /// double when they hold '.', true or false in any case, then int. An unquoted item holding
        /// '?' other than ?null is dropped, and a failed number parse adds null, e.g. 1.2.3 gives
        /// null.
        /// </summary>
        private object[] ReadArray(StringParser SourceParser)
        {
            List<object> data = new List<object>();
            while (SourceParser.Available())
            {
                StringBlock block = SourceParser.ReadBlock();
                if ((!block.Quoted) && block.Data == "{")
                {
                    // A '{' inside an array starts an unnamed ConfigList, read until its own '}'.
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
                else if (!block.Quoted)
                {
                    if (block.Data == "?null")
                    {
                        data.Add(null);
                    }
                    else if (!block.Data.Contains("?"))
                    {
                        if (block.Data.Contains("."))
                        {
                            double db = 0.0;
                            // Parsed with the invariant culture, as written, whatever the
                            // current culture's decimal mark.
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
                }
                else
                {
                    data.Add(block.Data);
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
        /// Reads pairs into a new ConfigList until an unquoted '}' or the end of input. Name is
        /// true while a key is expected: a key block sets it false, and the following value adds a
        /// pair and sets it back. E.g. 'port 80 name "x"' gives port=80 as an int and name="x" as a
        /// string.
        /// </summary>
        private ConfigList ReadConfiguration(StringParser SourceParser)
        {
            // Self made FSM
            bool Name = true; bool KeyQuoted = false; string Key = null;
            ConfigList List = new ConfigList();
            while (SourceParser.Available())
            {
                StringBlock block = SourceParser.ReadBlock();
                if ((!block.Quoted) && block.Data == "{")
                {
                    // Only a pending key receives the nested list. With no key, the '{' opens
                    // nothing: its members go into this list and its '}' ends this call.
                    if (!Name)
                    {
                        List.AddPair(new ConfigPair(Key, this.ReadConfiguration(SourceParser), KeyQuoted, false));
                    }
                    Name = true;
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
                    Name = true;
                }
                else if ((!block.Quoted) && !Name)
                {
                    // Unquoted values are typed as in ReadArray. A value holding '?' other than
                    // ?null adds no pair, but Name is still reset, so the next block is read as a
                    // key.
                    if (block.Data == "?null")
                    {
                        List.AddPair(new ConfigPair(Key, null, KeyQuoted, false));
                    }
                    else if (!block.Data.Contains("?"))
                    {
                        if (block.Data.Contains("."))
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
                    Name = true;
                }
                else
                {
                    // Quoted blocks, and unquoted ones while a key is expected, end up here. A key
                    // records whether it was quoted so the writer can keep that style, and a
                    // quoted value becomes a string pair flagged as quoted.
                    if (Name)
                    {
                        Key = block.Data;
                        KeyQuoted = block.Quoted;
                    }
                    else
                    {
                        List.AddPair(new ConfigPair(Key, block.Data, KeyQuoted, block.Quoted));
                    }
                    Name = !Name;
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

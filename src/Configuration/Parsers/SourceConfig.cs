using System.Collections.Generic;
using System.IO;
using System.Text;
using BaseTools.Configuration;
using BaseTools.Helpers;
using BaseTools.Strings;

namespace BaseTools.Configuration.Parsers {
  /// <summary>
  /// Loads files that are Source file style.
  /// 
  /// Based off an earlier project, kept for legacy reasons.
  /// </summary>
  public class SourceConfig : IConfig {
    /// <summary>
    /// Built once and shared by every instance for writing; reading builds a fresh copy through
    /// AdvancedParseInfo.
    /// </summary>
    private static ParseInfo advpi = AdvancedParseInfo();

    /// <summary>
    /// Returns the advanced parse information for reading and writing Source files.
    /// </summary>
    public static ParseInfo AdvancedParseInfo() {
      ParseSequence[] sequences = {
        new ParseSequence("//", ParseType.LineComment),
        new ParseSequence("/*", ParseType.OpenComment),
        new ParseSequence("*/", ParseType.CloseComment)
      };
      ParseChar[] characters = {
        new ParseChar('"', ParseType.ToggleQuote),
        new ParseChar('^', ParseType.BeginEscape),
        new ParseChar('{', ParseType.Special),
        new ParseChar('}', ParseType.Special),
        new ParseChar('\r', ParseType.Whitespace | ParseType.Newline),
        new ParseChar('\n', ParseType.Whitespace | ParseType.Newline),
        new ParseChar(' ', ParseType.Whitespace),
        new ParseChar('\t', ParseType.Whitespace),
      };
      // Each pair maps the letter after '^' to the character it stands for, e.g. "^n" reads as a
      // newline and "^^" as one '^'.
      EscapeSequence[] escapes = {
        new EscapeSequence('r', '\r'),
        new EscapeSequence('n', '\n'),
        new EscapeSequence('t', '\t'),
        new EscapeSequence('^', '^'),
        new EscapeSequence('"', '"')
      };

      return new ParseInfo(sequences, characters, escapes);
    }

    /// <summary>
    /// Writes the ConfigList to the file name provided.
    /// </summary>
    public void SaveConfiguration(string filename, ConfigList lst) {
      File.WriteAllText(IOHelper.CleanPath(filename), WriteConfiguration(lst));
    }

    /// <summary>
    /// An empty string must be quoted or it would vanish on write; any whitespace, quote, '^',
    /// brace or comment marker would otherwise split or end the token when read back.
    /// </summary>
    private bool ShouldQuote(string data) {
      return data.Length == 0 ||
             (data.Contains("\"") ||
              data.Contains(" ") ||
              data.Contains("\t") ||
              data.Contains("\r") ||
              data.Contains("\n") ||
              data.Contains("^") ||
              data.Contains("{") ||
              data.Contains("}") ||
              data.Contains("//") ||
              data.Contains("/*") ||
              data.Contains("*/")
             );
    }

    /// <summary>
    /// Writes the ConfigList into a text file readable by code. Includes all
    /// tabs and newlines needed for a humanly readable code look.
    /// </summary>
    public string WriteConfiguration(ConfigList lst) {
      return WriteConfiguration(lst, 0);
    }

    private string WriteConfiguration(ConfigList config, int scope) {
      StringBuilder sb = new StringBuilder();
      // The scope argument is ignored here, so output always starts at indent level zero.
      WriteConfiguration(config, 0, sb);
      return sb.ToString();
    }

    private void WriteConfiguration(ConfigList config, int scope, StringBuilder outputData) {
      // Guards against runaway recursion from nested lists; deeper levels are silently dropped.
      if(scope > byte.MaxValue) { return; }//lists that contain each other would overflow the stack.

      string tabs = new string('\t', scope);
      List<ConfigPair> configc = config.GetList();

      foreach(ConfigPair pair in configc) {
        // Pairs without a key cannot be read back as a key/value pair, so they are skipped.
        if(pair.Key == null) { continue; }
        if(pair.Data == null) {
          //Write null
          outputData.Append(tabs);
          autokey(pair, outputData);
          // Written as the bare word null, which reads back as the string "null", not as a null
          // value.
          outputData.AppendLine(" null");
        }else if(pair.DataIsString) {
          //Write string
          outputData.Append(tabs);
          autokey(pair, outputData);
          // Quotes are kept if the pair was read quoted, even when the text would not need them.
          bool dataquote = pair.DataQuoted || ShouldQuote(pair.DataAsString);
          if(dataquote) {
            outputData.Append(" \"");
          } else {
            outputData.Append(' ');
          }
          advpi.EncodeString(pair.DataAsString, outputData);

          if(dataquote) {
            outputData.Append('"');
          }
          outputData.AppendLine();
        }else if(pair.DataIsList) {
          //Write section
          if(pair.DataAsList == config) { continue; }//don't allow child = parent!
          outputData.Append(tabs);
          autokey(pair, outputData);
          outputData.AppendLine();
          outputData.Append(tabs).Append('{').AppendLine();
          WriteConfiguration(pair.DataAsList, scope + 1, outputData);
          outputData.Append(tabs).Append('}').AppendLine();
        }else{
          //Write everything else, which is expected to print as string. Use line data as-is, note there are no escape sequences.
          outputData.Append(tabs);
          // Other data types go through their ToString without escaping, so a value holding a
          // quote or newline will not read back the same.
          autokey(pair, outputData);
          if(pair.DataQuoted){
            outputData.Append(" \"").Append(pair.Data).Append('"').AppendLine();
          }else{
            outputData.Append(' ').Append(pair.Data).AppendLine();
          }
        }
      }
    }

    /// <summary>
    /// Writes the key, quoting and escaping it under the same rule as string values.
    /// </summary>
    private void autokey(ConfigPair pair, StringBuilder sb) {
      if(pair.KeyQuoted || ShouldQuote(pair.Key)) {
        sb.Append('"');
        advpi.EncodeString(pair.Key, sb);
        sb.Append('"');
      } else {
        sb.Append(pair.Key);
      }
    }

    /// <summary>
    /// Loads a configuration from a file
    /// and returns a ConfigList from that configuration.
    /// </summary>
    public ConfigList LoadConfiguration(string filename) {
      using(TextReader tr = new StreamReader(IOHelper.CleanPath(filename))) {
        return ReadConfiguration(new TextCharStream(tr));
      }
    }

    /// <summary>
    /// Reads the configuration data from a string
    /// and returns it as a ConfigList.
    /// </summary>
    public ConfigList ReadConfiguration(string data) {
      return ReadConfiguration(new StringCharStream(data));
    }

    /// <summary>
    /// Reads alternating key and value tokens until the stream ends or an unquoted '}' closes the
    /// current section.
    /// </summary>
    private ConfigList ReadConfiguration(StringParser parser) {
      bool name = true,//otherwise its a value
           savedPairQuoted = false;
      string savedPairName = null;
      ConfigList parentObj = new ConfigList();
      while(parser.Available()){
        StringBlock b = parser.ReadBlock();
        // A quoted "{" is plain data; only an unquoted brace opens a section.
        if(!b.Quoted && b.Data == "{"){
          //parse sub-info, create new pair
          if(!name){
            parentObj.AddPair(new ConfigPair(savedPairName, ReadConfiguration(parser), savedPairQuoted, false));
          }
          // After a section the next token is again a key.
          name = true;
        }else if(!b.Quoted && b.Data == "}"){
          // Returns to the caller that opened this section; at top level a stray '}' ends reading
          // early.
          return parentObj;
        }else{
          //Set current block.
          //Since two terms are needed for a valid cfg
          //we don't add it to the parent object until both terms are found.
          if(name){ //Key stored
            savedPairName = b.Data;
            savedPairQuoted = b.Quoted;
          }else{//Data stored
            parentObj.AddPair(new ConfigPair(savedPairName, b.Data, savedPairQuoted, b.Quoted));
          }
          // A key left without a value at the end of input is dropped.
          name = !name;//toggle
        }
      }
      return parentObj;
    }

    private ConfigList ReadConfiguration(ICharStream stream) {
      // Each read gets its own ParseInfo instead of the shared instance.
      return ReadConfiguration(new StringParser(AdvancedParseInfo(), stream));
    }
  }
}

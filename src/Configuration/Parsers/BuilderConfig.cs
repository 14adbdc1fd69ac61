/*
 * Reads and writes the brace-delimited text form of ConfigList trees. BuilderParseInfo defines the
 * tokens, and a shared copy of it escapes strings on output. Writing walks each list recursively,
 * one line per entry with a tab per nesting level, while reading turns parser blocks into pairs
 * statement by statement and recurses on each '{' with the same stream. Values are typed on the
 * way in by their spelling, so the writer's quotes and suffixes must match what the reader
 * recognizes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using BaseTools.Helpers;
using BaseTools.Strings;

namespace BaseTools.Configuration.Parsers {
	public class BuilderConfig : IConfig {

		public BuilderConfig() {
		}

		public static ParseInfo BuilderParseInfo() {
			ParseSequence[] seqs = new ParseSequence[] {
				new ParseSequence("//", ParseType.LineComment),
				new ParseSequence("/*", ParseType.OpenComment),
				new ParseSequence("*/", ParseType.CloseComment)
			};
			ParseChar[] chars = new ParseChar[] {
				new ParseChar('"', ParseType.ToggleQuote),
				new ParseChar('\\', ParseType.BeginEscape),
				new ParseChar('{', ParseType.Special),
				new ParseChar('}', ParseType.Special),
				new ParseChar('=', ParseType.Special),
				new ParseChar(';', ParseType.Special),
				new ParseChar('\r', ParseType.Whitespace | ParseType.Newline),
				new ParseChar('\n', ParseType.Whitespace | ParseType.Newline),
				new ParseChar(' ', ParseType.Whitespace),
				new ParseChar('\t', ParseType.Whitespace),
			};
			EscapeSequence []escapes = new EscapeSequence[] {
				new EscapeSequence('r', '\r'),
				new EscapeSequence('n', '\n'),
				new EscapeSequence('t', '\t'),
				new EscapeSequence('\\', '\\'),
				new EscapeSequence('"', '"'),
			};
			return new ParseInfo(seqs, chars, escapes, true);
		}

		public void SaveConfiguration(string filename, ConfigList lst) {
			File.WriteAllText(IOHelper.CleanPath(filename), WriteConfiguration(lst));
		}

		public string WriteConfiguration(ConfigList lst) {
			return WriteConfiguration(lst, 0);
		}

		private string WriteConfiguration(ConfigList config, int scope) {
			StringBuilder output = new StringBuilder();
			WriteConfiguration(config, 0, output);
            return output.ToString();
		}
		
		private void WriteConfiguration(ConfigList config, int scope, StringBuilder outputData) {
			// Stops past byte.MaxValue levels so that deep nesting, as in lists that contain each
			// other, cannot exhaust the stack.
			if (scope > byte.MaxValue) {
				return;
			}
			String tabs = new string('\t', scope);
			List<ConfigPair> lstConfigData = config.GetList();
			foreach (ConfigPair pair in lstConfigData) {
				// Pairs with a null key are skipped, and values of a type not tested below, such
				// as arrays, write nothing.
				if (pair.Key != null) {
					// A null value is written as a bare key, which the reader loads back as a pair
					// with null data.
					if (pair.Data == null) {
						outputData.Append(tabs);
						autokey(pair, outputData);
						outputData.Append(';').AppendLine();
					} else if (pair.DataIsString) {
						outputData.Append(tabs);
						autokey(pair, outputData);
						outputData.Append(" = \"");
						adv.EncodeString(pair.DataAsString, outputData);
						outputData.AppendLine("\";");
					} else if (pair.DataIsInteger) {
						outputData.Append(tabs);
						autokey(pair, outputData);
						outputData.Append(" = ").Append(pair.Data.ToString()).Append(';').AppendLine();
					} else if (pair.DataIsDecimal) {
						outputData.Append(tabs);
						autokey(pair, outputData);
						// The f suffix makes the reader parse the value as a double, so 2.5 is
						// written as "2.5f;".
						outputData.Append(" = ").Append(pair.Data.ToString()).AppendLine("f;");
					} else if (pair.DataIsBoolean) {
						outputData.Append(tabs);
						autokey(pair, outputData);
						outputData.Append(" = ").Append(pair.DataAsBoolean ? "true" : "false").Append(';').AppendLine();
					} else if (pair.DataIsList && pair.DataAsList != config) {
						outputData.Append(tabs);
						autokey(pair, outputData);
						outputData.AppendLine();
						outputData.Append(tabs).Append('{').AppendLine();
						WriteConfiguration(pair.DataAsList, scope + 1, outputData);
						outputData.Append(tabs).Append('}').AppendLine();
					}
				}
			}
		}

		/// <summary>
		/// Writes the key bare when ShouldQuote allows it, otherwise quoted and escaped so it reads
		/// back as one block.
		/// </summary>
		private void autokey(ConfigPair pair, StringBuilder sb) {
			if (ShouldQuote(pair.Key)) {
				sb.Append('"');
				adv.EncodeString(pair.Key, sb);
				sb.Append('"');
			} else {
				sb.Append(pair.Key);
			}
		}

		/// <summary>
		/// Empty keys and keys holding whitespace, any token character or a comment marker are quoted
		/// so that they read back as one block.
		/// </summary>
		private bool ShouldQuote(string data) {
			// For example name is written bare, while my key is written as "my key".
			return data.Length == 0 || data.Contains(" ") || data.Contains("\t") || data.Contains("\r") || data.Contains("\n")
				|| data.Contains("=") || data.Contains(";") || data.Contains("\\") || data.Contains("\"")
				|| data.Contains("{") || data.Contains("}") || data.Contains("//") || data.Contains("/*") || data.Contains("*/");
		}

		public ConfigList LoadConfiguration(string filename) {
			using (TextReader tr = new StreamReader(IOHelper.CleanPath(filename))) {
				return ReadConfiguration(new TextCharStream(tr));
			}
		}

		public ConfigList ReadConfiguration(string data) {
			return ReadConfiguration(new StringCharStream(data));
		}

		private ConfigList ReadConfiguration(ICharStream stream) {
			StringParser par = new StringParser(BuilderParseInfo(), stream);
			ConfigList config = new ConfigList();
			// Each outer pass collects the blocks of one statement, up to an unquoted ';', then
			// turns them into a pair.
			while (par.Available()) {
				List<StringBlock> lstBlocks = new List<StringBlock>();
				while (par.Available()) {
					StringBlock sb = par.ReadBlock();
					if (sb.IsEmpty) {
						// Ignore
					} else if ((sb.Data == ";") && (!sb.Quoted)) {
						// End of one line
						break;
					} else if ((sb.Data == "{") && (!sb.Quoted)) {
						// Start of list
						string key;
						bool dq;
						// The section key is the first block before '{', so in server { the key is
						// server; a bare '{' gets the key Undefined.
						if (lstBlocks.Count > 0) {
							key = lstBlocks[0].Data;
							dq = lstBlocks[0].Quoted;
						} else {
							key = "Undefined";
							dq = false;
						}
						// The recursive call reads the same stream up to its matching '}' and
						// returns the finished section, then this level carries on.
						config.AddPair(new ConfigPair(key, ReadConfiguration(stream), dq, false));
						lstBlocks.Clear();
					} else if ((sb.Data == "}") && (!sb.Quoted)) {
						// End of list
						return config;
					} else {
						lstBlocks.Add(sb);
					}
				}
				// A lone block such as flag; becomes a key with null data, a key, unquoted '=' and
				// value make a typed pair, and statements of any other shape are dropped.
				if (lstBlocks.Count == 1) {
					config.AddPair(new ConfigPair(lstBlocks[0].Data, null, lstBlocks[0].Quoted, false));
				} else if ((lstBlocks.Count == 3) && (lstBlocks[1].Data == "=") && (!lstBlocks[1].Quoted)) {
					StringBlock kv = lstBlocks[0];
					StringBlock dt = lstBlocks[2];
					// Quoted values stay strings; unquoted ones are tried as true or false in any
					// case, then as a double if they contain f, then as an int.
					if (dt.Quoted) {
						config.AddPair(new ConfigPair(kv.Data, dt.Data, kv.Quoted, true));
					} else if (String.Compare(dt.Data, "true", true) == 0) {
						config.AddPair(new ConfigPair(kv.Data, true, kv.Quoted, false));
					} else if (String.Compare(dt.Data, "false", true) == 0) {
						config.AddPair(new ConfigPair(kv.Data, false, kv.Quoted, false));
					} else if (dt.Data.IndexOf('f') != -1) {
						double d = 0;
						// Drops the last character as the suffix, so "2.5f" parses to 2.5; on
						// failure the decimal -1 is stored.
						if (Double.TryParse(dt.Data.Substring(0, dt.Data.Length - 1), out d)) {
							config.AddPair(new ConfigPair(kv.Data, d, kv.Quoted, false));
						} else {
							config.AddPair(new ConfigPair(kv.Data, -1m, kv.Quoted, false));
						}
					} else {
						int num = 0;
						// An unquoted value that is not a whole int, such as abc, is stored as 0.
						if (Int32.TryParse(dt.Data, out num)) {
							config.AddPair(new ConfigPair(kv.Data, num, kv.Quoted, false));
						} else {
							config.AddPair(new ConfigPair(kv.Data, 0, kv.Quoted, false));
						}
					}
				}
			}
			return config;
		}

		/// <summary>
		/// Used by the writer only for EncodeString, escaping keys and values with the escapes
		/// BuilderParseInfo defines.
		/// </summary>
		static ParseInfo adv = BuilderParseInfo();
	}
}

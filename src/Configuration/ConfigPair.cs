/*
 * Holds one keyed configuration entry whose value is stored untyped in Data and read through typed
 * views. Each DataAs getter casts or converts the current value and falls back to null, -1 or
 * false when the type does not match, so callers test the matching DataIs property first. The two
 * quote flags record how key and value appeared in parsed text, and Clone carries them over.
 */
using System;

namespace BaseTools.Configuration {
	
	[Serializable]
	public class ConfigPair : ICloneable {
		public string Key;
		public object Data;
		public bool KeyQuoted;
		public bool DataQuoted;
		
		/// <summary>
		/// Both flags default to true when an entry is built in code rather than read from text.
		/// </summary>
		public ConfigPair(string key, object data) {
			Key = key;
			Data = data;
			KeyQuoted = true;
			DataQuoted = true;
		}
		
		public ConfigPair(string key, object data, bool kq, bool dq) {
			Key = key;
			Data = data;
			KeyQuoted = kq;
			DataQuoted = dq;
		}
		
		public string DataAsString {
			get { return (Data as string); }
			set { Data = value; }
		}

		public ConfigList DataAsList {
			get { return (Data as ConfigList); }
			set { Data = value; }
		}

		/// <summary>
		/// Only int and short count as integers; a long or a byte, for example, reads as -1.
		/// </summary>
		public int DataAsInteger {
			get {
				if (Data is int) {
					return (int)Data;
				} else if (Data is short) {
					return (short)Data;
				} else {
					return -1;
				}
			}
			set { Data = value; }
		}

		public object[] DataAsArray {
			get { return (Data as object[]); }
			set { Data = value; }
		}

		public bool DataIsArray {
			get { return (Data is object[]); }
		}
		
		/// <summary>
		/// Static forms of the decimal checks for values held outside a pair; a decimal 2.5m
		/// converts to the double 2.5.
		/// </summary>
		public static bool CheckIsDecimal(object Data) {
			return ((Data is decimal) || (Data is double) || (Data is float));
		}
		public static double ConvertToDecimal(object Data) {
			if (Data is decimal) {
				return (double)(decimal)Data;
			} else if (Data is float) {
				return (float)Data;
			} else if (Data is double) {
				return (double)Data;
			} else {
				return -1;
			}
		}
		
		public double DataAsDecimal {
			get {
				if (Data is decimal) {
					return (double)(decimal)Data;
				} else if (Data is float) {
					return (float)Data;
				} else if (Data is double) {
					return (double)Data;
				}
                return -1;
            }
			set { Data = value; }
		}
		
		public bool DataIsDecimal {
			get { return (Data is double) || (Data is float) || (Data is decimal); }
		}

		public bool DataIsInteger {
			get { return (Data is int) || (Data is short); }
		}

		public bool DataIsString {
			get { return (Data is string); }
		}

		public bool DataIsList {
			get { return (Data is ConfigList); }
		}

		public bool DataIsBoolean {
			get { return (Data is bool); }
		}

		public bool DataAsBoolean {
			get { return Data is bool && (bool)Data; }
			set { Data = value; }
		}

		public object Clone() {
			// Nested sections and other cloneable values get their own copy, so editing a cloned
			// section leaves the source alone; strings are immutable and can be shared.
			if ((Data is ICloneable) && !(Data is string)) {
				return new ConfigPair(Key, ((ICloneable)Data).Clone(), KeyQuoted, DataQuoted);
			} else {
				return new ConfigPair(Key, Data, KeyQuoted, DataQuoted);
			}
		}
	}
}

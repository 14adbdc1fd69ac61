using System;
using System.Runtime;
using System.Collections;
using System.Collections.Generic;
using BaseTools.Searching;

namespace BaseTools.Configuration {
	
	///<summary>Represents a list of configuration settings.  Can contain subsections.</summary>
	[Serializable]
	public class ConfigList : IEnumerable<ConfigPair>, ICloneable {
		/// <summary>
		/// Pairs keep insertion order, and duplicate keys are allowed; lookups return the first
		/// match and writes follow list order.
		/// </summary>
		List<ConfigPair> listPairs;
		
		public ConfigList() {
			listPairs = new List<ConfigPair>();
		}
		
		/// <summary>
		/// Takes the caller's list as is, so later changes through either reference show up in
		/// both.
		/// </summary>
		public ConfigList(List<ConfigPair> pairs) {
			listPairs = pairs;
		}
		
		public ConfigList(params ConfigPair[] pairs) {
			listPairs = new List<ConfigPair>(pairs);
		}
		
		/// <summary>
		/// Deep copy: each pair is cloned, so nested sections are copied rather than shared.
		/// </summary>
		public object Clone() {
			List<ConfigPair> lstNew = new List<ConfigPair>();
			foreach (ConfigPair pair in listPairs) {
				lstNew.Add((ConfigPair)pair.Clone());
			}
			return new ConfigList(lstNew);
		}
		
		/// <summary>
		/// Only string-valued pairs from the other list are merged. An existing string key
		/// (case-insensitive match) is overwritten in place, otherwise the pair is appended.
		/// </summary>
		public void MergeStrings(ConfigList list) {
			foreach (ConfigPair pair in list.FindPairs(new PairStringValidator())) {
				if (HasString(new StringValidator(pair.Key, false))) {
					SetString(new StringValidator(pair.Key, false), pair.DataAsString);
				} else {
					AddString(pair.Key, pair.DataAsString);
				}
			}
		}
		
		public IEnumerator<ConfigPair> GetEnumerator() {
			return listPairs.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}
		
		/// <summary>
		/// Walks '/'-separated section names from rel. Only the last element may name a string, so
		/// "a/b/c" returns section c if it exists, else the string c inside a/b. An empty path or
		/// "/" returns rel itself, and a missing middle element gives null.
		/// </summary>
		public static object FindPath(ConfigList rel, string path) {
			// The path must not be null; Length is read first.
			if ((path.Length == 0) || (path == "/")) {
				return rel;
			}
			
			// A leading or doubled '/' yields an empty element, which is looked up as a key named
			// "".
			string [] asPath = path.Split('/');
			for (int i = 0; i < asPath.Length; i++) {
				string section = asPath[i];
				ConfigList next = rel.GetSection(section);
				if (next == null) {
					if (i == asPath.Length - 1) {
						return rel.GetString(section);
					} else {
						return null; // Path element not found
					}
				}
				rel = next;
			}
			
			return rel;
		}
		
		/// <summary>Adds the specified data pair to the end of the list.</summary>
		public void AddPair(string key, object data) {
			listPairs.Add(new ConfigPair(key, data));
		}
		
		/// <summary>Adds the specified data pair to the end of the list.</summary>
		public void AddPair(ConfigPair p) {
			listPairs.Add(p);
		}
		
		/// <summary>Adds the specified string to the end of the list.</summary>
		public void AddString(string key, string data) {
			listPairs.Add(new ConfigPair(key, data));
		}
		
		/// <summary>Adds the specified configuration section to the end of the list.</summary>
		public void AddSection(string key, ConfigList section) {
			listPairs.Add(new ConfigPair(key, section));
		}

		/// <summary>Adds an empty configuration section to the end of the list.</summary>
		public void AddSection(string key) {
			listPairs.Add(new ConfigPair(key, new ConfigList()));
		}

		/// <summary>Returns the first data pair in the list that matches the specified key</summary>
		public ConfigPair FindPair(IValidator<string> validator) {
			foreach (ConfigPair pair in listPairs) {
				if (validator.ItemValid(pair.Key)) {
					return pair;
				}
			}
			return null;
		}

		/// <summary>Returns the first data pair in the list that matches the specified validator</summary>
		public ConfigPair FindPair(IValidator<ConfigPair> validator) {
			foreach (ConfigPair pair in listPairs) {
				if (validator.ItemValid(pair)) {
					return pair;
				}
			}
			return null;
		}

		/// <summary>
		/// Same as FindPairs with a pair validator.
		/// </summary>
		public List<ConfigPair> FindPairsV(IValidator<ConfigPair> validator) {
			return FindPairs(validator);
		}
		
		/// <summary>Returns all data pairs in the list that match the specified validator</summary>
		public List<ConfigPair> FindPairs(IValidator<ConfigPair> validator) {
			List<ConfigPair> list = new List<ConfigPair>();
			foreach (ConfigPair pair in listPairs) {
				if (validator.ItemValid(pair)) {
					list.Add(pair);
				}
			}
			return list;
		}
		
		/// <summary>Returns all data pairs in the list that match the specified key</summary>
		public List<ConfigPair> FindPairs(IValidator<string> validator) {
			List<ConfigPair> list = new List<ConfigPair>();
			foreach (ConfigPair pair in listPairs) {
				if (validator.ItemValid(pair.Key)) {
					list.Add(pair);
				}
			}
			return list;
		}

		/// <summary>Returns all pairs in the list that match the specified key</summary>
		public List<ConfigPair> FindPairs(string key) {
			return FindPairs(new StringValidator(key));
		}

		/// <summary>Returns all pairs in the list that match the specified key</summary>
		public List<ConfigPair> FindPairs(string key, bool caseSensitive) {
			return FindPairs(new StringValidator(key, caseSensitive));
		}
		
		/// <summary>Returns the indices of all pairs in the list that match the specified validator</summary>
		public List<int> FindPairsIndex(IValidator<ConfigPair> validator) {
			List<int> list = new List<int>();
			int index = 0;
			foreach (ConfigPair pair in listPairs) {
				if (validator.ItemValid(pair)) {
					list.Add(index);
				}
				index++;
			}
			return list;
		}
		
		/// <summary>Returns the indices of all pairs in the list that match the specified key</summary>
		public List<int> FindPairsIndex(IValidator<string> validator) {
			List<int> list = new List<int>();
			int index = 0;
			foreach (ConfigPair pair in listPairs) {
				if (validator.ItemValid(pair.Key)) {
					list.Add(index);
				}
				index++;
			}
			return list;
		}

		/// <summary>Returns the indices of all pairs in the list that match the specified key</summary>
		public List<int> FindPairsIndex(string key) {
			return FindPairsIndex(new StringValidator(key));
		}

		/// <summary>Returns the indices of all pairs in the list that match the specified key</summary>
		public List<int> FindPairsIndex(string key, bool caseSensitive) {
			return FindPairsIndex(new StringValidator(key, caseSensitive));
		}
		
		/// <summary>Reads all the sections in the config that match the specified key.</summary>
		public List<ConfigList> GetSections(IValidator<string> validator) {
			List<ConfigList> sections = new List<ConfigList>();
			
			foreach (ConfigPair pair in listPairs) {
				if (pair.DataIsList && validator.ItemValid(pair.Key)) {
					sections.Add(pair.DataAsList);
				}
			}
			return sections;
		}
		
		/// <summary>Returns a bool for whether ther is a list with the specified name.</summary>
		public bool HasSection(IValidator<string> validator) {
			foreach (ConfigPair pair in listPairs) {
				if (pair.DataIsList && validator.ItemValid(pair.Key)) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>Returns the list with the specified name.</summary>
		public ConfigList GetSection(IValidator<string> validator) {
			foreach (ConfigPair pair in listPairs) {
				if (pair.DataIsList && validator.ItemValid(pair.Key)) {
					return pair.DataAsList;
				}
			}
			return null;
		}
		
		/// <summary>Returns the list with the specified name.</summary>
		public ConfigList GetSection(string key) {
			return GetSection(new StringValidator(key));
		}

		/// <summary>Returns the list with the specified name.</summary>
		public ConfigList GetSection(string key, bool caseSensitive) {
			return GetSection(new StringValidator(key, caseSensitive));
		}
		
		/// <summary>Reads all the strings in the config that match the specified key.</summary>
		public List<string> GetStrings(IValidator<string> validator) {
			List<string> strings = new List<string>();
			
			foreach (ConfigPair pair in listPairs) {
				if (pair.DataIsString && validator.ItemValid(pair.Key)) {
					strings.Add(pair.DataAsString);
				}
			}
			return strings;
		}
		
		/// <summary>Returns a bool for whether there is a pair with the specified name.</summary>
		public bool HasPair(IValidator<string> validator) {
			foreach (ConfigPair pair in listPairs) {
				if (validator.ItemValid(pair.Key)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>Returns a bool for whether there is a string with the specified name.</summary>
		public bool HasString(string key) {
			return HasString(new StringValidator(key));
		}
		
		/// <summary>Returns a bool for whether there is a string with the specified name.</summary>
		public bool HasString(IValidator<string> validator) {
			foreach (ConfigPair pair in listPairs) {
				if (pair.DataIsString && validator.ItemValid(pair.Key)) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>Returns the pair with the specified name.</summary>
		public ConfigPair GetPair(IValidator<string> validator) {
			foreach (ConfigPair pair in listPairs) {
				if (validator.ItemValid(pair.Key)) {
					return pair;
				}
			}
			return null;
		}

		/// <summary>Returns the pair with the specified name.</summary>
		public ConfigPair GetPair(string key) {
			return GetPair(new StringValidator(key));
		}
		
		/// <summary>Returns the string with the specified name.</summary>
		public string GetString(IValidator<string> validator) {
			foreach (ConfigPair pair in listPairs) {
				if (pair.DataIsString && validator.ItemValid(pair.Key)) {
					return pair.DataAsString;
				}
			}
			return null;
		}

		/// <summary>Returns the string with the specified name.</summary>
		public string GetString(string key) {
			return GetString(new StringValidator(key));
		}

		/// <summary>Returns the string with the specified name.</summary>
		public string GetString(string key, bool caseSensitive) {
			return GetString(new StringValidator(key, caseSensitive));
		}

		/// <summary>Replaces the first pair with the specified name by the specified pair</summary>
		public bool SetPair(IValidator<string> validator, ConfigPair val) {
			for (int i = 0; i < listPairs.Count; i++) {
				ConfigPair pair = listPairs[i];
				if (validator.ItemValid(pair.Key)) {
					listPairs[i] = val;
					return true;
				}
			}
			return false;
		}

		/// <summary>Replaces the pair with the specified name, or adds it</summary>
		public bool SetPair(string key, ConfigPair val) {
			return SetPair(key, val, true);
		}

		/// <summary>Replaces the pair with the specified name, or adds it</summary>
		public bool SetPair(string key, ConfigPair val, bool caseSensitive) {
			if (!HasPair(new StringValidator(key, caseSensitive))) {
				AddPair(val);
				return true;
			} else {
				return SetPair(new StringValidator(key, caseSensitive), val);
			}
		}
				
		/// <summary>Sets the specified string to the specified value</summary>
		public bool SetString(IValidator<string> validator, string val) {
			foreach (ConfigPair pair in listPairs) {
				if (pair.DataIsString && validator.ItemValid(pair.Key)) {
					pair.Data = val;
					return true;
				}
			}
			return false;
		}

		/// <summary>Sets the specified string to the specified value</summary>
		public bool SetString(string key, string val) {
			return SetString(key, val, true);
		}

		/// <summary>Sets the specified string to the specified value</summary>
		public bool SetString(string key, string val, bool caseSensitive) {
			if (!HasString(new StringValidator(key, caseSensitive))) {
				AddString(key, val);
				return true;
			} else {
				return SetString(new StringValidator(key, caseSensitive), val);
			}
		}
		
		public void Remove(int index) {
			listPairs.RemoveAt(index);
		}
		
		/// <summary>
		/// Returns after each removal so the loop never runs on a shifted index.
		/// </summary>
		private bool RemoveOne(IValidator<string> validator) {
			for (int index = 0; index < listPairs.Count; index++) {
				ConfigPair pair = listPairs[index];
				if (validator.ItemValid(pair.Key)) {
					listPairs.RemoveAt(index);
					return true;
				}
			}
			return false;
		}
				
		/// <summary>
		/// Repeats single removals until none match, which removes every match; the cost is
		/// quadratic in the number of pairs.
		/// </summary>
		public void RemoveKey(IValidator<string> validator) {
			while (RemoveOne(validator)) {
				// Let it keep looping until it removes no items then is done
			}
		}
		
		public void RemoveKey(string key) {
			RemoveKey(new StringValidator(key));
		}

		public void RemoveKey(string key, bool caseSensitive) {
			RemoveKey(new StringValidator(key, caseSensitive));
		}
		
		public void RemoveReference(ConfigPair p) {
			listPairs.Remove(p);
		}
		
		/// <summary>
		/// Returns the live inner list, so changes to it change this config.
		/// </summary>
		public List<ConfigPair> GetList() {
			return listPairs;
		}
		
		/// <summary>
		/// Appends clones, so the source list can be changed afterward without affecting this one.
		/// </summary>
		public void AppendList(ConfigList list) {
			foreach (ConfigPair pair in list.listPairs) {
				listPairs.Add((ConfigPair)pair.Clone());
			}
		}
		
		/// <summary>
		/// Indexer lookups are case-insensitive; setting appends when no string with that name
		/// exists.
		/// </summary>
		public string this[string index] {
			get { return GetString(index, false); }
			set { SetString(index, value, false); }
		}
	}
}

/*
 * Decides whether a ConfigPair matches: its key must equal the stored check string, compared with
 * or without case, and its data kind must be one the flags allow. The shorter constructors default
 * to case-sensitive and accept both kinds.
 */
using System;
using BaseTools.Configuration;

namespace BaseTools.Searching {
  public class PairValidator : IValidator<ConfigPair> {
    private string check;
    private bool casesens, acceptSection, acceptString;

    public PairValidator(string check) {
      this.check = check;
      this.casesens = true;
      this.acceptSection = true;
      this.acceptString = true;
    }
    public PairValidator(string check, bool casesens) {
      this.check = check;
      this.casesens = casesens;
      this.acceptSection = true;
      this.acceptString = true;
    }
    public PairValidator(string check, bool casesens, bool acceptSection, bool acceptString) {
      this.check = check;
      this.casesens = casesens;
      this.acceptSection = acceptSection;
      this.acceptString = acceptString;
    }

    public string Check { get { return check; } }
    public bool CaseSensitive { get { return casesens; } }
    public bool AcceptSection { get { return acceptSection; } }
    public bool AcceptString { get { return acceptString; } }

    public bool ItemValid(ConfigPair comp) {
      // Kind is tested before the key, so a disallowed list or string fails even with a matching
      // key; data that is neither kind goes straight to the key test.
      if((comp.DataIsList && !acceptSection) || (comp.DataIsString && !acceptString)) { return false; }
      if(casesens) {
        return String.Compare(comp.Key, check) == 0;
      } else {
        return String.Compare(comp.Key, check, true) == 0;
      }
    }
  }
}

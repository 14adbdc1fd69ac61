/*
 * Tests whether a string equals the stored check string, case-sensitive unless the two-argument
 * constructor turns that off.
 */
using System;

namespace BaseTools.Searching {
  public class StringValidator : IValidator<string> {
    private string check;
    private bool casesens;

    public StringValidator(string check) {
      this.check = check;
      this.casesens = true;
    }
    public StringValidator(string check, bool casesens) {
      this.check = check;
      this.casesens = casesens;
    }

    public string Check { get { return check; } }
    public bool CaseSensitive { get { return casesens; } }

    public bool ItemValid(string comp) {
      if(casesens) {
        return String.Compare(comp, check) == 0;
      } else {
        // Passing true makes String.Compare ignore case; a zero result means equal.
        return String.Compare(comp, check, true) == 0;
      }
    }
  }
}

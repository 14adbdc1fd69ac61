using BaseTools.Configuration;

namespace BaseTools.Searching {
  /// <summary>
  /// Validator to check for pairs that have lists.
  /// </summary>
  public class PairListValidator : IValidator<ConfigPair> {

    /// <summary>
    /// Returns that the pair is a valid pair with list as data.
    /// </summary>
    public bool ItemValid(ConfigPair p) {
      // A null Data is not a ConfigList, so it fails.
      return p.Data is ConfigList;
    }
  }
}

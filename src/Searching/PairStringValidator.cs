using BaseTools.Configuration;

namespace BaseTools.Searching {
  /// <summary>
  /// Validator to check for pairs that have strings.
  /// </summary>
  public class PairStringValidator : IValidator<ConfigPair> {

    /// <summary>
    /// Returns that the pair is a valid pair with Data as a string.
    /// </summary>
    public bool ItemValid(ConfigPair p) {
      // Null data fails, since null is not a string.
      return p.Data is string;
    }
  }
}

/*
 * Bit flags classifying parse events; each member is a distinct power of two.
 */
namespace BaseTools.Strings
{
	/// <summary>
	/// Flags allows combining members with bitwise OR, e.g. OpenQuote | CloseQuote = 96.
	/// </summary>
	[System.Flags]
	public enum ParseType
	{
		None			= 0,
		OpenComment		= 1,
		CloseComment    = 2,
		LineComment     = 4,
		Special         = 8,
		BeginEscape     = 16,
		OpenQuote       = 32,
		CloseQuote      = 64,
		ToggleQuote     = 128,
		Whitespace      = 256,
		Newline         = 512,
		AddLine         = 1024,
	}
}

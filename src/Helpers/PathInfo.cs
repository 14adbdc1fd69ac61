/*
 * Enumerates path kinds (absolute, network, relative) with explicit integer values.
 */
namespace BaseTools.Helpers
{
	public enum PathInfo
	{
		Absolute = 0,
		Network	 = 1,
		Relative = 2
	}
}

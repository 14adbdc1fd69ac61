/*
 * Generic predicate contract that decides whether one item matches.
 */
namespace BaseTools.Searching
{
	public interface IValidator<SearchType>
	{
		bool ItemValid (SearchType type);
	}
}

/*
 * Contract for reading characters one at a time through Available, Next and Unread.
 */
using BaseTools.Searching;

namespace BaseTools.Strings
{
	public interface ICharStream
	{
		bool Available();
		char Next();
		void Unread();
	}
}

/*
 * File entry attributes: None means no attribute; Directory marks a directory.
 */
namespace Neurotec.IO
{
	public enum NFileAttributes
	{
		None = 0,
		Directory = 1
	}
}

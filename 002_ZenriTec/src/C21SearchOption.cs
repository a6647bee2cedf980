/*
 * Search modes: key frame, exact match, next or previous.
 */
namespace ZenriTec
{
	public enum C21SearchOption
	{
		C21SEARCH_KEYFRAME = 0,
		C21SEARCH_EXACT = 1,
		C21SEARCH_NEXT = 2,
		C21SEARCH_PREVIOUS = 3
	}
}

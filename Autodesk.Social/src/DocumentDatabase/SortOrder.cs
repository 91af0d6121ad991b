/*
 * Sort direction. Descending is zero, so it is the default value.
 */
namespace Autodesk.Social.DocumentDatabase
{
	public enum SortOrder
	{
		Descending = 0,
		Ascending = 1
	}
}

/*
 * Sort direction, where the zero value None is the default.
 */
namespace WWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWW
{
    internal enum SortOrder : int
    {
        None = 0,
        Ascending = 1,
        Descending = 2,
    }
}

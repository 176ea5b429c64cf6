/*
 * Search variants: find only, from a start position, or the next match.
 */
namespace JalvoRia.Xlsx
{
    internal enum SearchMode
    {
        FindOnly,
        FindOfStartPos,
        FindOfNext,
    }
}

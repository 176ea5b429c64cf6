/*
 * Clipping choices: none, or by block, row or column.
 */
namespace JalvoRia.Xlsx
{
    internal enum ClipMode
    {
        NoClip,
        Block,
        Row,
        Column,
    }
}

/*
 * Kinds of drawing object; Unknown is the zero default.
 */
namespace JalvoRia.Xlsx
{
    internal enum XlsxDrawType
    {
        Unknown,
        Picture,
        Shape,
        Connect,
        Group,
        GraphicFrame,
    }
}

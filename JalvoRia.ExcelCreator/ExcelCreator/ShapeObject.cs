/*
 * Holds a shape's OLE object position, metafile handle and image bytes; ShapeInfo.Dispose frees a
 * nonzero handle.
 */
namespace JalvoRia.ExcelCreator
{
	public class ShapeObject
	{
		public int pos;

		public int handle;

		// OLE オブジェクトイメージ
		public byte[] oleImage = null;
	}
}

/*
 * Holds a shape's fill style flag plus its foreground and background colors.
 */
using System.Drawing;

namespace JalvoRia.ExcelCreator
{
	public class ShapeFill
	{
		/// <summary> 1=塗りつぶす</summary>
		public uint style;

		public Color foreColor;

		public Color backColor;
	}
}

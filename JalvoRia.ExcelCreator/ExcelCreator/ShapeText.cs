using System.Drawing;

namespace JalvoRia.ExcelCreator
{
	/// <summary>
	/// Text layout of a shape; ShapeInfo sets pos to -1 so a new shape has no text.
	/// </summary>
	public class ShapeText
	{
		/// <summary> 横方向文字配置 0=左,1=中央,2=右 </summary>
		public byte alcH;

		/// <summary> 縦方向文字配置 0=上,1=中央,2=下 </summary>
		public byte alcV;

		/// <summary> 図形上の枠付き文字配置 0=左,1=中央,2=右</summary>
		public byte alcO97;

		/// <summary> 図形上の枠付き文字の左右開け量 0,6.4,16.0,28.8point</summary>
		public byte space;

		/// <summary> 文字列の位置 -1は文字列なし</summary>
		public long pos;

		/// <summary> 文字列の余白</summary>
		public Rectangle margin;
	}
}

using System.Drawing;

namespace JalvoRia.ExcelCreator
{
	/// <summary>
	/// Line attributes of a shape: width, dash style, colours and arrowheads at each end.
	/// </summary>
	public class ShapeLine
	{
		/// <summary> 0.01ポイント </summary>
		public int width;

		/// <summary> 0x0=実線;0x1=破線;0x2=長破線;0x3=点/鎖線;0x4=点線;0x5=実線 </summary>
		public uint style;

		/// <summary>
		/// Line colour drawn for the stroke.
		/// </summary>
		public Color foreColor;

		public Color backColor;

		/// <summary> 線の始点の矢印の種類 </summary>
		public byte arrowStyleS;

		/// <summary> 線の始点の矢印の大きさ </summary>
		public byte arrowSizeS;

		/// <summary> 線の終点の矢印の種類 </summary>
		public byte arrowStyleE;

		/// <summary> 線の終点の矢印の大きさ </summary>
		public byte arrowSizeE;
	}
}

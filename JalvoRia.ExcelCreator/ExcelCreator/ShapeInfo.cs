using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace JalvoRia.ExcelCreator
{
	/// <summary>
	/// Shape attributes for one drawn object; owns the metafile handle in shapeObject, so dispose
	/// each instance once it is no longer drawn.
	/// </summary>
	public class ShapeInfo : IDisposable
	{
		protected bool disposed;

		[DllImport("gdi32.dll")]
		private static extern bool DeleteEnhMetaFile(IntPtr hEnhMetaFile);

		public string name = "";

		/// <summary> 
		/// 図形の種類 0:長方形 3:直線 4:楕円 10:ボタン 11:グラフ 16:テキストボックス  21:グループ
		/// 24;オブジェクト枠 28:ピクチャ 37:ワードアート 100:グラフィティ線 149:表 200:自動図形
		///</summary>
		public int shapeType;

		/// <summary> 回転角度 時計回りで0.1度単位で0～359.9 </summary>
		public int angle;

		/// <summary> 座標調整点1 直線を除く </summary>
		public int yellowPoint1;

		/// <summary> 座標調整点2 oval以外 </summary>
		public int yellowPoint2;

		/// <summary> 図形の座標</summary>
		public Rectangle rect;

		/// <summary> グループの中の図形の座標</summary>
		public Rectangle rectRelative;

		/// <summary> 貼り付け画像 </summary>
		public byte[] image;

		/// <summary> 貼り付け画像のタイプ</summary>
		public Type imageType;

		/// <summary> 左右反転 </summary>
		public bool flipH;

		/// <summary> 上下反転 </summary>
		public bool flipV;

		public ShapeLine shapeLine = new ShapeLine();

		public ShapeFill shapeFill = new ShapeFill();

		public ShapeText shapeText = new ShapeText();

		public ShapeObject shapeObject = new ShapeObject();

		/// <summary> 描画シートの種類 0:ワークシート 1:グラフシート 2:ＶＢモジュール</summary>
		public int drawType;

		/// <summary>
		/// Marks a new shape as having no text, no OLE object and no line or fill style.
		/// </summary>
		public ShapeInfo()
		{
			shapeText.pos = -1;
			shapeObject.pos = -1;
			// Storing the handle as int truncates a pointer wider than 32 bits.
			shapeObject.handle = (int)IntPtr.Zero;
			shapeLine.style = shapeFill.style = 0;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Safe to call more than once; the disposed flag makes later calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					// OLE オブジェクトイメージハンドルの開放
					if (shapeObject.handle != 0)
					{
						// The handle field is not reset after deletion; the disposed flag alone
						// prevents a second delete.
						DeleteEnhMetaFile((IntPtr)(shapeObject.handle));
					}
				}
				disposed = true;
			}
		}
	}
}

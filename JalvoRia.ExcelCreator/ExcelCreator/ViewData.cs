using System;
using System.Collections.Generic;
using System.Drawing;

namespace JalvoRia.ExcelCreator
{
	/// <summary>
	/// Printable view of one sheet; owns its ShapeInfo objects and disposes them with the view.
	/// </summary>
	public class ViewData : IDisposable
	{
		protected bool disposed;

		/// <summary> Sheet番号 </summary>
		public int sheetNo = -1;

		/// <summary> 印刷倍率 </summary>
		public int scale;

		/// <summary> 用紙サイズ </summary>
		public int paperKind;

		/// <summary> 用紙のサイズ情報 </summary>
		public PaperInfo paperInfo;

		/// <summary> 用紙の方向 1=縦 2=横 </summary>
		public int orientation;

		/// <summary> 用紙解像度 </summary>
		public int resolution;

		/// <summary> セルの書式情報数 </summary>
		public int attrCount;

		/// <summary> セルのフォント情報数 </summary>
		public int fontCount;

		/// <summary> ヘッダ余白 </summary>
		public int headerMargin;

		/// <summary> フッタ余白 </summary>
		public int footerMargin;

		/// <summary> 用紙幅 </summary>
		public int paperWidth;

		/// <summary> 用紙高さ </summary>
		public int paperHeight;

		/// <summary> ページ数 </summary>
		public int pageRectCount;

		/// <summary> セルのデータ情報数 </summary>
		public int dataCount;

		/// <summary> 用紙余白 </summary>
		public Rectangle marginArea;

		/// <summary> ページ位置</summary>
		public List<Rectangle> pageRect = new List<Rectangle>();

		/// <summary> 繰り返し行の印刷ページ位置</summary>
		public List<Rectangle> pagePrintTitle = new List<Rectangle>();

		/// <summary> セルのデータ </summary>
		public List<CellData> cellData = new List<CellData>();

		/// <summary> セルの書式情報 </summary>
		public List<CellAttrInfo> attrInfo = new List<CellAttrInfo>();

		/// <summary> フォント情報 </summary>
		public List<FontInfo> fontInfo = new List<FontInfo>();

		/// <summary> Sheet名 </summary>
		public string sheetName;

		/// <summary> セル幅情報 </summary>
		public int[] cellWidth;

		/// <summary> セル高さ情報 </summary>
		public int[] cellHeight;

		/// <summary> 改ページ情報（垂直)</summary>
		public List<int> breakV = new List<int>();

		/// <summary> 改ページ情報（水平）</summary>
		public List<int> breakH = new List<int>();

		/// <summary> 図形属性情報 </summary>
		public List<ShapeInfo> shapeInfo = new List<ShapeInfo>();

		/// <summary> データ文字列書式情報 </summary>
		public string[] formatArray;

		/// <summary> ヘッダ文字列 </summary>
		public string headerString;

		/// <summary> フッタ文字列 </summary>
		public string footerString;

		/// <summary> 印刷範囲文字列 </summary>
		public string area;

		/// <summary> 基準セル </summary>
		public Point offset = new Point(0, 0);

		/// <summary> デフォルトフォント色 </summary>
		public int defFontColor;

		/// <summary> デフォルトフォント書式 </summary>
		public int defFontStyle;

		/// <summary> デフォルトフォント下線 </summary>
		public int defFontULine;

		/// <summary> デフォルトフォント名 </summary>
		public string defFontName = "MS UI Gothic";

		/// <summary> デフォルトフォントサイズ </summary>
		public double defFontPoint = 11;

		/// <summary> 印刷位置情報表示中か </summary>
		public bool isVisible = true;

		/// <summary> 調整前の余白 </summary>
		public Rectangle marginOrg;
		/// <summary> 調整前のヘッダ余白 </summary>
		public int headerOrg;
		/// <summary> 調整前のフッタ余白 </summary>
		public int footerOrg;
		/// <summary> 調整前の用紙幅 </summary>
		public int paperWidthOrg;
		/// <summary> 調整前の用紙高さ </summary>
		public int paperHeightOrg;
		/// <summary> 調整前の描画領域セル幅情報 </summary>
		public int[] widthOrg;
		/// <summary> 調整前の描画領域セル高さ情報 </summary>
		public int[] heightOrg;
		/// <summary> ユーザー用紙か </summary>
		public bool userPaper;
		/// <summary> 図形属性数 </summary>
		public int shapeCount;

		/// <summary> 印刷順序 </summary>
		public int order;
		/// <summary> ページ中央の配置 </summary>
		public int center;
		/// <summary> 改ページ情報をセットしたか </summary>
		public bool setPage;
		/// <summary> 全項目セット終了を確認 </summary>
		public bool isComplete;

		/// <summary> ヘッダ/フッタをページ余白に合わせるか </summary>
		public bool alignWithMargins = true;

		/// <summary> 用紙名 </summary>
		public string paperName = "";

		/// <summary> セル結合範囲情報 </summary>
		public Rectangle[] mergeRectArray;

		/// <summary> ゼロ値を表示するか </summary>
		internal bool isDspZeros;

		/// <summary> データの入力規則 </summary>
		public DataValidation[] dataValidations;

		/// <summary> 印刷範囲 </summary>
		public Rectangle[] printAreas;

		/// <summary> 繰り返し行列の印刷範囲 </summary>
		public Rectangle printTitle;

		/// <summary> 条件付き書式 </summary>
		public ConditionalFormatting[] conditionalFormattings;

		/// <summary> 条件付き書式による一致した書式 </summary>
		public Dictionary<Point, Formatting> matchedFormattings;

		/// <summary> ハイパーリンク </summary>
		public Hyperlink[] hyperlinks;

		/// <summary> 名前の一覧 </summary>
		public List<string> nameArray;

		/// <summary> 画像 </summary>
		public List<CanvasImage> canvasImages = new List<CanvasImage>();

		/// <summary>
		/// Lists start empty; sheetNo stays -1 until a sheet is assigned.
		/// </summary>
		public ViewData()
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposes shapes before Clear, because Clear empties shapeInfo and the handles would
		/// otherwise never be released. After this the list fields are null, so Clear or
		/// PageRectClear would throw a NullReferenceException.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					// 図形情報を解放
					for (int n = this.shapeInfo.Count, i = 0; i < n;  i++)
					{
						this.shapeInfo[i].Dispose();
					}

					Clear();
					// Lists are set to null so the view cannot be reused after disposal.
					pageRect = null;
					pagePrintTitle = null;
					cellData = null;
					attrInfo = null;
					fontInfo = null;
					breakV = null;
					breakH = null;
					shapeInfo = null;
				}
				disposed = true;
			}
		}

		/// <summary>
		/// Empties the collected lists but leaves the count fields such as pageRectCount, dataCount
		/// and shapeCount unchanged. Shapes removed here are not disposed, so call it only after
		/// their handles are released.
		/// </summary>
		public void Clear()
		{
			pageRect.Clear();
			pagePrintTitle.Clear();
			cellData.Clear();
			attrInfo.Clear();
			fontInfo.Clear();
			breakV.Clear();
			breakH.Clear();
			shapeInfo.Clear();
		}

		/// <summary> ページ数情報の初期化 </summary>
		public void PageRectClear()
		{
			pageRectCount = 0;
			pageRect.Clear();
			pagePrintTitle.Clear();
		}
	}
}

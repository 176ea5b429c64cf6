namespace JalvoRia.ExcelCreator {

	using System;

	/// <summary>
	/// セルの書式情報 (配置、罫線、塗りつぶし、保護、フォントと表示形式の番号)
	/// </summary>
	/// <remarks>
	/// Colours (icv*) are 0x00BBGGRR values. Line styles (dg*) and the pattern (fls) are style
	/// numbers where 0 means none.
	/// </remarks>
	public class CellAttrInfo {
		/// <summary>
		/// 表示形式の番号
		/// </summary>
		public Int16 ifmt;
		/// <summary>
		/// フォントの番号
		/// </summary>
		public Int16 ifnt;

		/// <summary>
		/// 横位置
		/// </summary>
		public Int16 alc;
		/// <summary>
		/// 縦位置
		/// </summary>
		public Int16 alcV;
		/// <summary>
		/// 縦書き (1 で縦書き)
		/// </summary>
		public Int16 alcO;
		/// <summary>
		/// 文字の回転角度 (255 は縦書き)
		/// </summary>
		public Int16 trot;
		/// <summary>
		/// 折り返して全体を表示する
		/// </summary>
		public Int16 fWrap;
		/// <summary>
		/// 縮小して全体を表示する
		/// </summary>
		public Int16 fShrinkToFit;
		/// <summary>
		/// セルを結合する
		/// </summary>
		public Int16 fMergeCell;
		/// <summary>
		/// インデント
		/// </summary>
		public Int16 cIndent;

		/// <summary>
		/// 上罫線の種類
		/// </summary>
		public Int16 dgTop;
		/// <summary>
		/// 下罫線の種類
		/// </summary>
		public Int16 dgBottom;
		/// <summary>
		/// 左罫線の種類
		/// </summary>
		public Int16 dgLeft;
		/// <summary>
		/// 右罫線の種類
		/// </summary>
		public Int16 dgRight;
		/// <summary>
		/// 斜線の種類
		/// </summary>
		public Int16 dgDiag;
		/// <summary>
		/// 斜線の向き (1 右下がり、2 右上がり、3 両方)
		/// </summary>
		public Int16 grbitDiag;
		/// <summary>
		/// 上罫線の色
		/// </summary>
		public int icvTop;
		/// <summary>
		/// 下罫線の色
		/// </summary>
		public int icvBottom;
		/// <summary>
		/// 左罫線の色
		/// </summary>
		public int icvLeft;
		/// <summary>
		/// 右罫線の色
		/// </summary>
		public int icvRight;
		/// <summary>
		/// 斜線の色
		/// </summary>
		public int icvDiag;

		/// <summary>
		/// 塗りつぶしのパターン
		/// </summary>
		public Int16 fls;
		/// <summary>
		/// パターンの色
		/// </summary>
		public int icvFore;
		/// <summary>
		/// 背景色
		/// </summary>
		public int icvBack;

		/// <summary>
		/// セルをロックする
		/// </summary>
		public Int16 fLocked;
		/// <summary>
		/// 数式を表示しない
		/// </summary>
		public Int16 fHidden;
	}
}

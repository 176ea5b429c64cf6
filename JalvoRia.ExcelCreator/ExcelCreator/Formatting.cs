namespace JalvoRia.ExcelCreator {

	using System;

	/// <summary>
	/// 書式情報
	/// </summary>
	public class Formatting : CellAttrInfo {
		/// <summary>
		/// 書式コード
		/// </summary>
		public string formatCode;

		/// <summary>
		/// フォントが太文字に設定されている場合(-1 は未設定)
		/// </summary>
		public int b = -1;

		/// <summary>
		/// フォントが斜体に設定されている場合(-1 は未設定)
		/// </summary>
		public int i = -1;

		/// <summary>
		/// フォントに打ち消し線が設定されている場合(-1 は未設定)
		/// </summary>
		public int strike = -1;

		/// <summary>
		/// フォントに下線が設定されている場合(-1 は未設定)
		/// </summary>
		public int u = -1;

		/// <summary>
		/// 色インデックス
		/// </summary>
		public UInt32 indexed;

		/// <summary>
		/// indexed を使用するときのフラグ
		/// </summary>
		public bool _auto;

		/// <summary>
		/// RGB値
		/// </summary>
		public UInt32 rgb;

		/// <summary>
		/// テーマインデックス
		/// </summary>
		public UInt32 theme;

		/// <summary>
		/// 明度
		/// </summary>
		public double tint;

		/// <summary>
		/// すべての書式設定を未設定状態にして返す
		/// </summary>
		public Formatting() {
			// -1 marks each attribute as unset, so it can be told apart from a real value of 0.
			ifmt = -1;  // NumberFormat record
			ifnt = -1;  // Font record
			fls = -1;   // Pattern
			alc = -1;   // horizontal alignment
			alcV = -1;  // vertical alignment

			// 囲い
			dgLeft = -1;
			icvLeft = -1;
			icvTop = -1;
			dgTop = -1;

			icvRight = -1;
			dgRight = -1;
			icvBottom = -1;
			dgBottom = -1;
			icvDiag = -1;
			dgDiag = -1;
		}

		/// <summary>
		/// フォーマットを複製して返します
		/// </summary>
		/// <returns>フォーマット情報</returns>
		public Formatting CopyTo() {
			// Copies field by field. A field added to this class or to CellAttrInfo must also be
			// listed here, or copies fall back to the constructor defaults.
			return new Formatting() {
				ifnt = ifnt,
				ifmt = ifmt,
				alc = alc,
				fWrap = fWrap,
				alcV = alcV,
				alcO = alcO,
				dgTop = dgTop,
				dgLeft = dgLeft,
				dgRight = dgRight,
				dgBottom = dgBottom,
				icvTop = icvTop,
				icvBottom = icvBottom,
				icvLeft = icvLeft,
				icvRight = icvRight,
				fls = fls,
				icvFore = icvFore,
				icvBack = icvBack,
				fShrinkToFit = fShrinkToFit,
				fMergeCell = fMergeCell,
				grbitDiag = grbitDiag,
				dgDiag = dgDiag,
				icvDiag = icvDiag,
				cIndent = cIndent,
				trot = trot,
				fLocked = fLocked,
				fHidden = fHidden,
				formatCode = formatCode,
				b = b,
				i = i,
				strike = strike,
				u = u,
				indexed = indexed,
				_auto = _auto,
				rgb = rgb,
				theme = theme,
				tint = tint,
			};
		}
	}
}

/*
 * A designer-facing cell or range with zero-based start and end row and column indexes, shown
 * through CellPositionConverter and rendered by ToString as an A1-style address. Each index setter
 * recomputes rangeCell from IsRangeCell, so a value written to RangeCell holds only until the next
 * index change.
 */
namespace JalvoRia.ExcelCreator.Design {
	using System.ComponentModel;

	/// <summary>
	/// デザイナで扱うセルの座標
	/// </summary>
	[TypeConverter( typeof( CellPositionConverter ) )]
	public class CellPosition {

		private int startRowIndex;
		private int startColumnIndex;
		private int endRowIndex;
		private int endColumnIndex;
		private bool rangeCell;

		/// <summary>
		/// 開始行番号
		/// </summary>
		[PropertyDisplayName( "開始行番号" )]
		public int StartRowIndex {
			get { return startRowIndex; }
			set {
				startRowIndex = value;
				rangeCell = IsRangeCell;
			}
		}

		/// <summary>
		/// 開始列番号
		/// </summary>
		[PropertyDisplayName( "開始列番号" )]
		public int StartColumnIndex {
			get { return startColumnIndex; }
			set {
				startColumnIndex = value;
				rangeCell = IsRangeCell;
			}
		}

		/// <summary>
		/// 終了行番号
		/// </summary>
		[PropertyDisplayName( "終了行番号" )]
		public int EndRowIndex {
			get { return endRowIndex; }
			set {
				endRowIndex = value;
				rangeCell = IsRangeCell;
			}
		}

		/// <summary>
		/// 終了列番号
		/// </summary>
		[PropertyDisplayName( "終了列番号" )]
		public int EndColumnIndex {
			get { return endColumnIndex; }
			set {
				endColumnIndex = value;
				rangeCell = IsRangeCell;
			}
		}

		/// <summary>
		/// 範囲指定のセルなら、真
		/// </summary>
		[Browsable( false )]
		public bool RangeCell {
			get { return rangeCell; }
			set { rangeCell = value; }
		}

		/// <summary>
		/// "A1" や "A1:B2" 形式のアドレスを返す
		/// </summary>
		public override string ToString() {
			// Rows are printed one-based, and the end part is added only when it differs from the
			// start. Start (row 1, column 0) with the same end gives "A2"; with end (row 2, column
			// 1) it gives "A2:B3".
			string address = ColumnName( startColumnIndex ) + ( startRowIndex + 1 ).ToString();

			if ( ( startColumnIndex != endColumnIndex ) || ( startRowIndex != endRowIndex ) ) {
				address += ":" + ColumnName( endColumnIndex ) + ( endRowIndex + 1 ).ToString();
			}

			return address;
		}

		/// <summary>
		/// 列番号(０から始まる)から列名を作る
		/// </summary>
		private static string ColumnName( int column ) {
			// Uses the same arithmetic as PosToAddress in the non-designer CellPosition: column 0
			// gives "A", 26 gives "AA" and 702 gives "AAA".
			int idx = 16873 + column + 1;
			string name = "";

			if ( ( column + 1 ) > 702 ) {
				name += (char)( 'A' + ( idx % 17576 ) / 676 );
			}
			if ( ( column + 1 ) > 26 ) {
				name += (char)( 'A' + ( idx % 676 ) / 26 );
			}
			name += (char)( 'A' + ( idx % 26 ) );

			return name;
		}

		private bool IsRangeCell {
			get {
				if ( startColumnIndex != endColumnIndex ) {
					return true;
				}
				if ( startRowIndex != endRowIndex ) {
					return true;
				}
				return false;
			}
		}
	}
}

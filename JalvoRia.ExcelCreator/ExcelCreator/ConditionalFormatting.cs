namespace JalvoRia.ExcelCreator {
	using System.Drawing;
	using System.Collections.Generic;

	/// <summary>
	/// 条件付き書式ルール
	/// </summary>
	public class ConditionalFormattingRule {
		/// <summary>
		/// タイプ
		/// </summary>
		public int type;
		/// <summary>
		/// 条件に一致した場合の書式
		/// </summary>
		public Formatting dxf;

		/// <summary>
		/// 評価順序
		/// </summary>
		public int priority;

		/// <summary>
		/// 条件が一致した場合に、優先順位の低いルールに適用させるか
		/// </summary>
		public int stopIfTrue;


		/// <summary>
		/// 演算子の種類
		/// </summary>
		public int _operator;

		/// <summary>
		/// 判定式
		/// </summary>
		public string[] formula;

		/// <summary>
		/// Not set by the constructor, so it stays null until assigned.
		/// </summary>
		public Point[] fitPosition;

		/// <summary>
		/// 期間
		/// TimePeriod の場合
		/// </summary>
		public string timePeriod;

		/// <summary>
		/// Top10 の場合、順位
		/// </summary>
		public int rank;

		/// <summary>
		/// パーセンテージならば、真。
		/// Top10 の場合、順位を％表示する
		/// </summary>
		public bool percent;

		/// <summary>
		/// 下から指定なら真
		/// Top10 の場合、最下位から表示する
		/// </summary>
		public bool bottom;

		/// <summary>
		/// 平均値より上ならば真
		/// </summary>
		public bool aboveAverage;

		/// <summary>
		/// 平均値を含める
		/// </summary>
		public bool equalAverage;

		/// <summary>
		/// 標準偏差の量
		/// </summary>
		public int stdDev;

		/// <summary>
		/// テキスト
		/// </summary>
		public string text;

		/// <summary>
		/// 対象セルの位置
		/// </summary>
		public List<CellPosition> cellPositions = new List<CellPosition>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ConditionalFormattingRule() {

		}
	}

	/// <summary>
	/// 条件付き書式
	/// </summary>
	public class ConditionalFormatting {

		/// <summary>
		/// ルール
		/// </summary>
		public List<ConditionalFormattingRule> cfRules = new List<ConditionalFormattingRule>();

		/// <summary>
		/// 適用する範囲
		/// </summary>
		public List<CellPosition> cellPositions = new List<CellPosition>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ConditionalFormatting() {

		}

	}
}

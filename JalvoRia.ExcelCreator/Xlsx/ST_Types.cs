/*
 * Maps the string values of enumerated simple types to small int codes and back. Each ST_ class
 * holds a names array in which the position is the code, and passes it to ST_List together with
 * the code to return for an unknown name. Arrays that begin with null reserve code 0 for "not
 * specified", so their first real value is 1. In arrays without that null slot, real values start
 * at 0, and an unknown name usually also gives 0, the first value. ST_CfType and
 * ST_ConditionalFormattingOperatorType return -1 instead.
 */
using System;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// ST_* の値の一覧から番号・名前を引く共通処理
	/// </summary>
	internal static class ST_List {
		// 一覧での位置 (なければ notFound)
		internal static int GetIndex(string[] names, string name, int notFound) {
			// A null name returns notFound without searching, even in tables that hold null at
			// slot 0.
			if (name == null) {
				return notFound;
			}
			// Array.IndexOf uses string equality, so matching is exact and case-sensitive: "Left"
			// does not match "left" and falls to notFound.
			int index = Array.IndexOf(names, name);
			return (index < 0) ? notFound : index;
		}

		// 位置の名前 (範囲外は null)
		internal static string GetName(string[] names, int index) {
			// A negative or too-large code gives null instead of throwing, and so does code 0 in a
			// table whose first slot is null.
			return (index >= 0 && index < names.Length) ? names[index] : null;
		}
	}

	/// <summary>
	/// ST_HorizontalAlignment (1 から。0 は指定なし)
	/// </summary>
	internal static class ST_HorizontalAlignment {
		/// <summary>
		/// Nine slots: "left" is 2, "center" 3 and "distributed" 8. An unknown or null name gives
		/// 0.
		/// </summary>
		private static readonly string[] names = { null, "general", "left", "center", "right", "fill", "justify", "centerContinuous", "distributed" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		/// <summary>
		/// The count includes the null slot, so it is 9 here, one more than the number of real
		/// values.
		/// </summary>
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_VerticalAlignment (1 から。0 は指定なし)
	/// </summary>
	internal static class ST_VerticalAlignment {
		/// <summary>
		/// Six slots: "top" is 1, "center" 2 and "distributed" 5. An unknown name gives 0.
		/// </summary>
		private static readonly string[] names = { null, "top", "center", "bottom", "justify", "distributed" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_VerticalAlignRun (1 baseline, 2 superscript, 3 subscript。0 は指定なし)
	/// </summary>
	internal static class ST_VerticalAlignRun {
		/// <summary>
		/// An unknown name gives 0, the same code as no vertAlign at all; CT_font.SetFontKey stores
		/// this code.
		/// </summary>
		private static readonly string[] names = { null, "baseline", "superscript", "subscript" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_UnderlineValues (0 none, 1 single, 2 double, 3 singleAccounting, 4 doubleAccounting)
	/// </summary>
	internal static class ST_UnderlineValues {
		/// <summary>
		/// There is no null slot, so "none" is 0 and an unknown underline name is read as "none".
		/// </summary>
		private static readonly string[] names = { "none", "single", "double", "singleAccounting", "doubleAccounting" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_PatternType (1 none, 2 solid ...。0 は指定なし)
	/// </summary>
	internal static class ST_PatternType {
		/// <summary>
		/// A missing patternType gives 0 while an explicit "none" gives 1, so the two stay apart.
		/// "solid" is 2 and "gray125" is 18.
		/// </summary>
		private static readonly string[] names = {
			null, "none", "solid", "mediumGray", "darkGray", "lightGray", "darkHorizontal", "darkVertical", "darkDown", "darkUp",
			"darkGrid", "darkTrellis", "lightHorizontal", "lightVertical", "lightDown", "lightUp", "lightGrid", "lightTrellis",
			"gray125", "gray0625"
		};
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_BorderStyle (1 none, 2 thin ...。0 は指定なし)
	/// </summary>
	internal static class ST_BorderStyle {
		/// <summary>
		/// As with patterns, 0 means no style and 1 means an explicit "none". "thin" is 2, "double"
		/// 7 and "slantDashDot" 14.
		/// </summary>
		private static readonly string[] names = {
			null, "none", "thin", "medium", "dashed", "dotted", "thick", "double", "hair", "mediumDashed", "dashDot",
			"mediumDashDot", "dashDotDot", "mediumDashDotDot", "slantDashDot"
		};
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_SchemeColorVal (1 bg1, 2 tx1, 3 bg2, 4 tx2, 5-10 accent1-6, 11 hlink, 12 folHlink, 13 dk1, 14 lt1, 15 dk2, 16 lt2, 17 phClr。
	/// 0 は指定なし)。テーマの色番号 n は n + 1。
	/// </summary>
	internal static class ST_SchemeColorVal {
		private static readonly string[] names = {
			null, "bg1", "tx1", "bg2", "tx2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6",
			"hlink", "folHlink", "dk1", "lt1", "dk2", "lt2", "phClr"
		};
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }

		/// <summary>
		/// システムの色を使う番号の色 (0xRRGGBB)。bg1 / lt1 はウィンドウの背景 (白)、tx1 / dk1 は文字 (黒)
		/// </summary>
		internal static int GetColorFromIndex(int index) {
			// Only codes 1 (bg1) and 14 (lt1) give white 0xFFFFFF. Every other code gives black
			// 0x000000, including tx1, dk1, the accents, 0 and out-of-range values.
			switch (index) {
			case 1:
			case 14:
				return 0xFFFFFF;
			default:
				return 0x000000;
			}
		}
	}

	/// <summary>
	/// ST_CfType (条件付き書式の種類。0 から、なければ -1)
	/// </summary>
	internal static class ST_CfType {
		/// <summary>
		/// "expression" is 0, so an unknown type gets -1, which keeps it apart from "expression".
		/// "cellIs" is 1 and "aboveAverage" 17.
		/// </summary>
		private static readonly string[] names = {
			"expression", "cellIs", "colorScale", "dataBar", "iconSet", "top10", "uniqueValues", "duplicateValues",
			"containsText", "notContainsText", "beginsWith", "endsWith", "containsBlanks", "notContainsBlanks",
			"containsErrors", "notContainsErrors", "timePeriod", "aboveAverage"
		};
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, -1); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_ConditionalFormattingOperator (0 から、なければ -1)
	/// </summary>
	internal static class ST_ConditionalFormattingOperatorType {
		/// <summary>
		/// "lessThan" is 0, "between" is 6 and an unknown operator gives -1. The same words are
		/// numbered differently in ST_DataValidationOperatorType, so codes from the two tables must
		/// not be mixed.
		/// </summary>
		private static readonly string[] names = {
			"lessThan", "lessThanOrEqual", "equal", "notEqual", "greaterThanOrEqual", "greaterThan", "between", "notBetween",
			"containsText", "notContains", "beginsWith", "endsWith"
		};
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, -1); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_DataValidationType (0 none, 1 whole, 2 decimal, 3 list, 4 date, 5 time, 6 textLength, 7 custom)
	/// </summary>
	internal static class ST_DataValidationType {
		/// <summary>
		/// An unknown type gives 0, the same code as "none"; "list" is 3.
		/// </summary>
		private static readonly string[] names = { "none", "whole", "decimal", "list", "date", "time", "textLength", "custom" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_DataValidationOperator (0 between, 1 notBetween, 2 equal, 3 notEqual, 4 lessThan, 5 lessThanOrEqual,
	/// 6 greaterThan, 7 greaterThanOrEqual)
	/// </summary>
	internal static class ST_DataValidationOperatorType {
		/// <summary>
		/// "between" is 0 here, and an unknown operator also gives 0, so it reads as "between".
		/// </summary>
		private static readonly string[] names = {
			"between", "notBetween", "equal", "notEqual", "lessThan", "lessThanOrEqual", "greaterThan", "greaterThanOrEqual"
		};
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_LineCapValues (0 rnd, 1 sq, 2 flat)
	/// </summary>
	internal static class ST_LineCapValues {
		/// <summary>
		/// An unknown cap name gives 0, "rnd".
		/// </summary>
		private static readonly string[] names = { "rnd", "sq", "flat" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_PresetLineDashVal (0 solid, 1 dot, 2 dash ...)
	/// </summary>
	internal static class ST_PresetLineDashValues {
		/// <summary>
		/// An unknown dash name gives 0, "solid". "sysDot" is 8 and "sysDashDotDot" 10.
		/// </summary>
		private static readonly string[] names = {
			"solid", "dot", "dash", "lgDash", "dashDot", "lgDashDot", "lgDashDotDot", "sysDash", "sysDot", "sysDashDot", "sysDashDotDot"
		};
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_LineEndType (0 none, 1 triangle, 2 stealth, 3 diamond, 4 oval, 5 arrow)
	/// </summary>
	internal static class ST_LineEndTypes {
		/// <summary>
		/// An unknown end type gives 0, "none"; "arrow" is 5.
		/// </summary>
		private static readonly string[] names = { "none", "triangle", "stealth", "diamond", "oval", "arrow" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_LineEndWidth / ST_LineEndLength (0 sm, 1 med, 2 lg)
	/// </summary>
	internal static class ST_LineEndSizes {
		/// <summary>
		/// The same table serves both width and length. An unknown size gives 0, "sm".
		/// </summary>
		private static readonly string[] names = { "sm", "med", "lg" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_CompoundLine (1 sng, 2 dbl, 3 thickThin, 4 thinThick, 5 tri。0 は none)。
	/// 文字の下線 (none, sng, dbl) にも使う。
	/// </summary>
	internal static class ST_CompoundLine {
		/// <summary>
		/// There is no null slot: "none" is 0 and "tri" is 5, so an unknown name reads as "none".
		/// </summary>
		private static readonly string[] names = { "none", "sng", "dbl", "thickThin", "thinThick", "tri" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_TextAlignType (1 l, 2 ctr, 3 r, 4 just, 5 dist, 6 thaiDist, 7 justLow。0 は指定なし)
	/// </summary>
	internal static class ST_TextAlignType {
		/// <summary>
		/// Slot 0 is null, so "l" is 1, "ctr" 2 and "justLow" 7. An unknown name gives 0.
		/// </summary>
		private static readonly string[] names = { null, "l", "ctr", "r", "just", "dist", "thaiDist", "justLow" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_TextAnchoringType (1 t, 2 ctr, 3 b, 4 just, 5 dist。0 は指定なし)
	/// </summary>
	internal static class ST_TextAnchoringType {
		/// <summary>
		/// "t" is 1, "ctr" 2 and "b" 3. An unknown name gives 0.
		/// </summary>
		private static readonly string[] names = { null, "t", "ctr", "b", "just", "dist" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_TextVerticalType (0 horz, 1 vert, 2 vert270, 3 wordArtVert, 4 eaVert, 5 mongolianVert, 6 wordArtVertRtl)
	/// </summary>
	internal static class ST_TextVerticalType {
		/// <summary>
		/// "horz" is 0, so an unknown name reads as horizontal text.
		/// </summary>
		private static readonly string[] names = { "horz", "vert", "vert270", "wordArtVert", "eaVert", "mongolianVert", "wordArtVertRtl" };
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}

	/// <summary>
	/// ST_ShapeType (既定の図形。1 から ECMA-376 の順。0 は指定なし)
	/// </summary>
	internal static class ST_ShapeType {
		/// <summary>
		/// The code is the position after the null slot, so "line" is 1, "triangle" 3 and "rect" 5.
		/// Inserting or removing a name renumbers every shape after it.
		/// </summary>
		private static readonly string[] names = {
			null, "line", "lineInv", "triangle", "rtTriangle", "rect", "diamond", "parallelogram", "trapezoid",
			"nonIsoscelesTrapezoid", "pentagon", "hexagon", "heptagon", "octagon", "decagon", "dodecagon", "star4", "star5",
			"star6", "star7", "star8", "star10", "star12", "star16", "star24", "star32", "roundRect", "round1Rect",
			"round2SameRect", "round2DiagRect", "snipRoundRect", "snip1Rect", "snip2SameRect", "snip2DiagRect", "plaque",
			"ellipse", "teardrop", "homePlate", "chevron", "pieWedge", "pie", "blockArc", "donut", "noSmoking", "rightArrow",
			"leftArrow", "upArrow", "downArrow", "stripedRightArrow", "notchedRightArrow", "bentUpArrow", "leftRightArrow",
			"upDownArrow", "leftUpArrow", "leftRightUpArrow", "quadArrow", "leftArrowCallout", "rightArrowCallout",
			"upArrowCallout", "downArrowCallout", "leftRightArrowCallout", "upDownArrowCallout", "quadArrowCallout",
			"bentArrow", "uturnArrow", "circularArrow", "leftCircularArrow", "leftRightCircularArrow", "curvedRightArrow",
			"curvedLeftArrow", "curvedUpArrow", "curvedDownArrow", "swooshArrow", "cube", "can", "lightningBolt", "heart",
			"sun", "moon", "smileyFace", "irregularSeal1", "irregularSeal2", "foldedCorner", "bevel", "frame", "halfFrame",
			"corner", "diagStripe", "chord", "arc", "leftBracket", "rightBracket", "leftBrace", "rightBrace", "bracketPair",
			"bracePair", "straightConnector1", "bentConnector2", "bentConnector3", "bentConnector4", "bentConnector5",
			"curvedConnector2", "curvedConnector3", "curvedConnector4", "curvedConnector5", "callout1", "callout2",
			"callout3", "accentCallout1", "accentCallout2", "accentCallout3", "borderCallout1", "borderCallout2",
			"borderCallout3", "accentBorderCallout1", "accentBorderCallout2", "accentBorderCallout3", "wedgeRectCallout",
			"wedgeRoundRectCallout", "wedgeEllipseCallout", "cloudCallout", "cloud", "ribbon", "ribbon2", "ellipseRibbon",
			"ellipseRibbon2", "leftRightRibbon", "verticalScroll", "horizontalScroll", "wave", "doubleWave", "plus",
			"flowChartProcess", "flowChartDecision", "flowChartInputOutput", "flowChartPredefinedProcess",
			"flowChartInternalStorage", "flowChartDocument", "flowChartMultidocument", "flowChartTerminator",
			"flowChartPreparation", "flowChartManualInput", "flowChartManualOperation", "flowChartConnector",
			"flowChartPunchedCard", "flowChartPunchedTape", "flowChartSummingJunction", "flowChartOr", "flowChartCollate",
			"flowChartSort", "flowChartExtract", "flowChartMerge", "flowChartOfflineStorage", "flowChartOnlineStorage",
			"flowChartMagneticTape", "flowChartMagneticDisk", "flowChartMagneticDrum", "flowChartDisplay", "flowChartDelay",
			"flowChartAlternateProcess", "flowChartOffpageConnector", "actionButtonBlank", "actionButtonHome",
			"actionButtonHelp", "actionButtonInformation", "actionButtonForwardNext", "actionButtonBackPrevious",
			"actionButtonEnd", "actionButtonBeginning", "actionButtonReturn", "actionButtonDocument", "actionButtonSound",
			"actionButtonMovie", "gear6", "gear9", "funnel", "mathPlus", "mathMinus", "mathMultiply", "mathDivide",
			"mathEqual", "mathNotEqual", "cornerTabs", "squareTabs", "plaqueTabs", "chartX", "chartStar", "chartPlus"
		};
		/// <summary>
		/// GetName(GetIndex(x)) returns x for every name in the table, and an unknown name comes
		/// back as null through code 0.
		/// </summary>
		internal static int GetIndex(string name) { return ST_List.GetIndex(names, name, 0); }
		internal static string GetName(int index) { return ST_List.GetName(names, index); }
		internal static int GetCount() { return names.Length; }
	}
}

/*
 * Converts chart XML attribute text into JalvoRia.Charting.Properties enum values, plus one
 * reverse mapping that turns a compound line type back into its token. Most enums come as a pair
 * of overloads. The XlsxBaseAttr overload returns a fixed default unless XlsxBaseAttr.IsValid
 * accepts the attribute, and only then passes attr.value to the string overload. The string
 * overload switches on exact, case-sensitive tokens, and null or unlisted text falls through to
 * that overload's own default. For several enums that default differs from the attribute
 * overload's default, so a missing attribute and an unknown value can give different results.
 * Nothing is cached, so every call is independent.
 */
namespace JalvoRia.Xlsx
{
	//'==============================================================================
	// XLSXのグラフ定義情報を読み取り・処理するクラス
	//'==============================================================================
	/// <summary>
	/// XLSXのグラフ定義情報を読み取り・処理するクラス
	/// </summary>
	internal sealed class ST_CHART_Schema
	{
		// XML項目をチェックし、取得するメソッド群
		#region XML項目をチェックし、取得するメソッド群

		public static string GetStringValue(XlsxBaseAttr attr)
		{
			// Stays null when IsValid rejects the attribute, so callers get null rather than an
			// empty string for an absent attribute and must check for it before using the text.
			string result = null;

			if (XlsxBaseAttr.IsValid(attr))
			{
				result = attr.value;
			}

			return result;
		}

		public static bool GetBooleanValue(XlsxBaseAttr attr)
		{
			// An absent or invalid attribute reads as false, but a valid attribute whose text is
			// not one of the listed tokens reads as true through the string overload; for example,
			// "yes" gives true here while a missing attribute gives false.
			bool isResult = false;

			if (XlsxBaseAttr.IsValid(attr))
			{
				isResult = ST_CHART_Schema.GetBooleanValue(attr.value);
			}

			return isResult;
		}

		public static bool GetBooleanValue(string s)
		{
			// Starts at true, so null and every token other than the five listed give true;
			// matching is case-sensitive, so "False" or "TRUE" both give true, and only "0",
			// "false" and "none" produce false.
			bool isResult = true;

			switch (s)
			{
				case "1":
				case "true":
					isResult = true;
					break;

				case "0":
				case "false":
				case "none":
					isResult = false;
					break;
			}

			return isResult;
		}

		public static JalvoRia.Charting.Properties.CompoundLineType GetCompoundLineType(XlsxBaseAttr attr)
		{
			// Single is the result both for an absent attribute and for an unrecognized token, so
			// the two overloads agree on this enum.
			JalvoRia.Charting.Properties.CompoundLineType type = JalvoRia.Charting.Properties.CompoundLineType.Single;

			if (XlsxBaseAttr.IsValid(attr))
			{
				type = ST_CHART_Schema.GetCompoundLineType(attr.value);
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.CompoundLineType GetCompoundLineType(string s)
		{
			// Tokens are matched exactly; "double" rather than "dbl" is not recognized and yields
			// Single.
			JalvoRia.Charting.Properties.CompoundLineType type = JalvoRia.Charting.Properties.CompoundLineType.Single;

			switch (s)
			{
				case "sng":
					type = JalvoRia.Charting.Properties.CompoundLineType.Single;
					break;

				case "dbl":
					type = JalvoRia.Charting.Properties.CompoundLineType.Double;
					break;

				case "thickThin":
					type = JalvoRia.Charting.Properties.CompoundLineType.ThickThin;
					break;

				case "thinThick":
					type = JalvoRia.Charting.Properties.CompoundLineType.ThinThick;
					break;

				case "tri":
					type = JalvoRia.Charting.Properties.CompoundLineType.Triple;
					break;
			}

			return type;
		}

		public static string GetCompoundLineValue(JalvoRia.Charting.Properties.CompoundLineType type)
		{
			// Inverse of GetCompoundLineType(string): each of the five enum values maps back to
			// the token it is parsed from, so "thinThick" → ThinThick → "thinThick" round-trips;
			// any other enum value returns an empty string, never null.
			string s = "";

			switch (type)
			{
				case JalvoRia.Charting.Properties.CompoundLineType.Single:
					s = "sng";
					break;

				case JalvoRia.Charting.Properties.CompoundLineType.Double:
					s = "dbl";
					break;

				case JalvoRia.Charting.Properties.CompoundLineType.ThickThin:
					s = "thickThin";
					break;

				case JalvoRia.Charting.Properties.CompoundLineType.ThinThick:
					s = "thinThick";
					break;

				case JalvoRia.Charting.Properties.CompoundLineType.Triple:
					s = "tri";
					break;
			}

			return s;
		}

		public static JalvoRia.Charting.Properties.LineCapType GetLineCapType(XlsxBaseAttr attr)
		{
			// A missing or invalid attribute gives Round, whereas a valid attribute with unlisted
			// text gives Flat through the string overload; for example, "round" (not "rnd") ends
			// as Flat.
			JalvoRia.Charting.Properties.LineCapType result = JalvoRia.Charting.Properties.LineCapType.Round;

			if (XlsxBaseAttr.IsValid(attr))
			{
				result = ST_CHART_Schema.GetLineCapType(attr.value);
			}

			return result;
		}

		public static JalvoRia.Charting.Properties.LineCapType GetLineCapType(string s)
		{
			// Flat covers null and every token other than "rnd", "sq" and "flat", which is why it
			// differs from the attribute overload's Round.
			JalvoRia.Charting.Properties.LineCapType result = JalvoRia.Charting.Properties.LineCapType.Flat;

			switch (s)
			{
				case "rnd":
					result = JalvoRia.Charting.Properties.LineCapType.Round;
					break;

				case "sq":
					result = JalvoRia.Charting.Properties.LineCapType.Square;
					break;

				case "flat":
					result = JalvoRia.Charting.Properties.LineCapType.Flat;
					break;
			}

			return result;
		}

		public static JalvoRia.Charting.Properties.LineEndType GetLineEndType(XlsxBaseAttr attr)
		{
			// None is both the absent-attribute result and the fallback for unknown arrowhead
			// tokens, so the two overloads agree here.
			JalvoRia.Charting.Properties.LineEndType type = JalvoRia.Charting.Properties.LineEndType.None;

			if (XlsxBaseAttr.IsValid(attr))
			{
				type = ST_CHART_Schema.GetLineEndType(attr.value);
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.LineEndType GetLineEndType(string s)
		{
			JalvoRia.Charting.Properties.LineEndType type = JalvoRia.Charting.Properties.LineEndType.None;

			switch (s)
			{
				case "none":
					type = JalvoRia.Charting.Properties.LineEndType.None;
					break;

				case "triangle":
					type = JalvoRia.Charting.Properties.LineEndType.Triangle;
					break;

				case "stealth":
					type = JalvoRia.Charting.Properties.LineEndType.Stealth;
					break;

				case "diamond":
					type = JalvoRia.Charting.Properties.LineEndType.Diamond;
					break;

				case "oval":
					type = JalvoRia.Charting.Properties.LineEndType.Oval;
					break;

				case "arrow":
					type = JalvoRia.Charting.Properties.LineEndType.Arrow;
					break;
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.LineEndLength GetLineEndLength(XlsxBaseAttr attr)
		{
			// An absent attribute gives Small, but a present attribute with an unrecognized token
			// such as "large" gives Medium from the string overload.
			JalvoRia.Charting.Properties.LineEndLength length = JalvoRia.Charting.Properties.LineEndLength.Small;


			if (XlsxBaseAttr.IsValid(attr))
			{
				length = ST_CHART_Schema.GetLineEndLength(attr.value);
			}

			return length;
		}

		public static JalvoRia.Charting.Properties.LineEndLength GetLineEndLength(string s)
		{
			// Medium covers null and any text other than "sm", "med" and "lg".
			JalvoRia.Charting.Properties.LineEndLength length = JalvoRia.Charting.Properties.LineEndLength.Medium;


			switch (s)
			{
				case "sm":
					length = JalvoRia.Charting.Properties.LineEndLength.Small;
					break;

				case "med":
					length = JalvoRia.Charting.Properties.LineEndLength.Medium;
					break;

				case "lg":
					length = JalvoRia.Charting.Properties.LineEndLength.Large;
					break;
			}

			return length;
		}

		public static JalvoRia.Charting.Properties.LineEndWidth GetLineEndWidth(XlsxBaseAttr attr)
		{
			// Same split as GetLineEndLength: Small when the attribute is absent or invalid,
			// Medium when its text is not "sm", "med" or "lg".
			JalvoRia.Charting.Properties.LineEndWidth width = JalvoRia.Charting.Properties.LineEndWidth.Small;


			if (XlsxBaseAttr.IsValid(attr))
			{
				width = ST_CHART_Schema.GetLineEndWidth(attr.value);
			}

			return width;
		}

		public static JalvoRia.Charting.Properties.LineEndWidth GetLineEndWidth(string s)
		{
			// Medium is the fallback for any unlisted width token, including null.
			JalvoRia.Charting.Properties.LineEndWidth width = JalvoRia.Charting.Properties.LineEndWidth.Medium;


			switch (s)
			{
				case "sm":
					width = JalvoRia.Charting.Properties.LineEndWidth.Small;
					break;

				case "med":
					width = JalvoRia.Charting.Properties.LineEndWidth.Medium;
					break;

				case "lg":
					width = JalvoRia.Charting.Properties.LineEndWidth.Large;
					break;
			}

			return width;
		}

		public static JalvoRia.Charting.Properties.TextVerticalType GetTextVerticalType(string s)
		{
			// Horizontal is returned for null and unlisted tokens as well as for "horz";
			// "wordArtVertRtl" is mapped to WordArtVertKana.
			JalvoRia.Charting.Properties.TextVerticalType type = JalvoRia.Charting.Properties.TextVerticalType.Horizontal;

			switch (s)
			{
				case "horz":
					type = JalvoRia.Charting.Properties.TextVerticalType.Horizontal;
					break;

				case "vert":
					type = JalvoRia.Charting.Properties.TextVerticalType.Vertical;
					break;

				case "vert270":
					type = JalvoRia.Charting.Properties.TextVerticalType.Vertical270;
					break;

				case "eaVert":
					type = JalvoRia.Charting.Properties.TextVerticalType.EaVertical;
					break;

				case "wordArtVertRtl":
					type = JalvoRia.Charting.Properties.TextVerticalType.WordArtVertKana;
					break;
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.TextUnderlineType GetTextUnderlineType(string s)
		{
			// "none" has no case of its own but still returns None through this default, as does
			// any unrecognized underline token.
			JalvoRia.Charting.Properties.TextUnderlineType type = JalvoRia.Charting.Properties.TextUnderlineType.None;

			switch (s)
			{
				case "sng":
					type = JalvoRia.Charting.Properties.TextUnderlineType.Single;
					break;

				case "dbl":
					type = JalvoRia.Charting.Properties.TextUnderlineType.Double;
					break;

				case "heavy":
					type = JalvoRia.Charting.Properties.TextUnderlineType.Heavy;
					break;

				case "dotted":
					type = JalvoRia.Charting.Properties.TextUnderlineType.Dotted;
					break;

				case "dottedHeavy":
					type = JalvoRia.Charting.Properties.TextUnderlineType.DottedHeavy;
					break;

				case "dash":
					type = JalvoRia.Charting.Properties.TextUnderlineType.Dash;
					break;

				case "dashHeavy":
					type = JalvoRia.Charting.Properties.TextUnderlineType.DashHeavy;
					break;

				case "dashLong":
					type = JalvoRia.Charting.Properties.TextUnderlineType.DashLong;
					break;

				case "dashLongHeavy":
					type = JalvoRia.Charting.Properties.TextUnderlineType.DashLongHeavy;
					break;

				case "dotDash":
					type = JalvoRia.Charting.Properties.TextUnderlineType.DotDash;
					break;

				case "dotDashHeavy":
					type = JalvoRia.Charting.Properties.TextUnderlineType.DotDashHeavy;
					break;

				case "dotDotDash":
					type = JalvoRia.Charting.Properties.TextUnderlineType.DotDotDash;
					break;

				case "dotDotDashHeavy":
					type = JalvoRia.Charting.Properties.TextUnderlineType.DotDotDashHeavy;
					break;

				case "wavy":
					type = JalvoRia.Charting.Properties.TextUnderlineType.Wavy;
					break;

				case "wavyHeavy":
					type = JalvoRia.Charting.Properties.TextUnderlineType.WavyHeavy;
					break;

				case "wavyDbl":
					type = JalvoRia.Charting.Properties.TextUnderlineType.WavyDouble;
					break;
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.TextStrikeType GetTextStrikeType(string s)
		{
			// None covers both the explicit "noStrike" token and any unrecognized input, so an
			// unknown strike value removes the strikethrough.
			JalvoRia.Charting.Properties.TextStrikeType type = JalvoRia.Charting.Properties.TextStrikeType.None;

			switch (s)
			{
				case "noStrike":
					type = JalvoRia.Charting.Properties.TextStrikeType.None;
					break;

				case "sngStrike":
					type = JalvoRia.Charting.Properties.TextStrikeType.Single;
					break;

				case "dblStrike":
					type = JalvoRia.Charting.Properties.TextStrikeType.Double;
					break;
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.TextCapsType GetTextCapsType(string s)
		{
			// None is returned for "none", null and every token other than "small" and "all".
			JalvoRia.Charting.Properties.TextCapsType type = JalvoRia.Charting.Properties.TextCapsType.None;

			switch (s)
			{
				case "none":
					type = JalvoRia.Charting.Properties.TextCapsType.None;
					break;

				case "small":
					type = JalvoRia.Charting.Properties.TextCapsType.Small;
					break;

				case "all":
					type = JalvoRia.Charting.Properties.TextCapsType.All;
					break;
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.Crosses GetCrosses(string s)
		{
			// Only "autoZero", "max" and "min" are recognized; any other text, including null,
			// returns AutoZero.
			JalvoRia.Charting.Properties.Crosses cross = JalvoRia.Charting.Properties.Crosses.AutoZero;

			switch (s)
			{
				case "autoZero":
					cross = JalvoRia.Charting.Properties.Crosses.AutoZero;
					break;

				case "max":
					cross = JalvoRia.Charting.Properties.Crosses.Max;
					break;

				case "min":
					cross = JalvoRia.Charting.Properties.Crosses.Min;
					break;
			}

			return cross;
		}

		public static JalvoRia.Charting.Properties.Orientation GetOrientation(string s)
		{
			// MinMax is the result for "minMax", null and anything unrecognized, so only the exact
			// token "maxMin" reverses the axis.
			JalvoRia.Charting.Properties.Orientation orientation = JalvoRia.Charting.Properties.Orientation.MinMax;


			switch (s)
			{
				case "maxMin":
					orientation = JalvoRia.Charting.Properties.Orientation.MaxMin;
					break;

				case "minMax":
					orientation = JalvoRia.Charting.Properties.Orientation.MinMax;
					break;
			}

			return orientation;
		}

		public static JalvoRia.Charting.Properties.TickMark GetTickMark(XlsxBaseAttr attr)
		{
			// An absent attribute gives Cross, but a present attribute with unlisted text gives
			// None from the string overload; for example, "inside" yields None.
			JalvoRia.Charting.Properties.TickMark type = JalvoRia.Charting.Properties.TickMark.Cross;

			if (XlsxBaseAttr.IsValid(attr))
			{
				type = ST_CHART_Schema.GetTickMark(attr.value);
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.TickMark GetTickMark(string s)
		{
			// None covers null and every token other than "cross", "in", "none" and "out".
			JalvoRia.Charting.Properties.TickMark type = JalvoRia.Charting.Properties.TickMark.None;

			switch (s)
			{
				case "cross":
					type = JalvoRia.Charting.Properties.TickMark.Cross;
					break;

				case "in":
					type = JalvoRia.Charting.Properties.TickMark.In;
					break;

				case "none":
					type = JalvoRia.Charting.Properties.TickMark.None;
					break;

				case "out":
					type = JalvoRia.Charting.Properties.TickMark.Out;
					break;
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.TickLabelPosition GetTickLblPos(string s)
		{
			// None is returned for "none" and for any unrecognized position, so an unknown token
			// hides the tick labels rather than keeping them nextTo.
			JalvoRia.Charting.Properties.TickLabelPosition position = JalvoRia.Charting.Properties.TickLabelPosition.None;

			switch (s)
			{
				case "high":
					position = JalvoRia.Charting.Properties.TickLabelPosition.High;
					break;

				case "low":
					position = JalvoRia.Charting.Properties.TickLabelPosition.Low;
					break;

				case "nextTo":
					position = JalvoRia.Charting.Properties.TickLabelPosition.NextTo;
					break;

				case "none":
					position = JalvoRia.Charting.Properties.TickLabelPosition.None;
					break;
			}

			return position;
		}

		public static JalvoRia.Charting.Properties.CrossBetween GetCrossBetween(XlsxBaseAttr attr)
		{
			// Between is both the absent-attribute result and the string fallback, so only an
			// exact "midCat" changes it.
			JalvoRia.Charting.Properties.CrossBetween type = JalvoRia.Charting.Properties.CrossBetween.Between;

			if (XlsxBaseAttr.IsValid(attr))
			{
				type = ST_CHART_Schema.GetCrossBetween(attr.value);
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.CrossBetween GetCrossBetween(string s)
		{
			JalvoRia.Charting.Properties.CrossBetween type = JalvoRia.Charting.Properties.CrossBetween.Between;

			switch (s)
			{
				case "between":
					type = JalvoRia.Charting.Properties.CrossBetween.Between;
					break;

				case "midCat":
					type = JalvoRia.Charting.Properties.CrossBetween.MidCat;
					break;
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.TimeUnit GetTimeUnit(XlsxBaseAttr attr)
		{
			// Days is the default in both overloads, so a missing attribute and an unknown unit
			// such as "weeks" both give Days.
			JalvoRia.Charting.Properties.TimeUnit unit = JalvoRia.Charting.Properties.TimeUnit.Days;

			if (XlsxBaseAttr.IsValid(attr))
			{
				unit = ST_CHART_Schema.GetTimeUnit(attr.value);
			}

			return unit;
		}

		public static JalvoRia.Charting.Properties.TimeUnit GetTimeUnit(string s)
		{
			JalvoRia.Charting.Properties.TimeUnit type = JalvoRia.Charting.Properties.TimeUnit.Days;

			switch (s)
			{
				case "days":
					type = JalvoRia.Charting.Properties.TimeUnit.Days;
					break;

				case "months":
					type = JalvoRia.Charting.Properties.TimeUnit.Months;
					break;

				case "years":
					type = JalvoRia.Charting.Properties.TimeUnit.Years;
					break;
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.BuiltInUnit GetBuiltInUnit(string s)
		{
			// Eight tokens are recognized; any other value, including null, returns None.
			JalvoRia.Charting.Properties.BuiltInUnit type = JalvoRia.Charting.Properties.BuiltInUnit.None;

			switch (s)
			{
				case "thousands":
					type = Charting.Properties.BuiltInUnit.Thousands;
					break;

				case "tenThousands":
					type = Charting.Properties.BuiltInUnit.TenThousands;
					break;

				case "hundredThousands":
					type = Charting.Properties.BuiltInUnit.HundredThousands;
					break;

				case "millions":
					type = Charting.Properties.BuiltInUnit.Millions;
					break;

				case "tenMillions":
					type = Charting.Properties.BuiltInUnit.TenMillions;
					break;

				case "hundredMillions":
					type = Charting.Properties.BuiltInUnit.HundredMillions;
					break;

				case "billions":
					type = Charting.Properties.BuiltInUnit.Billions;
					break;

				case "trillions":
					type = Charting.Properties.BuiltInUnit.Trillions;
					break;
			}

			return type;
		}

		public static JalvoRia.Charting.Properties.DataLabelPosition GetDLblPos(XlsxBaseAttr attr)
		{
			// An absent attribute gives BestFit, while a present attribute with unlisted text
			// gives OutsideEnd; for example, "inside" maps to OutsideEnd, not BestFit.
			JalvoRia.Charting.Properties.DataLabelPosition pos = JalvoRia.Charting.Properties.DataLabelPosition.BestFit;

			if (XlsxBaseAttr.IsValid(attr))
			{
				pos = ST_CHART_Schema.GetDLblPos(attr.value);
			}

			return pos;
		}

		public static JalvoRia.Charting.Properties.DataLabelPosition GetDLblPos(string s)
		{
			// OutsideEnd covers null and all text other than the nine listed tokens; the single
			// letters "b", "l", "r" and "t" stand for the four sides.
			JalvoRia.Charting.Properties.DataLabelPosition pos = JalvoRia.Charting.Properties.DataLabelPosition.OutsideEnd;

			switch (s)
			{
				case "bestFit":
					pos = JalvoRia.Charting.Properties.DataLabelPosition.BestFit;
					break;

				case "b":
					pos = JalvoRia.Charting.Properties.DataLabelPosition.Bottom;
					break;

				case "ctr":
					pos = JalvoRia.Charting.Properties.DataLabelPosition.Center;
					break;

				case "inBase":
					pos = JalvoRia.Charting.Properties.DataLabelPosition.InsideBase;
					break;

				case "inEnd":
					pos = JalvoRia.Charting.Properties.DataLabelPosition.InsideEnd;
					break;

				case "l":
					pos = JalvoRia.Charting.Properties.DataLabelPosition.Left;
					break;

				case "outEnd":
					pos = JalvoRia.Charting.Properties.DataLabelPosition.OutsideEnd;
					break;

				case "r":
					pos = JalvoRia.Charting.Properties.DataLabelPosition.Right;
					break;

				case "t":
					pos = JalvoRia.Charting.Properties.DataLabelPosition.Top;
					break;
			}

			return pos;
		}

		public static JalvoRia.Charting.Properties.LegendPosition GetLegendPos(XlsxBaseAttr attr)
		{
			// An absent attribute gives Bottom, but an unrecognized token gives Top from the
			// string overload; for example, "bottom" (not "b") yields Top.
			JalvoRia.Charting.Properties.LegendPosition pos = JalvoRia.Charting.Properties.LegendPosition.Bottom;

			if (XlsxBaseAttr.IsValid(attr))
			{
				pos = ST_CHART_Schema.GetLegendPos(attr.value);
			}

			return pos;
		}

		public static JalvoRia.Charting.Properties.LegendPosition GetLegendPos(string s)
		{
			// "tr" is the only two-letter token and gives TopRight; every unlisted value, null
			// included, gives Top.
			JalvoRia.Charting.Properties.LegendPosition pos = JalvoRia.Charting.Properties.LegendPosition.Top;

			switch (s)
			{
				case "b":
					pos = JalvoRia.Charting.Properties.LegendPosition.Bottom;
					break;

				case "l":
					pos = JalvoRia.Charting.Properties.LegendPosition.Left;
					break;

				case "r":
					pos = JalvoRia.Charting.Properties.LegendPosition.Right;
					break;

				case "t":
					pos = JalvoRia.Charting.Properties.LegendPosition.Top;
					break;

				case "tr":
					pos = JalvoRia.Charting.Properties.LegendPosition.TopRight;
					break;
			}

			return pos;
		}

		#endregion
	}
}

/*
 * Turns cell values into display text by Excel number format codes, and expands header and footer
 * strings into runs of styled text. FormatString first settles the code: an explicit code, a
 * built-in number, or General. ParseSections splits that code at unquoted semicolons, and
 * ParseSection turns each part into tokens. SelectSection picks one section by condition or by
 * sign and passes it to FormatNumber (decimal, scientific or fraction layout) or to FormatDate.
 * Numeric input and output both carry a leading (char)1, so callers must add that head and strip
 * it again. FormatHeaderFooterString walks the &-codes of one left, centre or right part and
 * starts a new run wherever the font changes.
 */
namespace JalvoRia.ExcelCreator {

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;

	/// <summary>
	/// 表示形式 (書式記号) に従ってセルの値を文字列にし、ヘッダー・フッターの文字列を展開します。
	/// </summary>
	internal static class Format {
		/// <summary>
		/// Head that FormatCellData puts before numeric data and removes from the result again.
		/// </summary>
		private const char NumberHead = (char)1;

		/// <summary>
		/// Head put before a text result that itself starts with a control character, so that
		/// FormatCellData removes this head and not the text's first character.
		/// </summary>
		private const char TextHead = (char)2;

		/// <summary>
		/// All parsing and output use this culture so results do not follow the machine's settings.
		/// Only the first TryParse in FormatString consults CurrentCulture.
		/// </summary>
		private static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

		/// <summary>
		/// SecondFraction is never made by the tokenizer; only MarkDateParts turns a point and its
		/// zeros into it.
		/// </summary>
		private enum Kind {
			Literal,
			Digit,
			Point,
			Comma,
			Percent,
			Exponent,
			Slash,
			Text,
			General,
			Date,
			AmPm,
			Elapsed,
			SecondFraction,
		}

		/// <summary>
		/// For Date tokens, text is the run of lower-case letters, such as yyyy, that DatePart
		/// switches on; for Literal tokens it is the text to print.
		/// </summary>
		private class Token {
			internal Kind kind;
			internal string text;

			internal Token(Kind kind, string text) {
				this.kind = kind;
				this.text = text;
			}
		}

		/// <summary>
		/// One semicolon-separated part of a format code, with its tokens in written order.
		/// </summary>
		private class Section {
			internal List<Token> tokens = new List<Token>();
			/// <summary>
			/// -1 means there was no colour tag; any other value is 0x00BBGGRR as set by
			/// ParseBracket.
			/// </summary>
			internal int color = -1;
			/// <summary>
			/// Null means the section has no condition and is chosen by sign; otherwise it holds
			/// one of the operators ParseBracket read, evaluated by Compare.
			/// </summary>
			internal string conditionOperator;
			internal double conditionValue;
			internal bool isDate;
			/// <summary>
			/// Set when the section contains @, which lets a format with a single section also
			/// format text.
			/// </summary>
			internal bool hasText;
		}

		#region 値の書式

		/// <summary>
		/// Formats a cell value with an Excel number format code.
		/// </summary>
		/// <param name="data">セルの文字列。先頭が (char)1 なら数値で、値は dblData</param>
		/// <param name="dblData">数値の値</param>
		/// <param name="format">書式記号 (空なら formatNo の組み込み書式、0 なら標準)</param>
		/// <param name="formatNo">表示形式の番号</param>
		/// <param name="color">書式で色が指定されていれば 0x00BBGGRR、なければ -1</param>
		/// <param name="isDateTime">日付・時刻の書式なら true</param>
		/// <param name="formatMode">false なら書式を使わず標準の形で返す</param>
		/// <returns>Numeric data comes back with the (char)1 head in front.</returns>
		internal static string FormatString(string data, double dblData, string format, int formatNo, ref int color, ref bool isDateTime, bool formatMode) {
			// Both outputs are reset first, so every return path reports -1 and false unless a
			// chosen section sets them; this includes the text path and the unparsed path.
			color = -1;
			isDateTime = false;
			if (data == null) {
				data = "";
			}
			bool isNumber = data.Length > 0 && data[0] == NumberHead;

			// Only built-in numbers 1 to 58 are looked up. 0, negative numbers and larger numbers
			// fall through to General.
			if (string.IsNullOrEmpty(format)) {
				format = (formatNo > 0 && formatNo <= 58) ? JalvoRia.Xlsx.CT_numFmt.GetBuiltinNumFmt(formatNo) : null;
			}
			// With formatMode false, even an explicit code is ignored and the value is shown as
			// General.
			if (string.IsNullOrEmpty(format) || !formatMode) {
				format = "General";
			}

			List<Section> sections = ParseSections(format);

			if (!isNumber) {
				Section textSection = null;
				// Only a fourth section, or a single section containing @, formats text. With two
				// or three sections, text is returned unchanged and with no colour.
				if (sections.Count >= 4) {
					textSection = sections[3];
				} else if (sections.Count == 1 && sections[0].hasText) {
					textSection = sections[0];
				}
				string text = data;
				if (textSection != null) {
					color = textSection.color;
					text = FormatText(textSection, data);
				}
				// A text result starting with a control character such as (char)1 would otherwise
				// be taken for numeric output, so it gets its own head for the caller to strip.
				if (text.Length > 0 && text[0] < ' ') {
					text = TextHead + text;
				}
				return text;
			}

			// Booleans and error values arrive as text after the head and are shown as they are.
			string rest = data.Substring(1);
			double parsed;
			// If the text after the head is empty or parses as a number in either culture, the
			// value formatted is dblData, not the parsed text. Only unparsable text is handed back
			// unchanged, with its head still in front.
			if (rest.Length > 0 && !double.TryParse(rest, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed) &&
				!double.TryParse(rest, NumberStyles.Float, invariant, out parsed)) {
				return data;
			}

			double value = dblData;
			bool negativeSign;
			bool absolute;
			Section section = SelectSection(sections, value, out negativeSign, out absolute);
			// Null only when the first section has a condition and no section is chosen. For
			// example, [>100]0;[<0]0 with the value 50 matches neither section.
			if (section == null) {
				return NumberHead + GeneralNumber(value);
			}
			color = section.color;
			isDateTime = section.isDate;

			string result;
			if (section.isDate) {
				// Dates and times before the epoch cannot be shown.
				result = value < 0 ? "########" : FormatDate(section, value);
			} else {
				// SelectSection always sets absolute to true, so the section formats the magnitude
				// and any minus sign comes only from negativeSign.
				result = FormatNumber(section, absolute ? Math.Abs(value) : value);
				// For example, -5 under the single section 0.0 formats 5 as 5.0 and becomes -5.0.
				// Under 0.0;(0.0) the second section gives (5.0) with no minus.
				if (negativeSign) {
					result = "-" + result;
				}
			}
			return NumberHead + result;
		}

		/// <summary>
		/// Up to four sections: positive; negative; zero; text. Conditions in brackets replace the
		/// sign rules. A section that the sign chose gets the absolute value and writes its own
		/// sign; otherwise a negative value is shown with a minus in front.
		/// </summary>
		private static Section SelectSection(List<Section> sections, double value, out bool negativeSign, out bool absolute) {
			// negativeSign stays value < 0 when a condition chooses the section or when there is
			// only one section. It is cleared below once the sign itself has chosen a section.
			negativeSign = value < 0;
			absolute = true;
			// A fourth section serves text only, so at most the first three compete for numbers.
			var numberSections = sections.Count >= 4 ? sections.GetRange(0, 3) : sections;

			// Conditions apply only when the first section has one, and a later section without a
			// condition then catches everything else. For example, [>=100]0;0 sends 150 to the
			// first section, and sends -5 to the second, which shows it as -5.
			if (numberSections[0].conditionOperator != null) {
				foreach (var section in numberSections) {
					if (section.conditionOperator == null || Compare(value, section.conditionOperator, section.conditionValue)) {
						return section;
					}
				}
				// No section matched: the value is shown unformatted.
				return null;
			}

			if (numberSections.Count == 1) {
				return numberSections[0];
			}
			negativeSign = false;
			if (value < 0) {
				return numberSections[1];
			}
			// With exactly two sections, zero uses the first one.
			if (value == 0 && numberSections.Count >= 3) {
				return numberSections[2];
			}
			return numberSections[0];
		}

		/// <summary>
		/// Any operator other than the five named ones, including a lone =, tests for equality.
		/// </summary>
		private static bool Compare(double value, string op, double operand) {
			switch (op) {
			case "<": return value < operand;
			case "<=": return value <= operand;
			case ">": return value > operand;
			case ">=": return value >= operand;
			case "<>": return value != operand;
			default: return value == operand;
			}
		}

		/// <summary>
		/// Splits only at semicolons that are outside quotes and brackets and not escaped by \, _
		/// or *, so 0\;0 stays one section. Quotes and brackets are kept whole for ParseSection.
		/// There is always at least one section, and a trailing ; adds an empty one.
		/// </summary>
		private static List<Section> ParseSections(string format) {
			var sections = new List<Section>();
			var current = new StringBuilder();
			for (int i = 0; i < format.Length; i++) {
				char c = format[i];
				if (c == '"') {
					int end = format.IndexOf('"', i + 1);
					// An unclosed quote or bracket runs to the end of the format.
					if (end < 0) {
						end = format.Length - 1;
					}
					current.Append(format, i, end - i + 1);
					i = end;
				} else if ((c == '\\' || c == '_' || c == '*') && i + 1 < format.Length) {
					current.Append(c).Append(format[++i]);
				} else if (c == '[') {
					int end = format.IndexOf(']', i + 1);
					if (end < 0) {
						end = format.Length - 1;
					}
					current.Append(format, i, end - i + 1);
					i = end;
				} else if (c == ';') {
					sections.Add(ParseSection(current.ToString()));
					current.Clear();
				} else {
					current.Append(c);
				}
			}
			sections.Add(ParseSection(current.ToString()));
			return sections;
		}

		private static Section ParseSection(string text) {
			var section = new Section();
			var tokens = section.tokens;
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				char lower = char.ToLowerInvariant(c);
				if (c == '"') {
					int end = text.IndexOf('"', i + 1);
					if (end < 0) {
						end = text.Length;
					}
					// With no closing quote, the rest of the section becomes the literal.
					tokens.Add(new Token(Kind.Literal, text.Substring(i + 1, end - i - 1)));
					i = end;
				} else if (c == '\\') {
					// A backslash at the very end has nothing to escape and is dropped.
					if (i + 1 < text.Length) {
						tokens.Add(new Token(Kind.Literal, text[++i].ToString()));
					}
				} else if (c == '_') {
					// Leaves room as wide as the next character; a space stands for it.
					i++;
					tokens.Add(new Token(Kind.Literal, " "));
				} else if (c == '*') {
					// Repeats the next character to fill the cell; without a cell width nothing is
					// repeated.
					i++;
				} else if (c == '[') {
					int end = text.IndexOf(']', i + 1);
					if (end < 0) {
						end = text.Length;
					}
					ParseBracket(section, text.Substring(i + 1, end - i - 1));
					i = end;
				} else if (c == '0' || c == '#' || c == '?') {
					tokens.Add(new Token(Kind.Digit, c.ToString()));
				} else if (c == '.') {
					tokens.Add(new Token(Kind.Point, "."));
				} else if (c == ',') {
					tokens.Add(new Token(Kind.Comma, ","));
				} else if (c == '%') {
					tokens.Add(new Token(Kind.Percent, "%"));
				} else if (lower == 'e' && i + 1 < text.Length && (text[i + 1] == '+' || text[i + 1] == '-')) {
					tokens.Add(new Token(Kind.Exponent, "E" + text[++i]));
				} else if (c == '/') {
					tokens.Add(new Token(Kind.Slash, "/"));
				} else if (c == '@') {
					tokens.Add(new Token(Kind.Text, "@"));
					section.hasText = true;
				} else if (string.Compare(text, i, "General", 0, 7, true, invariant) == 0) {
					tokens.Add(new Token(Kind.General, "General"));
					i += 6;
				} else if (string.Compare(text, i, "G/標準", 0, 4, true, invariant) == 0) {
					tokens.Add(new Token(Kind.General, "General"));
					i += 3;
				} else if (string.Compare(text, i, "AM/PM", 0, 5, true, invariant) == 0) {
					tokens.Add(new Token(Kind.AmPm, text.Substring(i, 5)));
					i += 4;
				} else if (string.Compare(text, i, "A/P", 0, 3, true, invariant) == 0) {
					tokens.Add(new Token(Kind.AmPm, text.Substring(i, 3)));
					i += 2;
				} else if (string.Compare(text, i, "午前/午後", 0, 5, false, invariant) == 0) {
					tokens.Add(new Token(Kind.AmPm, "午前/午後"));
					i += 4;
				} else if ("ymdhseg".IndexOf(lower) >= 0 || (lower == 'a' && RunLength(text, i) >= 3)) {
					int length = RunLength(text, i);
					tokens.Add(new Token(Kind.Date, new string(lower, length)));
					i += length - 1;
				} else {
					// Everything else becomes literal text, including other letters and the digits
					// 1 to 9, which FormatFraction can read as a fixed denominator.
					tokens.Add(new Token(Kind.Literal, c.ToString()));
				}
			}

			// Elapsed tokens are added by ParseBracket, so a [h] tag alone also makes the section
			// a date section.
			foreach (var token in tokens) {
				if (token.kind == Kind.Date || token.kind == Kind.AmPm || token.kind == Kind.Elapsed) {
					section.isDate = true;
				}
			}
			// Only date sections get fraction-of-second and minute handling; in number sections .0
			// stays a point followed by a digit.
			if (section.isDate) {
				MarkDateParts(tokens);
			}
			return section;
		}

		/// <summary>
		/// Counts equal characters from start regardless of case, for example 3 for Mmm. The result
		/// is always at least 1.
		/// </summary>
		private static int RunLength(string text, int start) {
			char lower = char.ToLowerInvariant(text[start]);
			int i = start;
			while (i < text.Length && char.ToLowerInvariant(text[i]) == lower) {
				i++;
			}
			return i - start;
		}

		/// <summary>
		/// Colours, conditions, elapsed times and currency symbols. Locale and other tags are
		/// dropped.
		/// </summary>
		private static void ParseBracket(Section section, string content) {
			string lower = content.ToLowerInvariant();
			switch (lower) {
			// Named colours are written as 0x00BBGGRR, so blue is 0xFF0000 and red is 0x0000FF.
			case "black": section.color = 0x000000; return;
			case "blue": section.color = 0xFF0000; return;
			case "cyan": section.color = 0xFFFF00; return;
			case "green": section.color = 0x00FF00; return;
			case "magenta": section.color = 0xFF00FF; return;
			case "red": section.color = 0x0000FF; return;
			case "white": section.color = 0xFFFFFF; return;
			case "yellow": section.color = 0x00FFFF; return;
			}
			int colorNo;
			// Accepts Color1 to Color56 only. The palette's ARGB value is converted to 0x00BBGGRR
			// by swapping the red and blue bytes, so 0xFF112233 becomes 0x332211.
			if (lower.StartsWith("color") && int.TryParse(lower.Substring(5), out colorNo) && colorNo >= 1 && colorNo <= 56) {
				// Color1 is palette entry 8, the first entry after the eight fixed colours.
				int argb = Tools.GetDefaultPalette(colorNo + 7).ToArgb();
				section.color = ((argb >> 16) & 0xFF) | (argb & 0xFF00) | ((argb & 0xFF) << 16);
				return;
			}
			// A tag made of one repeated letter, h, m or s, such as [h] or [mm], becomes an
			// elapsed token at its place among the section's tokens.
			if (lower.Length > 0 && lower.Trim('h') == "" || lower.Length > 0 && lower.Trim('m') == "" || lower.Length > 0 && lower.Trim('s') == "") {
				section.tokens.Add(new Token(Kind.Elapsed, lower));
				return;
			}
			// An operator is one character, or two when the second is = or >: <=100 gives <= and
			// 100, and <>0 gives <>. If the rest does not parse, the tag is dropped and the
			// section stays unconditional.
			if (content.Length > 0 && (content[0] == '<' || content[0] == '>' || content[0] == '=')) {
				int length = 1;
				if (content.Length > 1 && (content[1] == '=' || content[1] == '>')) {
					length = 2;
				}
				double operand;
				if (double.TryParse(content.Substring(length), NumberStyles.Float, invariant, out operand)) {
					section.conditionOperator = content.Substring(0, length);
					section.conditionValue = operand;
				}
				return;
			}
			// A currency tag keeps the text between $ and the first -, so [$USD] adds USD, while a
			// tag with nothing before the dash adds nothing.
			if (content.Length > 0 && content[0] == '$') {
				int dash = content.IndexOf('-');
				string symbol = dash < 0 ? content.Substring(1) : content.Substring(1, dash - 1);
				if (symbol.Length > 0) {
					section.tokens.Add(new Token(Kind.Literal, symbol));
				}
			}
		}

		/// <summary>
		/// "m" means minutes right after an hour or right before a second; fractions of a second
		/// follow "s" as ".0", ".00" or ".000".
		/// </summary>
		private static void MarkDateParts(List<Token> tokens) {
			for (int i = 0; i < tokens.Count; i++) {
				var token = tokens[i];
				// A point followed by 0 placeholders becomes one fraction-of-second token holding
				// up to three zeros, so ss.00 yields a SecondFraction of 00. A fourth 0 stays a
				// Digit and prints as a plain 0.
				if (token.kind == Kind.Point && i + 1 < tokens.Count && tokens[i + 1].kind == Kind.Digit && tokens[i + 1].text == "0") {
					int count = 0;
					int j = i + 1;
					while (j < tokens.Count && tokens[j].kind == Kind.Digit && tokens[j].text == "0" && count < 3) {
						count++;
						j++;
					}
					tokens.RemoveRange(i + 1, count);
					token.kind = Kind.SecondFraction;
					token.text = new string('0', count);
				}
			}
			for (int i = 0; i < tokens.Count; i++) {
				var token = tokens[i];
				if (token.kind != Kind.Date || (token.text != "m" && token.text != "mm")) {
					continue;
				}
				var previous = NeighbourTimePart(tokens, i, -1);
				var next = NeighbourTimePart(tokens, i, 1);
				// Only the nearest date or elapsed part on each side is checked, and literals are
				// skipped. In h:mm the previous part is h, and in mm:ss the next part is ss, so
				// both mm become nn. In yyyy/mm/dd neither neighbour qualifies, so mm stays the
				// month. Runs of mmm or longer are never minutes.
				if ((previous != null && previous.text[0] == 'h') || (next != null && next.text[0] == 's')) {
					token.text = token.text == "m" ? "n" : "nn";
				}
			}
		}

		/// <summary>
		/// AM/PM tokens are not time parts here, so the search passes over them.
		/// </summary>
		private static Token NeighbourTimePart(List<Token> tokens, int index, int step) {
			for (int i = index + step; i >= 0 && i < tokens.Count; i += step) {
				if (tokens[i].kind == Kind.Date || tokens[i].kind == Kind.Elapsed) {
					return tokens[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Writes only @, General and literal tokens. For example, "Name: "@ with abc gives Name:
		/// abc. Digit placeholders and other tokens in a text section are dropped.
		/// </summary>
		private static string FormatText(Section section, string text) {
			var sb = new StringBuilder();
			foreach (var token in section.tokens) {
				if (token.kind == Kind.Text || token.kind == Kind.General) {
					sb.Append(text);
				} else if (token.kind == Kind.Literal) {
					sb.Append(token.text);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Excel's General form: at most eleven characters, switching to an exponent for very large
		/// or very small values.
		/// </summary>
		private static string GeneralNumber(double value) {
			if (value == 0) {
				return "0";
			}
			double abs = Math.Abs(value);
			// For example, 123456789012 gives 1.23457E+11, and 0.0000000001 gives 1E-10.
			if (abs >= 1e11 || abs < 1e-9) {
				string s = value.ToString("0.#####E+00", invariant);
				return s;
			}
			// Decimals fill the value out to ten digits. 1234.56789012 has four integer digits,
			// keeps six decimals and shows 1234.56789; values below 1 keep nine decimals.
			int integerLength = abs >= 1 ? (int)Math.Floor(Math.Log10(abs)) + 1 : 1;
			int decimals = Math.Max(0, 10 - integerLength);
			double rounded = Math.Round(value, decimals, MidpointRounding.AwayFromZero);
			return rounded.ToString("0." + new string('#', decimals), invariant);
		}

		#endregion

		#region 数値

		private static string FormatNumber(Section section, double value) {
			var tokens = section.tokens;
			int digitCount = 0;
			foreach (var token in tokens) {
				if (token.kind == Kind.Digit) {
					digitCount++;
				}
			}

			if (digitCount == 0) {
				// Literals only, or General or @ among literals.
				var sb = new StringBuilder();
				foreach (var token in tokens) {
					if (token.kind == Kind.General || token.kind == Kind.Text) {
						sb.Append(GeneralNumber(value));
					} else if (token.kind == Kind.Literal || token.kind == Kind.Percent) {
						sb.Append(token.text);
					}
				}
				return sb.ToString();
			}
			// An exponent takes precedence over a fraction slash. Everything else, including codes
			// with percent signs or thousands commas, is laid out as a decimal.
			if (tokens.Exists(t => t.kind == Kind.Exponent)) {
				return FormatScientific(tokens, value);
			}
			if (IsFraction(tokens)) {
				return FormatFraction(tokens, value);
			}
			return FormatDecimal(tokens, value);
		}

		/// <summary>
		/// A comma after the last digit placeholder divides by 1000; a comma between integer
		/// placeholders turns on grouping. Each percent sign multiplies by 100.
		/// </summary>
		private static double Scale(List<Token> tokens, int start, int end, double value, out bool grouping) {
			// For example, #,##0 turns on grouping, 0.0,, divides by a million so 1234567 shows as
			// 1.2, and 0% shows 0.25 as 25%. A comma before the first placeholder, or one after
			// the point but before the last placeholder, does nothing.
			grouping = false;
			int firstDigit = tokens.FindIndex(start, end - start, t => t.kind == Kind.Digit);
			int lastDigit = tokens.FindLastIndex(end - 1, end - start, t => t.kind == Kind.Digit);
			int pointIndex = tokens.FindIndex(start, end - start, t => t.kind == Kind.Point);
			for (int i = start; i < end; i++) {
				var token = tokens[i];
				if (token.kind == Kind.Percent) {
					value *= 100;
				} else if (token.kind == Kind.Comma && firstDigit >= 0 && i > firstDigit) {
					if (i > lastDigit) {
						value /= 1000;
					} else if (pointIndex < 0 || i < pointIndex) {
						grouping = true;
					}
				}
			}
			return value;
		}

		private static string FormatDecimal(List<Token> tokens, double value) {
			bool grouping;
			value = Scale(tokens, 0, tokens.Count, value, out grouping);

			int pointIndex = tokens.FindIndex(t => t.kind == Kind.Point);
			int fractionCount = 0;
			if (pointIndex >= 0) {
				for (int i = pointIndex + 1; i < tokens.Count; i++) {
					if (tokens[i].kind == Kind.Digit) {
						fractionCount++;
					}
				}
			}

			string digits = RoundToText(value, fractionCount);
			int dot = digits.IndexOf('.');
			string integerDigits = dot < 0 ? digits : digits.Substring(0, dot);
			string fractionDigits = dot < 0 ? "" : digits.Substring(dot + 1);
			// A zero integer part is dropped, so only 0 placeholders bring it back: 0.5 shows as
			// 0.50 under 0.00 but as .50 under #.00.
			if (integerDigits == "0") {
				integerDigits = "";
			}

			int integerEnd = pointIndex < 0 ? tokens.Count : pointIndex;
			string integerPart = FillInteger(tokens, 0, integerEnd, integerDigits, grouping);
			var sb = new StringBuilder(integerPart);
			if (pointIndex >= 0) {
				sb.Append(FillFraction(tokens, pointIndex, tokens.Count, fractionDigits));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Rounds half away from zero, as Excel shows numbers, and returns plain digits.
		/// </summary>
		private static string RoundToText(double value, int decimals) {
			// The decimal path rounds exactly in base ten. The cast keeps at most 15 significant
			// digits, so 2.675, which is stored just below that value as a double, still shows as
			// 2.68 with two decimals. The bound keeps the cast inside decimal's range; larger
			// values, and more than 28 decimals, use double formatting instead.
			if (Math.Abs(value) < 7.9e27 && decimals <= 28) {
				decimal d = Math.Round((decimal)value, Math.Min(decimals, 28), MidpointRounding.AwayFromZero);
				return d.ToString("F" + decimals, invariant);
			}
			return value.ToString("F" + decimals, invariant);
		}

		/// <summary>
		/// Places digits right to left into the placeholders; digits left over go in front of the
		/// first placeholder. Unfilled "0" shows 0, "?" a space and "#" nothing.
		/// </summary>
		private static string FillInteger(List<Token> tokens, int start, int end, string digits, bool grouping) {
			int firstDigit = -1;
			for (int i = start; i < end; i++) {
				if (tokens[i].kind == Kind.Digit) {
					firstDigit = i;
					break;
				}
			}
			var parts = new List<string>();
			int next = digits.Length - 1;
			int placed = 0;
			// Without integer placeholders (as in ".00") the digits stand just before the point.
			if (firstDigit < 0 && digits.Length > 0) {
				parts.Add(digits);
				next = -1;
			}
			// Walks right to left while next points at the last unused digit. In #,##0 with
			// 1234567, the 0 takes 7, the next two # take 6 and 5, the comma is skipped, and the
			// first # takes 4 and then 3, 2 and 1.
			for (int i = end - 1; i >= start; i--) {
				var token = tokens[i];
				if (token.kind == Kind.Digit) {
					if (next >= 0) {
						parts.Add(GroupedDigit(digits[next--], ref placed, grouping));
						if (i == firstDigit) {
							while (next >= 0) {
								parts.Add(GroupedDigit(digits[next--], ref placed, grouping));
							}
						}
					} else if (token.text == "0") {
						parts.Add(GroupedDigit('0', ref placed, grouping));
					} else if (token.text == "?") {
						parts.Add(" ");
					}
				} else if (token.kind == Kind.Literal) {
					parts.Add(token.text);
				} else if (token.kind == Kind.Percent) {
					parts.Add("%");
				} else if (token.kind == Kind.General) {
					parts.Add(digits);
				}
			}
			parts.Reverse();
			return string.Concat(parts);
		}

		/// <summary>
		/// A comma is attached to the fourth, seventh and later digits counted from the right, and
		/// lands after them once parts are reversed, giving 1,234,567. Padding zeros are grouped
		/// too, so 0,000 with 5 gives 0,005.
		/// </summary>
		private static string GroupedDigit(char digit, ref int placed, bool grouping) {
			string text = digit.ToString();
			if (grouping && placed > 0 && placed % 3 == 0) {
				text += ",";
			}
			placed++;
			return text;
		}

		/// <summary>
		/// Trailing zeros are dropped for "#" and become spaces for "?".
		/// </summary>
		private static string FillFraction(List<Token> tokens, int pointIndex, int end, string digits) {
			// digits holds one character per fraction placeholder, because RoundToText pads to
			// that many decimals. last marks the final nonzero digit: 0.0# with 1.5 has digits 50
			// and shows 1.5. The point is written even when nothing follows it, so 0.## with 2
			// gives "2.".
			int last = digits.Length - 1;
			while (last >= 0 && digits[last] == '0') {
				last--;
			}
			var sb = new StringBuilder(".");
			int index = 0;
			for (int i = pointIndex + 1; i < end; i++) {
				var token = tokens[i];
				if (token.kind == Kind.Digit) {
					if (index <= last) {
						sb.Append(digits[index]);
					} else if (token.text == "0") {
						sb.Append('0');
					} else if (token.text == "?") {
						sb.Append(' ');
					}
					index++;
				} else if (token.kind == Kind.Literal) {
					sb.Append(token.text);
				} else if (token.kind == Kind.Percent) {
					sb.Append('%');
				}
			}
			return sb.ToString();
		}

		private static string FormatScientific(List<Token> tokens, double value) {
			int exponentIndex = tokens.FindIndex(t => t.kind == Kind.Exponent);
			bool grouping;
			value = Scale(tokens, 0, exponentIndex, value, out grouping);

			int pointIndex = tokens.FindIndex(0, exponentIndex, t => t.kind == Kind.Point);
			int integerCount = 0;
			int fractionCount = 0;
			for (int i = 0; i < exponentIndex; i++) {
				if (tokens[i].kind == Kind.Digit) {
					if (pointIndex >= 0 && i > pointIndex) {
						fractionCount++;
					} else {
						integerCount++;
					}
				}
			}
			int exponentDigits = 0;
			for (int i = exponentIndex + 1; i < tokens.Count; i++) {
				if (tokens[i].kind == Kind.Digit) {
					exponentDigits++;
				}
			}

			// For example, ##0.0E+0 with 12345: log10 gives 4, rounded down to a multiple of three
			// gives 3, so the mantissa is 12.345 and the result is 12.3E+3.
			int exponent = 0;
			if (value != 0) {
				exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)));
				// With several integer placeholders the exponent is a multiple of their count, as
				// in the engineering form ##0.0E+0.
				if (integerCount > 1) {
					exponent = (int)Math.Floor((double)exponent / integerCount) * integerCount;
				}
			}
			double mantissa = value / Math.Pow(10, exponent);
			string digits = RoundToText(mantissa, fractionCount);
			// Rounding can carry the mantissa to the next power of ten, e.g. 9.99 to 10.0.
			if (integerCount <= 1 && Math.Abs(double.Parse(digits, invariant)) >= 10) {
				exponent++;
				digits = RoundToText(value / Math.Pow(10, exponent), fractionCount);
			}
			int dot = digits.IndexOf('.');
			string integerDigits = dot < 0 ? digits : digits.Substring(0, dot);
			string fractionDigits = dot < 0 ? "" : digits.Substring(dot + 1);
			// A zero integer part is kept only for the value 0 itself, so 0 under 0.0E+00 shows as
			// 0.0E+00.
			if (integerDigits == "0" && value != 0) {
				integerDigits = "";
			}

			var sb = new StringBuilder();
			sb.Append(FillInteger(tokens, 0, pointIndex >= 0 ? pointIndex : exponentIndex, integerDigits, grouping));
			if (pointIndex >= 0) {
				sb.Append(FillFraction(tokens, pointIndex, exponentIndex, fractionDigits));
			}
			// The exponent is written as its magnitude, with the sign added here. E- shows a sign
			// only for negative exponents, and E+ always shows one. The exponent placeholders pad
			// the digits, so E+00 with exponent 3 gives E+03.
			string sign = exponent < 0 ? "-" : (tokens[exponentIndex].text == "E+" ? "+" : "");
			sb.Append('E').Append(sign);
			string exponentText = Math.Abs(exponent).ToString(invariant);
			sb.Append(FillInteger(tokens, exponentIndex + 1, tokens.Count, exponentText, false));
			return sb.ToString();
		}

		/// <summary>
		/// A slash with no placeholder directly before it is a literal, and the code is then laid
		/// out as a decimal.
		/// </summary>
		private static bool IsFraction(List<Token> tokens) {
			int slash = tokens.FindIndex(t => t.kind == Kind.Slash);
			return slash > 0 && tokens[slash - 1].kind == Kind.Digit;
		}

		/// <summary>
		/// "# ?/?" keeps a whole part; "?/?" puts the whole value into the fraction. A denominator
		/// written as a number is fixed, otherwise the closest fraction whose denominator has at
		/// most as many digits as its placeholders is used.
		/// </summary>
		private static string FormatFraction(List<Token> tokens, double value) {
			int slash = tokens.FindIndex(t => t.kind == Kind.Slash);
			int numeratorStart = slash - 1;
			while (numeratorStart > 0 && tokens[numeratorStart - 1].kind == Kind.Digit) {
				numeratorStart--;
			}
			// numeratorStart is the first placeholder of the group directly before the slash.
			// wholeEnd steps back over the literals in front of that group, so in # ??/?? the
			// whole part is the # alone, and the space between is written later between whole and
			// numerator.
			int wholeEnd = numeratorStart;
			while (wholeEnd > 0 && tokens[wholeEnd - 1].kind != Kind.Digit) {
				wholeEnd--;
			}
			bool hasWhole = false;
			for (int i = 0; i < wholeEnd; i++) {
				if (tokens[i].kind == Kind.Digit) {
					hasWhole = true;
				}
			}

			int denominatorEnd = slash + 1;
			var fixedDenominator = new StringBuilder();
			int denominatorDigits = 0;
			// Single-digit literals after the slash form a fixed denominator, as in # ?/8. If
			// placeholders are mixed in, those literals are ignored and the placeholders set the
			// limit.
			while (denominatorEnd < tokens.Count && (tokens[denominatorEnd].kind == Kind.Digit ||
				(tokens[denominatorEnd].kind == Kind.Literal && tokens[denominatorEnd].text.Length == 1 && char.IsDigit(tokens[denominatorEnd].text[0])))) {
				if (tokens[denominatorEnd].kind == Kind.Digit) {
					denominatorDigits++;
				} else {
					fixedDenominator.Append(tokens[denominatorEnd].text);
				}
				denominatorEnd++;
			}

			double whole = hasWhole ? Math.Floor(value) : 0;
			double rest = value - whole;
			long numerator;
			long denominator;
			// For example, 0.3 under ?/8: 0.3 times 8 is 2.4, which rounds to 2, giving 2/8.
			if (fixedDenominator.Length > 0 && denominatorDigits == 0) {
				denominator = long.Parse(fixedDenominator.ToString(), invariant);
				numerator = (long)Math.Round(rest * denominator, MidpointRounding.AwayFromZero);
			} else {
				// One placeholder allows denominators up to 9, and two allow up to 99. 1.5 under
				// ?/? has no whole part and gives 3/2, while # ?/? gives 1 1/2.
				long maxDenominator = (long)Math.Pow(10, Math.Max(1, denominatorDigits)) - 1;
				BestFraction(rest, maxDenominator, out numerator, out denominator);
			}
			// A fraction that rounds up to a whole carries into the whole part. For example, 2.98
			// under # ?/? finds 1/1, and the result is 3.
			if (hasWhole && numerator == denominator) {
				whole++;
				numerator = 0;
			}

			var sb = new StringBuilder();
			if (hasWhole) {
				string wholeDigits = whole == 0 ? "" : whole.ToString("0", invariant);
				sb.Append(FillInteger(tokens, 0, wholeEnd, wholeDigits, false));
			}
			if (hasWhole && numerator == 0) {
				// Only the whole part is shown; the fraction becomes spaces of the same width.
				int width = denominatorEnd - wholeEnd;
				sb.Append(new string(' ', Math.Max(0, width)));
				// When both parts are zero, as with 0.01 under # ?/?, the whole placeholder would
				// show nothing, so 0 is returned instead.
				if (whole == 0) {
					return "0";
				}
				return sb.ToString().TrimEnd();
			}
			for (int i = wholeEnd; i < numeratorStart; i++) {
				if (tokens[i].kind == Kind.Literal) {
					sb.Append(tokens[i].text);
				}
			}
			sb.Append(FillInteger(tokens, numeratorStart, slash, numerator.ToString(invariant), false));
			sb.Append('/');
			if (fixedDenominator.Length > 0 && denominatorDigits == 0) {
				sb.Append(fixedDenominator);
			} else {
				string denominatorText = denominator.ToString(invariant);
				sb.Append(denominatorText);
				// The denominator is padded on the right to the placeholder count, so 1/4 under
				// ??/?? has one space after the 4.
				for (int i = denominatorText.Length; i < denominatorDigits; i++) {
					sb.Append(' ');
				}
			}
			for (int i = denominatorEnd; i < tokens.Count; i++) {
				if (tokens[i].kind == Kind.Literal) {
					sb.Append(tokens[i].text);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Tries every denominator from 2 up to the limit and keeps only a strictly smaller error,
		/// stopping early at an exact match, so ties go to the smallest denominator. For example,
		/// 0.5 under ?/?? gives 1/2, not 2/4.
		/// </summary>
		private static void BestFraction(double value, long maxDenominator, out long numerator, out long denominator) {
			numerator = (long)Math.Round(value);
			denominator = 1;
			double bestError = Math.Abs(value - numerator);
			for (long d = 2; d <= maxDenominator && bestError > 0; d++) {
				long n = (long)Math.Round(value * d);
				double error = Math.Abs(value - (double)n / d);
				if (error < bestError - 1e-12) {
					bestError = error;
					numerator = n;
					denominator = d;
				}
			}
		}

		#endregion

		#region 日付・時刻

		private static string FormatDate(Section section, double value) {
			var tokens = section.tokens;
			int fractionDigits = 0;
			bool hasAmPm = false;
			foreach (var token in tokens) {
				if (token.kind == Kind.SecondFraction) {
					fractionDigits = Math.Max(fractionDigits, token.text.Length);
				}
				if (token.kind == Kind.AmPm) {
					hasAmPm = true;
				}
			}

			// The calendar fields come from FormatDateTime, which is given the longest fraction
			// width before SetDate is called.
			var date = new FormatDateTime();
			date.DigitDisplayMilliSecond = fractionDigits;
			if (!date.SetDate(value)) {
				// Outside the calendar Excel shows a row of #.
				return "########";
			}

			// Weekday tables start with Saturday, and serial 0 (1900-01-00) is a Saturday.
			int weekday = (int)(((long)Math.Floor(value) % 7 + 7) % 7);
			int hour = date.internalHour;

			var sb = new StringBuilder();
			foreach (var token in tokens) {
				string t = token.text;
				switch (token.kind) {
				case Kind.Literal:
					sb.Append(t);
					break;
				case Kind.Digit:
				case Kind.Point:
				case Kind.Comma:
				case Kind.Slash:
				case Kind.Percent:
					sb.Append(t);
					break;
				case Kind.AmPm:
					// AM/PM keeps the case it was written in: am/pm gives am or pm, and A/P gives
					// A or P. The hour test uses the 24-hour value.
					bool pm = hour >= 12;
					if (t == "午前/午後") {
						sb.Append(pm ? "午後" : "午前");
					} else if (t.Length == 3) {
						sb.Append(pm ? t[2] : t[0]);
					} else {
						sb.Append(pm ? t.Substring(3, 2) : t.Substring(0, 2));
					}
					break;
				case Kind.Elapsed:
					// Elapsed tags count whole units since serial 0 instead of wrapping, with
					// date.HalfSecond scaled to the same unit added before flooring. For example,
					// 1.5 under [h] starts from 36 hours, and [hh] pads the count to two digits.
					double total = t[0] == 'h' ? value * 24 : t[0] == 'm' ? value * 1440 : value * 86400;
					long elapsed = (long)Math.Floor(total + date.HalfSecond * (t[0] == 'h' ? 24 : t[0] == 'm' ? 1440 : 86400));
					sb.Append(elapsed.ToString(new string('0', t.Length), invariant));
					break;
				case Kind.SecondFraction:
					// Milliseconds are written as three digits and cut to the token's length, so
					// 123 ms under ss.0 shows .1.
					int milli = date.internalMilliSecond;
					string ms = milli.ToString("000", invariant).Substring(0, t.Length);
					sb.Append('.').Append(ms);
					break;
				case Kind.Date:
					sb.Append(DatePart(t, date, weekday, hasAmPm));
					break;
				}
			}
			return sb.ToString();
		}

		private static string DatePart(string part, FormatDateTime date, int weekday, bool hasAmPm) {
			switch (part[0]) {
			case 'y':
				// y and yy give the last two digits of the year; three or more letters give all
				// four.
				return part.Length <= 2 ? (date.internalYear % 100).ToString("00", invariant) : date.internalYear.ToString("0000", invariant);
			// Runs of m here are months, because minute runs were renamed to n by MarkDateParts.
			// Five or more letters give the shortest month name.
			case 'm':
				switch (part.Length) {
				case 1: return date.internalMonth.ToString(invariant);
				case 2: return date.internalMonth.ToString("00", invariant);
				case 3: return FormatDateTime.shortMonth[date.internalMonth - 1];
				case 4: return FormatDateTime.normalMonth[date.internalMonth - 1];
				default: return FormatDateTime.veryShortMonth[date.internalMonth - 1];
				}
			case 'n':
				return part.Length == 1 ? date.internalMinute.ToString(invariant) : date.internalMinute.ToString("00", invariant);
			case 'd':
				switch (part.Length) {
				case 1: return date.internalDay.ToString(invariant);
				case 2: return date.internalDay.ToString("00", invariant);
				case 3: return FormatDateTime.shortWeekAlpha[weekday];
				default: return FormatDateTime.longWeekAlpha[weekday];
				}
			case 'a':
				return part.Length == 3 ? FormatDateTime.shortWeek[weekday] : FormatDateTime.longWeek[weekday];
			case 'h':
				int hour = date.internalHour;
				// With an AM/PM token anywhere in the section, hours run from 1 to 12: 0:00 shows
				// 12 and 13:00 shows 1.
				if (hasAmPm) {
					hour %= 12;
					if (hour == 0) {
						hour = 12;
					}
				}
				return part.Length == 1 ? hour.ToString(invariant) : hour.ToString("00", invariant);
			case 's':
				return part.Length == 1 ? date.internalSecond.ToString(invariant) : date.internalSecond.ToString("00", invariant);
			case 'e':
				// Japanese era year.
				int eraYear = date.GetWareki();
				return part.Length == 1 ? eraYear.ToString(invariant) : eraYear.ToString("00", invariant);
			case 'g':
				// Length is capped at three, so gggg is treated as ggg.
				return date.GetNengo(Math.Min(part.Length, 3));
			default:
				return part;
			}
		}

		#endregion

		#region ヘッダー・フッター

		/// <summary>
		/// Expands one part of an Excel header or footer string: &amp;L, &amp;C and &amp;R start the
		/// parts, text before any of them belongs to the centre. Codes: &amp;P page (with +n or -n),
		/// &amp;N pages, &amp;D date, &amp;T time, &amp;A sheet name, &amp;"font,style", &amp;nn size,
		/// &amp;B &amp;I &amp;U &amp;E &amp;S &amp;X &amp;Y styles, &amp;Krrggbb colour, &amp;&amp; an ampersand.
		/// Codes this output cannot show (&amp;F, &amp;Z, &amp;G, theme colours) give nothing.
		/// </summary>
		/// <param name="headerFooter">ヘッダーまたはフッターの文字列</param>
		/// <param name="section">0 左、1 中央、2 右</param>
		/// <param name="current">ページ番号 (1 から)</param>
		/// <param name="all">総ページ数</param>
		/// <param name="sheetName">シート名</param>
		/// <returns>文字列の区切りの配列。その部分が空なら null</returns>
		internal static TextInfo[] FormatHeaderFooterString(string headerFooter, int section, int current, int all, string sheetName) {
			if (string.IsNullOrEmpty(headerFooter)) {
				return null;
			}

			var runs = new List<TextInfo>();
			var run = new TextInfo();
			// Text before any &L, &C or &R belongs to the centre, so part starts at 1. Only
			// characters and codes inside the requested part are collected.
			int part = 1;
			string s = headerFooter;
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				// A lone & at the very end is kept as text.
				if (c != '&' || i + 1 >= s.Length) {
					if (part == section) {
						run.text += c;
					}
					continue;
				}

				char code = s[++i];
				switch (char.ToUpperInvariant(code)) {
				case 'L':
				case 'C':
				case 'R':
					int newPart = char.ToUpperInvariant(code) == 'L' ? 0 : char.ToUpperInvariant(code) == 'C' ? 1 : 2;
					if (part == section) {
						AddRun(runs, run);
					}
					// Each part starts with the default font.
					run = new TextInfo();
					part = newPart;
					continue;
				}
				// The code character is consumed even outside the requested part, so in && the
				// second & never starts a new code.
				if (part != section) {
					// Skips the argument of a code that has one, so its text is not read as text.
					if (code == '"') {
						int endQuote = s.IndexOf('"', i + 1);
						i = endQuote < 0 ? s.Length : endQuote;
					} else if (char.ToUpperInvariant(code) == 'K' && i + 6 < s.Length) {
						i += 6;
					}
					continue;
				}

				switch (char.ToUpperInvariant(code)) {
				case '&':
					run.text += "&";
					break;
				case 'P':
					int page = current;
					int j = i + 1;
					// On page 3, &P+2 gives 5 and &P-1 gives 2. A sign not followed by a digit is
					// left to be read as text.
					if (j + 1 < s.Length && (s[j] == '+' || s[j] == '-') && char.IsDigit(s[j + 1])) {
						int k = j + 1;
						while (k < s.Length && char.IsDigit(s[k])) {
							k++;
						}
						int offset = int.Parse(s.Substring(j + 1, k - j - 1), invariant);
						page += s[j] == '+' ? offset : -offset;
						i = k - 1;
					}
					run.text += page.ToString(invariant);
					break;
				case 'N':
					run.text += all.ToString(invariant);
					break;
				// &D and &T read the current clock at the time of the call, in the fixed forms
				// yyyy/MM/dd and H:mm.
				case 'D':
					run.text += DateTime.Now.ToString("yyyy/MM/dd", invariant);
					break;
				case 'T':
					run.text += DateTime.Now.ToString("H:mm", invariant);
					break;
				case 'A':
					run.text += sheetName;
					break;
				case 'F':
				case 'Z':
				case 'G':
				case 'O':
				case 'H':
					break;
				// Style codes toggle by XOR, so a second &B turns bold off again. NextRun first
				// closes any run that holds text, so the change starts a new run.
				case 'B':
					run = NextRun(runs, run);
					run.fontStyle ^= 1;
					break;
				case 'I':
					run = NextRun(runs, run);
					run.fontStyle ^= 2;
					break;
				case 'S':
					run = NextRun(runs, run);
					run.fontStyle ^= 4;
					break;
				// Superscript and subscript exclude each other: &X clears the subscript bit before
				// toggling its own.
				case 'X':
					run = NextRun(runs, run);
					run.fontStyle = (run.fontStyle & ~16) ^ 8;
					break;
				case 'Y':
					run = NextRun(runs, run);
					run.fontStyle = (run.fontStyle & ~8) ^ 16;
					break;
				case 'U':
					run = NextRun(runs, run);
					// &U and &E switch between no underline, single (1) and double (2), so &E
					// after &U replaces single with double.
					run.fontULine = run.fontULine == 1 ? 0 : 1;
					break;
				case 'E':
					run = NextRun(runs, run);
					run.fontULine = run.fontULine == 2 ? 0 : 2;
					break;
				case 'K':
					run = NextRun(runs, run);
					// The six characters after K are read as RRGGBB and stored with red and blue
					// swapped. Non-hex text gives -1. The six characters are consumed either way,
					// and with fewer than six left nothing is read.
					if (i + 6 < s.Length) {
						string hex = s.Substring(i + 1, 6);
						int rgb;
						if (int.TryParse(hex, NumberStyles.HexNumber, invariant, out rgb)) {
							run.fontColor = ((rgb >> 16) & 0xFF) | (rgb & 0xFF00) | ((rgb & 0xFF) << 16);
						} else {
							run.fontColor = -1;
						}
						i += 6;
					}
					break;
				case '"':
					int end = s.IndexOf('"', i + 1);
					if (end < 0) {
						end = s.Length;
					}
					string font = s.Substring(i + 1, Math.Max(0, end - i - 1));
					i = end;
					run = NextRun(runs, run);
					int comma = font.IndexOf(',');
					string name = comma < 0 ? font : font.Substring(0, comma);
					string style = comma < 0 ? "" : font.Substring(comma + 1);
					// &"-,Bold" keeps the default font name, stored as null, while setting the
					// style. The bold and italic bits are replaced by the words in the style, not
					// toggled.
					run.fontName = name == "-" ? null : name;
					run.fontStyle &= ~3;
					if (style.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0 || style.Contains("太字")) {
						run.fontStyle |= 1;
					}
					if (style.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || style.Contains("斜体")) {
						run.fontStyle |= 2;
					}
					break;
				default:
					// Every consecutive digit after & is read as the point size, so &12 sets 12.
					if (char.IsDigit(code)) {
						int k = i;
						while (k < s.Length && char.IsDigit(s[k])) {
							k++;
						}
						run = NextRun(runs, run);
						run.fontPoint = int.Parse(s.Substring(i, k - i), invariant);
						i = k - 1;
					}
					break;
				}
			}
			if (part == section) {
				AddRun(runs, run);
			}
			// Runs without text are never kept, so a part that holds only codes also yields null.
			return runs.Count == 0 ? null : runs.ToArray();
		}

		/// <summary>
		/// Closes the current run when it holds text and starts one with the same font.
		/// </summary>
		private static TextInfo NextRun(List<TextInfo> runs, TextInfo run) {
			if (run.text.Length == 0) {
				return run;
			}
			runs.Add(run);
			return new TextInfo {
				fontName = run.fontName,
				fontPoint = run.fontPoint,
				fontColor = run.fontColor,
				fontStyle = run.fontStyle,
				fontULine = run.fontULine,
			};
		}

		private static void AddRun(List<TextInfo> runs, TextInfo run) {
			if (run.text.Length > 0) {
				runs.Add(run);
			}
		}

		#endregion
	}
}

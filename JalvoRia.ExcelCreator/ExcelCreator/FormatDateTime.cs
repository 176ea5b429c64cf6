/*
 * Converts between day-count serial dates and calendar fields, and names the Japanese era a date
 * falls in. SetDate(double) stores a serial, and ConvertSerialToTm rounds it to the chosen
 * millisecond precision. TmFromOleDate then splits it into year, month, day, hour, minute, second
 * and millisecond. The year-month-day constructors go the other way through OleDateFromTm and fill
 * only the date field. Each constructor first calls Init, which fills the shared era table once;
 * GetWareki and GetNengo then scan that table.
 */
namespace JalvoRia.ExcelCreator {
	using System;

	/*  年月日時分秒ミリ秒のみ
	 * 
	 *  	struct tm { 
	 * 			int tm_sec;			//seconds after the minute - [0,59] 
	 * 			int tm_min;			//minutes after the hour - [0,59] 
	 * 			int tm_hour;		//hours since midnight - [0,23] 
	 * 			int tm_mon;			//months since January - [1,12] 
	 * 			int tm_mday;		//day of the month - [1,31] 
	 * 			int tm_year;		//years (A.D.) 
	 * 			int tm_wday;		//days since Sunday - [1,7] 
	 * 			int tm_yday;		//days since January 1 - [1,366] 
	 * 			int tm_millisec;	//millisec
	 * 		}; 
     */

	struct Nengo {
		/// <summary>
		/// Serial of the era's first day; it stays 0 until Init fills it in.
		/// </summary>
		internal double date;
		internal string alpha;
		internal string shorten;
		internal string normal;

		public Nengo(double d, string a, string s, string n) {
			date = d;
			alpha = a;
			shorten = s;
			normal = n;
		}
	}

	class FormatDateTime {
		internal double date;

		internal UInt16 internalYear = 0;
		internal UInt16 internalMonth = 0;
		internal UInt16 internalDay = 0;
		internal UInt16 internalHour = 0;
		internal UInt16 internalMinute = 0;
		internal UInt16 internalSecond = 0;
		internal UInt16 internalMilliSecond = 0;

		/// <summary>
		/// -1 means no serial has been stored yet; DigitDisplayMilliSecond checks it before
		/// recomputing.
		/// </summary>
		private double internalDate = -1;
		private int digitDisplayMilliSecond = 0;

		/// <summary>
		/// Days before each month in a non-leap year, with 365 at index 12; month m covers days
		/// rgMonthDays[m-1]+1 through rgMonthDays[m].
		/// </summary>
		static internal int[] rgMonthDays = {
			0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365
		};

		// 日付範囲
		// 100 01 01 〜 9999 12 31
		private const int MIN_DATE = -657434;      // '100 01 01'
		private const int MAX_DATE = 2958465;      // '9999 12 31'

		// 半秒 (日単位)
		private const double HALF_SECOND = 1.0 / (24 * 60 * 60 * 2);

		// 月 1文字表記
		static internal string[] veryShortMonth = new string[] {
			"J", "F", "M", "A", "M", "J", "J", "A", "S", "O", "N", "D"
		};

		// 英語短縮
		static internal string[] shortMonth = new string[] {
			"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"
		};
		// 英語式
		static internal string[] normalMonth = new string[] {
			"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"
		};
		// 日本式
		static internal string[] shortWeek = new string[] {
			"土", "日", "月", "火", "水", "木", "金"
		};
		// 日本式
		static internal string[] longWeek = new string[] {
			"土曜日", "日曜日", "月曜日", "火曜日", "水曜日", "木曜日", "金曜日"
		};
		// 英語式 
		static internal string[] shortWeekAlpha = new string[] {
			"Sat", "Sun", "Mon", "Tue", "Wed", "Thu", "Fri"
		};
		// 英語式 
		static internal string[] longWeekAlpha = new string[] {
			"Saturday", "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday"
		};

		// 和暦定義
		static internal Nengo[] Nengo = new Nengo[] {
			new Nengo( 0.0, "R", "令", "令和"  ),
			new Nengo( 0.0, "H", "平", "平成"  ),
			new Nengo( 0.0, "S", "昭", "昭和"  ),
			new Nengo( 0.0, "T", "大", "大正"  ),
			new Nengo( 0.0, "M", "明", "明治"  )
		};

		public FormatDateTime() {
			Init();
		}

		public FormatDateTime(double d) {
			Init();
			SetDate(d);
		}

		public FormatDateTime(UInt16 year, UInt16 month, UInt16 day) {
			Init();
			SetDate(year, month, day, 0, 0, 0);
		}

		public FormatDateTime(UInt16 year, UInt16 month, UInt16 day, UInt16 hour, UInt16 minute, UInt16 second) {
			Init();
			SetDate(year, month, day, hour, minute, second);
		}

		// ミリ秒表示桁数
		internal int DigitDisplayMilliSecond {
			get {
				return digitDisplayMilliSecond;
			}
			set {
				if (value < 0 || value > 3) {
					return;
				}

				if (value != digitDisplayMilliSecond) {
					digitDisplayMilliSecond = value;
					// With no serial stored there is nothing to redo; otherwise all fields are
					// rebuilt from the stored serial using the new rounding.
					if(internalDate == -1) {
						return;
					}
					ConvertSerialToTm();
				}
			}
		}

		internal double HalfSecond {
			get {
				return HALF_SECOND;
			}
		}

		/// <summary>
		/// Picks the first era whose start is on or before date, which works because the table runs
		/// newest first. It then subtracts that era's start year and adds one; for example, 1990
		/// gives 1990 - 1989 + 1 = 2. internalYear is filled only by SetDate(double).
		/// </summary>
		public UInt16 GetWareki() {
			int index;
			for (index = 0; index < Nengo.Length; index++) {
				if (this.date >= Nengo[index].date) {
					break;
				}
			}

			if (Nengo[index].normal == null) {
				index--;
			}

			FormatDateTime d = new FormatDateTime(Nengo[index].date);
			return (UInt16)(internalYear - d.internalYear + 1);
		}

		/// <summary>
		/// Picks the era the same way as GetWareki; length 1 returns the Latin letter, 2 the
		/// one-character form, and any other value the full name.
		/// </summary>
		public string GetNengo(int length) {
			int index;
			for (index = 0; index < Nengo.Length; index++) {
				if (date >= Nengo[index].date) {
					break;
				}
			}

			if (Nengo[index].normal == null) {
				index--;
			}

			switch (length) {
			case 1:
				return Nengo[index].alpha;
			case 2:
				return Nengo[index].shorten;
			default:
				return Nengo[index].normal;
			}
		}

		public bool SetDate(double d) {
			this.internalDate = d;
			return ConvertSerialToTm();
		}

		private bool ConvertSerialToTm() {
			date = internalDate;
			
			// 0/1/0 -> 1/1/1
			if (date < 60.0) {
				// Serials below 60 gain a day, so 59.0 becomes 60.0, the same day that 60.0 maps
				// to.
				date++;
			}

			if (this.digitDisplayMilliSecond >= 0
			 && this.digitDisplayMilliSecond <= 3
			 && date < MAX_DATE
			) {
				// Adds half of the smallest shown unit before the fields are truncated, so they
				// round: half a second (1/172800 day) at 0 digits, half a millisecond at 3.
				// Negative serials move the other way.
				double adjust = (date > 0 ? HALF_SECOND : -HALF_SECOND);
				date = date + adjust / Math.Pow(10, this.digitDisplayMilliSecond);
			}

			tm t = new tm();
			bool f = TmFromOleDate(date, ref t);
			this.internalYear = (UInt16)(t.tm_year);
			this.internalMonth = (UInt16)(t.tm_mon);
			this.internalDay = (UInt16)(t.tm_mday);
			this.internalHour = (UInt16)(t.tm_hour);
			this.internalMinute = (UInt16)(t.tm_min);
			this.internalSecond = (UInt16)(t.tm_sec);
			this.internalMilliSecond = (UInt16)(t.tm_millisec);

			return f;
		}

		/// <summary>
		/// Setting Nengo[0].date to 1 first keeps the nested constructions, whose own Init then
		/// sees a nonzero date, from refilling the table and recursing without end. The entries are
		/// then overwritten with each era's start serial.
		/// </summary>
		private void Init() {
			int i = 0;
			if (Nengo[0].date == 0) {
				Nengo[0].date = 1;
				Nengo[i++].date = new FormatDateTime((UInt16)2019,  5, 1).date;
				Nengo[i++].date = new FormatDateTime((UInt16)1989,  1, 8).date;
				Nengo[i++].date = new FormatDateTime((UInt16)1926, 12, 25).date;
				Nengo[i++].date = new FormatDateTime((UInt16)1912,  7, 30).date;
				Nengo[i].date = new FormatDateTime((UInt16)1868,  1,  1).date;
			}
		}

		private bool SetDate(UInt16 year, UInt16 month, UInt16 day, UInt16 hour, UInt16 minute, UInt16 second) {
			return OleDateFromTm(year, month, day, hour, minute, second, ref date);
		}

		private static bool OleDateFromTm(UInt16 year, UInt16 month, UInt16 day, UInt16 hour, UInt16 minute, UInt16 second, ref double dest) {
			if (year > 9999 || month < 1 || month > 12) {
				return false;
			}

			// うるう年判別
			bool leap = (((year & 3) == 0) && ((year % 100 != 0) || (year % 400 == 0)));

			// For example, February in a leap year gives 59 - 31 = 28, raised to 29 only when day
			// is 29, so that day passes the check below.
			int days = rgMonthDays[month] - rgMonthDays[month - 1] + ((((month == 2) && (day == 29)) && leap) ? 1 : 0);

			if (day < 1 || day > days || hour > 23 || minute > 59 || second > 59) {
				return false;
			}

			long edays = (long)year * 365L
			           + (long)(year / 4)
			           - (long)(year / 100)
			           + (long)(year / 400)
			           + (long)(rgMonthDays[month - 1] + day);

			// year / 4, year / 100 and year / 400 already count this year's leap day, so dates
			// before it in January or February drop one.
			if (month <= 2 && leap) {
				edays--;
			}

			edays -= 693959L;
			double time = (double)(hour * 3600 + minute * 60 + second) / 86400.0;
			// For a negative day count the fraction is subtracted, so day -1 at 06:00 gives -1.25.
			dest = (double)edays + ((edays >= 0) ? time : -time);
			return true;
		}

		private static bool TmFromOleDate(double sourceDate, ref tm dest) {

			// range check
			if (sourceDate > MAX_DATE || sourceDate < MIN_DATE) {
				return false;
			}

			long serial;							// シリアル値用
			double time;

			bool fourSeasons = true;                // 100年ごとの4/100を計算したかどうか

			// 日にち部追い出し
			double temp = sourceDate;
			// The cast truncates toward zero, and the fraction below is read from the absolute
			// value, matching how OleDateFromTm builds negative serials.
			serial = (long)temp + 693959L;

			// 時間部追い出し
			double temp2 = Math.Abs(temp);
			time = (temp2 - Math.Floor(temp2)) * 24.0 * 60.0 * 60.0;

			// 曜日取得
			dest.tm_wday = (int)((serial - 1) % 7) + 1;

			// 146097 days make 400 years: 1461 days per four years, times 25 minus one for a
			// century, times 4 plus one.
			long quadcents = serial / ((((365L * 4L) + 1L) * 25L - 1) * 4L + 1);
			serial %= ((((365L * 4L) + 1L) * 25L - 1) * 4L + 1);

			long quads;
			// Centuries after the first in a cycle lack the leap day, hence the offset by one; if
			// such a century's first four-year block has no leap year, fourSeasons becomes false.
			long cents = (serial - 1) / (((365L * 4L) + 1L) * 25L - 1);
			if (cents > 0) {
				serial = (serial - 1) % (((365L * 4L) + 1L) * 25L - 1);
				quads = (serial + 1) / ((365L * 4L) + 1L);

				if (quads > 0) {
					serial = (serial + 1) % ((365L * 4L) + 1L);
				} else {
					fourSeasons = false;
				}
			} else {
				quads = serial / ((365L * 4L) + 1L);
				serial = serial % ((365L * 4L) + 1L);
			}

			long years;
			if (fourSeasons) {
				years = (serial - 1) / 365L;
				if (years > 0) {
					serial = (serial - 1) % 365L;
				}
			} else {
				years = serial / 365L;
				serial = serial % 365L;
			}

			dest.tm_yday = (int)serial + 1;
			dest.tm_year = (int)(quadcents * (400L)
			            + cents * (100L)
			            + quads * 4L
			            + years); // 年

			if (years == 0 && fourSeasons == true) {	// うるう年
				// In a leap year, 0-based day 59 is February 29; later days drop one so the
				// non-leap table fits, and 60 becomes March 1.
				if (serial == 59L) {
					dest.tm_mon = 2;
					dest.tm_mday = 29;
				} else {
					if (serial >= 60L) {
						serial--;
					}

					serial++;
					// serial >> 5 guesses a month that is never past the right one, and the loop
					// moves forward; day 45 guesses 2, stops at 59 and gives February 14.
					dest.tm_mon = (int)((serial >> 5) + 1);
					while (serial > rgMonthDays[dest.tm_mon]) {
						dest.tm_mon++;
					}
					dest.tm_mday = (int)(serial - rgMonthDays[dest.tm_mon - 1]);
				}
			} else {
				serial++;
				dest.tm_mon = (int)((serial >> 5) + 1);
				while (serial > rgMonthDays[dest.tm_mon]) {
					dest.tm_mon++;
				}
				dest.tm_mday = (int)(serial - rgMonthDays[dest.tm_mon - 1]);
			}

			// 時分秒取得
			if (time == 0) {
				dest.tm_hour = dest.tm_min = dest.tm_sec = 0;
			} else {
				// Truncates to whole seconds, and the leftover fraction becomes milliseconds;
				// 3723.4 seconds gives 1 h 2 min 3 s and about 400 ms.
				dest.tm_sec = (int)(time) % 60;
				dest.tm_millisec = (int)((time % 60 - (double)dest.tm_sec) * 1000.0);
				serial = (int)(time) / 60L;
				dest.tm_min = (int)(serial) % 60;
				dest.tm_hour = (int)(serial) / 60;
			}

			return true;
		}
	}
}

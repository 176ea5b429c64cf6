namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// 日時の各部分（C の struct tm に倣う。FormatDateTime が使う）
	/// </summary>
	internal struct tm {
		/// <summary>秒 [0,59]</summary>
		internal int tm_sec;
		/// <summary>分 [0,59]</summary>
		internal int tm_min;
		/// <summary>時 [0,23]</summary>
		internal int tm_hour;
		/// <summary>月 [1,12]</summary>
		internal int tm_mon;
		/// <summary>日 [1,31]</summary>
		internal int tm_mday;
		/// <summary>年（西暦）</summary>
		internal int tm_year;
		/// <summary>曜日 [1,7]（日曜が 1）</summary>
		internal int tm_wday;
		/// <summary>年内の日 [1,366]</summary>
		internal int tm_yday;
		/// <summary>ミリ秒</summary>
		internal int tm_millisec;
	}
}

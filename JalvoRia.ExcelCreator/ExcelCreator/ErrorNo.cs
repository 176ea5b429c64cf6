/*
 * Numbers the results the library reports, with 0 for success and 1 to 50 for separate failures,
 * each having its own message. Every later name is an alias that reuses one of those values. The
 * enum therefore holds only 51 distinct values however many names it lists, and any lookup by
 * value sees only the number, never which alias produced it.
 */
namespace JalvoRia.ExcelCreator {

	/// <summary>
	/// エラー番号
	/// </summary>
	/// <remarks>
	/// NO_ERROR(0) のほかに、Creator.ErrorMessage が文言を持つ 50 個の番号がある。
	/// 各コアが使う別名は、意味の近い番号と同じ値にしてある（Creator.ErrorMessage と Error イベントにはその番号として届く）。
	/// 0 は常に正常終了。
	/// </remarks>
	public enum ErrorNo {
		/// <summary>正常終了</summary>
		NO_ERROR = 0,
		/// <summary>ファイルをオープンできません</summary>
		FILE_OPEN_ERR = 1,
		/// <summary>ファイルハンドルを取得できません</summary>
		LIB_FILE_ERR = 2,
		/// <summary>ブックがオープンされていません</summary>
		DLLKIND_ERR = 3,
		/// <summary>シート番号が正しくありません</summary>
		DLL_BOOK_ERR = 4,
		/// <summary>書き込みに失敗しました</summary>
		SYS_ERR = 5,
		/// <summary>この操作は実行できません</summary>
		FARGS_ERR = 6,
		/// <summary>データの種類が正しくありません</summary>
		SKIND_ERR = 7,
		/// <summary>値が正しくありません</summary>
		VSKIND_ERR = 8,
		/// <summary>複合ファイルの処理で致命的なエラーが発生しました</summary>
		FATALERR = 9,
		/// <summary>クリアできません</summary>
		NC_DELETE_ERR = 10,
		/// <summary>コピーできません</summary>
		NC_COPY_ERR = 11,
		/// <summary>貼り付けできません</summary>
		NC_PASTE_ERR = 12,
		/// <summary>挿入できません</summary>
		NC_INSERT_ERR = 13,
		/// <summary>削除できません</summary>
		NC_DUMMY = 14,
		/// <summary>パラメータが正しくありません</summary>
		PROC_ERR = 15,
		/// <summary>データがありません</summary>
		NOT_DATA_ERR = 16,
		/// <summary>データの終わりです</summary>
		EOF_ERR = 17,
		/// <summary>変数の位置が正しくありません</summary>
		INIT_ERR = 18,
		/// <summary>改ページの数が上限を超えています</summary>
		BREAK_ERR = 19,
		/// <summary>長さが範囲を超えています</summary>
		SIZE_ERR = 20,
		/// <summary>セルの位置が正しくありません</summary>
		LCTWND_ERR = 21,
		/// <summary>属性を設定できません</summary>
		MODE_ERR = 22,
		/// <summary>内部メモリが不足しています</summary>
		INET_ERR = 23,
		/// <summary>メモリが不足しています</summary>
		MEM_ERR = 24,
		/// <summary>内部エラーが発生しました</summary>
		INTERNAL_ERR = 25,
		/// <summary>数式を処理できません</summary>
		FUNCOV_ERR = 26,
		/// <summary>ブックは既にオープンされています</summary>
		XLS_OPENERR = 27,
		/// <summary>シートがありません</summary>
		XLS_SHEETERR = 28,
		/// <summary>保存を中止しました</summary>
		XLS_WRTERR = 29,
		/// <summary>変数名が見つかりません</summary>
		XLS_VARERR = 30,
		/// <summary>ファイルのバージョンに対応していません</summary>
		XLS_VERSION = 31,
		/// <summary>ストリームへ保存できません</summary>
		XLS_SAVESTREAM = 32,
		/// <summary>保存後のファイルを削除できません</summary>
		XLS_CLOSEDELERR = 33,
		/// <summary>ファイルを作成できません</summary>
		XLS_TMPFILE_ERR = 34,
		/// <summary>テンポラリファイルを作成できません</summary>
		XLS_TMPFILE_CREATE_ERR = 35,
		/// <summary>テンポラリファイルをオープンできません</summary>
		XLS_TEMP_OPEN_ERR = 36,
		/// <summary>ストリームを読み込めません</summary>
		INPUTSTREAM_ERR = 37,
		/// <summary>ファイルが保護されています</summary>
		TUCKER_PROTECT_ERR = 38,
		/// <summary>排他制御に失敗しました</summary>
		TUCKER_MUTEX_ERR = 39,
		/// <summary>ファイル名が長すぎます</summary>
		TUCKER_FILENAME_ERR = 40,
		/// <summary>ファイル名が正しくありません</summary>
		TUCKER_INVALIDFILENAME_ERR = 41,
		/// <summary>埋め込みファイルを処理できません</summary>
		TUCKER_EMBEDDED_FILE_ERR = 42,
		/// <summary>ドキュメントを作成できません</summary>
		DOCUMENT_ERR = 43,
		/// <summary>ライセンスファイルが見つかりません</summary>
		ER_NO_FOLDER = 44,
		/// <summary>ライセンスファイルにアクセスできません</summary>
		ER_NO_ACCESS = 45,
		/// <summary>ライセンスファイルを読み込めません</summary>
		ER_FILE_LOAD = 46,
		/// <summary>ライセンスが正しくありません</summary>
		ER_FILE_ACCESS = 47,
		/// <summary>PDF の電子署名を中止しました</summary>
		PDF_SIGNATURE_ERR = 48,
		/// <summary>PDF の署名タイムスタンプを中止しました</summary>
		PDF_SIGNATURE_TIMESTAMP_ERR = 49,
		/// <summary>PDF のドキュメントタイムスタンプを中止しました</summary>
		PDF_DOCUMENT_TIMESTAMP_ERR = 50,

		// 正常終了の別名
		NoError = NO_ERROR,
		/// <summary>
		/// Aliases compare equal to their target, so a test for NO_ERROR also accepts None, OK,
		/// Success, NoError and NOERR. A switch cannot list two names of one value as separate
		/// cases, because that is a duplicate case label.
		/// </summary>
		None = NO_ERROR,
		OK = NO_ERROR,
		Success = NO_ERROR,
		NOERR = NO_ERROR,

		// ファイル
		EC_NOT_FIND_FILE = FILE_OPEN_ERR,
		/// <summary>
		/// ToString on a value that several names share may return any one of them, so the value 1
		/// need not print as FILE_OPEN_ERR.
		/// </summary>
		ReadFile_001 = FILE_OPEN_ERR,
		SpreadSheet_303 = FILE_OPEN_ERR,
		NOPDFFILE = FILE_OPEN_ERR,
		InvalidFileName = TUCKER_INVALIDFILENAME_ERR,
		INVALIDFILENAME = TUCKER_INVALIDFILENAME_ERR,
		TooLongPath = TUCKER_FILENAME_ERR,
		WriteFile_005 = SYS_ERR,
		CannotExclusive = TUCKER_MUTEX_ERR,
		WaitOut_400 = TUCKER_MUTEX_ERR,
		READ_PRTED = TUCKER_PROTECT_ERR,

		// ブック・シート
		NotOpen = DLLKIND_ERR,
		/// <summary>
		/// Four names give 3, ALREADY gives 27, and the six sheet names all give 28.
		/// </summary>
		NotOpenBook = DLLKIND_ERR,
		NotBook = DLLKIND_ERR,
		NOT_BOOK = DLLKIND_ERR,
		ALREADY = XLS_OPENERR,
		NOT_SHEET = XLS_SHEETERR,
		NoSheet = XLS_SHEETERR,
		NoCurrentSheet = XLS_SHEETERR,
		NOT_FIND_CURRENTSHEET = XLS_SHEETERR,
		SheetSelect = XLS_SHEETERR,
		InvalidSheetData = XLS_SHEETERR,

		// このモードでは実行できない操作
		IllegalOperation = FARGS_ERR,
		/// <summary>
		/// All six names give 6, so the number alone does not tell which of these conditions
		/// stopped the operation.
		/// </summary>
		STREAM_MODE = FARGS_ERR,
		StreamMode = FARGS_ERR,
		STREAM_WRITE_MODE = FARGS_ERR,
		NotPorscenium = FARGS_ERR,
		NotCurrentPosition = FARGS_ERR,

		// パラメータ・値
		INV_PARM = PROC_ERR,
		/// <summary>
		/// Numeric suffixes belong to the names only: ParameterOutOfRange_401 and
		/// ParameterNullOrEmpty_402 both have the value 15, just as WriteFile_005 has the value 5.
		/// </summary>
		ARGUMENT_ERR = PROC_ERR,
		ANCHOR_PARAM_ERROR = PROC_ERR,
		NULLPTR = PROC_ERR,
		IncorrectKeyword = PROC_ERR,
		ParameterNullOrEmpty_402 = PROC_ERR,
		ParameterOutOfRange_401 = PROC_ERR,
		IllegalValue = VSKIND_ERR,
		IllegalValueTimes = VSKIND_ERR,
		NanValue = VSKIND_ERR,
		ConvertError = VSKIND_ERR,
		/// <summary>
		/// These two names give 20, while Range further down gives the cell-position number 21.
		/// </summary>
		OutRange = SIZE_ERR,
		OutOfNumericRange = SIZE_ERR,

		// セル位置
		CELL_POS = LCTWND_ERR,
		CellParsingFail = LCTWND_ERR,
		NoCell = LCTWND_ERR,
		NotPosition = LCTWND_ERR,
		NO_CURRENT = LCTWND_ERR,
		InvalidPath = LCTWND_ERR,
		ILLEGAL_ROW = LCTWND_ERR,
		ILLEGAL_COLUMN = LCTWND_ERR,
		IllegalReference = LCTWND_ERR,
		Range = LCTWND_ERR,
		MergeNotRange = LCTWND_ERR,
		/// <summary>
		/// These names give the no-data number 16 rather than the cell-position number 21.
		/// </summary>
		CELLDATA_NOT_FOUND = NOT_DATA_ERR,
		AUTO_SET_OPEN = NOT_DATA_ERR,

		// 書き込み・書式
		UnusableCORE = SYS_ERR,
		/// <summary>
		/// UnusableCORE and WriteError give 5, like WriteFile_005. The style names give 22,
		/// InvalidVarFuncPos gives 18, and the formula names give 26.
		/// </summary>
		WriteError = SYS_ERR,
		SetStyle = MODE_ERR,
		StyleNotVariable = MODE_ERR,
		InvalidVarFunc = MODE_ERR,
		InvalidVarFuncPos = INIT_ERR,
		NoFormula = FUNCOV_ERR,
		IllegalFunction_004 = FUNCOV_ERR,

		// 変数名
		VarNameNotFound = XLS_VARERR,
		NotFoundVarName = XLS_VARERR,
		NoVarName = XLS_VARERR,
		NOT_FIND = XLS_VARERR,

		// 編集
		NonClear = NC_DELETE_ERR,
		/// <summary>
		/// Each edit name reuses one of the values 10 to 14, and GEN_SHEET shares 11 with the copy
		/// names.
		/// </summary>
		NonClip = NC_COPY_ERR,
		CLIPBOARD_FAILURE = NC_COPY_ERR,
		GEN_SHEET = NC_COPY_ERR,
		NonPaste = NC_PASTE_ERR,
		PASTE_FAILURE = NC_PASTE_ERR,
		IMAGE_DEL_ERROR = NC_DUMMY,

		// その他
		MALLOC = MEM_ERR,
		/// <summary>
		/// PDF_STREAM_READY reports the internal error 25, while PDF_ABORT reports 29, the same
		/// number as an aborted save.
		/// </summary>
		ERROR_UNKNOWN = INTERNAL_ERR,
		SystemError = INTERNAL_ERR,
		PDF_STREAM_READY = INTERNAL_ERR,
		PDF_ABORT = XLS_WRTERR,
	}
}

namespace JalvoRia.ExcelCreator.Design {
	using System;
	using System.ComponentModel;

	/// <summary>
	/// デザイナのプロパティ一覧に表示する名前
	/// </summary>
	[AttributeUsage( AttributeTargets.Property )]
	internal class PropertyDisplayName : DisplayNameAttribute {
		/// <summary>
		/// 表示名を指定して初期化します。
		/// </summary>
		/// <param name="displayName">表示名</param>
		public PropertyDisplayName( string displayName ) : base( displayName ) {
		}
	}
}

/*
 * Wraps a GDI device context handle for a printer, the display or, as a last resort, a memory
 * context, and frees it through Release or Dispose. The static constructor only probes whether the
 * gdi32 calls can run, and IsValid reports that one result for all instances.
 */
namespace JalvoRia.ExcelCreator {

	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// HDC インスタンスの管理を行うラッパークラスです。
	/// </summary>
	public class Hdc : IDisposable {

		protected bool disposed;
		private static bool isValid;
		private IntPtr hdc = IntPtr.Zero;

		[DllImport( "gdi32.dll" )]
		private static extern IntPtr CreateDC( string driver, string device, string output, IntPtr initData );

		[DllImport( "gdi32.dll" )]
		private static extern IntPtr CreateCompatibleDC( IntPtr hdc );

		[DllImport( "gdi32.dll" )]
		private static extern bool DeleteDC( IntPtr hdc );

		static Hdc() {
			isValid = true;
			// GDIを利用できるか確認
			try {
				IntPtr dc = IntPtr.Zero;

				dc = CreateDC( "DISPLAY", null, null, IntPtr.Zero );
				if ( dc == IntPtr.Zero ) {
					dc = CreateDC( null, "", null, IntPtr.Zero );
				}
				if ( dc == IntPtr.Zero ) {
					dc = CreateCompatibleDC( IntPtr.Zero );
				}
				if ( dc != IntPtr.Zero ) {
					DeleteDC( dc );
				}
				dc = IntPtr.Zero;
			}
			catch {
				// Reached only when a call throws, such as when gdi32.dll cannot be loaded;
				// getting a zero handle from every attempt still leaves IsValid true.
				isValid = false;
			}
		}

		public Hdc() {
			hdc = IntPtr.Zero;
		}

		/// <summary>
		/// 指定したプリンタのデバイスコンテキストを作成します
		/// </summary>
		public Hdc( string printerName ) {
			// A null or empty printer name asks for the display first. Otherwise the named printer
			// is tried, then a memory context compatible with the screen.
			if ( printerName == null || printerName.Length == 0 ) {
				hdc = CreateDC( "DISPLAY", null, null, IntPtr.Zero );
			}
			if ( hdc == IntPtr.Zero ) {
				hdc = CreateDC( null, printerName, null, IntPtr.Zero );
			}
			if ( hdc == IntPtr.Zero ) {
				hdc = CreateCompatibleDC( IntPtr.Zero );
			}
		}

		/// <summary>
		/// GDIを利用できるか
		/// </summary>
		public static bool IsValid {
			get { return isValid; }
		}

		public void Dispose() {
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing ) {
			if ( !disposed ) {
				if ( disposing ) {
					// HDC の解放処理
					Release();
				}
				disposed = true;
			}
		}

		/// <summary>
		/// HDCを取得する
		/// </summary>
		public IntPtr HDC {
			get { return hdc; }
		}

		/// <summary>
		/// HDCを廃棄します。
		/// </summary>
		public void Release() {
			// After the first call the handle is zero, so later calls do nothing.
			if ( hdc != IntPtr.Zero ) {
				DeleteDC( hdc );
			}

			hdc = IntPtr.Zero;
		}
	}
}

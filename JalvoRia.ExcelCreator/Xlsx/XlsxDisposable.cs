using System;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// Xlsx関係のクラスの解放処理の基本
	/// </summary>
	internal class XlsxDisposable : IDisposable {
		/// <summary>
		/// 解放済みかどうか
		/// </summary>
		protected bool disposed;

		/// <summary>
		/// リソースを解放する
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 派生クラスは自分の参照を解放してから base.Dispose を呼ぶ
		/// </summary>
		/// <param name="disposing">マネージリソースを解放する場合はtrue</param>
		protected virtual void Dispose(bool disposing) {
			disposed = true;
		}
	}
}

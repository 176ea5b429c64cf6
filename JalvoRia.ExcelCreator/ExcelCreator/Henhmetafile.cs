/*
 * Holds one GDI enhanced-metafile handle and deletes it through gdi32's DeleteEnhMetaFile when the
 * object is disposed. The handle is either given to the constructor or left as IntPtr.Zero, and
 * HENHMETAFILE reads it back. Only an explicit Dispose() call reaches Release; a Dispose(false)
 * call just marks the object disposed and leaves the handle as it is. After release the stored
 * handle is zero, so the getter no longer hands out a deleted handle.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvoRia.ExcelCreator
{
    /// <summary>
    /// GDIラッパークラスを管理するクラス
    /// </summary>
    public class Henhmetafile : IDisposable
    {
        #region member
        /// <summary>
        /// Dispose呼び出し時のフラグ
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// メタファイル
        /// </summary>
        private IntPtr metafile;

        #endregion

        #region gdi32.dll
        /// <summary>
        /// EnhMetaファイルを削除する
        /// </summary>
        /// <param name="hEnhMetaFile">EnhMetafileアドレス</param>
        /// <returns>成功を表すフラグ</returns>
        [DllImport("gdi32.dll", EntryPoint = "DeleteEnhMetaFile")]
        private static extern bool DeleteEnhMetaFile(IntPtr hEnhMetaFile);
        #endregion

        #region constructor
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Henhmetafile()
        {
            // IntPtr.Zero stands for "no metafile"; Release skips the GDI delete call for it.
            metafile = IntPtr.Zero;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="hEnhMetafile">EnhMetafileアドレス</param>
        public Henhmetafile(IntPtr hEnhMetafile)
        {
            // The handle is stored as given, and disposing this object deletes the metafile behind
            // it, so other holders of the same handle must not delete it as well.
            metafile = hEnhMetafile;
        }
        #endregion

        #region Dispose method
        /// <summary>
        /// IDisposable
        /// </summary>
        public void Dispose()
        {
            // Releases the handle through the disposing=true path before telling the runtime that
            // no finalization is needed.
            Dispose(true);
            // Tells the garbage collector not to finalize this object, because the handle has
            // already been freed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 内部リソースを解放する場合に利用します。dispose呼ばれた際も、ファイナライザ呼ばれた際も。
        /// </summary>
        /// <param name="disposing">true:Disposeメソッドが呼ばれた場合 false:ファイナライザが呼ばれた場合 </param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag turns every Dispose call after the first into a no-op, so the metafile is
            // never deleted twice through this object.
            if (!disposed)
            {
                // Only the explicit Dispose path frees the handle; with disposing false the flag
                // is set and the handle is left untouched.
                if (disposing)
                {
                    Release();
                }

                // Note disposing has been done.
                disposed = true;
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// アドレスゲッター
        /// </summary>
        /// <value>EnhMetafileアドレス</value>
        public IntPtr HENHMETAFILE
        {
            // Returns IntPtr.Zero after the object has been disposed, or if no handle was given.
            get { return metafile; }
        }
        #endregion

        #region Private method
        /// <summary>
        /// リソースを解放する
        /// </summary>
        private void Release()
        {
            // A zero handle skips the delete call; the bool result of DeleteEnhMetaFile is not
            // checked.
            if (metafile != IntPtr.Zero)
            {
                DeleteEnhMetaFile(metafile);
            }
            // Cleared in both branches, so a later read of HENHMETAFILE never returns a handle
            // that has already been deleted.
            metafile = IntPtr.Zero;
        }
        #endregion
    }
}

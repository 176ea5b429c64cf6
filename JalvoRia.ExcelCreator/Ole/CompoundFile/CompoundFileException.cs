using System;

namespace JalvoRia.Ole.CompoundFile
{
    /// <summary>
    /// 複合ファイルが扱う例外を表すクラスです。
    /// </summary>
    public class CompoundFileException : Exception
    {
        /// <summary>
        /// 指定したエラーメッセージを使って、新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="message">エラーを説明するメッセージです。</param>
        public CompoundFileException(string message)
            : base(message)
        {
        }
    }
}

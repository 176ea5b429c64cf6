/*
 * Holds printer settings as raw bytes, with a size value stored beside them.
 */
namespace JalvoRia.Xlsx
{
    /// <summary>
    /// プリンタの設定（printerSettings*.bin、DEVMODE の内容）
    /// </summary>
    internal class XlsxPrinterSettingsBin
    {
        internal byte[] data;
        internal uint size;
    }
}

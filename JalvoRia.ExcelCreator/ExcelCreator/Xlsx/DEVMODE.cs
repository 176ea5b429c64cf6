/*
 * Describes the leading fields of the Win32 DEVMODEW structure with Unicode sequential layout, so
 * that marshalling a printer-settings buffer can read its size fields.
 */
using System.Runtime.InteropServices;

namespace JalvoRia.ExcelCreator.Xlsx
{
    /// <summary>
    /// Win32 DEVMODEW の先頭部分。プリンタ設定のバイト数 (dmSize + dmDriverExtra) を知るために読む
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct DEVMODE
    {
        /// <summary>
        /// The inline buffer of 32 characters puts the short fields that follow at the offsets the
        /// Win32 layout gives them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
    }
}

namespace JalvoRia.Compression.Libs.zlib
{
    /// <summary>
    /// Per-entry position data kept by the unzip code.
    /// </summary>
    internal struct unz_file_info_internal
    {
        internal uint offset_curfile;  /* relative offset of local header 4 bytes */
    }
}

using System;

namespace JalvoRia.Ole
{
    /// <summary>
    /// STATSTG Structure
    ///
    /// </summary>
    /// <remarks>
    /// This structure is used with the IStorage::Stat, IStream::Stat, ILockBytes::Stat,
    /// and IPropertySetStorage::Enum methods to return statistical information about
    /// an open storage or stream object.
    /// </remarks>
    /// <see href="http://msdn.microsoft.com/library/default.asp?url=/library/en-us/stg/stg/statstg.asp"/>
    internal struct STATSTG
    {
        /// <summary>
        /// Time that the object indicated by the pwcsName member was last accessed.
        /// </summary>
        internal FILETIME atime;

        /// <summary>
        /// Size of the stream in bytes.
        /// </summary>
        internal long cbSize;

        /// <summary>
        /// CLSID of the declared class of the storage object indicated by the pwcsName member.
        /// </summary>
        internal Guid clsid;

        /// <summary>
        /// Time that the object indicated by the pwcsName member was created.
        /// </summary>
        internal FILETIME ctime;

        /// <summary>
        /// Locking capabilities of this object, as specified in a previous call
        /// to ILockBytes::LockRegion or IStream::LockRegion. This member can be
        /// one or more of the following values from the LOCKTYPE enumeration.
        /// </summary>
        internal int grfLocksSupported;

        /// <summary>
        /// Access mode specified when the object indicated by the pwcsName was
        /// opened; that is, the grfMode parameter specified in calls to
        /// StgCreateDocfile, IStorage::OpenStorage, IStorage::CreateStream, or
        /// IStorage::OpenStream.
        /// </summary>
        internal int grfMode;

        /// <summary>
        /// State bits of the storage or stream object. State bit values are defined
        /// by the application; they can only be set by the instance of the storage
        /// with which the current object was created.
        /// </summary>
        internal int grfStateBits;

        /// <summary>
        /// Time that the object indicated by the pwcsName member was last modified.
        /// </summary>
        internal FILETIME mtime;

        /// <summary>
        /// Pointer to a string containing the name of the storage or stream object.
        /// </summary>
        internal string pwcsName;

        /// <summary>
        /// Reserved for future use.
        /// </summary>
        internal int reserved;

        /// <summary>
        /// The type of the storage whose statistics are being retrieved.
        /// This member can be one of the values from the STGTY enumeration.
        /// </summary>
        internal int type;
    }
}

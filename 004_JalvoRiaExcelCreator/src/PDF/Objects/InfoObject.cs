// Placeholder until the issue that owns PDF output replaces it: only the members its callers use
// are declared, and each body throws NotImplementedException.
using System;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Document information dictionary (Title, Author, Subject, Creator, Producer).
    /// </summary>
    internal class InfoObject
    {
        internal string Title
        {
            set => throw new NotImplementedException();
        }

        internal string Author
        {
            set => throw new NotImplementedException();
        }

        internal string Subject
        {
            set => throw new NotImplementedException();
        }

        internal string Creator
        {
            set => throw new NotImplementedException();
        }

        internal string Producer
        {
            set => throw new NotImplementedException();
        }
    }
}

/*
 * Collects the five text entries of the document information dictionary through write-only setters
 * and turns them into dictionary text, passing each value through writer.Text with the object's
 * number.
 */
using System;

namespace JalvoRia.PDF.Objects
{
    /// <summary>
    /// Document information dictionary (Title, Author, Subject, Creator, Producer, with the
    /// creation date).
    /// </summary>
    internal class InfoObject
    {
        private string title;
        private string author;
        private string subject;
        private string creator;
        private string producer;

        internal string Title
        {
            set { title = value; }
        }

        internal string Author
        {
            set { author = value; }
        }

        internal string Subject
        {
            set { subject = value; }
        }

        internal string Creator
        {
            set { creator = value; }
        }

        internal string Producer
        {
            set { producer = value; }
        }

        /// <summary>
        /// The dictionary; entries left null or empty are not written.
        /// </summary>
        internal string Dictionary(Writer writer, int number)
        {
            string entries = "<<";
            // keys and values run in parallel, so one index pairs each name with its field and
            // also fixes the order in which entries are written.
            string[] keys = { "Title", "Author", "Subject", "Creator", "Producer" };
            string[] values = { title, author, subject, creator, producer };
            for (int i = 0; i < keys.Length; i++)
            {
                if (!string.IsNullOrEmpty(values[i]))
                {
                    entries += " /" + keys[i] + " " + writer.Text(values[i], number);
                }
            }
            // The clock is read once, so /CreationDate and /ModDate always carry the same value.
            string date = writer.Text(Writer.Date(DateTime.Now), number);
            return entries + " /CreationDate " + date + " /ModDate " + date + " >>";
        }
    }
}

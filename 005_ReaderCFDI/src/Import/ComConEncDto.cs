/*
 * Pairs an RFC string with a Conn string as a plain data holder.
 */
using System;

namespace ReaderCFDI.Import
{
    public class ComConEncDto
    {
        public String RFC { get; set; }
        public String Conn { get; set; }
    }
}

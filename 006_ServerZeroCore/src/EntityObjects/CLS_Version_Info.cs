/*
 * File path and its version; GetVersions uses 0.0 when unparsable.
 */
using System;

namespace ServerZeroCore.EntityObjects
{
    public class CLS_Version_Info
    {
        public string FileName { get; set; }
        public Version Version { get; set; }
    }
}

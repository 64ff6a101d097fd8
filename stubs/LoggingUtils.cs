// Stand-in for the maker's manufacturing utilities library, which no package registry serves.
// It holds only the members that this project calls, and writes the text to
// System.Diagnostics.Trace with the verbosity's name as the category.
using System.Diagnostics;

namespace Agilent.Apa.MfgTools.MfgUtils
{
    /// <summary>
    /// How much detail a piece of logged text carries.
    /// </summary>
    public enum LogVerbosityEnum
    {
        Debug
    }

    /// <summary>
    /// Writes text for the given verbosity.
    /// </summary>
    public static class LoggingUtils
    {
        public static void WriteTextBasedOnVerbosity( LogVerbosityEnum verbosity, string text )
        {
            Trace.WriteLine( text, verbosity.ToString() );
        }
    }
}

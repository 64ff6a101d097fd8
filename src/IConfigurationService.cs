using System.Timers;
using System.Collections.Generic;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// A simple interface to set and read flags - same as current CF1.0 flags. 
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// Returns null for an unknown flag and the stored value's text otherwise.
        /// </summary>
        string GetFlag(string flagName);
        void GetFlag( string flagName, out object flag);
        void SetFlag(string flagName, object value);
        string WorkingDirectory { get; set; }
        System.Collections.Generic.IEnumerable<string> FlagNames { get; }
        /// <summary>
        /// Raised after each SetFlag, with no argument saying which flag changed.
        /// </summary>
        event VoidDelegate FlagChangedEvent;
    }
}

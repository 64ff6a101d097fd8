/*
 * Keeps named flag values in memory and a working directory path, and raises FlagChangedEvent
 * after every SetFlag, including when the value is unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Agilent.CalTest.ModuleCommon
{
    [DesignerCategory( "Code" )]
    public class ConfigurationService : CalTestService, IConfigurationService
    {
        private string mWorkingDirectory;
        /// <summary>
        /// Keys use the default string comparer, so flag names are case-sensitive.
        /// </summary>
        private Dictionary<string, object> flags = new Dictionary<string, object>();
        public event VoidDelegate FlagChangedEvent;

        public virtual string GetFlag( string flagName )
        {
            object result;
            // A missing flag and a flag stored as null both give null; otherwise the value's
            // ToString is returned, so a stored int 42 gives "42".
            if ( flags.TryGetValue( flagName, out result ) && result != null )
                return result.ToString();
            return null;
        }

        public virtual void GetFlag( string flagName, out object o )
        {
            flags.TryGetValue( flagName, out o );
        }

        public virtual void SetFlag( string flagName, object value )
        {
            // Setting an existing name overwrites its value instead of throwing.
            if ( flags.ContainsKey( flagName ) )
                flags[ flagName ] = value;
            else
                flags.Add( flagName, value );

            if ( FlagChangedEvent != null )
                FlagChangedEvent();
        }

        public string WorkingDirectory
        {
            get
            {
                return this.mWorkingDirectory;
            }
            set
            {
                this.mWorkingDirectory = value;
            }
        }

        public IEnumerable<string> FlagNames
        {
            get
            {
                // Returns the live key collection, so it reflects later SetFlag calls.
                return flags.Keys;
            }
        }
    }
}

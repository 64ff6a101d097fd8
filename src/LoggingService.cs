/*
 * Default logging service whose log and record methods all do nothing, so any text written is
 * discarded; a derived class overrides them to send it somewhere.
 */
using System.ComponentModel;

namespace Agilent.CalTest.ModuleCommon
{
    [DesignerCategory( "Code" )]
    public class LoggingService : CalTestService, ILoggingService
    {
        #region ILoggingService Members

        public virtual void OpenLog()
        {
        }

        public virtual void WriteLog( string text )
        {
        }

        public virtual void CloseLog()
        {
        }

        public virtual void OpenRecord()
        {
        }

        public virtual void WriteRecord( string text )
        {
        }

        public virtual void CloseRecord()
        {
        }

        #endregion
    }
}

/*
 * Contract for a log and a record stream, each opened, written, then closed.
 */
namespace Agilent.CalTest.ModuleCommon
{
    public interface ILoggingService
    {
        void OpenLog();
        void WriteLog( string text );
        void CloseLog();

        void OpenRecord();
        void WriteRecord( string text );
        void CloseRecord();
    }
}

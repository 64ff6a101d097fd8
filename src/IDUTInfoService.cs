/*
 * Contract for asking whether a device or option is present and for reading firmware revision,
 * model number and serial number.
 */
namespace Agilent.CalTest.ModuleCommon
{
 
    public interface IDUTInfoService
    {
        #region IDUTInfoService methods

        bool DevicePresent(string deviceName);

        bool OptionPresent(string optionString);

        #endregion

        #region IDUTInfoService properties

        string FWRevision { get; }
        string ModelNumber { get; }
        string SerialNumber { get; }

        #endregion
    }
}

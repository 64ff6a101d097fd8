/*
 * Default device information that reports no devices or options present and returns empty strings
 * for revision, model and serial number; every member is virtual for a derived service to supply
 * real values.
 */
using System.ComponentModel;

namespace Agilent.CalTest.ModuleCommon
{
    [DesignerCategory( "Code" )]
    public class DUTInfoService : CalTestService, IDUTInfoService
    {
        public virtual bool DevicePresent(string deviceName)
        {
            return false;
        }

        public virtual bool OptionPresent(string optionString)
        {
            return false;
        }

        public virtual string FWRevision
        {
            get { return ""; }
        }

        public virtual string ModelNumber
        {
            get { return ""; }
        }

        public virtual string SerialNumber
        {
            get { return ""; }
        }
    }
}

using System;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// Devices come back as object; callers cast them to the type they expect. The default returns
    /// null.
    /// </summary>
    public interface IEquipmentService
    {
        /// <summary>
        /// Gets the specified device using the LRU
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        object GetDevice(string deviceName, Type deviceType);

        /// <summary>
        /// Gets the devices using direct I/O
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        object GetDirectIODevice(string deviceName);
    }
}

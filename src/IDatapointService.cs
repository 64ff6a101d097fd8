using System.Collections.Generic;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// Exposes interfaces for data point limits and conditions
    /// </summary>
    public interface IDatapointService
    {
        /// <summary>
        /// Passes in the algorithm reference and algorithm conditions to retrieve the specific limits based on these conditions
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="conditions"></param>
        /// <param name="lowerLimit"></param>
        /// <param name="upperLimit"></param>
        void GetLimits(object operation, Dictionary<string, object> conditions, out double lowerLimit, out double upperLimit);

        /// <summary>
        /// Returns whether temperature compensation applies; target and tc are valid only when it
        /// returns true.
        /// </summary>
        bool GetTempComp(object operation, Dictionary<string, object> conditions, out double target, out double tc);

        /// <summary>
        /// Passes in the algorithm reference to retrieve the specific driving data set
        /// </summary>
        /// <param name="operation"></param>
        List<Dictionary<string, object>> GetDrivingDataSet(object operation);
    }

}

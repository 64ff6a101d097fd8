/*
 * Default datapoint data: GetLimits gives the full double range, so every finite datum falls
 * within it. GetTempComp returns false with fixed outputs, and GetDrivingDataSet returns one empty
 * list for every operation.
 */
using System.Collections.Generic;
using System.Collections.Generic;

namespace Agilent.CalTest.ModuleCommon
{
    public class DatapointService : CalTestService, IDatapointService
    {
        public virtual void GetLimits(object operation, Dictionary<string, object> conditions, out double lowerLimit, out double upperLimit)
        {
            // preset to max and min double values
            lowerLimit = double.MinValue;
            upperLimit = double.MaxValue;
        }

        public virtual bool GetTempComp(object operation, Dictionary<string, object> conditions, out double target, out double tc)
        {
            target = 25.1;
            tc = 0.0;
            return false;
        }

        /// <summary>
        /// The same list instance is returned whatever operation is passed, and nothing here adds
        /// to it.
        /// </summary>
        private List<Dictionary<string, object>> mDrivingData = new List<Dictionary<string, object>>();
        public virtual List<Dictionary<string, object>> GetDrivingDataSet(object operation)
        {
            return mDrivingData;
        }
    }
}

using System.Collections.Generic;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// Exposes an interface to algorithm to publish measurement results.
    /// This can be thought of as the REASON in CalFile terms.
    /// </summary>
    public interface IStatusService
    {
        /// <summary>
        /// Updates the algorithm status.  Example usage is to update status to CalTestStatusEnum.COMPLETE at the end
        /// of the algorithm if operation was successful. This also validates that the operation did not 
        /// abort in the middle such that any clean up routines may be performed based on the status
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="status"></param>
        void UpdateCalTestStatus(object operation, CalTestStatusEnum status);
        
        /// <summary>
        /// Argument order: upper limit comes before lower limit, the reverse of ResultStruct's
        /// constructor.
        /// </summary>
        void UpdateConditionStatus(object operation, System.Collections.Generic.Dictionary<string, ConditionStruct> condition, double datum, string datumUnits, double upperLimit, double LowerLimit, CalTestStatusEnum result);
        void UpdateConditionStatus(object operation, string condition, double datum, double upperLimit, double LowerLimit, CalTestStatusEnum result);

        /// <summary>
        /// One formatted line per published result; empty when there are none.
        /// </summary>
        List<string> GetRecord(int operationNumber);

        /// <summary>
        /// NOTRUN means no status was ever reported for this operation.
        /// </summary>
        CalTestStatusEnum GetStatus(int operationNumber);

        event ResultPublishedDelegate ResultPublished;
    }
}

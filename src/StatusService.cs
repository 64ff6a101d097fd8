using System;
using System.Collections.Generic;
using System.Collections.Generic;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// A struct for condition result - pairs (env stim, units) and REASON for the measurement
    /// </summary>
    public struct ConditionStruct
    {
        /// <summary>
        /// The Value of the Condition
        /// </summary>
        public object Value;

        /// <summary>
        /// The Units of the Condition
        /// </summary>
        public string Units;

        public ConditionStruct(object value, string units)
        {
            this.Value = value;
            this.Units = units;
        }
    }

    /// <summary>
    /// A struct for measured result (REASON) - status, limits, condition(s), units, datum(s)
    /// The "pair-wise" in result structure is used when multiple conditions are required (e.g. Surplus mod calfile tempcomp)
    /// </summary>
    public struct ResultStruct
    {
        /// <summary>
        /// The measurement results lower limit
        /// </summary>
        public double LowerLimit;

        /// <summary>
        /// The measurement results upper limit
        /// </summary>
        public double UpperLimit;

        /// <summary>
        /// The measurement results datum result
        /// </summary>
        public double Result;

        /// <summary>
        /// The measurement results datum results units
        /// </summary>
        public string ResultUnits;

        /// <summary>
        /// The measurement results conditions in a dictionary
        /// </summary>
        public Dictionary<string, ConditionStruct> Conditions;

        /// <summary>
        /// The measurement results status (Pass or Fail)
        /// </summary>
        public CalTestStatusEnum Status;

        /// <summary>
        /// Argument order differs from UpdateConditionStatus: lower limit comes before upper limit
        /// here.
        /// </summary>
        public ResultStruct(Dictionary<string, ConditionStruct> conditions, double lowerLimit, double upperLimit, double result, string resultUnits,
                            CalTestStatusEnum status)
        {
            this.LowerLimit = lowerLimit;
            this.UpperLimit = upperLimit;
            this.Result = result;
            this.ResultUnits = resultUnits;
            this.Conditions = conditions;
            this.Status = status;
        }
    }

    /// <summary>
    /// The CalTest framework implementation of IStatusService that exposes an interface to algorithms to publish measurement results.
    /// This can be thought of as the REASON in CalFile terms.
    /// </summary>
    public class StatusService : CalTestService, IStatusService
    {
        private ILoggingService mLogger;
        /// <summary>
        /// Status and attribute are stored only on the first update for an operation; later updates
        /// change only the status.
        /// </summary>
        private Dictionary<int,CalTestStatusEnum> mCalTestStatus = new Dictionary<int, CalTestStatusEnum>();
        private Dictionary<int, CalTestAlgorithmAttribute> mCalTestAttribute = new Dictionary<int, CalTestAlgorithmAttribute>();
        /// <summary>
        /// Filled between OperationStarted and OperationComplete for each operation number.
        /// </summary>
        protected Dictionary<int, List<ResultStruct>> mResultsByOpNumber = new Dictionary<int, List<ResultStruct>>();

        public event ResultPublishedDelegate ResultPublished;

        /// <summary>
        /// Gets the logger.
        /// </summary>
        public ILoggingService Logger
        {
            get
            {
                if (mLogger == null)
                    mLogger = (ILoggingService)this.Site.GetService(typeof(ILoggingService));
                return mLogger;
            }
        }

        public virtual void UpdateCalTestStatus(object operation, CalTestStatusEnum status)
        {
            // The operation must carry CalTestAlgorithmAttribute, or reading OperationNumber
            // throws.
            CalTestAlgorithmAttribute cTAttribute = CalTestAlgorithmAttribute.GetAttribute(operation);
            if (mCalTestStatus.ContainsKey(cTAttribute.OperationNumber))
            {
                mCalTestStatus[cTAttribute.OperationNumber] = status;
            }
            else
            {
                mCalTestStatus.Add(cTAttribute.OperationNumber, status);
                mCalTestAttribute.Add(cTAttribute.OperationNumber, cTAttribute);
            }
        }

        /// <summary>
        /// Generic interface for algorithm to publish results - condition list, datum, limits, status
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="conditions"></param>
        /// <param name="datum"></param>
        /// <param name="datumUnits"></param>
        /// <param name="upperLimit"></param>
        /// <param name="lowerLimit"></param>
        /// <param name="result"></param>
        public virtual void UpdateConditionStatus(object operation, Dictionary<string, ConditionStruct> conditions, double datum, string datumUnits, double upperLimit, double lowerLimit, CalTestStatusEnum result)
        {
            int opNumber = CalTestAlgorithmAttribute.GetAttribute(operation).OperationNumber;

            ResultStruct conditionalResult = new ResultStruct(conditions, lowerLimit, upperLimit, datum, datumUnits, result);
            // The list is made by OperationStarted; publishing before that operation has started
            // throws KeyNotFoundException.
            mResultsByOpNumber[opNumber].Add(conditionalResult);
            string record = GenerateRecordString(conditionalResult);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Debug, record);
            if (ResultPublished != null)
                ResultPublished(opNumber, record);
        }

        /// <summary>
        /// Single condition OLD FORMAT - preserved for some algorithms backwards compatibility
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="condition"></param>
        /// <param name="datum"></param>
        /// <param name="upperLimit"></param>
        /// <param name="lowerLimit"></param>
        /// <param name="result"></param>
        public virtual void UpdateConditionStatus(object operation, string condition, double datum, double upperLimit, double lowerLimit, CalTestStatusEnum result)
        {
            Dictionary<string, ConditionStruct> conditions = new Dictionary<string, ConditionStruct>();
            // Wraps the single condition as a one-entry dictionary with empty units and empty
            // datum units.
            conditions.Add("Condition", new ConditionStruct(condition, ""));
            UpdateConditionStatus(operation, conditions, datum, "", upperLimit, lowerLimit, result);
        }

        public virtual List<string> GetRecord(int operationNumber)
        {
            List<string> result = new List<string>();

            if (mResultsByOpNumber.ContainsKey(operationNumber))
            {
                foreach (ResultStruct record in mResultsByOpNumber[operationNumber])
                {
                    result.Add(string.Format("{0}", GenerateRecordString(record)));
                }
            }
            return result;
        }

        public virtual CalTestStatusEnum GetStatus(int operationNumber)
        {
            if (mCalTestStatus.ContainsKey(operationNumber))
                return mCalTestStatus[operationNumber];
            // An operation that never reported a status counts as NOTRUN.
            return CalTestStatusEnum.NOTRUN;
        }

        public override void OperationStarted(int operationNum)
        {
            // A new run of the same operation discards the results of the previous run.
            if(mResultsByOpNumber.ContainsKey(operationNum))
                mResultsByOpNumber[operationNum].Clear();
            else
                mResultsByOpNumber.Add(operationNum, new List<ResultStruct>());
        }

        public override void OperationComplete(int operationNum)
        {
            List<string> records = GetRecord(operationNum);
            // Nothing is opened or written when the operation published no results.
            if (records.Count > 0)
            {
                Logger.OpenRecord();
                foreach (string result in records)
                {
                    Logger.WriteRecord(string.Format("{0}\n", result));
                }
                Logger.CloseRecord();
            }
        }

        /// <summary>
        /// Utility method to generate the pass/fail record string for an algo
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected virtual string GenerateRecordString(ResultStruct result)
        {
            string recordString;

            string conditions = "";           // Generate all possible conditions
            string formatString;
            string formatted;

            foreach (string key in result.Conditions.Keys)
            {
                // Null or empty units print only the value, padded to 20 characters.
                if (result.Conditions[key].Units == null || result.Conditions[key].Units == "")
                    conditions += string.Format("{0,-20}", result.Conditions[key].Value);
                else
                    conditions += string.Format("{0,-20} {1}", result.Conditions[key].Value, result.Conditions[key].Units);
            }
            // Conditions are padded to 50 characters but never cut, so long condition text pushes
            // the other columns right.
            recordString = string.Format("{0,-50}", conditions);           // conditions column

            // Generate result column - format(6)
            int i = 6;
            // Lowers the significant digits from 6 until the result fits in 12 characters with its
            // trailing space, or precision reaches 1. For example 0.000123456789 gives
            // "0.000123457" at g6.
            do
            {
                formatString = "{0,-11:g" + i + "} ";
                formatted = string.Format(formatString, result.Result);
                i--;
            } while (formatted.Length > 12 && i > 0);
            recordString += formatted;

            // Generate numerical limit column - format(6)
            i = 6;
            // The same for the limits with a 10-character limit. The default double.MinValue still
            // exceeds it at g1, so it can widen the column.
            do
            {
                formatString = "{0,-9:g" + i + "} ";
                formatted = string.Format(formatString, result.LowerLimit);
                i--;
            } while (formatted.Length > 10 && i > 0);
            recordString += formatted;
            // Generate numerical limit column - format(6)
            i = 6;
            do
            {
                formatString = "{0,-9:g" + i + "} ";
                formatted = string.Format(formatString, result.UpperLimit);
                i--;
            } while (formatted.Length > 10 && i > 0);
            recordString += formatted;

            // Generate status
            recordString += string.Format("  {0}", result.Status.ToString());

            return recordString;
        }
    }
}

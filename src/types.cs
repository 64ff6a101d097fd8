using System;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// Carries the operation number of the operation starting or ending.
    /// </summary>
    public delegate void OperationStateDelegate(int operationID);

    /// <summary>
    /// Reason code assigns to the result for each algorithm upon resolution of a failed test
    /// </summary>
    public delegate void ResultPublishedDelegate(int operationNumber, string resultString);

    /// <summary>
    /// Generic void delegate
    /// </summary>
    public delegate void VoidDelegate();

    /// <summary>
    /// Possible status of the operation
    /// FAIL indicates that an operation failed, prior to completing work to capture all possible measurements.
    /// </summary>
    public enum CalTestStatusEnum
    {
        /// <summary>
        /// StatusService compares these only by key, and the status name is written verbatim into
        /// records, so renaming a value changes the record text.
        /// </summary>
        PASS,
        FAIL,
        ABORTED,
        INCOMPLETE,
        COMPLETE,
        /// <summary>
        /// Returned by GetStatus for operations that never reported.
        /// </summary>
        NOTRUN
    }

    /// <summary>
    /// Type of operations (this is different from the dll tree structure)
    /// The Full type is the whole algorithm, as in it is encapsulated
    /// </summary>
    public enum OperationTypeEnum
    {
        FULL
    }

    /// <summary>
    /// Enumeration for hardware state after error: no action versus preset
    /// These are replicated from cal 2.0
    /// </summary>
    public enum OperationRecoverTypeEnum
    {
        OPERATION_RECOVER_NOACTION,
        /// <summary>
        /// Chosen for each algorithm by its attribute and read back through
        /// GetOperationRecoverType.
        /// </summary>
        OPERATION_RECOVER_PRESET
    }
}

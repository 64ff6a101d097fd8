using System;
using System.ComponentModel;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// Default sequence service: nothing is aborted, checks do nothing and progress is dropped.
    /// </summary>
    [DesignerCategory("Code")]
    public class SequenceService : CalTestService, ISequenceService
    {
        /// <summary>
        /// Only ever changed through the setter; nothing here sets it by itself.
        /// </summary>
        bool mAbortRequested = false;

        #region ISequenceService Members
        /// <summary>
        /// Checks for an abort request from the sequence.
        /// </summary>
        public virtual bool AbortRequested
        {
            get { return this.mAbortRequested; }
            set { this.mAbortRequested = value; }
        }

        /// <summary>
        /// Checks for an abort request from the sequence and throws an exception if true or
        /// the object exception is passed if not null.
        /// </summary>
        /// <param name="requestor"></param>
        /// <param name="exception"></param>
        public virtual void CheckOnError(object requestor, Exception exception)
        {
        }

        /// <summary>
        /// Checks for an abort request and a test fail and throw exception if true.
        /// </summary>
        public virtual void CheckOnFail(object requestor)
        {
        }

        /// <summary>
        /// Checks for an abort request and throw exception if true.
        /// </summary>
        /// <param name="requestor"></param>
        public virtual void Check(object requestor)
        {
        }

        /// <summary>
        /// Posts the execution progress of this operation.
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="percent"></param>
        public virtual void SetPercentComplete(object caller, int percent)
        {
        }

        /// <summary>
        /// Pops a dialog up for the operator to answer a user prompt with a min of three response buttons.
        /// </summary> 
        /// <param name="msg"></param>
        /// <param name="sk1Title"></param>
        /// <param name="sk2Title"></param>
        /// <param name="sk3Title"></param>
        /// <param name="sk4Title"></param>
        /// <param name="sk5Title"></param>
        /// <returns></returns>
        public virtual int PopupDialogBox(string msg, string sk1Title, string sk2Title,
            string sk3Title, string sk4Title, string sk5Title)
        {
            // Always answers with the first button without showing anything.
            return 1;
        }

        #endregion
    }
}

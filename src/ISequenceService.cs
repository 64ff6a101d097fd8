using System;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// Lets an algorithm cooperate with the running sequence for aborts, progress and operator
    /// prompts.
    /// </summary>
    public interface ISequenceService
    {
        /// <summary>
        /// Checks for an abort request from the sequence.
        /// </summary>
        bool AbortRequested
        {
            get;
            set;
        }

        /// <summary>
        /// Checks for an abort request from the sequence and throws an exception if true or
        /// the object exception is passed if not null.
        /// </summary>
        /// <param name="requestor"></param>
        /// <param name="exception"></param>
        void CheckOnError( object requestor, Exception exception );

        /// <summary>
        /// Checks for an abort request and a test fail and throw exception if true.
        /// </summary>
        void CheckOnFail( object requestor );

        /// <summary>
        /// Checks for an abort request and throw exception if true.
        /// </summary>
        /// <param name="requestor"></param>
        void Check( object requestor );

        /// <summary>
        /// Posts the execution progress of this operation.
        /// </summary>
        /// <param name="caller"></param>
        /// <param name="percent"></param>
        void SetPercentComplete( object caller, int percent );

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
        int PopupDialogBox( string msg, string sk1Title, string sk2Title,
            string sk3Title, string sk4Title, string sk5Title );
    }
}

using System.ComponentModel;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// A collection of interfaces that the CalTest Framework exposes that CalTest Algorithms utilize
    /// </summary>
    public class CalTestService : Component
    {
        public virtual IConfigurationService ConfigurationService
        {
            // Needs the component to be sited; before Add puts it in a container, Site is null and
            // this throws.
            get { return (IConfigurationService) Site.GetService(typeof(IConfigurationService)); }
        }

        /// <summary>
        /// Signals the beginning of an operation - used for book keeping
        /// </summary>
        /// <param name="operationNum"></param>
        public virtual void OperationStarted(int operationNum)
        {
        }

        /// <summary>
        /// Signals the end of an operation - used for book keeping
        /// </summary>
        /// <param name="operationNum"></param>
        public virtual void OperationComplete(int operationNum)
        {
        }
    }
}

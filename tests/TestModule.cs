using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.CalTest.ModuleCommon;

namespace Agilent.CalTest.ModuleCommon.Tests
{
    /// <summary>
    /// A module as a module author writes it: Perform runs one algorithm between the two events.
    /// </summary>
    public class TestModule : CalTestModule
    {
        public override event OperationStateDelegate OperationStarted;
        public override event OperationStateDelegate OperationComplete;

        /// <summary>
        /// Operation numbers that FilterOperations hides.
        /// </summary>
        public List<int> Hidden = new List<int>();

        public override CalTestStatusEnum Perform( Int32 operationID, object[] vars )
        {
            IStatusService status = (IStatusService) GetService( typeof( IStatusService ) );
            if ( OperationStarted != null )
                OperationStarted( operationID );
            ( (TestAlgorithm) GetCalTestAlgorithm( operationID ) ).Run( vars );
            if ( OperationComplete != null )
                OperationComplete( operationID );
            return status.GetStatus( operationID );
        }

        protected override bool FilterOperations( CalTestAlgorithmAttribute info, Type t )
        {
            return Hidden.Contains( info.OperationNumber );
        }
    }

    /// <summary>
    /// The algorithms' common entry point, called by TestModule.Perform.
    /// </summary>
    public abstract class TestAlgorithm : Component
    {
        public abstract void Run( object[] readings );

        protected IStatusService Status
        {
            get { return (IStatusService) Site.GetService( typeof( IStatusService ) ); }
        }
    }

    /// <summary>
    /// Publishes each reading with a condition dictionary and the datapoint limits.
    /// </summary>
    [CalTestAlgorithm( 30, "Measure power", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_PRESET, GroupName = "Power" )]
    public class MeasureAlgorithm : TestAlgorithm
    {
        public override void Run( object[] readings )
        {
            IDatapointService datapoints = (IDatapointService) Site.GetService( typeof( IDatapointService ) );
            foreach ( object reading in readings )
            {
                double lower, upper;
                datapoints.GetLimits( this, new Dictionary<string, object>(), out lower, out upper );
                Dictionary<string, ConditionStruct> conditions = new Dictionary<string, ConditionStruct>();
                conditions.Add( "Frequency", new ConditionStruct( 1000, "MHz" ) );
                Status.UpdateConditionStatus( this, conditions, (double) reading, "dBm", upper, lower, CalTestStatusEnum.PASS );
            }
            Status.UpdateCalTestStatus( this, CalTestStatusEnum.COMPLETE );
        }
    }

    /// <summary>
    /// Publishes each reading in the old single-condition form, between -10 and 10.
    /// </summary>
    [CalTestAlgorithm( 5, "Self test", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_NOACTION )]
    public class SelfTestAlgorithm : TestAlgorithm
    {
        public override void Run( object[] readings )
        {
            foreach ( object reading in readings )
            {
                Status.UpdateConditionStatus( this, "Self test", (double) reading, 10, -10, CalTestStatusEnum.PASS );
            }
        }
    }

    /// <summary>
    /// Publishes nothing and reports no status.
    /// </summary>
    [CalTestAlgorithm( 12, "Idle", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_NOACTION )]
    public class IdleAlgorithm : TestAlgorithm
    {
        public override void Run( object[] readings )
        {
        }
    }

    /// <summary>
    /// The host's logging service: keeps every record call and each operation start.
    /// </summary>
    public class RecordingLogger : LoggingService
    {
        public List<string> Calls = new List<string>();

        public override void OpenRecord()
        {
            Calls.Add( "open" );
        }

        public override void WriteRecord( string text )
        {
            Calls.Add( text );
        }

        public override void CloseRecord()
        {
            Calls.Add( "close" );
        }

        public override void OperationStarted( int operationNum )
        {
            Calls.Add( "started " + operationNum );
        }
    }
}

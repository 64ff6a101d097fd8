/*
 * Runs a small module from the console: Main adds ConsoleLogger as the host's logging service,
 * then for each FULL operation prints its name, group and the status Perform returns. Perform
 * raises OperationStarted, runs the operation's algorithm on the double[] in vars[0], raises
 * OperationComplete and then asks the status service for that operation's result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Agilent.CalTest.ModuleCommon;

namespace Agilent.CalTest.ModuleCommon.Example
{
    /// <summary>
    /// The module author's part: a module that runs one algorithm between the two operation events.
    /// </summary>
    public class ExampleModule : CalTestModule
    {
        public override event OperationStateDelegate OperationStarted;
        public override event OperationStateDelegate OperationComplete;

        /// <summary>
        /// vars[0] must be a double[] and every operation's algorithm must derive from
        /// ExampleAlgorithm, or the casts throw InvalidCastException; an empty vars throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override CalTestStatusEnum Perform( Int32 operationID, object[] vars )
        {
            if ( OperationStarted != null )
                OperationStarted( operationID );
            ( (ExampleAlgorithm) GetCalTestAlgorithm( operationID ) ).Run( (double[]) vars[ 0 ] );
            if ( OperationComplete != null )
                OperationComplete( operationID );
            return ( (IStatusService) GetService( typeof( IStatusService ) ) ).GetStatus( operationID );
        }

        /// <summary>
        /// Returning false keeps every attributed operation in the catalogue; the tests show that
        /// returning true hides one.
        /// </summary>
        protected override bool FilterOperations( CalTestAlgorithmAttribute info, Type t )
        {
            return false;
        }
    }

    /// <summary>
    /// What every algorithm of the example module runs.
    /// </summary>
    public abstract class ExampleAlgorithm : Component
    {
        public abstract void Run( double[] readings );
    }

    /// <summary>
    /// Publishes each reading against the module's datapoint limits.
    /// </summary>
    [CalTestAlgorithm( 10, "Measure level", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_PRESET, GroupName = "Levels" )]
    public class MeasureLevelAlgorithm : ExampleAlgorithm
    {
        public override void Run( double[] readings )
        {
            IDatapointService datapoints = (IDatapointService) Site.GetService( typeof( IDatapointService ) );
            IStatusService status = (IStatusService) Site.GetService( typeof( IStatusService ) );
            double lower, upper;
            // Limits are read once for all readings; the tests show the default datapoint service
            // returns double.MinValue and double.MaxValue, so with no host limits every reading
            // passes.
            datapoints.GetLimits( this, new Dictionary<string, object>(), out lower, out upper );
            foreach ( double reading in readings )
            {
                Dictionary<string, ConditionStruct> conditions = new Dictionary<string, ConditionStruct>();
                conditions.Add( "Frequency", new ConditionStruct( 1000, "MHz" ) );
                // Both bounds are inclusive: with limits of -10 and 10, the default readings
                // -12.5, 0.25 and 3.0 give FAIL, PASS, PASS.
                CalTestStatusEnum result = ( reading >= lower && reading <= upper ) ? CalTestStatusEnum.PASS : CalTestStatusEnum.FAIL;
                status.UpdateConditionStatus( this, conditions, reading, "dBm", upper, lower, result );
            }
            status.UpdateCalTestStatus( this, CalTestStatusEnum.COMPLETE );
        }
    }

    /// <summary>
    /// Publishes nothing.
    /// </summary>
    [CalTestAlgorithm( 20, "Check connection", OperationTypeEnum.FULL, OperationRecoverTypeEnum.OPERATION_RECOVER_NOACTION )]
    public class CheckConnectionAlgorithm : ExampleAlgorithm
    {
        public override void Run( double[] readings )
        {
        }
    }

    /// <summary>
    /// The host's logging service: writes the record lines to the console.
    /// </summary>
    public class ConsoleLogger : LoggingService
    {
        public override void WriteRecord( string text )
        {
            // Write, not WriteLine, because the tests show each record line already arrives with
            // its own trailing newline.
            Console.Write( "    " + text );
        }
    }

    /// <summary>
    /// The host's part: adds its logger, then performs every operation and prints its status.
    /// </summary>
    public static class Program
    {
        public static void Main( string[] args )
        {
            double[] readings = new double[] { -12.5, 0.25, 3.0 };
            if ( args.Length > 0 )
                readings = Array.ConvertAll( args, arg => double.Parse( arg, CultureInfo.InvariantCulture ) );

            ExampleModule module = new ExampleModule();
            module.Add( new ConsoleLogger() );
            // Builds the status service before the first Perform, because Perform here asks for it
            // only after the events have fired, and the tests show publishing for an operation the
            // status service has not seen start throws KeyNotFoundException.
            module.GetService( typeof( IStatusService ) );
            foreach ( int id in module.GetOperationIDs( OperationTypeEnum.FULL ) )
            {
                Console.WriteLine( "Operation {0}: {1} (group: {2})", id, module.GetOperationName( id ), module.GetOperationGroupName( id ) ?? "none" );
                Console.WriteLine( "  status: {0}", module.Perform( id, new object[] { readings } ) );
            }
            module.Dispose();
        }
    }
}

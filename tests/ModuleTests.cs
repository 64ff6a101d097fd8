/*
 * Checks CalTestModule through TestModule, each test on a fresh module. The tests cover the
 * operation catalogue built from CalTestAlgorithm attributes and filtered by FilterOperations, and
 * per-call algorithm instances sited in the module. They also cover services built once with
 * host-added components taking precedence, event hookup on Add and Remove, the record lines
 * written to the logger, status results, flags, the default services' neutral answers and
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Agilent.CalTest.ModuleCommon;
using Xunit;

namespace Agilent.CalTest.ModuleCommon.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void OperationCatalogueComesFromTheAttributes()
        {
            TestModule module = new TestModule();

            // Sorted before comparing so the assertion does not depend on the order
            // GetOperationsIDs returns.
            List<int> ids = module.GetOperationsIDs();
            ids.Sort();
            Assert.Equal( new List<int> { 5, 12, 30 }, ids );
            Assert.Equal( "Measure power", module.GetOperationName( 30 ) );
            Assert.Equal( "Power", module.GetOperationGroupName( 30 ) );
            // The attribute on MeasureAlgorithm names no devices, so the list is empty rather than
            // null.
            Assert.Empty( module.GetOperationDevices( 30 ) );
            Assert.Equal( OperationRecoverTypeEnum.OPERATION_RECOVER_PRESET, module.GetOperationRecoverType( 30 ) );
            Assert.Empty( module.ExpectedFlagsAndValues );
        }

        [Fact]
        public void FilteredOperationsAreHiddenAndTypeListIsSorted()
        {
            TestModule module = new TestModule();
            // TestModule declares the algorithms as 30, 5, 12, yet the list for FULL comes back
            // ascending without any sorting here.
            Assert.Equal( new List<int> { 5, 12, 30 }, module.GetOperationIDs( OperationTypeEnum.FULL ) );

            // Hidden changes after the catalogue was already read, so FilterOperations has to
            // apply to later queries, not only to the first.
            module.Hidden.Add( 12 );
            Assert.DoesNotContain( 12, module.GetOperationsIDs() );
            Assert.Equal( new List<int> { 5, 30 }, module.GetOperationIDs( OperationTypeEnum.FULL ) );
        }

        [Fact]
        public void UnknownOperationIdThrows()
        {
            TestModule module = new TestModule();
            Assert.Throws<KeyNotFoundException>( () => module.GetOperationName( 99 ) );
            Assert.Throws<KeyNotFoundException>( () => module.GetCalTestAlgorithm( 99 ) );
        }

        [Fact]
        public void EachAlgorithmIsANewInstanceSitedInTheModule()
        {
            TestModule module = new TestModule();

            IComponent first = (IComponent) module.GetCalTestAlgorithm( 30 );
            IComponent second = (IComponent) module.GetCalTestAlgorithm( 30 );

            Assert.IsType<MeasureAlgorithm>( first );
            // Each call creates a new algorithm instance with the module as its container, so
            // services reached through its Site are the module's own instances.
            Assert.NotSame( first, second );
            Assert.Same( module, first.Site.Container );
            Assert.Same( module.GetService( typeof( IStatusService ) ), first.Site.GetService( typeof( IStatusService ) ) );
        }

        [Fact]
        public void ServicesAreBuiltOnceAndHostServicesWin()
        {
            TestModule module = new TestModule();
            RecordingLogger logger = new RecordingLogger();
            module.Add( logger );

            object status = module.GetService( typeof( IStatusService ) );
            // With no host-supplied status service, the module builds a StatusService on first
            // request and returns that same object afterwards.
            Assert.IsType<StatusService>( status );
            Assert.Same( status, module.GetService( typeof( IStatusService ) ) );
            // A component added by the host is returned for its service type instead of a default
            // one.
            Assert.Same( logger, module.GetService( typeof( ILoggingService ) ) );
            Assert.Null( module.GetService( typeof( string ) ) );
            // Two entries: the host logger and the status service built on the first request, so
            // built services join the component list.
            Assert.Equal( 2, module.ComponentList.Count );
        }

        [Fact]
        public void AddHooksOnceAndRemoveUnhooks()
        {
            TestModule module = new TestModule();
            RecordingLogger logger = new RecordingLogger();
            module.Add( logger );
            ComponentCollection snapshot = ( (IContainer) module ).Components;

            // Adding the same logger again neither duplicates it nor hooks its events twice: one
            // Perform of the Idle operation yields a single "started 12".
            module.Add( logger );
            module.Perform( 12, new object[ 0 ] );
            Assert.Equal( new List<string> { "started 12" }, logger.Calls );
            Assert.Single( snapshot );

            // Remove unhooks the logger, so the next Perform leaves its calls unchanged, and it
            // also clears the logger's Site.
            module.Remove( logger );
            module.Perform( 12, new object[ 0 ] );
            Assert.Equal( new List<string> { "started 12" }, logger.Calls );
            Assert.Null( logger.Site );
        }

        [Fact]
        public void PublishedResultsReachTheHostLogger()
        {
            TestModule module = new TestModule();
            RecordingLogger logger = new RecordingLogger();
            module.Add( logger );
            IStatusService status = (IStatusService) module.GetService( typeof( IStatusService ) );
            List<string> published = new List<string>();
            status.ResultPublished += ( operationNumber, record ) => published.Add( record );

            module.Perform( 30, new object[] { 1.5, 2.5 } );

            List<string> records = status.GetRecord( 30 );
            Assert.Equal( 2, records.Count );
            // ResultPublished fires once per line, carrying the same text the status service
            // keeps.
            Assert.Equal( records, published );
            // Expected order: the start event, one open, each record line with a trailing newline,
            // then one close around the whole run.
            Assert.Equal( new List<string> { "started 30", "open", records[ 0 ] + "\n", records[ 1 ] + "\n", "close" }, logger.Calls );
        }

        [Fact]
        public void NewRunDropsOldLinesAndEmptyRunWritesNothing()
        {
            TestModule module = new TestModule();
            RecordingLogger logger = new RecordingLogger();
            module.Add( logger );
            IStatusService status = (IStatusService) module.GetService( typeof( IStatusService ) );

            module.Perform( 5, new object[] { 1.0, 2.0 } );
            // The second run of operation 5 replaces the first run's two lines with its single
            // line.
            module.Perform( 5, new object[] { 3.0 } );
            Assert.Single( status.GetRecord( 5 ) );

            logger.Calls.Clear();
            // Idle publishes nothing, so no open or close reaches the logger, only the start
            // event.
            module.Perform( 12, new object[ 0 ] );
            Assert.Equal( new List<string> { "started 12" }, logger.Calls );
        }

        [Fact]
        public void RecordLineHasFixedColumnsAndLowersDigitsForLongResults()
        {
            TestModule module = new TestModule();
            IStatusService status = (IStatusService) module.GetService( typeof( IStatusService ) );

            module.Perform( 5, new object[] { -0.000123456789 } );

            // Worked layout: the name padded to 50 characters, the value -0.000123456789 shown as
            // -0.00012346 in a 12-character field, then lower and upper limits in 10-character
            // fields, lower first although SelfTestAlgorithm passes upper first, then the status
            // right-aligned in 6, 88 characters in all.
            string expected = "Self test".PadRight( 50 ) + "-0.00012346 " + "-10       " + "10        " + "  PASS";
            Assert.Equal( expected, status.GetRecord( 5 )[ 0 ] );
        }

        [Fact]
        public void PublishingBeforeTheOperationStartedThrows()
        {
            TestModule module = new TestModule();
            TestAlgorithm algorithm = (TestAlgorithm) module.GetCalTestAlgorithm( 5 );
            // Run is called without Perform, so OperationStarted never fires and publishing the
            // reading throws KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>( () => algorithm.Run( new object[] { 1.0 } ) );
        }

        [Fact]
        public void StatusIsRecordedOrNotRun()
        {
            TestModule module = new TestModule();
            // MeasureAlgorithm ends with UpdateCalTestStatus COMPLETE; Idle reports nothing and
            // comes back NOTRUN.
            Assert.Equal( CalTestStatusEnum.COMPLETE, module.Perform( 30, new object[] { 1.0 } ) );
            Assert.Equal( CalTestStatusEnum.NOTRUN, module.Perform( 12, new object[ 0 ] ) );
        }

        [Fact]
        public void FlagsAreStoredReplacedAndAnnounced()
        {
            TestModule module = new TestModule();
            IConfigurationService configuration = (IConfigurationService) module.GetService( typeof( IConfigurationService ) );
            int changes = 0;
            configuration.FlagChangedEvent += () => changes++;

            configuration.SetFlag( "Band", 3 );
            configuration.SetFlag( "Band", 4 );
            object flag;
            configuration.GetFlag( "Band", out flag );

            // The plain GetFlag returns the value as the string "4", while the out overload gives
            // the stored int; every SetFlag raises FlagChangedEvent, replacements included, so two
            // calls count two.
            Assert.Equal( "4", configuration.GetFlag( "Band" ) );
            Assert.Equal( 4, flag );
            Assert.Equal( 2, changes );
            Assert.Equal( new[] { "Band" }, configuration.FlagNames );
            Assert.Null( configuration.GetFlag( "Unknown" ) );
            // Setting null makes the string form null, the same answer as for an unknown name.
            configuration.SetFlag( "Band", null );
            Assert.Null( configuration.GetFlag( "Band" ) );
            Assert.Same( configuration, ( (CalTestService) module.GetService( typeof( IStatusService ) ) ).ConfigurationService );
        }

        [Fact]
        public void DefaultServicesAnswerNeutrally()
        {
            TestModule module = new TestModule();
            IDatapointService datapoints = (IDatapointService) module.GetService( typeof( IDatapointService ) );
            ISequenceService sequence = (ISequenceService) module.GetService( typeof( ISequenceService ) );
            IDUTInfoService dut = (IDUTInfoService) module.GetService( typeof( IDUTInfoService ) );
            IEquipmentService equipment = (IEquipmentService) module.GetService( typeof( IEquipmentService ) );
            double lower, upper, target, tc;

            datapoints.GetLimits( this, new Dictionary<string, object>(), out lower, out upper );
            // Default limits span the whole double range, so any finite reading lies inside.
            Assert.Equal( double.MinValue, lower );
            Assert.Equal( double.MaxValue, upper );
            Assert.False( datapoints.GetTempComp( this, new Dictionary<string, object>(), out target, out tc ) );
            Assert.Empty( datapoints.GetDrivingDataSet( this ) );
            sequence.AbortRequested = true;
            // The default Check neither throws nor clears AbortRequested.
            sequence.Check( this );
            Assert.True( sequence.AbortRequested );
            Assert.Equal( 1, sequence.PopupDialogBox( "Connect", "OK", null, null, null, null ) );
            Assert.False( dut.DevicePresent( "Source" ) );
            Assert.False( dut.OptionPresent( "001" ) );
            Assert.Equal( "", dut.SerialNumber );
            Assert.Null( equipment.GetDevice( "Source", typeof( object ) ) );
            Assert.IsType<LoggingService>( module.GetService( typeof( ILoggingService ) ) );
        }

        [Fact]
        public void DisposeUnsitesAndDisposesEveryComponent()
        {
            TestModule module = new TestModule();
            RecordingLogger logger = new RecordingLogger();
            module.Add( logger );
            Component status = (Component) module.GetService( typeof( IStatusService ) );
            Component algorithm = (Component) module.GetCalTestAlgorithm( 12 );
            int disposed = 0;
            foreach ( Component component in new[] { logger, status, algorithm } )
                component.Disposed += ( sender, e ) => disposed++;

            module.Dispose();

            // All three are disposed, including the algorithm fetched with GetCalTestAlgorithm, so
            // fetched algorithms stay components of the module until Dispose.
            Assert.Equal( 3, disposed );
            Assert.Null( logger.Site );
            Assert.Null( status.Site );
            Assert.Null( algorithm.Site );
            // Dispose also empties the component list after clearing every Site.
            Assert.Empty( module.ComponentList );
        }
    }
}

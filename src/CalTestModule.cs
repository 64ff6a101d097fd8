/*
 * Finds the algorithm classes in a module's own assembly by their CalTestAlgorithmAttribute, keys
 * them by operation number in a map that is built on first use, and answers name, group, device
 * and recovery lookups from that map. GetCalTestAlgorithm creates an algorithm object and adds it
 * to the module, which acts as an IContainer: each added component gets a Site whose GetService
 * calls back into the module. The module's GetService returns the first added component of the
 * requested type, or creates a default service, adds it and returns it, so later requests get the
 * same instance. Components derived from CalTestService are subscribed to OperationStarted and
 * OperationComplete when added and unsubscribed when removed. Site and component-list changes
 * happen under one lock, and Dispose() unsites and disposes components from the last added to the
 * first.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;

namespace Agilent.CalTest.ModuleCommon
{
    /// <summary>
    /// An algorithm class must implement this abstract base class to 
    /// provide basic interfaces for CalTest.  
    /// </summary>
    [DesignerCategory( "Code" )]
    public abstract class CalTestModule : IContainer
    {
        #region Algorithm Attributes

        /// <summary>
        /// Maps operation number to the attribute of the class that implements it; filled by the
        /// AlgorithmsAttributes getter and then reused for the module's lifetime.
        /// </summary>
        [NonSerialized]
        private Dictionary<Int32, CalTestAlgorithmAttribute> mAlgorithmsAttributes;
        [Browsable( false )]
        private Dictionary<Int32, CalTestAlgorithmAttribute> AlgorithmsAttributes
        {
            get
            {
                // The assembly scan runs on the first lookup only; later calls return the same
                // map.
                if ( mAlgorithmsAttributes == null )
                {
                    mAlgorithmsAttributes = GetAllPossibleAlgorithms();
                }
                return mAlgorithmsAttributes;
            }
        }

        /// <summary>
        /// Performs the CalTest operation with the given operation ID
        /// </summary>
        /// <param name="operationID"></param>
        /// <param name="vars"></param>
        /// <returns>The status of the operation</returns>
        public abstract CalTestStatusEnum Perform( Int32 operationID, object[] vars );


        /// <summary>
        /// Find all types in module assembly that contain CalTest algorithm info attribute
        /// </summary>
        /// <returns></returns>
        protected virtual Dictionary<int, CalTestAlgorithmAttribute> GetAllPossibleAlgorithms()
        {
            Dictionary<Int32, CalTestAlgorithmAttribute> algorithms = new Dictionary<Int32, CalTestAlgorithmAttribute>();

            // Find the module assembly of the derived type
            Assembly assy = this.GetType().Assembly;
            // Only types in the assembly of the concrete module class are scanned, so algorithms
            // compiled into another assembly are never found.
            foreach ( Type t in assy.GetTypes() )
            {
                // With inherit set to true, a subclass of an attributed class reports its base's
                // attribute and therefore the same operation number.
                Object[] attributes = t.GetCustomAttributes( typeof( CalTestAlgorithmAttribute ), true );
                if ( attributes.Length > 0 )
                {
                    // Only the first attribute found on a type is used.
                    CalTestAlgorithmAttribute attribute = (CalTestAlgorithmAttribute) attributes[ 0 ];
                    // The attribute does not know the class it decorates, so the type is recorded
                    // here for GetCalTestAlgorithm to instantiate later.
                    attribute.Type = t;
                    // On a duplicate operation number the first type enumerated wins and later
                    // ones are ignored; for example, two classes tagged with operation 5 leave
                    // only one reachable.
                    if ( !algorithms.ContainsKey( attribute.OperationNumber ) )
                    {
                        algorithms.Add( attribute.OperationNumber, attribute );
                    }
                }
            }
            return algorithms;
        }
        #endregion

        #region Flags

        /// <summary>
        /// Starts empty, and nothing in this class adds to it; derived modules fill it or override
        /// the property.
        /// </summary>
        private Dictionary<string, List<string>> mExpectedFlagsAndValues = new Dictionary<string, List<string>>();
        /// <summary>
        /// Gets the list of possible flag values to initialize the drop down on the Mfg Admin UI
        /// </summary>
        public virtual Dictionary<string, List<string>> ExpectedFlagsAndValues
        {
            get { return mExpectedFlagsAndValues; }
        }

        #endregion

        #region Events

        /// <summary>
        /// This class never raises these events; it only wires added CalTestService components to
        /// them through the derived class's event accessors.
        /// </summary>
        public abstract event OperationStateDelegate OperationStarted;
        public abstract event OperationStateDelegate OperationComplete;

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a list containing the IDs of all possible CalTest algorithms that are not filtered out
        /// </summary>
        /// <returns></returns>
        public virtual List<int> GetOperationsIDs()
        {
            // The order follows dictionary enumeration and is not sorted, unlike GetOperationIDs.
            List<int> operationIDs = new List<int>();
            foreach ( CalTestAlgorithmAttribute attribute in AlgorithmsAttributes.Values )
            {
                // FilterOperations returns true to hide an operation from the list.
                if ( !FilterOperations( attribute, attribute.Type ) )
                {
                    operationIDs.Add( attribute.OperationNumber );
                }
            }
            return operationIDs;
        }

        /// <summary>
        /// Gets the operation IDs when used with MfgAdmin
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public virtual List<int> GetOperationIDs( OperationTypeEnum type )
        {

            List<int> operationIDs = new List<int>();
            foreach ( CalTestAlgorithmAttribute attribute in AlgorithmsAttributes.Values )
            {
                // An operation is kept only if its type matches and the derived filter does not
                // exclude it.
                if ( attribute.OperationType == type && !FilterOperations( attribute, attribute.Type ) )
                    operationIDs.Add( attribute.OperationNumber );
            }
            // For example, IDs found as 30, 4 and 12 are returned as 4, 12, 30.
            operationIDs.Sort(); // sort the operations so that the operations are in order from low to high
            return operationIDs;
        }

        /// <summary>
        /// Gets the device names for assigned to the perform operation.
        /// </summary>
        /// <param name="operationID"></param>
        /// <returns></returns>
        public virtual List<String> GetOperationDevices( Int32 operationID )
        {
            // Returns the attribute's own list, not a copy, so changes made by a caller show up in
            // later calls; an unknown ID throws KeyNotFoundException.
            return AlgorithmsAttributes[ operationID ].RequiredDevices;
        }

        public virtual string GetOperationName( int operationID )
        {
            return AlgorithmsAttributes[ operationID ].OperationName;
        }

        /// <summary>
        /// Gets the name of the operation group for the long running operations (for manufacturing with MFGTest)
        /// </summary>
        /// <param name="operationID"></param>
        /// <returns></returns>
        public virtual string GetOperationGroupName( int operationID )
        {
            // GroupName is null unless the attribute usage sets it as a named argument.
            return AlgorithmsAttributes[ operationID ].GroupName;
        }

        /// <summary>
        /// Gets the type of recovery on the instrument for errors
        /// </summary>
        /// <param name="operationID"></param>
        /// <returns></returns>
        public virtual OperationRecoverTypeEnum GetOperationRecoverType( int operationID )
        {
            return AlgorithmsAttributes[ operationID ].RecoverType;
        }

        /// <summary>
        /// Returns an algorithm instance based on the operation number and the attribute look up
        /// </summary>
        /// <param name="operationID">The CalTest operation number</param>
        /// <returns></returns>
        public virtual Object GetCalTestAlgorithm( int operationID )
        {
            // The algorithm class needs a public parameterless constructor and must implement
            // IComponent, or creation or the cast throws; an unknown ID throws
            // KeyNotFoundException.
            IComponent component = (IComponent) Activator.CreateInstance( AlgorithmsAttributes[ operationID ].Type );
            // Siting the new object lets its Site.GetService reach this module's services. Every
            // call adds a fresh instance and site, so components pile up until Remove or Dispose.
            Add( component );

            return component;
        }
        #endregion

        /// <summary>
        /// IServiceProvider implementation
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public virtual object GetService( Type serviceType )
        {
            IComponent service = null;
            // default services are in ComponentList
            if ( ComponentList.Count > 0 )
            {
                // Components are checked in the order they were added, and the first one
                // assignable to the requested type is returned, whether it is a service or an
                // algorithm.
                foreach ( IComponent obj in ComponentList )
                {
                    if ( serviceType.IsAssignableFrom( obj.GetType() ) )
                    {
                        service = obj;
                        break;
                    }
                }
            }
            // default service? create it
            if ( service == null )
            {
                // Null is passed in, so a type with no default mapping comes back as null.
                service = GetDefaultService( serviceType, service );
                if ( service != null )
                {
                    // Adding the new service means the next request finds it in ComponentList
                    // instead of creating another one. For example, two requests for
                    // IStatusService return the same StatusService. Adding it also hooks it to the
                    // operation events.
                    Add( service );
                }
            }
            return service;
        }

        /// <summary>
        /// Each branch matches either the interface or the concrete class, or any type derived from
        /// them. The first matching branch wins, and an unmatched type returns the service argument
        /// unchanged. Override to supply other defaults.
        /// </summary>
        protected virtual IComponent GetDefaultService(Type serviceType, IComponent service)
        {
            if (typeof(ISequenceService).IsAssignableFrom(serviceType) ||
                typeof(SequenceService).IsAssignableFrom(serviceType))
            {
                service = new SequenceService();
            }
            else if (typeof(ILoggingService).IsAssignableFrom(serviceType) ||
                typeof(LoggingService).IsAssignableFrom(serviceType))
            {
                service = new LoggingService();
            }
            else if (typeof(IConfigurationService).IsAssignableFrom(serviceType) ||
                typeof(ConfigurationService).IsAssignableFrom(serviceType))
            {
                service = new ConfigurationService();
            }
            else if (typeof(IDUTInfoService).IsAssignableFrom(serviceType) ||
                typeof(DUTInfoService).IsAssignableFrom(serviceType))
            {
                service = new DUTInfoService();
            }
            else if (typeof(IStatusService).IsAssignableFrom(serviceType) ||
                typeof(StatusService).IsAssignableFrom(serviceType))
            {
                service = new StatusService();
            }
            else if (typeof(IDatapointService).IsAssignableFrom(serviceType) ||
                typeof(DatapointService).IsAssignableFrom(serviceType))
            {
                service = new DatapointService();
            }
            else if (typeof(IEquipmentService).IsAssignableFrom(serviceType) ||
                typeof(EquipmentService).IsAssignableFrom(serviceType))
            {
                service = new EquipmentService();
            }
            return service;
        }

        /// <summary>
        /// Guards mSites and mComponentList across Add, Remove, Dispose and the ComponentList
        /// getter.
        /// </summary>
        private object mLockObject = new Object();

        /// <summary>
        /// Derived modules return true to exclude an operation from both ID lists.
        /// </summary>
        protected abstract bool FilterOperations( CalTestAlgorithmAttribute info, Type t );

        public CalTestModule()
        {
            mLockObject = new object();
        }

        /// <summary>
        /// The finalizer passes false, which skips all cleanup; components are disposed only by
        /// Dispose().
        /// </summary>
        ~CalTestModule()
        {
            Dispose( false );
        }

        /// <summary>
        /// Zero before the first Add and after Dispose(true), when mSites is null.
        /// </summary>
        private int SiteCount
        {
            get { return ( mSites == null ) ? 0 : mSites.Count; }
        }

        private List<ISite> mSites;
        /// <summary>
        /// Rebuilt from the sites in order of addition whenever the cache is null. Add, Remove and
        /// Dispose null the cache, so the list always reflects the current sites. The cached list
        /// itself is returned, not a copy.
        /// </summary>
        public List<IComponent> ComponentList
        {
            get
            {
                lock ( mLockObject )
                {
                    if ( mComponentList == null )
                    {
                        mComponentList = new List<IComponent>();
                        for ( int i = 0; i < SiteCount; i++ )
                        {
                            mComponentList.Add( mSites[ i ].Component );
                        }
                    }
                    return mComponentList;
                }
                
            }
        }

        private List<IComponent> mComponentList;

        #region IContainer Members

        /// <summary>
        /// Hands out a new array snapshot, so later Add or Remove calls do not change a collection
        /// already returned.
        /// </summary>
        ComponentCollection IContainer.Components
        {
            get { return new ComponentCollection( ComponentList.ToArray() ); }
        }

        #region IComponent and IContainer implementation
        public virtual void Add( IComponent component )
        {
            Add( component, null );
        }

        /// <summary>
        /// Null components are ignored, and so are components already sited in this container, so
        /// adding the same object twice has no further effect. A component sited elsewhere gets a
        /// new site here.
        /// </summary>
        public void Add( IComponent component, string name )
        {
            lock ( mLockObject )
            {
                if ( component != null )
                {
                    ISite site = component.Site;
                    if ( ( site == null ) || ( site.Container != this ) )
                    {
                        if ( mSites == null )
                        {
                            mSites = new List<ISite>();
                        }
                        ISite newSite = this.CreateSite( component, name );
                        mSites.Add( newSite );
                        component.Site = newSite;

                        // hook delegate to Op Service
                        if ( component is CalTestService )
                        {
                            // These subscriptions go through the derived module's event accessors,
                            // so a service's hooks run only if the derived class raises the
                            // events.
                            OperationComplete += new OperationStateDelegate( ( (CalTestService) component ).OperationComplete );
                            OperationStarted += new OperationStateDelegate( ( (CalTestService) component ).OperationStarted );
                        }

                        // Clears the cache so the next ComponentList read includes the new
                        // component.
                        mComponentList = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses Add: the site is dropped, the component is unsited and its event hooks are
        /// removed. A new delegate for the same instance method equals the one subscribed, so -=
        /// removes it.
        /// </summary>
        public void Remove( IComponent component )
        {
            lock ( mLockObject )
            {
                mSites.Remove( component.Site );
                component.Site = null;

                if ( component is CalTestService )
                {
                    OperationComplete -= new OperationStateDelegate( ( (CalTestService) component ).OperationComplete );
                    OperationStarted -= new OperationStateDelegate( ( (CalTestService) component ).OperationStarted );
                }

                mComponentList = null;
            }
        }

        protected ISite CreateSite( IComponent component, string name )
        {
            return new CalTestModule.Site( component, this, name );
        }

        /// <summary>
        /// Clearing Site before calling Dispose keeps a System.ComponentModel.Component from
        /// calling back into Remove on this container while its own disposal runs.
        /// </summary>
        protected void Dispose( bool disposing )
        {
            if ( disposing )
            {
                lock ( mLockObject )
                {
                    // SiteCount is read again on each pass. For example, sites A, B, C are
                    // disposed as C, then B, then A.
                    while ( SiteCount > 0 )
                    {
                        ISite site = mSites[ SiteCount - 1 ];
                        site.Component.Site = null;
                        site.Component.Dispose();

                        mSites.Remove( site );
                    }
                    // A later Add creates a new site list, so the module can still be used after
                    // disposal.
                    mSites = null;
                    mComponentList = null;
                }
            }
        }

        #endregion
        
        #endregion

        #region Site class
        /// <summary>
        /// Links a component to this module, and it is how added algorithms and services reach
        /// shared services.
        /// </summary>
        private class Site : ISite
        {
            private IComponent mComponent;
            private CalTestModule mContainer;
            private string mName;


            /// <summary>
            /// Every request except ISite goes to the module, so all components in one module share
            /// the same service instances.
            /// </summary>
            public object GetService( Type service )
            {
                if ( service == typeof( ISite ) )
                {
                    return this;
                }
                return mContainer.GetService( service );
            }

            internal Site( IComponent component, CalTestModule container, string name )
            {
                this.mComponent = component;
                this.mContainer = container;
                this.mName = name;
            }

            public IComponent Component
            {
                get { return this.mComponent; }
            }

            public IContainer Container
            {
                get { return this.mContainer; }
            }

            /// <summary>
            /// Components sited here always run outside design mode.
            /// </summary>
            public bool DesignMode
            {
                get { return false; }
            }

            public string Name
            {
                get
                {
                    return this.mName;
                }
                set
                {
                    // Name always ends up equal to value; the assignment is skipped only when both
                    // are equal non-null strings.
                    if ( ( ( value == null ) || ( this.mName == null ) )
                        || !value.Equals( this.mName ) )
                    {
                        this.mName = value;
                    }
                }
            }



        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unsites and disposes every component through the protected Dispose(bool).
        /// </summary>
        public virtual void Dispose()
        {            
            // The finalizer still runs later, but with false it does no work.
            Dispose( true );
        }

        #endregion

        #region Sequence

        /// <summary>
        /// Empty hooks; nothing in this class calls StartSequence or EndSequence.
        /// </summary>
        public virtual void StartSequence()
        {
        }

        public virtual void EndSequence()
        {
        }

        #endregion
    }

    /// <summary>
    /// Marks a class as a CalTest algorithm and carries its operation metadata; the module's scan
    /// also stores the decorated class in Type.
    /// </summary>
    public sealed class CalTestAlgorithmAttribute : Attribute
    {
        private int mOperationNumber;
        private string mOperationName;
        private string mGroupName;
        private OperationTypeEnum mOperationType;
        private OperationRecoverTypeEnum mRecoverType;
        private Type mType;
        /// <summary>
        /// Starts empty, and the constructor never fills it; it can only be changed through the
        /// list the getter returns.
        /// </summary>
        private List<String> mRequiredDevices = new List<String>();

        /// <summary>
        /// GroupName and Type are not constructor arguments; GroupName comes from a named argument
        /// and Type from the module's scan.
        /// </summary>
        public CalTestAlgorithmAttribute(Int32 operationNumber, String operationName, OperationTypeEnum operationType,  OperationRecoverTypeEnum recoverType)
        {
            mOperationName = operationName;
            mOperationNumber = operationNumber;
            mOperationType = operationType;
            mRecoverType = recoverType;
        }

        public List<String> RequiredDevices
        {
            get { return mRequiredDevices; }
        }

        public Int32 OperationNumber
        {
            get { return mOperationNumber; }
        }

        public string OperationName
        {
            get { return mOperationName; }
        }

        public string GroupName
        {
            get { return mGroupName; }
            set { mGroupName = value; }
        }

        public OperationTypeEnum OperationType
        {
            get { return mOperationType; }
        }

        public OperationRecoverTypeEnum RecoverType
        {
            get { return mRecoverType; }
        }

        /// <summary>
        /// Null until GetAllPossibleAlgorithms assigns the decorated class.
        /// </summary>
        public Type Type
        {
            get { return mType; }
            set { mType = value; }
        }

        /// <summary>
        /// Reads the attribute from the runtime type of o and returns null if the type has none; a
        /// null o throws NullReferenceException. The result comes from a fresh reflection query, so
        /// it is not the instance cached in the module's map.
        /// </summary>
        public static CalTestAlgorithmAttribute GetAttribute(Object o)
        {
            object[] obj;

            // Check class
            obj = o.GetType().GetCustomAttributes(typeof(CalTestAlgorithmAttribute), true);
            if (obj != null && obj.Length > 0)
            {
                return (CalTestAlgorithmAttribute)obj[0];
            }
            return null;
        }
    }
}

/*
 * Gathers a project's per-entity repositories into one object. Each repository is paired with a
 * DatabasePersistenceService bound to a table name and key column of the shared project DataSet,
 * and its restore-point stack is registered with the base class. The class listens to the
 * repositories and re-raises each change through the injected broadcaster, passing itself as the
 * state, so subscribers see one aggregate change. Callers drive persistence in stages: Load then
 * PostLoad after opening, and PreSave, Save and PostSave around a save.
 * RestoreFromLastRestorePoint detaches the listeners while the base class rolls back every
 * registered stack.
 */
using System.Data;
using System.Data.OleDb;
using RtuAdmin.App.Framework.Config;
using RtuAdmin.App.Framework.Files;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Entities;
using RtuAdmin.App.Framework.DataLayer.AccessDb.Factories;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Entities;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Factories;
using RtuAdmin.App.Framework.DataLayer.BinaryDb.Repositories;
using RtuAdmin.App.Framework.DataLayer.XmlDb.Entities;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.Framework.ModelLayer.Repositories;
using RtuAdmin.App.Framework.Subscriptions;
using RtuAdmin.App.Utilities;
using Zalnemex.Utilities.Logging;
using IChangedBroadcaster = RtuAdmin.App.Framework.IChangedBroadcaster<RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories.IEntityRepositories>;
using IChangeListener = RtuAdmin.App.Utilities.IChangeListener<RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories.IEntityRepositories>;

namespace RtuAdmin.App.Framework.DataLayer.AccessDb.Repositories
{
    /// <summary>
    /// Implements IChangeListener once per repository type so that each repository can register
    /// this instance as its listener; every one of those OnChange handlers ignores the repository
    /// passed in and broadcasts this object instead.
    /// </summary>
    public class DatabaseEntityRepositories : RestorableEntityRepositoriesBase, IEntityRepositories,
                                              IChangedBroadcaster<IEntityRepositories>,
                                              IChangeListener<IRepository<EntityParameter<PortEntity>>>,
                                              IChangeListener<IRepository<UserEntity>>,
                                              IChangeListener<IRepository<PortClassEntity>>,
                                              IChangeListener<IRepository<RtuEntity>>,
                                              IChangeListener<IRepository<ProtocolEntity>>,
                                              IChangeListener<IRepository<BackplaneEntity>>,
                                              IChangeListener<IRepository<SlotEntity>>,
                                              IChangeListener<IRepository<ComponentEntity>>,
                                              IChangeListener<IRepository<PortEntity>>,
                                              IChangeListener<IRepository<PortPassThruEntity>>
    {
        /// <summary>
        /// Outer broadcaster that every forwarded change goes into; the explicit
        /// IChangedBroadcaster members below delegate straight to it.
        /// </summary>
        private readonly IChangedBroadcaster _broadcaster;
        private readonly DatabasePersistenceService<EntityParameter<PortEntity>> _portParamsPersistenceService;
        private readonly DatabasePersistenceService<EntityParameter<RtuEntity>> _rtuParamsPersistenceService;
        private readonly ILogger _logger;
        /// <summary>
        /// DataSet shared by every persistence service; each service works on the table named in
        /// its constructor call inside this one DataSet.
        /// </summary>
        private readonly DataSet _projectDataSet;
        /// <summary>
        /// Services for the eight repositories built in Initialise; these are not readonly because
        /// they are assigned there rather than in the constructor body.
        /// </summary>
        private DatabasePersistenceService<PortClassEntity> _portClassesPersistenceService;
        private DatabasePersistenceService<RtuEntity> _rtusPersistenceService;
        private DatabasePersistenceService<ProtocolEntity> _protocolsPersistenceService;
        private DatabasePersistenceService<BackplaneEntity> _backplanesPersistenceService;
        private DatabasePersistenceService<SlotEntity> _slotsPersistenceService;
        private DatabasePersistenceService<ComponentEntity> _componentsPersistenceService;
        private DatabasePersistenceService<PortEntity> _portsPersistenceService;
        private DatabasePersistenceService<PortPassThruEntity> _portPassThrusPersistenceService;
        /// <summary>
        /// Supplies the reader used at the end of Load and the writer used by Save for the binary
        /// files.
        /// </summary>
        private readonly IEntitiesPersistenceFactory _binaryPersistenceFactory;

        /// <summary>
        /// Builds eight repositories and their persistence services, each in three steps: create
        /// the repository with its own state broadcaster and an entity factory that receives this
        /// aggregate, bind a persistence service to a table and key column, then register the
        /// repository's restore points. Called once from the constructor before StartListening,
        /// which needs these properties to be set.
        /// </summary>
        private void Initialise(ISubscriptionService subscriptionService)
        {
                PortClasses =
                    new PortClassEntityRepository(CreateStateBroadcaster<PortClassEntity>(),
                                                  new PortClassEntityFactory(subscriptionService, this, _logger), _logger);
                // Port classes use table "PortClass" keyed by "PortType"; most of the other tables
                // are keyed by a column ending in ID.
                _portClassesPersistenceService = new DatabasePersistenceService<PortClassEntity>("PortClass", "PortType", _projectDataSet, PortClasses, _logger);
                // Registering the stack lets the base class include this repository when
                // RestoreFromLastRestorePoint rolls back.
                RestorePointStacks.Add(PortClasses.RestorePoints);
                Rtus =
                    new RtuEntityRepository(CreateStateBroadcaster<RtuEntity>(),
                                            new RtuEntityFactory(subscriptionService, this, _logger), _logger);
                _rtusPersistenceService = new DatabasePersistenceService<RtuEntity>("Rtu", "RtuID", _projectDataSet, Rtus, _logger);
                RestorePointStacks.Add(Rtus.RestorePoints);
                Protocols =
                    new ProtocolEntityRepository(CreateStateBroadcaster<ProtocolEntity>(),
                                                 new ProtocolEntityFactory(subscriptionService, this, _logger), _logger);
                _protocolsPersistenceService = new DatabasePersistenceService<ProtocolEntity>("Protocol", "ProtocolID", _projectDataSet, Protocols, _logger);
                RestorePointStacks.Add(Protocols.RestorePoints);
                Backplanes =
                    new BackplaneEntityRepository(CreateStateBroadcaster<BackplaneEntity>(),
                                                  new BackplaneEntityFactory(subscriptionService, this, _logger), _logger);
                _backplanesPersistenceService = new DatabasePersistenceService<BackplaneEntity>("BP", "BPID", _projectDataSet, Backplanes, _logger);
                RestorePointStacks.Add(Backplanes.RestorePoints);
                Slots =
                    new SlotEntityRepository(CreateStateBroadcaster<SlotEntity>(),
                                             new SlotEntityFactory(subscriptionService, this, _logger), _logger);
                _slotsPersistenceService = new DatabasePersistenceService<SlotEntity>("Slot", "SlotID", _projectDataSet, Slots, _logger);
                RestorePointStacks.Add(Slots.RestorePoints);
                Components =
                    new ComponentEntityRepository(CreateStateBroadcaster<ComponentEntity>(),
                                                  new ComponentEntityFactory(subscriptionService, this, _logger), _logger);
                _componentsPersistenceService = new DatabasePersistenceService<ComponentEntity>("Component", "ComponentID", _projectDataSet, Components, _logger);
                RestorePointStacks.Add(Components.RestorePoints);
                Ports =
                    new PortEntityRepository(CreateStateBroadcaster<PortEntity>(),
                                             new PortEntityFactory(subscriptionService, this, _logger), _logger);
                _portsPersistenceService = new DatabasePersistenceService<PortEntity>("Port", "PortID", _projectDataSet, Ports, _logger);
                RestorePointStacks.Add(Ports.RestorePoints);
                PortPassThrus =
                    new PortPassThruEntityRepository(CreateStateBroadcaster<PortPassThruEntity>(),
                                                     new PortPassThruEntityFactory(subscriptionService, this, _logger),
                                                     _logger);
                _portPassThrusPersistenceService = new DatabasePersistenceService<PortPassThruEntity>("PortPassThru", "PortPassThruID", _projectDataSet, PortPassThrus, _logger);
                RestorePointStacks.Add(PortPassThrus.RestorePoints);
        }

        /// <summary>
        /// Attaches this object to each of the eight repositories from Initialise, so a change in
        /// any of them reaches the matching OnChange handler below; StartListening calls this after
        /// attaching to PortParams.
        /// </summary>
        private void StartListeningGenerated()
        {
            PortClasses.AddListener(this);
            Rtus.AddListener(this);
            Protocols.AddListener(this);
            Backplanes.AddListener(this);
            Slots.AddListener(this);
            Components.AddListener(this);
            Ports.AddListener(this);
            PortPassThrus.AddListener(this);
        }

        /// <summary>
        /// Mirrors StartListeningGenerated; the two lists must stay in step, or a repository would
        /// keep notifying this object after StopListening.
        /// </summary>
        private void StopListeningGenerated()
        {
            PortClasses.RemoveListener(this);
            Rtus.RemoveListener(this);
            Protocols.RemoveListener(this);
            Backplanes.RemoveListener(this);
            Slots.RemoveListener(this);
            Components.RemoveListener(this);
            Ports.RemoveListener(this);
            PortPassThrus.RemoveListener(this);
        }

        /// <summary>
        /// Loads the eight Initialise tables from the open connection in a fixed order, from port
        /// classes first to port pass-throughs last.
        /// </summary>
        private void LoadGenerated(OleDbConnection conn)
        {
            _portClassesPersistenceService.Load(conn);
            _rtusPersistenceService.Load(conn);
            _protocolsPersistenceService.Load(conn);
            _backplanesPersistenceService.Load(conn);
            _slotsPersistenceService.Load(conn);
            _componentsPersistenceService.Load(conn);
            _portsPersistenceService.Load(conn);
            _portPassThrusPersistenceService.Load(conn);
        }

        void IChangedBroadcaster<IEntityRepositories>.RemoveListener(IChangeListener listener)
        {
            _broadcaster.RemoveListener(listener);
        }

        void IChangedBroadcaster<IEntityRepositories>.AddListener(IChangeListener listener)
        {
            _broadcaster.AddListener(listener);
        }

        void IChangedBroadcaster<IEntityRepositories>.Close()
        {
            _broadcaster.Close();
        }

        /// <summary>
        /// Unlike the per-repository handlers, this one forwards the state it receives rather than
        /// this instance.
        /// </summary>
        void IChangeListener<IEntityRepositories>.OnChange(IEntityRepositories state)
        {
            _broadcaster.OnChange(state);
        }

        /// <summary>
        /// While the listeners are detached, any change notification the repositories raise during
        /// the rollback does not reach the OnChange handlers and is not forwarded. StartListening
        /// then reattaches to the same repositories.
        /// </summary>
        public override void RestoreFromLastRestorePoint()
        {
            StopListening();
            base.RestoreFromLastRestorePoint();
            StartListening();
        }

        /// <summary>
        /// As in every per-repository handler here, the repository argument is ignored and the
        /// whole aggregate is passed on, so a subscriber gets the same notification whichever table
        /// changed.
        /// </summary>
        void IChangeListener<IRepository<PortClassEntity>>.OnChange(IRepository<PortClassEntity> state)
        {
            _broadcaster.OnChange(this);
        }

        public IDatabaseEntityRepository<PortClassEntity> PortClasses { get; private set; }

        void IChangeListener<IRepository<RtuEntity>>.OnChange(IRepository<RtuEntity> state)
        {
            _broadcaster.OnChange(this);
        }

        public IDatabaseEntityRepository<RtuEntity> Rtus { get; private set; }

        void IChangeListener<IRepository<ProtocolEntity>>.OnChange(IRepository<ProtocolEntity> state)
        {
            _broadcaster.OnChange(this);
        }

        public IDatabaseEntityRepository<ProtocolEntity> Protocols { get; private set; }

        void IChangeListener<IRepository<BackplaneEntity>>.OnChange(IRepository<BackplaneEntity> state)
        {
            _broadcaster.OnChange(this);
        }

        public IDatabaseEntityRepository<BackplaneEntity> Backplanes { get; private set; }

        void IChangeListener<IRepository<SlotEntity>>.OnChange(IRepository<SlotEntity> state)
        {
            _broadcaster.OnChange(this);
        }

        public IDatabaseEntityRepository<SlotEntity> Slots { get; private set; }

        void IChangeListener<IRepository<ComponentEntity>>.OnChange(IRepository<ComponentEntity> state)
        {
            _broadcaster.OnChange(this);
        }

        public IDatabaseEntityRepository<ComponentEntity> Components { get; private set; }

        void IChangeListener<IRepository<PortEntity>>.OnChange(IRepository<PortEntity> state)
        {
            _broadcaster.OnChange(this);
        }

        public IDatabaseEntityRepository<PortEntity> Ports { get; private set; }

        void IChangeListener<IRepository<PortPassThruEntity>>.OnChange(IRepository<PortPassThruEntity> state)
        {
            _broadcaster.OnChange(this);
        }

        public IDatabaseEntityRepository<PortPassThruEntity> PortPassThrus { get; private set; }

        /// <summary>
        /// Order matters here. PortParams, RtuParams and SeFTAs are created first, Initialise then
        /// builds the remaining repositories, and only then does StartListening attach to them;
        /// calling it earlier would dereference properties that are still null.
        /// </summary>
        public DatabaseEntityRepositories(DataSet projectDataSet, IChangedBroadcaster<IEntityRepositories> broadcaster, ISubscriptionService subscriptionService, IEntitiesPersistenceFactory binaryPersistenceFactory, ILogger logger)
            : base(logger.GetChild("DatabaseEntities"))
        {
            _binaryPersistenceFactory = binaryPersistenceFactory;
            _projectDataSet = projectDataSet;
            _broadcaster = broadcaster;
            // The base class and this field each take a child logger named DatabaseEntities from
            // the logger passed in.
            _logger = logger.GetChild("DatabaseEntities");

            // Both parameter tables, PortParam and RtuParam, use ParamID as their key column, and
            // each repository's restore points are registered in the same way as those in
            // Initialise.
            PortParams =
                new PortParamEntitiesRepository(CreateStateBroadcaster<EntityParameter<PortEntity>>(), new PortParamEntityFactory(subscriptionService, this, _logger),
                                                _logger);
            _portParamsPersistenceService = new DatabasePersistenceService<EntityParameter<PortEntity>>("PortParam", "ParamID", _projectDataSet, PortParams, _logger);
            RestorePointStacks.Add(PortParams.RestorePoints);
            
            RtuParams =
                new RtuParamEntitiesRepository(CreateStateBroadcaster<EntityParameter<RtuEntity>>(),
                                               new RtuParamEntityFactory(subscriptionService, this, _logger), _logger);
            _rtuParamsPersistenceService = new DatabasePersistenceService<EntityParameter<RtuEntity>>("RtuParam", "ParamID", _projectDataSet, RtuParams, _logger);
            RestorePointStacks.Add(RtuParams.RestorePoints);

            // SeFTAs gets a repository but no DatabasePersistenceService and no restore-point
            // registration. It is loaded and saved through the user configuration in PostLoad and
            // PostSave instead.
            SeFTAs =
                new SeFtaEntityRepository(CreateStateBroadcaster<SeFtaServerEntity>(),
                                              new SeFtaEntityFactory(subscriptionService, this, _logger), _logger);

            Initialise(subscriptionService);

            StartListening();
        }

        public ISeFtaEntityRepository SeFTAs { get; private set; }

        void IChangeListener<IRepository<EntityParameter<PortEntity>>>.OnChange(IRepository<EntityParameter<PortEntity>> state)
        {
            _broadcaster.OnChange(this);
        }

        void IChangeListener<IRepository<UserEntity>>.OnChange(IRepository<UserEntity> state)
        {
            _broadcaster.OnChange(this);
        }

        public IDatabaseEntityRepository<EntityParameter<RtuEntity>> RtuParams { get; private set; }

        public IDatabaseEntityRepository<EntityParameter<PortEntity>> PortParams { get; private set; }

        /// <summary>
        /// Fills the table-backed repositories from the database and logs the elapsed time at debug
        /// level. Parameter tables load before the eight generated ones, and the binary files are
        /// read last. SeFTAs is not loaded here; PostLoad does that.
        /// </summary>
        public void Load(OleDbConnection conn)
        {
            using (new ScopeTimeLogger(_logger.Debug, "Loading from database"))
            {
                _portParamsPersistenceService.Load(conn);
                _rtuParamsPersistenceService.Load(conn);
                LoadGenerated(conn);
                // The reader is closed explicitly and then disposed when the using block ends.
                using (var binaryFilesReader = _binaryPersistenceFactory.CreateReader())
                {
                    binaryFilesReader.Load();
                    binaryFilesReader.Close();
                }
            }
        }

        /// <summary>
        /// First save step: with notifications suspended, each of the ten persistence services
        /// assigns its entity rows, and the pass-through service then runs its own PreSave once its
        /// rows are assigned. ResumeNotifications must stay paired with SuspendNotifications.
        /// </summary>
        public void PreSave()
        {
            SuspendNotifications();

            _portClassesPersistenceService.AssignEntityRows();
            _backplanesPersistenceService.AssignEntityRows();
            _slotsPersistenceService.AssignEntityRows();
            _componentsPersistenceService.AssignEntityRows();
            _portsPersistenceService.AssignEntityRows();
            _portParamsPersistenceService.AssignEntityRows();
            _protocolsPersistenceService.AssignEntityRows();
            _rtusPersistenceService.AssignEntityRows();
            _rtuParamsPersistenceService.AssignEntityRows();
            _portPassThrusPersistenceService.AssignEntityRows();
            _portPassThrusPersistenceService.PreSave();

            ResumeNotifications();
        }
        
        /// <summary>
        /// Creates the binary-file writer from the factory, closes it, and lets the using block
        /// dispose it.
        /// </summary>
        public void Save(OleDbConnection conn)
        {
            using (var binaryFilesWriter = _binaryPersistenceFactory.CreateWriter())
            {
                binaryFilesWriter.Close();
            }
        }

        /// <summary>
        /// Final save step, timed at debug level. With notifications suspended, the services are
        /// refreshed in the same order PreSave used; the RTU parameter service assigns its entity
        /// rows rather than reloading. SeFTAs is then saved to the user configuration before
        /// notifications resume.
        /// </summary>
        public void PostSave(IUserConfiguration userConfiguration)
        {
            using (new ScopeTimeLogger(_logger.Debug, "Post save"))
            {
                SuspendNotifications();

                _portClassesPersistenceService.Reload();
                _backplanesPersistenceService.Reload();
                _slotsPersistenceService.Reload();
                _componentsPersistenceService.Reload();
                _portsPersistenceService.Reload();
                _portParamsPersistenceService.Reload();
                _protocolsPersistenceService.Reload();
                _rtusPersistenceService.Reload();
                _rtuParamsPersistenceService.AssignEntityRows();
                _portPassThrusPersistenceService.Reload();
                SeFTAs.Save(userConfiguration);

                ResumeNotifications();
            }
        }

        /// <summary>
        /// Second load step: SeFTAs is filled from the user configuration, which Load does not
        /// touch.
        /// </summary>
        public void PostLoad(IUserConfiguration userConfiguration)
        {
            SeFTAs.Load(userConfiguration);
        }

        /// <summary>
        /// Attaches to PortParams and then to the eight repositories from Initialise.
        /// </summary>
        private void StartListening()
        {
            PortParams.AddListener(this);
            StartListeningGenerated();
        }

        /// <summary>
        /// Detaches from the same set that StartListening attached to; RestoreFromLastRestorePoint
        /// relies on the two matching.
        /// </summary>
        private void StopListening()
        {
            PortParams.RemoveListener(this);
            StopListeningGenerated();
        }
    }
}

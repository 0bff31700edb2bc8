using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Security;
using RtuAdmin.App.Framework.Synchronisation;
using RtuAdmin.App.Framework.Threading;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Utilities;
using RtuAdmin.Dictionary;
using RtuAdmin.Dictionary.DNP3;
using Xunit;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    public class IsaGrafTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "isagraf-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("Tests");
        private readonly CommandQueue _queue;

        public IsaGrafTests()
        {
            Directory.CreateDirectory(_folder);
            // The project command queue, as ProjectCollection builds it.
            _queue = new CommandQueue(new SingleThreadDispatcher(_logger, "IsaGrafTests"), new NullChangeListener<ICommandQueue>(), _logger);
        }

        public void Dispose()
        {
            _queue.Close();
            Directory.Delete(_folder, true);
        }

        // IsaGrafSystem reads the project folder from its project by reflection.
        internal class TestProject
        {
            public string ProjectPath { get; set; }
        }

        internal class TestWhitelist : IFileSecurityWhitelist
        {
            public IReentrantScope GetWhitelistScope(params string[] paths)
            {
                return new ReentrantScopeProxy();
            }
        }

        private class LoadStateListener : IListener<LoadState>
        {
            public readonly List<LoadState> States = new List<LoadState>();

            public void OnChange(LoadState state)
            {
                lock (States)
                {
                    States.Add(state);
                }
            }
        }

        // The workbench tables the data set reads, with the columns it selects; [Param] and
        // [ProjectHistory] are left for the data set to create.
        internal static readonly string[] Tables =
        {
            "[Symbols] ([RefSymbols] INTEGER, [Name] VARCHAR(128), [RefVarInstance] INTEGER, [RefResourcePOU] INTEGER, [RefScope] INTEGER, [SingleTextLine] VARCHAR(255), [Alias] VARCHAR(255), [RefDefType] INTEGER, [StringSize] INTEGER, [RefAttribute] INTEGER, [RefDirection] INTEGER, [RefGroup] INTEGER, [UserAddress] VARCHAR(255), [Wiring] VARCHAR(255), [IsRetain] YESNO, [Order] INTEGER, [HasDimension] YESNO, [CRCInitValueDim] INTEGER, [CRCInitValueType] INTEGER, [Hook] INTEGER, [RefLibrary] INTEGER, [InitialValue] VARCHAR(255))",
            "[Dimension] ([RefSymbols] INTEGER, [s_GUID] VARCHAR(64), [Start] INTEGER, [End] INTEGER, [Order] INTEGER)",
            "[I/O Symbols] ([RefSymbols] INTEGER, [Gaina] DOUBLE, [Gainb] DOUBLE, [Offset] DOUBLE, [RefConvFunction] INTEGER, [RefInstance] INTEGER, [Order] INTEGER, [RefDevice] INTEGER, [Gainaf] DOUBLE, [Gainbf] DOUBLE, [Offsetf] DOUBLE, [PhysicalOrder] INTEGER)",
            "[Project] ([RefProject] INTEGER, [Name] VARCHAR(255), [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [VersionNb] INTEGER, [AEServerName] VARCHAR(255), [GUID] VARCHAR(64), [IsBuildDone] YESNO, [DBVersion] VARCHAR(32), [Status] INTEGER, [SystemEventsZone] INTEGER, [AEServerNameSecondary] VARCHAR(255), [SecondaryIsEnable] YESNO, [SecondaryMode] INTEGER, [LegacyBindings] YESNO, [Password] VARCHAR(64), [ReadOnly] YESNO, [VSCStatus] VARCHAR(64), [ThirdPartyKey] VARCHAR(64))",
            "[Resources] ([RefResource] INTEGER, [RefConfiguration] INTEGER, [Name] VARCHAR(255), [Address] VARCHAR(255), [ResourceNb] INTEGER, [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [LastModifDate] INTEGER, [GenerateDebugInfo] YESNO, [NumVersionCompil] INTEGER, [Password] VARCHAR(64), [ReadOnly] YESNO, [UseProjectPassword] YESNO, [UserName] VARCHAR(64), [VSCStatus] VARCHAR(64))",
            "[Code for resource] ([RefResource] INTEGER, [RefTypeCode] INTEGER)",
            "[Resource Links] ([RefResourceLink] INTEGER, [RefStartResource] INTEGER, [RefDesResource] INTEGER, [RefNet] INTEGER, [FirstConfig] INTEGER)",
            "[Instance of ResPara] ([RefPara] INTEGER, [RefResource] INTEGER, [Value] VARCHAR(255))",
            "[Instance of ResNetPara] ([RefResource] INTEGER, [RefResNetPara] INTEGER, [Value] VARCHAR(255))",
            "[Resource properties] ([RefResource] INTEGER, [Test] INTEGER, [TrigCycles] YESNO, [CyTiming] INTEGER, [DeErrors] INTEGER, [NbStErrors] INTEGER, [ExecMode] INTEGER, [EmbedTable] INTEGER, [TypeEmbedTable] INTEGER, [EmbedSource] INTEGER, [SimulationCode] INTEGER, [SFCGain] INTEGER, [SFCOffset] INTEGER, [EmbeddedSFC] INTEGER, [ReadableImage] INTEGER, [RealImage] INTEGER, [LocExp] INTEGER, [Unlab] INTEGER, [AriOpe] INTEGER, [BooOpe] INTEGER, [BooExp] INTEGER, [GloExp] INTEGER, [VarCpy] INTEGER, [UnCod] INTEGER, [MapFile] INTEGER, [DumpPOU] INTEGER, [DumpConfiguration] INTEGER, [DumpNetwork] INTEGER, [CompileIncrementally] INTEGER, [LinkIncrementally] INTEGER, [RefDefaultNetwork] INTEGER, [CheckArray] INTEGER, [ArrStr] INTEGER, [OnLineMemory] INTEGER, [OnlineMemoryVariable] INTEGER, [MemRetain] INTEGER, [TypeEmbedSource] INTEGER)",
            "[Configurations] ([RefConfiguration] INTEGER, [RefProject] INTEGER, [Name] VARCHAR(255), [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [RefTarget] INTEGER, [Password] VARCHAR(64), [VSCStatus] VARCHAR(64), [UseBitmap] YESNO, [IsEnhanced] YESNO)",
            "[Group] ([RefGroup] INTEGER, [RefResource] INTEGER, [Name] VARCHAR(128), [SingleTextLine] VARCHAR(255))",
            "[I/O device] ([RefDevice] INTEGER, [Name] VARCHAR(128), [RefDefType] INTEGER, [RefDirection] INTEGER, [NbMinChannel] INTEGER, [NbMaxChannel] INTEGER, [IsSimple] YESNO, [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [RefTarget] INTEGER, [DriverName] VARCHAR(64), [PackageName] VARCHAR(64), [Help] VARCHAR(255))",
            "[Instance of device] ([RefInstance] INTEGER, [RefDevice] INTEGER, [RefResource] INTEGER, [Index] INTEGER, [NbOfChannels] INTEGER, [Virtual] YESNO, [Order] INTEGER)",
            "[Instance of Oem parameters] ([RefInstance] INTEGER, [RefOemParameter] INTEGER, [Value] VARCHAR(255))",
            "[POUs] ([RefPOUs] INTEGER, [Name] VARCHAR(128), [RefResource] INTEGER, [RefPOUType] INTEGER, [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [RefLanguage] INTEGER, [RefLocalization] INTEGER, [Order] INTEGER, [Encrypted] YESNO, [GenerateDebugInfo] YESNO, [GenerateSymbMon] YESNO, [Is1499] YESNO, [Password] VARCHAR(64), [UseResPassword] YESNO, [VSCStatus] VARCHAR(64), [GroupName] VARCHAR(128))",
            "[Programs] ([RefPOUs] INTEGER, [Order] INTEGER, [RefFather] INTEGER)",
            "[Function blocks] ([RefPOUs] INTEGER, [IdentifierNb] INTEGER, [Help] VARCHAR(255), [Keyword] VARCHAR(255), [InitInstance] INTEGER, [CRC] INTEGER, [StrCRC] VARCHAR(64), [Order] INTEGER, [RefFather] INTEGER, [SFCFactor] INTEGER, [SymbMonExtraBytes] INTEGER)",
            "[Functions] ([RefPOUs] INTEGER, [RefDefType] INTEGER, [IdentifierNb] INTEGER, [Help] VARCHAR(255), [Keyword] VARCHAR(255), [ConvDirection] INTEGER)",
            "[Functions and FB Parameters] ([RefParameter] INTEGER, [RefPOUs] INTEGER, [Name] VARCHAR(128), [Order] INTEGER, [RefDefType] INTEGER, [RefParDirection] INTEGER, [ShortName] VARCHAR(64), [Extend] YESNO, [NbMaxExtend] INTEGER, [SingleTextLine] VARCHAR(255), [StringSize] INTEGER, [RefParamInstance] INTEGER, [InitValue] VARCHAR(255), [RefLibrary] INTEGER)",
            "[Instance of ConnectPara] ([RefConnection] INTEGER, [RefConnectPara] INTEGER, [Value] VARCHAR(255))",
            "[Connections] ([RefConnection] INTEGER, [RefDPMNetwork] INTEGER, [RefConfiguration] INTEGER)",
            "[Definition type] ([RefDefType] INTEGER, [Name] VARCHAR(128), [RefDataType] INTEGER, [RefDefType1] INTEGER, [SingleTextLine] VARCHAR(255), [StringSize] INTEGER, [Order] INTEGER, [RefTypeAccess] INTEGER, [CRC] INTEGER, [RefLibrary] INTEGER, [StrCRC] VARCHAR(64), [zOrderOfFieldToDisplay] INTEGER)",
            "[Direction] ([SingleTextLine] VARCHAR(255), [Name] VARCHAR(64), [RefDirection] INTEGER)",
            "[Libraries] ([RefLibrary] INTEGER, [FullPath] VARCHAR(255), [Name] VARCHAR(255))",
            "[Reserved Words] ([Name] VARCHAR(64))",
            "[Scopes] ([Name] VARCHAR(64), [RefScope] INTEGER)",
            "[Attributes] ([SingleTextLine] VARCHAR(255), [Name] VARCHAR(64), [RefAttribute] INTEGER)",
        };

        private static readonly string[] Rows =
        {
            "INSERT INTO [Project] ([RefProject], [Name], [DBVersion]) VALUES (1, 'RTU1', '5.21')",
            "INSERT INTO [Configurations] ([RefConfiguration], [RefProject], [Name]) VALUES (1, 1, 'config')",
            "INSERT INTO [Connections] ([RefConnection], [RefDPMNetwork], [RefConfiguration]) VALUES (1, 1, 1)",
            "INSERT INTO [Resources] ([RefResource], [RefConfiguration], [Name], [ResourceNb]) VALUES (1, 1, 'res', 1)",
            "INSERT INTO [Group] ([RefGroup], [RefResource], [Name], [SingleTextLine]) VALUES (1, 1, 'General', 'General')",
            "INSERT INTO [Group] ([RefGroup], [RefResource], [Name], [SingleTextLine]) VALUES (2, 1, 'IEC_Variables', 'IEC Variables')",
            "INSERT INTO [Group] ([RefGroup], [RefResource], [Name], [SingleTextLine]) VALUES (3, 1, 'Analog_Inputs', 'Analog Inputs')",
            "INSERT INTO [Definition type] ([RefDefType], [Name]) VALUES (101, 'IOPOINT_B')",
            "INSERT INTO [Definition type] ([RefDefType], [Name]) VALUES (102, 'IOPOINT_D')",
            "INSERT INTO [Definition type] ([RefDefType], [Name]) VALUES (103, 'IOPOINT_R')",
            "INSERT INTO [I/O device] ([RefDevice], [Name]) VALUES (11, 'rtunetAnalogIn')",
            "INSERT INTO [I/O device] ([RefDevice], [Name]) VALUES (12, 'rtunetDigitalIn')",
        };

        private IsaGrafSystem MakeIsaGrafSystem()
        {
            return new IsaGrafSystem(new TestProject {ProjectPath = _folder}, "RTU1", "RTU1", "ISaGRAF_Project", new TestWhitelist());
        }

        // Writes the workbench database through the project's database helper, starting from an
        // empty file at the path the data set builds (with backslashes, which off Windows name
        // folders too).
        internal static void MakeProjectDatabase(string dbPath, params string[] symbols)
        {
            var file = dbPath.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[0]);
            using (var session = DbUtil.GetConnection(dbPath))
            {
                foreach (var table in Tables)
                {
                    session.DoCommand("CREATE TABLE " + table);
                }
                foreach (var row in Rows.Concat(symbols))
                {
                    session.DoCommand(row);
                }
            }
        }

        private IsaGrafDataSet Load(IsaGrafSystem isaSys, LoadStateListener listener)
        {
            var dataSet = new IsaGrafDataSet(new TestWhitelist(), new NullRtuLoader(), _queue, listener, _logger);
            dataSet.IsaSystem = isaSys;
            dataSet.Load(new NullCompletedListener<IIsaGrafDataSet>(), "Load test project").Wait();
            return dataSet;
        }

        [Fact]
        public void Crc32_OfTheStandardCheckString_IsCbf43926()
        {
            Assert.Equal(0xCBF43926u, new Crc32().ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void Dnp3StaticVariations_DependOnPointKindAndDataType()
        {
            var factory = new Dnp3AvailableStaticVariationsFactory();

            Assert.Equal(new[] {1, 2, 3, 4}, factory.Create("AI", DataType.IOPointD));
            Assert.Equal(new[] {5}, factory.Create("AI", DataType.IOPointR));
            Assert.Equal(new[] {1, 2, 5, 6}, factory.Create("BC", DataType.IOPointD));
        }

        [Fact]
        public void DataSet_LoadedFromTheProjectDatabase_ReadsSymbolsAndDevices()
        {
            var isaSys = MakeIsaGrafSystem();
            MakeProjectDatabase(isaSys.DBConnectionPath,
                "INSERT INTO [Symbols] ([RefSymbols], [Name], [RefVarInstance], [RefResourcePOU], [RefScope], [RefDefType], [RefGroup], [Order]) VALUES (7, 'PUMP_RUN', 1, 1, 1, 1, 1, 1)");
            var listener = new LoadStateListener();

            var dataSet = Load(isaSys, listener);

            Assert.Equal(LoadState.Loaded, dataSet.LoadState);
            Assert.Equal(7, (int) dataSet.Symbols.Find("Name", "PUMP_RUN")["RefSymbols"]);
            var analogIn = dataSet.IsaDevices.Get(IsaGrafDevices.CP30RTU, IoType.AnalogueInput);
            Assert.Equal(11, analogIn.RefDevice);
            Assert.Equal(102, analogIn.RefDefNum);
            Assert.Equal(3, analogIn.Group);
            // The General and IEC groups already exist, so the freshly loaded set has nothing to save.
            Assert.Equal(1, dataSet.Groups.GeneralGroup);
            Assert.False(dataSet.IsDirty());
        }

        [Fact]
        public void DataSet_WithoutItsProjectDatabase_EndsLoadFailedAndReportsIt()
        {
            var isaSys = MakeIsaGrafSystem();
            var listener = new LoadStateListener();
            var loadedEvents = 0;

            var dataSet = new IsaGrafDataSet(new TestWhitelist(), new NullRtuLoader(), _queue, listener, _logger);
            dataSet.LoadedEvent += (sender, e) => loadedEvents++;
            dataSet.IsaSystem = isaSys;
            dataSet.Load(new NullCompletedListener<IIsaGrafDataSet>(), "Load missing project").Wait();

            Assert.Equal(LoadState.LoadFailed, dataSet.LoadState);
            Assert.Equal(1, loadedEvents);
        }
    }
}

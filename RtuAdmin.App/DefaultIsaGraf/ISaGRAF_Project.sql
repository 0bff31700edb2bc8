-- Stand-in for the ISaGRAF workbench's template project (an outside program's data, not in the
-- source): the tables of PrjLibrary.mdb with the columns the program selects, of the types it
-- reads them as, and the fewest rows it reads when it creates, opens, saves and builds an RTU's
-- ISaGRAF project. Made into "ISaGRAF_Project/PrjLibrary.mdb" at first use through the program's
-- own OLE DB code (DefaultProjectDatabase), one statement per ';'. The keys the workbench numbers
-- itself are AutoNumber columns (the program reads them back with SELECT Max(...) after each
-- insert); the tables whose rows the program edits or deletes through a command builder have
-- their keys. [Param] and [ProjectHistory] are left for the program to create.
CREATE TABLE [Symbols] ([RefSymbols] COUNTER, [Name] VARCHAR(128), [RefVarInstance] INTEGER, [RefResourcePOU] INTEGER, [RefScope] INTEGER, [SingleTextLine] VARCHAR(255), [Alias] VARCHAR(255), [RefDefType] INTEGER, [StringSize] INTEGER, [RefAttribute] INTEGER, [RefDirection] INTEGER, [RefGroup] INTEGER, [UserAddress] VARCHAR(255), [Wiring] VARCHAR(255), [IsRetain] YESNO, [Order] INTEGER, [HasDimension] YESNO, [CRCInitValueDim] INTEGER, [CRCInitValueType] INTEGER, [Hook] INTEGER, [RefLibrary] INTEGER, [InitialValue] VARCHAR(255));
CREATE TABLE [Dimension] ([RefSymbols] INTEGER, [s_GUID] VARCHAR(64), [Start] INTEGER, [End] INTEGER, [Order] INTEGER, PRIMARY KEY ([RefSymbols], [Order]));
CREATE TABLE [I/O Symbols] ([RefSymbols] INTEGER PRIMARY KEY, [Gaina] INTEGER, [Gainb] INTEGER, [Offset] INTEGER, [RefConvFunction] INTEGER, [RefInstance] INTEGER, [Order] INTEGER, [RefDevice] INTEGER, [Gainaf] INTEGER, [Gainbf] SINGLE, [Offsetf] SINGLE, [PhysicalOrder] INTEGER);
CREATE TABLE [Project] ([RefProject] INTEGER PRIMARY KEY, [Name] VARCHAR(255), [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [VersionNb] INTEGER, [AEServerName] VARCHAR(255), [GUID] VARCHAR(64), [IsBuildDone] YESNO, [DBVersion] VARCHAR(32), [Status] INTEGER, [SystemEventsZone] INTEGER, [AEServerNameSecondary] VARCHAR(255), [SecondaryIsEnable] YESNO, [SecondaryMode] INTEGER, [LegacyBindings] YESNO, [Password] VARCHAR(64), [ReadOnly] YESNO, [VSCStatus] VARCHAR(64), [ThirdPartyKey] VARCHAR(64));
CREATE TABLE [Resources] ([RefResource] INTEGER, [RefConfiguration] INTEGER, [Name] VARCHAR(255), [Address] VARCHAR(255), [ResourceNb] INTEGER, [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [LastModifDate] INTEGER, [GenerateDebugInfo] YESNO, [NumVersionCompil] INTEGER, [Password] VARCHAR(64), [ReadOnly] YESNO, [UseProjectPassword] YESNO, [UserName] VARCHAR(64), [VSCStatus] VARCHAR(64));
CREATE TABLE [Code for resource] ([RefResource] INTEGER, [RefTypeCode] INTEGER);
CREATE TABLE [Resource Links] ([RefResourceLink] INTEGER, [RefStartResource] INTEGER, [RefDesResource] INTEGER, [RefNet] INTEGER, [FirstConfig] INTEGER);
CREATE TABLE [Instance of ResPara] ([RefPara] INTEGER, [RefResource] INTEGER, [Value] VARCHAR(255));
CREATE TABLE [Instance of ResNetPara] ([RefResource] INTEGER, [RefResNetPara] INTEGER, [Value] VARCHAR(255));
CREATE TABLE [Resource properties] ([RefResource] INTEGER, [Test] INTEGER, [TrigCycles] YESNO, [CyTiming] INTEGER, [DeErrors] INTEGER, [NbStErrors] INTEGER, [ExecMode] INTEGER, [EmbedTable] INTEGER, [TypeEmbedTable] INTEGER, [EmbedSource] INTEGER, [SimulationCode] INTEGER, [SFCGain] INTEGER, [SFCOffset] INTEGER, [EmbeddedSFC] INTEGER, [ReadableImage] INTEGER, [RealImage] INTEGER, [LocExp] INTEGER, [Unlab] INTEGER, [AriOpe] INTEGER, [BooOpe] INTEGER, [BooExp] INTEGER, [GloExp] INTEGER, [VarCpy] INTEGER, [UnCod] INTEGER, [MapFile] INTEGER, [DumpPOU] INTEGER, [DumpConfiguration] INTEGER, [DumpNetwork] INTEGER, [CompileIncrementally] INTEGER, [LinkIncrementally] INTEGER, [RefDefaultNetwork] INTEGER, [CheckArray] INTEGER, [ArrStr] INTEGER, [OnLineMemory] INTEGER, [OnlineMemoryVariable] INTEGER, [MemRetain] INTEGER, [TypeEmbedSource] INTEGER);
CREATE TABLE [Configurations] ([RefConfiguration] INTEGER, [RefProject] INTEGER, [Name] VARCHAR(255), [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [RefTarget] INTEGER, [Password] VARCHAR(64), [VSCStatus] VARCHAR(64), [UseBitmap] YESNO, [IsEnhanced] YESNO);
CREATE TABLE [Group] ([RefGroup] COUNTER, [RefResource] INTEGER, [Name] VARCHAR(128), [SingleTextLine] VARCHAR(255));
CREATE TABLE [I/O device] ([RefDevice] COUNTER, [Name] VARCHAR(128), [RefDefType] INTEGER, [RefDirection] INTEGER, [NbMinChannel] INTEGER, [NbMaxChannel] INTEGER, [IsSimple] YESNO, [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [RefTarget] INTEGER, [DriverName] VARCHAR(64), [PackageName] VARCHAR(64), [Help] VARCHAR(255));
CREATE TABLE [Instance of device] ([RefInstance] COUNTER, [RefDevice] INTEGER, [RefResource] INTEGER, [Index] INTEGER, [NbOfChannels] INTEGER, [Virtual] YESNO, [Order] INTEGER);
CREATE TABLE [Instance of Oem parameters] ([RefInstance] INTEGER, [RefOemParameter] INTEGER, [Value] VARCHAR(255), PRIMARY KEY ([RefInstance], [RefOemParameter]));
CREATE TABLE [POUs] ([RefPOUs] COUNTER, [Name] VARCHAR(128), [RefResource] INTEGER, [RefPOUType] INTEGER, [SingleTextLine] VARCHAR(255), [Comment] VARCHAR(255), [RefLanguage] INTEGER, [RefLocalization] INTEGER, [Order] INTEGER, [Encrypted] YESNO, [GenerateDebugInfo] YESNO, [GenerateSymbMon] YESNO, [Is1499] YESNO, [Password] VARCHAR(64), [UseResPassword] YESNO, [VSCStatus] VARCHAR(64), [GroupName] VARCHAR(128));
CREATE TABLE [Programs] ([RefPOUs] INTEGER, [Order] INTEGER, [RefFather] INTEGER);
CREATE TABLE [Function blocks] ([RefPOUs] INTEGER, [IdentifierNb] INTEGER, [Help] VARCHAR(255), [Keyword] VARCHAR(255), [InitInstance] INTEGER, [CRC] INTEGER, [StrCRC] VARCHAR(64), [Order] INTEGER, [RefFather] INTEGER, [SFCFactor] INTEGER, [SymbMonExtraBytes] INTEGER);
CREATE TABLE [Functions] ([RefPOUs] INTEGER, [RefDefType] INTEGER, [IdentifierNb] INTEGER, [Help] VARCHAR(255), [Keyword] VARCHAR(255), [ConvDirection] INTEGER);
CREATE TABLE [Functions and FB Parameters] ([RefParameter] INTEGER, [RefPOUs] INTEGER, [Name] VARCHAR(128), [Order] INTEGER, [RefDefType] INTEGER, [RefParDirection] INTEGER, [ShortName] VARCHAR(64), [Extend] YESNO, [NbMaxExtend] INTEGER, [SingleTextLine] VARCHAR(255), [StringSize] INTEGER, [RefParamInstance] INTEGER, [InitValue] VARCHAR(255), [RefLibrary] INTEGER);
CREATE TABLE [Instance of ConnectPara] ([RefConnection] INTEGER, [RefConnectPara] INTEGER, [Value] VARCHAR(255));
CREATE TABLE [Connections] ([RefConnection] INTEGER, [RefDPMNetwork] INTEGER, [RefConfiguration] INTEGER);
CREATE TABLE [Definition type] ([RefDefType] INTEGER, [Name] VARCHAR(128), [RefDataType] INTEGER, [RefDefType1] INTEGER, [SingleTextLine] VARCHAR(255), [StringSize] INTEGER, [Order] INTEGER, [RefTypeAccess] INTEGER, [CRC] INTEGER, [RefLibrary] INTEGER, [StrCRC] VARCHAR(64), [zOrderOfFieldToDisplay] INTEGER, [Editable] YESNO);
CREATE TABLE [Direction] ([SingleTextLine] VARCHAR(255), [Name] VARCHAR(64), [RefDirection] INTEGER);
CREATE TABLE [Libraries] ([RefLibrary] INTEGER, [FullPath] VARCHAR(255), [Name] VARCHAR(255));
CREATE TABLE [Reserved Words] ([Name] VARCHAR(64));
CREATE TABLE [Scopes] ([Name] VARCHAR(64), [RefScope] INTEGER);
CREATE TABLE [Attributes] ([SingleTextLine] VARCHAR(255), [Name] VARCHAR(64), [RefAttribute] INTEGER);
-- One project, configuration, connection and resource: the data set takes the first row of each
-- as its own. The program accepts only resource number 2 (or 0, no data set) on load.
INSERT INTO [Project] ([RefProject], [DBVersion]) VALUES (1, '5.2');
INSERT INTO [Configurations] ([RefConfiguration], [RefProject]) VALUES (1, 1);
INSERT INTO [Connections] ([RefConnection], [RefConfiguration]) VALUES (1, 1);
INSERT INTO [Instance of ConnectPara] ([RefConnection], [RefConnectPara], [Value]) VALUES (1, 1, '');
INSERT INTO [Resources] ([RefResource], [RefConfiguration], [ResourceNb]) VALUES (1, 1, 2);
-- General and IEC_Variables first (the program keeps every group numbered up to General from
-- deletion), then the groups the RTUs' I/O symbols go in.
INSERT INTO [Group] ([RefResource], [Name], [SingleTextLine]) VALUES (1, 'General', 'General');
INSERT INTO [Group] ([RefResource], [Name], [SingleTextLine]) VALUES (1, 'IEC_Variables', 'IEC Variables');
INSERT INTO [Group] ([RefResource], [Name], [SingleTextLine]) VALUES (1, 'Analog_Inputs', 'Analog Inputs');
INSERT INTO [Group] ([RefResource], [Name], [SingleTextLine]) VALUES (1, 'Analog_Outputs', 'Analog Outputs');
INSERT INTO [Group] ([RefResource], [Name], [SingleTextLine]) VALUES (1, 'Digital_Inputs', 'Digital Inputs');
INSERT INTO [Group] ([RefResource], [Name], [SingleTextLine]) VALUES (1, 'Digital_Outputs', 'Digital Outputs');
INSERT INTO [Group] ([RefResource], [Name], [SingleTextLine]) VALUES (1, 'DNP_Variables', 'DNP Variables');
INSERT INTO [Group] ([RefResource], [Name], [SingleTextLine]) VALUES (1, 'Kingfisher_Registers', 'Kingfisher Registers');
INSERT INTO [Group] ([RefResource], [Name], [SingleTextLine]) VALUES (1, 'Modbus_Variables', 'Modbus Variables');
-- The types a variable may take ([Editable]), numbered as the dictionary's DataType. The new-variable
-- range picks them by position in this order: BOOL 0, DINT 2, REAL 3, and the I/O point types that
-- the DNP3 and IEC 60870 points take at 18, 19 and 20 (the I/O point types the program also looks
-- up by name; the DNP3 analog points' type is one of the two (56, 57) that protocols.txt counts).
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (1, 'BOOL', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (2, 'SINT', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (3, 'DINT', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (4, 'REAL', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (5, 'TIME', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (6, 'STRING', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (42, 'LREAL', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (43, 'INT', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (44, 'LINT', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (45, 'USINT', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (46, 'UINT', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (47, 'UDINT', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (48, 'ULINT', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (49, 'DATE', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (50, 'BYTE', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (51, 'WORD', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (52, 'DWORD', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (53, 'LWORD', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (55, 'IOPOINT_B', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (56, 'IOPOINT_D', 1);
INSERT INTO [Definition type] ([RefDefType], [Name], [Editable]) VALUES (57, 'IOPOINT_R', 1);
INSERT INTO [I/O device] ([Name]) VALUES ('rtunetAnalogIn');
INSERT INTO [I/O device] ([Name]) VALUES ('rtunetAnalogOut');
INSERT INTO [I/O device] ([Name]) VALUES ('rtunetDigitalIn');
INSERT INTO [I/O device] ([Name]) VALUES ('rtunetDigitalOut');
INSERT INTO [I/O device] ([Name]) VALUES ('IoAI');
INSERT INTO [I/O device] ([Name]) VALUES ('IoAO');
INSERT INTO [I/O device] ([Name]) VALUES ('IoDI');
INSERT INTO [I/O device] ([Name]) VALUES ('IoDO');
INSERT INTO [I/O device] ([Name]) VALUES ('IoCI');
INSERT INTO [I/O device] ([Name]) VALUES ('IoFI');
INSERT INTO [I/O device] ([Name]) VALUES ('IoQC');
INSERT INTO [I/O device] ([Name]) VALUES ('IoFO');
INSERT INTO [I/O device] ([Name]) VALUES ('IoPO');

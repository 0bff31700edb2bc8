/*
 * Builds one OleDbDataAdapter per table of the project database, all sharing the connection passed
 * to the constructor. Every adapter gets a SELECT command, and seven also get a parameterised
 * DELETE whose parameters are bound to key columns of the rows being deleted. AddHandlers hooks
 * the RowUpdated events of six adapters to an ISaGRAFDataUpdateHandler, which rewrites keys after
 * inserts. Dispose releases the commands and adapters but leaves the connection to its owner.
 */
using System;
using System.Data.OleDb;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.IsaGrafCs
{
  public class ISaGRAFAdapters : IDisposable
  {
    private readonly ILogger _logger;

    /// <summary>
    /// Each adapter is created once in the constructor. The fields are readonly, but callers can
    /// still change the adapter objects and their commands.
    /// </summary>
    public readonly OleDbDataAdapter CodeForResource;
    public readonly OleDbDataAdapter Configurations;
    public readonly OleDbDataAdapter Dimension;
    public readonly OleDbDataAdapter FunctionBlocks;
    public readonly OleDbDataAdapter Functions;
    public readonly OleDbDataAdapter FunctionsAndFbParams;
    public readonly OleDbDataAdapter Group;
    public readonly OleDbDataAdapter IOSymbols;
    public readonly OleDbDataAdapter InstOfConnectPara;
    public readonly OleDbDataAdapter InstOfDevice;
    public readonly OleDbDataAdapter InstOfOemParams;
    public readonly OleDbDataAdapter InstOfResNetPara;
    public readonly OleDbDataAdapter InstOfResPara;
    public readonly OleDbDataAdapter IoDevice;
    public readonly OleDbDataAdapter Param;
    public readonly OleDbDataAdapter PoUs;
    public readonly OleDbDataAdapter Programs;
    public readonly OleDbDataAdapter Project;
    public readonly OleDbDataAdapter ProjectHistory;
    public readonly OleDbDataAdapter ResourceLinks;
    public readonly OleDbDataAdapter ResourceProperties;
    public readonly OleDbDataAdapter Resources;
    public readonly OleDbDataAdapter Symbols;

    /// <summary>
    /// These DELETE statements use positional ? placeholders, which OleDb fills in the order the
    /// parameters were added to the command, not by parameter name.
    /// </summary>
    private static string DELETEFUNCTIONBLOCKS = "DELETE FROM [Function blocks] WHERE [RefPOUs]=?";
    private static string DELETEFUNCTIONS = "DELETE FROM [Functions] WHERE [RefPOUs]=?";
    private static string DELETEFUNCTIONSANDFBPARAMS = "DELETE FROM [Functions and FB Parameters] WHERE [RefParameter]=?";
    private static string DELETEINSTANCEOFDEVICE = "DELETE FROM [Instance of device] WHERE [RefInstance]=?";
    private static string DELETEINSTANCEOFOEMPARAMETERS = "DELETE FROM [Instance of Oem parameters] WHERE [RefInstance]=? AND [RefOemParameter]=?";
    private static string DELETEPOUS = "DELETE FROM [POUs] WHERE [RefPOUs]=?";
    private static string DELETEPROGRAMS = "DELETE FROM [Programs] WHERE [RefPOUs]=?";

    public static string SELECTATTRIBUTES = "SELECT SingleTextLine, [Name], RefAttribute FROM Attributes";

    /// <summary>
    /// Square brackets quote names that contain spaces or a slash, and SQL words such as Name,
    /// Order and Group, which would not parse unquoted.
    /// </summary>
    private static string SELECTCODEFORRESOURCE = "SELECT RefResource, RefTypeCode FROM [Code for resource]";
    private static string SELECTCONFIGURATIONS = "SELECT [RefConfiguration], [RefProject], [Name], [SingleTextLine], [Comment], " +
                                                 "[RefTarget], [Password], [VSCStatus], [UseBitmap], [IsEnhanced] FROM [Configurations]";
    private static string SELECTDIMENSION = "SELECT [RefSymbols], [s_GUID], [Start], [End], [Order] FROM Dimension";
    private static string SELECTFUNCTIONBLOCKS = "SELECT [RefPOUs], [IdentifierNb], [Help], [Keyword], [InitInstance], [CRC], [StrCRC], [Order], [RefFather], [SFCFactor], [SymbMonExtraBytes] FROM [Function blocks]";
    private static string SELECTFUNCTIONS = "SELECT [RefPOUs], [RefDefType], [IdentifierNb], [Help], [Keyword], [ConvDirection] FROM [Functions]";
    private static string SELECTFUNCTIONSANDFBPARAMS = "SELECT [RefParameter], [RefPOUs], [Name], [Order], [RefDefType], [RefParDirection], [ShortName], [Extend], [NbMaxExtend], [SingleTextLine], [StringSize], [RefParamInstance], [InitValue], [RefLibrary] FROM [Functions and FB Parameters]";
    private static string SELECTGROUP = "SELECT RefGroup, RefResource, [Name], SingleTextLine FROM [Group]";
    private static string SELECTINSTANCEOFCONNECTPARA = "SELECT [RefConnection], [RefConnectPara], [Value] FROM [Instance of ConnectPara]";
    private static string SELECTINSTANCEOFDEVICE = "SELECT [RefInstance],[RefDevice],[RefResource],[Index],[NbOfChannels],[Virtual],[Order] FROM [Instance of device]";
    private static string SELECTINSTANCEOFOEMPARAMETERS = "SELECT [RefInstance], [RefOemParameter], [Value] FROM [Instance of Oem parameters]";
    private static string SELECTINSTANCEOFRESNETPARA = "SELECT RefResource, RefResNetPara, Value FROM [Instance of ResNetPara]";
    private static string SELECTINSTANCEOFRESPARA = "SELECT RefPara, RefResource, Value FROM [Instance of ResPara]";
    private static string SELECTIODEVICE = "SELECT [RefDevice], [Name], [RefDefType], [RefDirection], [NbMinChannel], " +
                                           "[NbMaxChannel], [IsSimple], [SingleTextLine], [Comment], [RefTarget], [DriverName], " +
                                           "[PackageName], [Help] FROM [I/O device]";
    /// <summary>
    /// The ORDER BY makes Fill load I/O symbol rows sorted by their Order column.
    /// </summary>
    private static string SELECTIOSYMBOLS = "SELECT [RefSymbols], [Gaina], [Gainb], [Offset], [RefConvFunction], " +
                                            "[RefInstance], [Order], [RefDevice], [Gainaf], [Gainbf], [Offsetf], [PhysicalOrder] " +
                                            "FROM [I/O Symbols] ORDER BY [ORDER]";
    private static string SELECTPARAM = "SELECT [Num], [Val] FROM [Param]";
    private static string SELECTPOUS = "SELECT [RefPOUs], [Name], [RefResource], [RefPOUType], [SingleTextLine], " +
                                       "[Comment], [RefLanguage], [RefLocalization], [Order], [Encrypted], " +
                                       "[GenerateDebugInfo], [GenerateSymbMon], [Is1499], [Password], [UseResPassword], " +
                                       "[VSCStatus], [GroupName] FROM [POUs]";
    private static string SELECTPROGRAMS = "SELECT [RefPOUs], [Order], [RefFather] FROM [Programs]";
    private static string SELECTPROJECT = "SELECT [RefProject], [Name], [SingleTextLine], [Comment], [VersionNb], " +
                                          "[AEServerName], [GUID], [IsBuildDone], [DBVersion], [Status], [SystemEventsZone], " +
                                          "[AEServerNameSecondary], [SecondaryIsEnable], [SecondaryMode], [LegacyBindings], " +
                                          "[Password], [ReadOnly], [VSCStatus], [ThirdPartyKey] FROM Project";
    private static string SELECTRESOURCELINKS = "SELECT RefResourceLink, RefStartResource, RefDesResource, " +
                                                "RefNet, FirstConfig FROM [Resource Links]";
    private static string SELECTRESOURCEPROPERTIES = "SELECT [RefResource],[Test],[TrigCycles],[CyTiming],[DeErrors],[NbStErrors]," +
                                                     "[ExecMode],[EmbedTable],[TypeEmbedTable],[EmbedSource],[SimulationCode],[SFCGain]," +
                                                     "[SFCOffset],[EmbeddedSFC],[ReadableImage],[RealImage],[LocExp],[Unlab],[AriOpe]," +
                                                     "[BooOpe],[BooExp],[GloExp],[VarCpy],[UnCod],[MapFile],[DumpPOU],[DumpConfiguration]," +
                                                     "[DumpNetwork],[CompileIncrementally],[LinkIncrementally],[RefDefaultNetwork]," +
                                                     "[CheckArray],[ArrStr],[OnLineMemory],[OnlineMemoryVariable],[MemRetain],[TypeEmbedSource] " +
                                                     "FROM [Resource properties]";
    private static string SELECTRESOURCES = "SELECT [RefResource], [RefConfiguration], [Name], [Address], [ResourceNb]," +
                                            "[SingleTextLine], [Comment], [LastModifDate], [GenerateDebugInfo], [NumVersionCompil]," +
                                            "[Password], [ReadOnly], [UseProjectPassword], [UserName], [VSCStatus] FROM Resources";
    private static string SELECTSYMBOLS = "SELECT RefSymbols, [Name], RefVarInstance, RefResourcePOU, " +
                                          "RefScope, SingleTextLine, [Alias], RefDefType, StringSize, RefAttribute," +
                                          "RefDirection, RefGroup, UserAddress, Wiring, IsRetain, [Order], " +
                                          "HasDimension, CRCInitValueDim, CRCInitValueType, [Hook]," +
                                          "RefLibrary, [InitialValue] FROM [Symbols]";

    private const string SELECTPROJECTHISTORY = "SELECT [UtcDateTime], [Description], [UserName], [UserDomainName], [MachineName] FROM ProjectHistory";

    /// <summary>
    /// Creates the commands but does not open conn. Fill and Update open and close a closed
    /// connection themselves, and this class never closes or disposes conn.
    /// </summary>
    public ISaGRAFAdapters(OleDbConnection conn, ILogger logger)
    {
      _logger = logger;

      Symbols = NewAdapter(SELECTSYMBOLS, conn);
      Dimension = NewAdapter(SELECTDIMENSION, conn);
      IOSymbols = NewAdapter(SELECTIOSYMBOLS, conn);
      Project = NewAdapter(SELECTPROJECT, conn);
      ProjectHistory = NewAdapter(SELECTPROJECTHISTORY, conn);
      Resources = NewAdapter(SELECTRESOURCES, conn);
      CodeForResource = NewAdapter(SELECTCODEFORRESOURCE, conn);
      ResourceLinks = NewAdapter(SELECTRESOURCELINKS, conn);
      InstOfResPara = NewAdapter(SELECTINSTANCEOFRESPARA, conn);
      InstOfResNetPara = NewAdapter(SELECTINSTANCEOFRESNETPARA, conn);
      ResourceProperties = NewAdapter(SELECTRESOURCEPROPERTIES, conn);
      Param = NewAdapter(SELECTPARAM, conn);
      Configurations = NewAdapter(SELECTCONFIGURATIONS, conn);
      Group = NewAdapter(SELECTGROUP, conn);
      IoDevice = NewAdapter(SELECTIODEVICE, conn);
      // For the keyed adapters the parameter takes the name of the filtered column, so a deleted
      // Instance of device row supplies its own RefInstance value to the WHERE clause.
      InstOfDevice = NewAdapter(SELECTINSTANCEOFDEVICE, DELETEINSTANCEOFDEVICE, "RefInstance", OleDbType.Integer, conn);
      InstOfOemParams = NewAdapter(SELECTINSTANCEOFOEMPARAMETERS, DELETEINSTANCEOFOEMPARAMETERS, "RefInstance", OleDbType.Integer, conn);
      // POUs, Programs, Function blocks and Functions all delete by RefPOUs, so each DELETE
      // removes every row in its table that has the deleted row's key, not just one row.
      PoUs = NewAdapter(SELECTPOUS, DELETEPOUS, "RefPOUs", OleDbType.Integer, conn);
      Programs = NewAdapter(SELECTPROGRAMS, DELETEPROGRAMS, "RefPOUs", OleDbType.Integer, conn);
      FunctionBlocks = NewAdapter(SELECTFUNCTIONBLOCKS, DELETEFUNCTIONBLOCKS, "RefPOUs", OleDbType.Integer, conn);
      Functions = NewAdapter(SELECTFUNCTIONS, DELETEFUNCTIONS, "RefPOUs", OleDbType.Integer, conn);
      // The parameter is bound to source column RefParameter, which the statement filters on,
      // so the value sent comes from the row's RefParameter column.
      FunctionsAndFbParams = NewAdapter(SELECTFUNCTIONSANDFBPARAMS, DELETEFUNCTIONSANDFBPARAMS, "RefParameter", OleDbType.Integer, conn);
      // This is added after the RefInstance parameter that NewAdapter created, matching the order
      // of the two ? placeholders in the DELETE. Reversing the two additions would bind each value
      // to the other column.
      InstOfOemParams.DeleteCommand.Parameters.Add(new OleDbParameter("@RefOemParameter", OleDbType.Integer, 0, "RefOemParameter"));
      InstOfConnectPara = NewAdapter(SELECTINSTANCEOFCONNECTPARA, conn);
    }

    /// <summary>
    /// Releases the commands and the adapter object for all twenty-three adapters. The shared
    /// connection is not touched.
    /// </summary>
    public void Dispose()
    {
      Dispose(CodeForResource);
      Dispose(Configurations);
      Dispose(Dimension);
      Dispose(FunctionBlocks);
      Dispose(Functions);
      Dispose(FunctionsAndFbParams);
      Dispose(Group);
      Dispose(IOSymbols);
      Dispose(InstOfConnectPara);
      Dispose(InstOfDevice);
      Dispose(InstOfOemParams);
      Dispose(InstOfResNetPara);
      Dispose(InstOfResPara);
      Dispose(IoDevice);
      Dispose(PoUs);
      Dispose(Param);
      Dispose(Programs);
      Dispose(Project);
      Dispose(ProjectHistory);
      Dispose(ResourceLinks);
      Dispose(ResourceProperties);
      Dispose(Resources);
      Dispose(Symbols);
    }

    /// <summary>
    /// Disposes each non-null command the adapter holds, then the adapter itself. The null checks
    /// are needed because adapters from the first NewAdapter overload have no DeleteCommand, and
    /// the constructor gives none of them an UpdateCommand.
    /// </summary>
    private void Dispose(OleDbDataAdapter adapter)
    {
      if (adapter.SelectCommand != null)
        adapter.SelectCommand.Dispose();
      if (adapter.UpdateCommand != null)
        adapter.UpdateCommand.Dispose();
      if (adapter.DeleteCommand != null)
        adapter.DeleteCommand.Dispose();
      adapter.Dispose();
    }

    /// <summary>
    /// Read-only adapter: it has only a select command, so as built here it can Fill a table but
    /// has no command for writing changed rows back.
    /// </summary>
    private OleDbDataAdapter NewAdapter(string selectSql, OleDbConnection conn)
    {
      return new OleDbDataAdapter
      {
        SelectCommand = new OleDbCommand(selectSql, conn),
      };
    }

    private OleDbDataAdapter NewAdapter(string selectSql, string deleteSql, string param, OleDbType paramType, OleDbConnection conn)
    {
      var result = new OleDbDataAdapter
      {
        SelectCommand = new OleDbCommand(selectSql, conn),
        DeleteCommand = new OleDbCommand(deleteSql, conn)
      };
      result.DeleteCommand.Parameters.Add(new OleDbParameter("@" + param, paramType, 0, param));
      return result;
    }

    /// <summary>
    /// Each subscription runs the handler right after that adapter executes the command for a row
    /// during Update, while the connection is still open; the handlers need that open connection to
    /// query the new keys. Calling this twice subscribes twice, so every handler would run twice
    /// per row.
    /// </summary>
    public void AddHandlers(ISaGRAFDataUpdateHandler updateHandler)
    {
      Symbols.RowUpdated += updateHandler.SymbolsDataAdapter_OnRowUpdate;
      Resources.RowUpdated += updateHandler.ResourcesDataAdapter_OnRowUpdate;
      InstOfDevice.RowUpdated += updateHandler.InstOfDeviceDataAdapter_OnRowUpdate;
      PoUs.RowUpdated += updateHandler.POUsAdapter_OnRowUpdate;
      Group.RowUpdated += updateHandler.GroupDataAdapter_OnRowUpdate;
      IoDevice.RowUpdated += updateHandler.IoDeviceDataAdapter_OnRowUpdate;
    }
  }
}

/*
 * Counts and finds the IsaGraf variables that belong to the DNP3 slave protocol on one RTU
 * processor, and writes those counts into that protocol's configuration. The static constructor
 * caches the DNP variable type table once for all instances. Each instance calls Init to resolve
 * the project, data set, symbol table and DNP slave protocol id for its RTU and processor before
 * any lookup or count. FindDnpSymbols gathers the matching symbol rows for each type.
 * UpdateVariableCount recounts each type and stores the result in the config slot with the same
 * index.
 */
namespace RtuAdmin.App.Protocols
{
   #region Namespaces

   using System;
   using System.Collections.Generic;
   using System.Data;
   using Framework;
   using Framework.ModelLayer;
   using RtuAdmin.Framework.Protocols;
   using IsaGrafCs;
   using Isagraf;
   using global::Zalnemex.Utilities.Logging;

   #endregion

   public class DnpVariables
   {
      #region Private Fields

      private static readonly DNPVariableInfo _dnpInfo;
      private static readonly int _numVarTypes;
      /// <summary>
      /// The order of this array fixes the index of each type in NumVars and in the array that
      /// GetNumVars returns.
      /// </summary>
      private static readonly ProtocolTypeVarInfo[] _varTypes;
      private readonly DnpSlaveProtocolConfig _config;
      private readonly ILogger _logger;
      private IIsaGrafDataSet _isaDataSet;
      private int _processorId;
      private ToolboxProject _project;
      private int _protocolId;
      private Rtu _rtu;
      private SymbolTable _symbols;

      #endregion

      #region Private Constructors

      static DnpVariables()
      {
         _dnpInfo = ProtocolVarInfos.DnpInfo;
         _varTypes = _dnpInfo.Types;
         _numVarTypes = _varTypes.Length;
      }

      #endregion

      #region Constructors and Destructors

      /// <summary>
      /// The config is loaded only when a DNP slave protocol exists for this processor. When
      /// _protocolId is 0, _config stays null and the parameterless UpdateVariableCount does
      /// nothing.
      /// </summary>
      public DnpVariables(Rtu rtu, int processorId, ILogger logger)
      {
         _logger = logger;
         Init(rtu, processorId);
         if (_protocolId != 0)
         {
            _config =
               (DnpSlaveProtocolConfig)
               _project.Protocols.GetProtocolConfig(_protocolId, RtuProtocolType.DNP_SLAVE, rtu);
         }
      }

      /// <summary>
      /// Init does not read _logger, so setting the logger after it is harmless.
      /// </summary>
      public DnpVariables(Rtu rtu, int processorId, DnpSlaveProtocolConfig config, ILogger logger)
      {
         Init(rtu, processorId);
         _config = config;
         _logger = logger;
      }
      #endregion

      #region Public Methods and Operators

      #region DNP Import related

      /// <summary>
      /// Symbols come out grouped by variable type, in table order, then in row order. If nothing
      /// matches, the list is empty.
      /// </summary>
      public LinkedList<ToolboxSymbol> FindDnpSymbols()
      {
         LinkedList<ToolboxSymbol> symbols = new LinkedList<ToolboxSymbol>();

         DNPVariableInfo dnpInfo = ProtocolVarInfos.DnpInfo;
         ProtocolTypeVarInfo[] varInfos = ProtocolVarInfos.DnpTypes;

         foreach (ProtocolTypeVarInfo varInfo in varInfos)
         {
            LinkedList<DataRow> syms = _rtu.IsaGraf.MultiSym.Find(dnpInfo.Prefix, _rtu.Number.Value, varInfo,
                                                                  dnpInfo.GetRefDefTypes(varInfo, _isaDataSet),
                                                                  _processorId);
            foreach (DataRow row in syms)
            {
               var symbol = new ToolboxSymbol(_rtu, _isaDataSet, row, _logger);

               symbols.AddLast(symbol);
            }
         }
         return symbols;
      }

      #endregion

      /// <summary>
      /// Entry i holds the count for _varTypes[i]. For example, a table of three types yields three
      /// counts in that order.
      /// </summary>
      public static int[] GetNumVars(Rtu rtu, int processorId)
      {
         var numVars = new int[_numVarTypes];
         for (int index = 0; index < _numVarTypes; index++)
         {
            numVars[index] = _dnpInfo.CountVariables(_varTypes[index], rtu, processorId);
         }
         return numVars;
      }

      /// <summary>
      /// Type names are the keys, so Add throws if two types share a name.
      /// </summary>
      public static Dictionary<string, int> GetNumVarsDictionary(Rtu rtu, int processorId)
      {
         var numVars = new Dictionary<string, int>();
         for (int index = 0; index < _numVarTypes; index++)
         {
            int count = _dnpInfo.CountVariables(_varTypes[index], rtu, processorId);
            numVars.Add(_varTypes[index].Name, count);
         }
         return numVars;
      }

      /// <summary>
      /// The index must be the type's position in _varTypes so the count lands in the matching
      /// NumVars slot. Any exception here is logged and not rethrown.
      /// </summary>
      public void UpdateVariableCount(ProtocolTypeVarInfo varInfo, int index)
      {
         _logger.Trace("Updating DNP3 variable counts.");
         try
         {
            // This counts on the processor id passed to the constructor.
            int numVars = _dnpInfo.CountVariables(varInfo, _rtu, _processorId);
            _config.NumVars[index] = numVars;
            Protocol protocol = _project.Protocols.GetProtocol(_protocolId);
            // The config is stored after every single count, so the loop overload stores once per
            // type.
            _config.Store(protocol);
         }
         catch (Exception e)
         {
            _logger.ErrorException("Exception while updating variable count.", e);
         }
      }

      public void UpdateVariableCount()
      {
         if (_config != null)
         {
            for (int varTypeIndex = 0; varTypeIndex < _varTypes.Length; varTypeIndex++)
            {
               UpdateVariableCount(_varTypes[varTypeIndex], varTypeIndex);
            }
         }
      }

      #endregion

      #region Methods

      private void Init(Rtu rtu, int processorId)
      {
         _rtu = rtu;
         _project = (ToolboxProject)_rtu.Project;
         _processorId = processorId;
         _isaDataSet = _rtu.IsaGraf.FindIsaDataSet(processorId);
         _symbols = _isaDataSet.Symbols;
         // This lookup depends on _project and _processorId, which are set above.
         _protocolId = _project.Protocols.GetProtocolId(_rtu.Id, RtuProtocolType.DNP_SLAVE, _processorId);
      }
      #endregion
   }
}

/*
 * Builds and maintains IO symbol rows for Toolbox IO modules inside an IsaGraf data set. Each IO
 * point gets a symbol row in the symbols table plus a linked row in the IO symbols table that
 * holds its offset and device. Create drives CreateOne per channel, then renumbers physical
 * channels and device rows. The static finders select IO rows with DataTable filters, wrap them as
 * ToolboxIoSymbol objects and, where asked, resolve each one's module. Slot changes rename the
 * "SLnn" name header and move DNP slot references, and MakeConfigText writes wiring lines from the
 * sorted symbols.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Zalnemex.Utilities.Logging;
using RtuAdmin.App.Framework;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Protocols;
using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.Isagraf
{
    public class ToolboxIoSymbols : IsaGrafIoSymbols
    {
        /// <summary>
        /// Shared logger handed to every ToolboxIoSymbol that the static lookup methods build,
        /// since those methods have no instance logger.
        /// </summary>
        private static readonly ILogger _staticLogger;
        /// <summary>
        /// Per-instance logger, passed to the symbol rows that CreateOne adds.
        /// </summary>
        private readonly ILogger _logger;

        static ToolboxIoSymbols()
        {
            _staticLogger = CseLogger.GetRootLogger("Static.IOSymbols");
        }

        public ToolboxIoSymbols(IIsaGrafDataSet isaData,  int refInstance, ILogger logger)
            : base(refInstance, isaData)
        {
            _logger = logger;
        }

        /// <summary>
        /// Moves every IO symbol found for oldSlot to newSlot. Names starting with the old header
        /// get the new header, so oldSlot 0 and newSlot 2 turn "SL01DI4" into "SL03DI4"; names
        /// without the header keep their name but still get the new slot. In the linked DNP
        /// parameters, Slot, SlotTrip and SlotClose are each moved only where they equal oldSlot,
        /// and the parameters are saved only if at least one of them changed.
        /// </summary>
        public static void ChangeIoSymbolSlot(int oldSlot, int newSlot, Rtu rtu, IIsaGrafDataSet isaDataSet)
        {
            if (oldSlot == newSlot)
            {
                return;
            }

            // Slots are 0-based but the name headers are 1-based, so slot 0 prints as "SL01".
            string oldNameHeader = string.Format("SL{0:00}", oldSlot + 1);
            string newNameHeader = string.Format("SL{0:00}", newSlot + 1);
            LinkedList<ToolboxIoSymbol> toolIoSyms = FindToolboxIoSymbols(rtu, isaDataSet, oldSlot);
            foreach (ToolboxIoSymbol toolIoSym in toolIoSyms)
            {
                string name = toolIoSym.Name;
                if (name.StartsWith(oldNameHeader))
                {
                    string ending = "";

                    // A name equal to the header alone leaves an empty ending, so the new name is
                    // just the new header.
                    if (oldNameHeader.Length < name.Length)
                    {
                        ending = name.Substring(oldNameHeader.Length);
                    }

                    string newName = newNameHeader + ending;
                    toolIoSym.Name = newName;
                }

                toolIoSym.Slot = newSlot;
                if (toolIoSym.ToolSym != null)
                {
                    DnpSymbolParams dnpParams = toolIoSym.ToolSym.DnpParams;
                    if (dnpParams != null)
                    {
                        bool changed = false;
                        if (dnpParams.Slot == oldSlot)
                        {
                            dnpParams.Slot = newSlot;
                            changed = true;
                        }
                        if (dnpParams.SlotTrip == oldSlot)
                        {
                            dnpParams.SlotTrip = newSlot;
                            changed = true;
                        }
                        if (dnpParams.SlotClose == oldSlot)
                        {
                            dnpParams.SlotClose = newSlot;
                            changed = true;
                        }

                        if (changed)
                        {
                            dnpParams.Save();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the IO symbols for one device. Base Delete runs for device number baseOffset /
        /// 64 (128 gives device 2) even when indexes is empty. One symbol is then made per entry,
        /// with channel numbers counting from 1, so indexes[0] becomes channel 1. Physical channel
        /// numbering and device row ordering run only when at least one index was given.
        /// </summary>
        public void Create(int baseOffset, int slot, int[] indexes, IsaGrafDevice isaDevice, ModulePoints modPointType)
        {
            int count = indexes.Length;

            // Offset Delete
            int refDevice = baseOffset / 64;
            Delete(refDevice);

            for (int index = 1; index <= count; index++)
            {
                CreateOne(baseOffset, slot, indexes[index - 1], index, isaDevice, modPointType);
            }

            if (count > 0)
            {
                UpdatePhysicalChannels();
                ReorderDeviceRows(isaDevice);
            }
        }

        /// <summary>
        /// Creates the symbol row and its IO row for a single point whose offset is baseOffset +
        /// index. If a symbol with the generated name already exists in scope 1 of the resource,
        /// nothing is created, so repeated calls for the same point add no duplicates. Direction,
        /// attribute, definition, group and device all come from isaDevice.
        /// </summary>
        public void CreateOne(int baseOffset, int slot, int index, int chanNum, IsaGrafDevice isaDevice, ModulePoints modPointType)
        {
            DataDirection direction = isaDevice.Direction;
            int attr = isaDevice.Attribute;
            int refDefNum = isaDevice.RefDefNum;
            int scope = 1;
            int group = isaDevice.Group;
            int refDevice = isaDevice.RefDevice;
            string symName = MakeSymbolName(modPointType, baseOffset + index, chanNum, slot);

            IsaGrafSymbol sym = IsaDataSet.Symbols.Get(symName, scope, IsaDataSet.RefResource);
            if (sym != null)
            {
                return;
            }
            // Wiring Name
            string wiring = MakeWiringName(isaDevice, chanNum);

            IsaGrafSymbol symRow = new IsaGrafSymbol(symName, IsaDataSet.RefResource, refDefNum, group, IsaDataSet, scope, attr, direction, false, "", _logger);
            // A null wiring name leaves the new symbol's wiring as the constructor set it.
            if (wiring != null)
            {
                symRow.Wiring = wiring;
            }
            IsaDataSet.Symbols.Add(symRow);

            // IO reference row
            new IsaGrafIoSymbol(symRow.RefSymbols, RefInstance, baseOffset, index, refDevice, IsaDataSet);
        }

        /// <summary>
        /// Returns the IO symbols picked by the base FindAllRows for the given direction and
        /// definition type, with modules resolved and sorted by ToolboxIoSymbolComparer.
        /// </summary>
        public static ToolboxIoSymbol[] FindAllToolboxIoSymbols(Rtu rtu, 
                                                                IIsaGrafDataSet isaDataSet, 
                                                                DataDirection refDirection, 
                                                                int refDefType)
        {
            DataRow[] rows = FindAllRows(isaDataSet, refDirection, refDefType);

            return GetToolboxIoSymbols(rtu, isaDataSet, rows, true, true);
        }

        /// <summary>
        /// Returns the first IO symbol whose offset equals offset and whose SlotCard equals
        /// slotCard, with its module resolved; only that match gets a module lookup. Returns null
        /// for a negative slotCard or when nothing matches.
        /// </summary>
        public static ToolboxIoSymbol FindToolboxIoSymbol(IRtu rtu, IIsaGrafDataSet isaDataSet, int slotCard, int offset)
        {
            if (slotCard < 0)
            {
                return null;
            }

            ToolboxIoSymbol matchingToolIoSym = null;
            string filter = "Offset=" + offset;

            DataRow[] rows = isaDataSet.TblIOSymbols.Select(filter);
            if ((rows != null) && (rows.Length > 0))
            {
                ToolboxIoSymbol[] toolIoSyms = GetToolboxIoSymbols(rtu, isaDataSet, rows, false, false);
                if (toolIoSyms != null)
                {
                    foreach (ToolboxIoSymbol toolIoSym in toolIoSyms)
                    {
                        if (toolIoSym.SlotCard == slotCard)
                        {
                            matchingToolIoSym = toolIoSym;
                            matchingToolIoSym.ToolboxModule = matchingToolIoSym.FindModule();
                            break;
                        }
                    }
                }
            }

            return matchingToolIoSym;
        }

        // Slot and comp as 0 based indexes.
        public static LinkedList<ToolboxIoSymbol> FindToolboxIoSymbols(Rtu rtu, IIsaGrafDataSet isaDataSet, int slot, int component)
        {
            LinkedList<ToolboxIoSymbol> matchingToolIoSyms = new LinkedList<ToolboxIoSymbol>();

            // Each component owns a window of 64 offsets, so component 2 covers 128 to 191.
            // Matches within the window are kept when their Slot equals slot, in row order. A
            // negative slot gives an empty list rather than null.
            if (slot >= 0)
            {
                // Get max min based on Comp
                int minOffset = component * 64;
                int maxOffset = minOffset + 64 - 1;

                string filter = "Offset>=" + minOffset + " AND Offset<=" + maxOffset;

                DataRow[] rows = isaDataSet.TblIOSymbols.Select(filter);
                if ((rows != null) && (rows.Length > 0))
                {
                    ToolboxIoSymbol[] toolIoSyms = GetToolboxIoSymbols(rtu, isaDataSet, rows, false, false);
                    if (toolIoSyms != null)
                    {
                        for (int index = 0; index < toolIoSyms.Length; index++)
                        {
                            ToolboxIoSymbol toolIoSym = toolIoSyms[index];
                            if (toolIoSym.Slot == slot)
                            {
                                toolIoSym.ToolboxModule = toolIoSym.FindModule();
                                matchingToolIoSyms.AddLast(toolIoSym);
                            }
                        }
                    }
                }
            }

            return matchingToolIoSyms;
        }

        /// <summary>
        /// Scans all current IO rows and keeps those whose SlotCard equals slotCard, resolving the
        /// module of each one kept. Returns null for a negative slotCard and an empty list when
        /// nothing matches.
        /// </summary>
        public static LinkedList<ToolboxIoSymbol> FindToolboxIoSymbols(Rtu rtu, IIsaGrafDataSet isaDataSet, int slotCard)
        {
            if (slotCard < 0)
            {
                return null;
            }

            LinkedList<ToolboxIoSymbol> matchingToolIoSyms = new LinkedList<ToolboxIoSymbol>();

            DataRow[] rows = isaDataSet.TblIOSymbols.Select("", "", DataViewRowState.CurrentRows);
            if ((rows != null) && (rows.Length > 0))
            {
                ToolboxIoSymbol[] toolIoSyms = GetToolboxIoSymbols(rtu, isaDataSet, rows, false, false);
                if (toolIoSyms != null)
                {
                    foreach (ToolboxIoSymbol toolIoSym in toolIoSyms)
                    {
                        if (toolIoSym.SlotCard == slotCard)
                        {
                            toolIoSym.ToolboxModule = toolIoSym.FindModule();
                            matchingToolIoSyms.AddLast(toolIoSym);
                        }
                    }
                }
            }

            return matchingToolIoSyms;
        }

        public static ToolboxIoSymbol[] GetToolboxIoSymbols(Rtu rtu, IIsaGrafDataSet isaDataSet)
        {
            // Rows are read in Order sequence, but the comparer sort in the overload decides the
            // final order.
            DataRow[] rows = isaDataSet.TblIOSymbols.Select("", "Order", DataViewRowState.CurrentRows);
            return GetToolboxIoSymbols(rtu, isaDataSet, rows, true, true);
        }

        /// <summary>
        /// Wraps each row as a ToolboxIoSymbol using the static logger. It never returns null and
        /// gives an empty array for null or empty rows. doFindModule resolves each symbol's module
        /// up front, and doSort sorts the result with ToolboxIoSymbolComparer.
        /// </summary>
        public static ToolboxIoSymbol[] GetToolboxIoSymbols(IRtu rtu, IIsaGrafDataSet isaDataSet, DataRow[] rows, bool doFindModule, bool doSort)
        {
            ToolboxIoSymbol[] toolIoSyms = null;
            if ((rows != null) && (rows.Length > 0))
            {
                toolIoSyms = new ToolboxIoSymbol[rows.Length];
                int count = 0;
                foreach (DataRow row in rows)
                {
                    var toolIoSym = new ToolboxIoSymbol(rtu, isaDataSet, row, _staticLogger);
                    if (doFindModule)
                    {
                        toolIoSym.ToolboxModule = toolIoSym.FindModule();
                    }

                    toolIoSyms[count] = toolIoSym;
                    count++;
                }
            }
            else
            {
                toolIoSyms = new ToolboxIoSymbol[0];
            }

            if (toolIoSyms != null)
            {
                if (doSort)
                {
                    var comp = new ToolboxIoSymbolComparer();
                    Array.Sort(toolIoSyms, comp);
                }
            }

            return toolIoSyms;
        }

        /// <summary>
        /// Produces IO wiring for IO symbols.
        /// </summary>
        public static string MakeConfigText(Rtu rtu, int processorId)
        {
            // The data set is looked up per processor, so each processor gets its own wiring text.
            IIsaGrafDataSet ds = rtu.IsaGraf.FindIsaDataSet(processorId);
            ToolboxIoSymbol[] toolIoSyms = GetToolboxIoSymbols(rtu, ds);

            var sb = new StringBuilder("# IO Wiring\n");

            string start = "wiring[";
            foreach (ToolboxIoSymbol toolIoSym in toolIoSyms)
            {
                // Each line is "wiring[name]=slot,offset" with a 1-based slot; Name "SL01DI1",
                // Slot 0 and Offset 3 give "wiring[SL01DI1]=1,3".
                string line = start + toolIoSym.Name + "]=" + (toolIoSym.Slot + 1) + "," + toolIoSym.Offset + "\n";
                sb.Append(line);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Names a point "SL", then the two-digit slot, the module type name, the IO name for
        /// offset and the channel number. The slot is printed as given, so slot 3 and channel 7
        /// give a name starting "SL03" and ending in "7".
        /// </summary>
        public static string MakeSymbolName(ModulePoints modPointType, int offset, int chanNum, int slot)
        {
            string ioName = modPointType.GetIoName(offset);
            string modType = modPointType.Name;
            object[] items = {slot, modType, ioName, chanNum};
            string symName = string.Format("SL{0:00}{1}{2}{3}", items);

            return symName;
        }

        /// <summary>
        /// Renumbers every IO row to Order 1..n, following the current Order sequence, by deleting
        /// each row and adding its values back; Orders 3, 8 and 9 become 1, 2 and 3. When the
        /// linked symbol is found, its row is re-added the same way and the new IO row points at
        /// the RefSymbols value of the re-added symbol row. Otherwise the old reference is kept.
        /// </summary>
        public static void ReorderAllRows(IIsaGrafDataSet isaDataSet)
        {
            DataRow[] rows = isaDataSet.TblIOSymbols.Select("", "Order", DataViewRowState.CurrentRows);
            for (int index = 0; index < rows.Length; index++)
            {
                // Save IO Row's (also its sym's)
                object[] itemArray = rows[index].ItemArray;

                // Get the sym too
                int symRefId = (int) rows[index]["RefSymbols"];
                IsaGrafSymbol sym = isaDataSet.Symbols.Get(symRefId);

                if (sym != null)
                {
                    DataRow symRow = sym.Row;
                    object[] symItemArray = symRow.ItemArray;
                    // The item arrays are copied before Delete, because a deleted row's current
                    // values can no longer be read.
                    symRow.Delete();

                    DataRow symNewRow = isaDataSet.TblSymbols.Rows.Add(symItemArray);
                    symRefId = (int) symNewRow["RefSymbols"];
                }

                // Remove this
                rows[index].Delete();

                // Add a new row
                DataRow ioRow = isaDataSet.TblIOSymbols.Rows.Add(itemArray);

                // Set the new order #
                ioRow["Order"] = index + 1;
                ioRow["RefSymbols"] = symRefId;
            }
        }

        /// <summary>
        /// Checks that the device's IO rows, taken in PhysicalOrder, have consecutive Order
        /// numbers. If they do not, the rows get new numbers after the table's current maximum, so
        /// Orders 4, 5 and 7 with a table maximum of 20 become 21, 22 and 23. Any exception thrown
        /// here is caught and ignored.
        /// </summary>
        public void ReorderDeviceRows(IsaGrafDevice isaDevice)
        {
            try
            {
                // Check if need
                string filter = "RefDevice = " + isaDevice.RefDevice;
                DataRow[] rows = IsaDataSet.TblIOSymbols.Select(filter, "PhysicalOrder", DataViewRowState.CurrentRows);
                if (rows.Length > 0)
                {
                    // inOrder ends false when a gap is found, so the reorder below runs only when
                    // !inOrder.
                    bool inOrder = true;
                    int pivotOrder = 0;
                    for (int index = 0; index < rows.Length; index++)
                    {
                        int nextOrder = (int) rows[index]["Order"];
                        // The first row only sets the starting value; each later row must be
                        // exactly one more than the row before it.
                        if ((index > 0) && (nextOrder != (pivotOrder + 1)))
                        {
                            inOrder = false;
                            break;
                        }
                        pivotOrder = nextOrder;
                    }

                    // Do reorder if need
                    if (!inOrder)
                    {
                        // Get next order number
                        int nextOrder = DbTable.MaxOrder(IsaDataSet.TblIOSymbols) + 1;

                        // Set each new row with an order number
                        for (int index = 0; index < rows.Length; index++)
                        {
                            rows[index]["Order"] = nextOrder;
                            nextOrder++;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

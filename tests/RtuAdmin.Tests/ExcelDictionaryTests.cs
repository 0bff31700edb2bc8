using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Moq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using RtuAdmin.App;
using RtuAdmin.App.Excel;
using RtuAdmin.App.Framework.Excel;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.Workflows;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using Xunit;
using Zalnemex.Utilities;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.Tests
{
    /// <summary>
    /// The dictionary of a new RTU (the ISaGRAF template with a BOOL variable and two DNP3 binary
    /// inputs, one local and one of remote device 3): the item form's types, the variables view's
    /// descriptions, and Export/Import through an .xls workbook.
    /// </summary>
    public class ExcelDictionaryTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "excel-" + Guid.NewGuid().ToString("N"));
        private readonly ILogger _logger = ZenmezoLogger.GetRootLogger("ExcelDictionaryTests");
        private readonly ToolboxProject _project;
        private readonly Rtu _rtu;

        public ExcelDictionaryTests()
        {
            _project = FeatureTests.OpenProject(FeatureTests.NewProjectFolder(_root), FeatureTests.NewCommandQueue(_logger), _logger);
            _rtu = _project.Rtus.AddImportedRTU(_project.DefaultGroupId, RtuTypes.Cp30, "Pump Station", 7, 174);
            _project.Modules.AddPreInstalledModules(RtuTypes.RTU, _rtu.Id);
            _rtu.IsaGraf.Setup(true);
            IsaGrafTests.MakeProjectDatabase(_rtu.IsaGraf.GetIsaSystem(_rtu.ProcessorId).DBConnectionPath,
                SymbolRow(7, "PUMP_RUN", 1, 1, "Pump running"), SymbolRow(8, "DNPBI0", 55, 7, ""), SymbolRow(9, "DNP3BI0", 55, 7, ""));
            IsaGrafTests.LoadOnCommandThread(_project, _rtu.CurrentIsaDataSet);
        }

        public void Dispose()
        {
            _project.Close();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// A global, free, internal variable as the item form saves one.
        /// </summary>
        private static string SymbolRow(int key, string name, int refDefType, int group, string comment)
        {
            return "INSERT INTO [Symbols] ([RefSymbols], [Name], [RefVarInstance], [RefResourcePOU], [RefScope], [RefDefType], [RefGroup], [Order], " +
                   "[SingleTextLine], [StringSize], [RefAttribute], [RefDirection], [Hook], [RefLibrary], [InitialValue], [Alias], [UserAddress], [Wiring], " +
                   $"[CRCInitValueDim], [CRCInitValueType]) VALUES ({key}, '{name}', 1, 1, 1, {refDefType}, {group}, {key}, '{comment}', 0, 3, 3, 0, 0, '', '', '', '', 0, 0)";
        }

        private IIsaGrafDataSet Isa => _rtu.CurrentIsaDataSet;

        private string Comment(string name) => (string) Isa.Symbols.Find("Name", name)["SingleTextLine"];

        /// <summary>
        /// Export ▸ To Excel: the template copied over the chosen file and filled on the export's
        /// own thread, which is done when the workbook's connection closes.
        /// </summary>
        private string Export()
        {
            string path = Path.Combine(_root, "Pump Station.xls");
            var closed = new ManualResetEventSlim();
            string error = null;
            var displayer = new Mock<IDisplayer>();
            displayer.Setup(x => x.ShowError(It.IsAny<string>())).Callback<string>(x =>
            {
                error = x;
                closed.Set();
            });
            var xls = new ToolboxExcelDatabase(path, _rtu, displayer.Object, null, null, _logger);
            xls.Connection.StateChange += (sender, e) =>
            {
                if (e.CurrentState == ConnectionState.Closed)
                {
                    closed.Set();
                }
            };
            xls.ExportToSpreadsheet();
            Assert.True(closed.Wait(TimeSpan.FromSeconds(30)));
            Assert.Null(error);
            return path;
        }

        private static void EditSheet(string path, Action<ISheet> edit)
        {
            IWorkbook workbook;
            using (var file = File.OpenRead(path))
            {
                workbook = new HSSFWorkbook(file);
            }
            edit(workbook.GetSheet("Dictionary"));
            using (var file = File.Create(path))
            {
                workbook.Write(file);
            }
        }

        private static IRow Row(ISheet sheet, string name)
        {
            return Enumerable.Range(1, sheet.LastRowNum).Select(sheet.GetRow).Single(x => x.GetCell(0).StringCellValue == name);
        }

        private bool Import(string path, ImportMode mode)
        {
            return new ToolboxExcelDatabase(path, _rtu, null, null, null, _logger).ImportFromSpreadsheet(mode);
        }

        /// <summary>
        /// Each row of the Dictionary sheet as "name slot:card:channel".
        /// </summary>
        private static string[] Channels(string path)
        {
            using (var file = File.OpenRead(path))
            {
                var sheet = new HSSFWorkbook(file).GetSheet("Dictionary");
                return Enumerable.Range(1, sheet.LastRowNum).Select(sheet.GetRow)
                    .Select(x => x.GetCell(0) + " " + x.GetCell(15) + ":" + x.GetCell(16) + ":" + x.GetCell(17)).OrderBy(x => x).ToArray();
            }
        }

        [Fact]
        public void NewVariableForms_OfferTheTemplatesEditableTypes()
        {
            var form = new DictionaryItemForm(Isa, Isa.Symbols.Find("Name", "PUMP_RUN"), _rtu, false, null, _logger);

            var single = new DataView(Isa.TblDefinitionType, form.TypeFilter(), "", DataViewRowState.CurrentRows);
            // The range of the Multiple tab takes its data types by position in this view.
            var range = new DataView(Isa.TblDefinitionType) {RowFilter = "Editable=true"};

            Assert.Equal(new[] {"BOOL", "SINT", "DINT", "REAL", "TIME", "STRING", "INT", "USINT", "UINT", "UDINT", "DATE", "IOPOINT_B", "IOPOINT_D", "IOPOINT_R"},
                single.Cast<DataRowView>().Select(x => (string) x["Name"]));
            Assert.Equal(new[] {"BOOL", "DINT", "REAL", "IOPOINT_B", "IOPOINT_D", "IOPOINT_R"}, new[] {0, 2, 3, 18, 19, 20}.Select(x => (string) range[x]["Name"]));
        }

        // Edit Variable on a DNP analog input: the Type list offers the integer and the real I/O point.
        [Fact]
        public void EditVariableOfADnpAnalogInput_OffersIoPointDAndIoPointR()
        {
            var symbol = new ToolboxSymbol(_rtu, "DNPAI0", Isa.IoPoint_D, Isa.RefResource, Isa.Groups.DnpGroup, Isa, _logger);
            Isa.Symbols.Add(symbol);
            var form = new DictionaryItemForm(Isa, symbol.Row, _rtu, false, null, _logger);

            Assert.Equal(new[] {"IOPOINT_D", "IOPOINT_R"},
                new DataView(Isa.TblDefinitionType, form.TypeFilter(), "", DataViewRowState.CurrentRows).Cast<DataRowView>().Select(x => (string) x["Name"]));
        }

        [Fact]
        public void DnpPointsWithoutAndWithADeviceAddress_AreDescribedAsLocalAndRemote()
        {
            var local = new ToolboxSymbol(_rtu, Isa, Isa.Symbols.Find("Name", "DNPBI0"), _logger);
            var remote = new ToolboxSymbol(_rtu, Isa, Isa.Symbols.Find("Name", "DNP3BI0"), _logger);

            Assert.True(local.IsLocal());
            Assert.Equal(_rtu.Number.Value, local.GetAddress("DNP"));
            Assert.DoesNotContain("Remote", local.Description);
            Assert.False(remote.IsLocal());
            Assert.StartsWith("Remote DNP3 device 3,", remote.Description);
        }

        [Fact]
        public void Export_FillsTheTemplatesDictionarySheetWithEverySymbol()
        {
            string path = Export();

            using (var file = File.OpenRead(path))
            {
                var sheet = new HSSFWorkbook(file).GetSheet("Dictionary");
                Assert.Equal(38, sheet.GetRow(0).LastCellNum);
                Assert.Equal(new[] {"DNP3BI0", "DNPBI0", "PUMP_RUN"}, Enumerable.Range(1, sheet.LastRowNum).Select(x => sheet.GetRow(x).GetCell(0).StringCellValue).OrderBy(x => x));
                Assert.Equal("BOOL", Row(sheet, "PUMP_RUN").GetCell(2).StringCellValue);
                Assert.Equal("Pump running", Row(sheet, "PUMP_RUN").GetCell(1).StringCellValue);
            }
        }

        [Fact]
        public void ReplaceImport_OfAnEditedExport_TakesTheChangedCommentAndKeepsTheDnpPoints()
        {
            string path = Export();
            EditSheet(path, sheet => Row(sheet, "PUMP_RUN").GetCell(1).SetCellValue("Pump 1 running"));

            Assert.True(Import(path, ImportMode.Replace));

            Assert.Equal("Pump 1 running", Comment("PUMP_RUN"));
            Assert.Equal(new[] {"DNP3BI0", "DNPBI0", "PUMP_RUN"}, Isa.Symbols.Table.Select("", "Name", DataViewRowState.CurrentRows).Select(x => (string) x["Name"]));
        }

        [Fact]
        public void AppendImport_AddsNewRowsAndRefusesNamesAlreadyThere()
        {
            string path = Export();

            Assert.False(Import(path, ImportMode.Append));
            Assert.Equal(3, Isa.Symbols.Table.Select("", "", DataViewRowState.CurrentRows).Length);

            EditSheet(path, sheet =>
            {
                Row(sheet, "PUMP_RUN").GetCell(0).SetCellValue("PUMP_STOP");
                Row(sheet, "DNPBI0").GetCell(0).SetCellValue("");
                Row(sheet, "DNP3BI0").GetCell(0).SetCellValue("");
            });
            Assert.True(Import(path, ImportMode.Append));
            Assert.Equal("Pump running", Comment("PUMP_STOP"));
            Assert.Equal("Pump running", Comment("PUMP_RUN"));
        }

        // With a DI-10 in the third slot: Import From Excel, Append of one new row, then Replace with the
        // whole export, File > Save and a reopen: each I/O point is on the channel it had.
        [Fact]
        public void AppendThenReplaceImport_SavedAndReopened_KeepsEachIoPointOnItsChannel()
        {
            _project.Modules.AddImportedModule(RTUModuleType.DI10, 0, 2, _rtu.Id).IsaGraf.Install();
            string path = Export();
            string[] channels = Channels(path);
            string append = Path.Combine(_root, "Append.xls");
            File.Copy(path, append);
            EditSheet(append, sheet =>
            {
                foreach (var row in Enumerable.Range(1, sheet.LastRowNum).Select(sheet.GetRow))
                {
                    row.GetCell(0).SetCellValue(row.GetCell(0).StringCellValue == "PUMP_RUN" ? "PUMP_STOP" : "");
                }
            });

            Assert.True(Import(append, ImportMode.Append));
            Assert.True(Import(path, ImportMode.Replace));
            Isa.Save();
            IsaGrafTests.LoadOnCommandThread(_project, Isa);

            Assert.Contains(channels, x => x.StartsWith("SL03DI10AI1 3:1:1"));
            Assert.Equal(channels, Channels(Export()));
        }

        // Import From Excel of a workbook whose Dictionary sheet is empty reports the damaged structure.
        [Fact]
        public void ImportOfAnEmptySheet_ReportsTheDamagedStructure()
        {
            string path = Path.Combine(_root, "Empty.xls");
            var workbook = new HSSFWorkbook();
            workbook.CreateSheet("Dictionary");
            using (var file = File.Create(path))
            {
                workbook.Write(file);
            }
            var xls = new ToolboxExcelDatabase(path, _rtu, null, null, null, _logger);
            xls.Connection.Open();

            var errors = new ExcelDictionary(xls, _logger).Read(ImportMode.Append);

            xls.Connection.Close();
            Assert.StartsWith("The structure of the spreadsheet is damaged.", errors.Single().Message);
        }
    }
}

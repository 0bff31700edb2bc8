using System;

using Zalnemex.Utilities.Logging;

using RtuAdmin.App.Utilities;

namespace RtuAdmin.App.IsaGrafCs
{
    /// <summary>
    /// Database access layer for the ISaGRAF db Param table.
    ///
    /// The Param table holds device parameters that are typed in
    /// at configuration time.
    /// </summary>
    public class IsaGrafParams : DbTable
    {
        /// <summary>
        /// Keyed by Num; entries are added, overwritten or deleted in the dataset, under a lock on
        /// the whole dataset.
        /// </summary>
        private readonly ILogger _logger;

        public static string CREATESTR = "CREATE TABLE [Param] ([Num] INTEGER PRIMARY KEY, [Val] VARCHAR(160))";

        /// <summary>
        /// The num of highest entry in table.
        /// </summary>
        private int _maximum;

        private static ILogger StaticLogger { get; set; }

        static IsaGrafParams()
        {
            StaticLogger = ZenmezoLogger.GetRootLogger("RtuAdmin.Static.ISaGRAFParams");
        }

        public IsaGrafParams(IsaGrafDataSet isaDataSet, ILogger logger) : base(isaDataSet, isaDataSet.TblParam, logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Creates the table if it doesn't exist.
        /// </summary>
        /// <param name="isaSys">The ISaGRAF server object.</param>
        public static void Create(IsaGrafSystem isaSys)
        {
            try
            {
                using (IDatabaseSession sqlcon = DbUtil.GetConnection(isaSys.DBConnectionPath))
                {
                    if (!sqlcon.TableExists("Param"))
                    {
                        sqlcon.DoCommand(CREATESTR);
                    }
                }
            }
            catch (Exception ex)
            {
                StaticLogger.ErrorException("Exception creating ISaGRAF params table.", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the specified number from the table.
        /// </summary>
        /// <param name="num">The number.</param>
        /// <returns>True if a deletion occurred.</returns>
        public bool Delete(int num)
        {
            bool result = false;
            // Number 0 is never deleted; SetNew returns 0 when it fails, so 0 does not identify a
            // real entry.
            if (num != 0)
            {
                lock (IsaDataSet)
                {
                    System.Data.DataRow lo = Find(num);
                    if (lo != null)
                    {
                        lo.Delete();
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the specified number in the table.
        /// </summary>
        /// <param name="num">The number.</param>
        /// <returns>The row found, if any.</returns>
        public System.Data.DataRow Find(int num)
        {
            // Relies on Num being the primary key of the in-memory table; rows already deleted are
            // not returned.
            return _table.Rows.Find(num);
        }

        /// <summary>
        /// Sets the specified number in the table to a new text value.
        /// If the number didn't exist in the table, it is created.
        /// If there is an error processing the table, no exception is returned.
        /// </summary>
        /// <param name="num">The number.</param>
        /// <param name="val">The new text value.</param>
        public void Set(int num, string val)
        {
            try
            {
                lock (IsaDataSet)
                {
                    // Updates in place when the number exists, so repeated calls with one number
                    // never add duplicate rows.
                    System.Data.DataRow newRow = Find(num);

                    if (newRow != null)
                    {
                        newRow["Val"] = val;
                    }
                    else
                    {
                        newRow = _table.NewRow();
                        newRow["Num"] = num;
                        newRow["Val"] = val;
                        _table.Rows.Add(newRow);
                        if (_maximum != 0 && num > _maximum)
                        {
                            _maximum = num;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Don't pass along exceptions.
            }
        }

        /// <summary>
        /// Assigns a new value to the table, with a new number.
        /// If there is an error processing the table, no exception is returned.
        /// </summary>
        /// <param name="val">The new text value.</param>
        /// <returns>The new number in the param table.</returns>
        public int SetNew(string val)
        {
            int num = 0;
            try
            {
                lock (IsaDataSet)
                {
                    // Taken inside the lock so two callers cannot get the same number.
                    num = this.NextNum();
                    System.Data.DataRow newRow = _table.NewRow();
                    newRow["Num"] = num;
                    newRow["Val"] = val;
                    _table.Rows.Add(newRow);
                }
            }
            catch (Exception)
            {
                // Don't pass along exceptions.
                num = 0;
            }

            return num;
        }

        /// <summary>
        /// Figures out what number to use for a new entry.
        /// </summary>
        /// <returns>The highest number in the table, plus one.</returns>
        private int NextNum()
        {
            // On first use scans the table: a highest Num of 7 gives 8. Afterwards only
            // increments, so numbers freed by Delete are not reused; rows added through Set
            // with a higher number raise the cached maximum.
            if (_maximum == 0)
            {
                _maximum = Math.Max(_maximum, this.Max("Num")) + 1;
            }
            else
            {
                _maximum++;
            }

            return _maximum;
        }
    }
}

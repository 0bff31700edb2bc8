/*
 * Placeholder IRtu built on NullDevice, so parameter access still throws. It has no number, never
 * reports itself dirty, keeps Description, IsMirrored, LoadState and RtuType as assigned, and
 * throws from GetDebugIpAddress, GetModuleDataTable and Build.
 */
using System;
using System.Data;
using RtuAdmin.App.Framework.LegacyInterop;
using RtuAdmin.App.Framework.ModelLayer.Models;

namespace RtuAdmin.App.Framework
{
    public class NullRtu : NullDevice, IRtu
    {
        public NullRtu()
        {
            Number = null;
        }

        /// <summary>
        /// Token, Model, ProcessorId and RedundLevel have private setters that nothing here calls,
        /// so they keep default values.
        /// </summary>
        public EntityToken Token { get; private set; }

        public bool IsDirty
        {
            get { return false; }
        }

        public IRtuModel Model { get; private set; }

        public string Description { get; set; }


        public string GetDebugIpAddress(int processorId)
        {
            throw new NotImplementedException();
        }

        public bool IsMirrored { get; set; }

        public LoadState LoadState { get; set; }

        public int ProcessorId { get; private set; }

        public RedundancyLevel RedundLevel { get; private set; }

        public RtuTypes RtuType { get; set; }

        public DataTable GetModuleDataTable()
        {
            throw new NotImplementedException();
        }

        public BuildResult Build(bool isaGrafInstalled)
        {
            throw new NotImplementedException();
        }
    }
}

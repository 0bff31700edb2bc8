/*
 * Holds one RTU's ISaGRAF systems keyed by processor id, on top of Dictionary, with lookup and
 * removal that return null or false instead of throwing, and a renumbering step. RtuName and
 * RtuPath are read from whichever system enumeration yields first.
 */
using System.Collections.Generic;
using RtuAdmin.App.Framework.Security;

namespace RtuAdmin.App.IsaGrafCs
{
    public class IsaGrafSystemCollection : Dictionary<int, IsaGrafSystem>
    {
        /// <summary>
        /// Null when the collection is empty. Dictionary does not guarantee enumeration order, so
        /// with several entries the one returned is not chosen by key.
        /// </summary>
        public IsaGrafSystem FirstIsaSys
        {
            get
            {
                foreach (IsaGrafSystem item in Values)
                {
                    return item;
                }
                return null;
            }
        }

        /// <summary>
        /// The getter needs at least one entry, since it reads FirstIsaSys, which is null when
        /// empty; the setter renames every system.
        /// </summary>
        public string RtuName
        {
            get { return FirstIsaSys.RtuName; }
            set
            {
                foreach (IsaGrafSystem i in Values)
                {
                    i.RtuName = value;
                }

            }
        }

        public string RtuPath
        {
            get
            {
                return FirstIsaSys.GetFolder(IsaFolder.RTU);
            }
        }

        public IsaGrafSystem Get(int processorId)
        {
            IsaGrafSystem retVal = null;
            if (ContainsKey(processorId))
                retVal = this[processorId];
            return retVal;
        }

        /// <summary>
        /// Only builds the system; the caller must Add it under a processor id.
        /// </summary>
        public IsaGrafSystem NewIsaSystem(object project, string projectName, string rtuName, string isaProjectName, IFileSecurityWhitelist fileSecurityWhitelist)
        {
            return new IsaGrafSystem(project, projectName, rtuName, isaProjectName, fileSecurityWhitelist);            
        }

        public bool Remove(int processorId)
        {
            bool retVal = false;
            if (ContainsKey(processorId))
                retVal = base.Remove(processorId);
            return retVal;
        }

        /// <summary>
        /// With {1: A, 2: B}, Renumber(1, 2) removes A and keeps B under 2, so A is dropped;
        /// Renumber(1, 3) moves A to key 3.
        /// </summary>
        public void Renumber(int oldProcId, int newProcId)
        {
            //no need to renumber
            if (oldProcId == newProcId)
                return;

            //if old does not exist, there is nothing to renumber
            if (ContainsKey(oldProcId))
            {
                var isaSys = Get(oldProcId);
                Remove(oldProcId);
                //if new already exists, there is nothing to insert
                if (!ContainsKey(newProcId))
                    Add(newProcId, isaSys);
            }
        }
    }
}

using System.Data;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.IsaGrafCs;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Modules
{
   public class ModuleIsaGraf : IModuleIsaGraf
   {
      protected readonly Modules.Module Module;
      private readonly ILogger _logger;

      public ModuleIsaGraf(Module mod, ILogger logger)
      {
         Module = mod;
         _logger = logger;
      }

      public string IsaGrafFolderName
      {
         get { return Module.GetParam("isagraffoldername"); }
         set
         {
            Module.SetParam("isagraffoldername", value);

            _logger.Debug("ISaGRAF folder name set to '{0}'.", value);
         }
      }

      public void ChangeIOSymbolSlot(int oldSlotCardIndex, int newSlotCardIndex)
      {
         int primaryProcId = Module.RTU.PrimaryProcId;
         int secondaryProcId = Module.RTU.SecondaryProcId;
         // Symbol slots are changed on both processors so their definitions keep the same slot
         // numbers.
         ChangeIOSymbolSlot(primaryProcId, oldSlotCardIndex, newSlotCardIndex);
         ChangeIOSymbolSlot(secondaryProcId, oldSlotCardIndex, newSlotCardIndex);
      }

      public IIsaGrafDataSet GetIsaDataSet(int processorId)
      {
         var result = ((ToolboxProject)Module.Project).IsaHash.Find(processorId);
         return result;
      }

      public IsaGrafDevice GetIsaDeviceInfo(IoType ioType, int processorId)
      {
         // Processor ID 0 means ISaGRAF is disabled for that processor, so no device information
         // exists.
         if (processorId == 0)
         {
            return null;
         }

         return GetIsaDataSet(processorId).IsaDevices.Get((int)Module.RtuType, ioType);
      }

      public void Install()
      {
         int primaryProcId = Module.RTU.PrimaryProcId;
         int secondaryProcId = Module.RTU.SecondaryProcId;
         // Both processors get the same I/O; Install(int) returns at once when an ID is 0, so an
         // RTU with no secondary processor only installs on the primary.
         Install(primaryProcId);
         Install(secondaryProcId);
      }

      /// <summary>
      /// Takes the entity for which it has been constructed with and generates IsaGraf code.  
      /// </summary>
      /// <param name="processorId"></param>
      public virtual void Install(int processorId)
      {
         //If ISaGRAF is disabled, nothing can be done.
         if (processorId == 0)
         {
            return;
         }

         //Get the ISaGRAF data set.
         IIsaGrafDataSet dataSet = GetIsaDataSet(processorId);

         //Only do work if a data set exists.
         if (dataSet == null)
         {
            return;
         }

         //Channel totals are taken from the parent module if there is one.
         Module parentMod = Module.ParentModule;

         if (parentMod == null)
         {
            parentMod = Module;
         }

         int count = parentMod.GetTotalModuleChannels(IoType.BI);
         int slotStartIndex = Module.ModPoints.CardStartIndex;

         int instance1 = InstallIO(count, Module.ModPoints.GetIndexes(IoType.BI, true),
                                     slotStartIndex, IoType.BI,
                                     Module.GetRefInstance(IoType.BI, processorId),
                                     processorId);

         Module.SetRefInstance(instance1, IoType.BI, processorId);

         int num2 = InstallIO(parentMod.GetTotalModuleChannels(IoType.BO),
                                     Module.ModPoints.GetIndexes(IoType.BO, true),
                                     slotStartIndex, IoType.BO,
                                     Module.GetRefInstance(IoType.BO, processorId),
                                     processorId);

         Module.SetRefInstance(num2, IoType.BO, processorId);

         int refInstance = Module.GetRefInstance(IoType.AI, processorId);
         var instance2 = InstallIO(parentMod.GetTotalModuleChannels(IoType.AI), 
                                     Module.ModPoints.GetIndexes(IoType.AI, true),
                                     slotStartIndex, IoType.AI, refInstance, processorId);

         Module.SetRefInstance(instance2, IoType.AI, processorId);

         int result = InstallIO(parentMod.GetTotalModuleChannels(IoType.AO),
                                     Module.ModPoints.GetIndexes(IoType.AO, true),
                                     slotStartIndex, IoType.AO,
                                     Module.GetRefInstance(IoType.AO, processorId),
                                     processorId);

         Module.SetRefInstance(result, IoType.AO, processorId);
      }

      public void Remove(int processorId)
      {
         //If ISaGRAF is disabled, nothing can be done.
         if (processorId == 0)
         {
            return;
         }

         //Remove all I/O for this module.
         int numIoTypes = IsaGrafDevices.NumIoTypes((int)Module.RtuType);

         // Every I/O type the RTU type defines is visited by its integer value; types this module
         // never installed hold reference 0 and are skipped in RemoveIO.
         for (int ioTypeAsInt = 0; ioTypeAsInt < numIoTypes; ioTypeAsInt++)
         {
            var ioType = (IoType)ioTypeAsInt;
            int instance = Module.GetRefInstance(ioType, processorId);
            RemoveIO(instance, ioType, processorId);
         }
      }

      private void ChangeIOSymbolSlot(int processorId, int oldSlotCard, int newSlotCard)
      {
         if (processorId == 0)
         {
            return;
         }

         var dataSet = GetIsaDataSet(processorId);
         if (dataSet == null)
         {
            return;
         }

         // The data set must finish loading before symbols are renamed, or slots could be changed
         // on rows that have not been read in yet.
         dataSet.WaitWhileLoading();
         ToolboxIoSymbols.ChangeIoSymbolSlot(oldSlotCard, newSlotCard, Module.RTU, dataSet);
      }

      /// <summary>
      /// IndexOfs is an array in which each element is the channel number (+ baseOffset) of a channel that has been defined by the user.
      /// BaseOffset is the total of the number of channels already defined (in digital and analog respectively)
      /// </summary>
      /// <param name="totalChans"> Number of channels available in module for inputs/outputs. </param>
      /// <param name="indexes"> Channel numbers for the input/output type. </param>
      /// <param name="baseOffset"> The index of the I/O channel on the table of module, not counting the array support variable.</param>
      /// <param name="ioType">This is the type of I/O.</param>    
      /// <param name="refInstance"></param>
      /// <param name="processorId"></param>
      private int InstallIO(int totalChans, int[] indexes, int baseOffset, IoType ioType, int refInstance, int processorId)
      {
         // The instance is created or resized before any symbols are made, because the symbols are
         // attached to the returned reference; the caller stores that reference so later installs
         // resize the same instance instead of creating another.
         refInstance = InstallInstanceOfs(totalChans, ioType, refInstance, processorId);
         int numIndexes = indexes.Length;

         if (numIndexes > 0)
         {
            int slotNumber = Module.GetSlotNumber();
            IsaGrafDevice deviceInfo = GetIsaDeviceInfo(ioType, processorId);
            var symbols = new ToolboxIoSymbols(GetIsaDataSet(processorId), refInstance, _logger);
            // Symbols are created for the 1-based slot, so slot number 0 is written as 1.
            symbols.Create(baseOffset, (slotNumber + 1), indexes, deviceInfo, Module.ModPoints);
         }

         return refInstance;
      }

      private void RemoveIO(int refInstance, IoType ioType, int processorId)
      {
         if (refInstance == 0)
         {
            return;
         }

         // Loading must finish before the symbol rows for this module number are deleted and
         // counted, or the count of remaining rows could be wrong.
         GetIsaDataSet(processorId).WaitWhileLoading();
         var symbols = new IsaGrafIoSymbols(refInstance, GetIsaDataSet(processorId));
         symbols.Delete(Module.Number.Value);

         DataRow[] rows = symbols.GetRows();
         bool nothingLeft = (rows == null) || (rows.Length == 0);

         if (nothingLeft)
         {
            if (!Module.IsCard())
            {
               InstanceOfDevice.Delete(refInstance, GetIsaDataSet(processorId));
               InstanceOfOemParams.Delete(refInstance, GetIsaDataSet(processorId));
               Module.SetRefInstance(0, ioType, processorId);
            }
         }
      }

      protected int InstallInstanceOfs(int totalChans, IoType ioType, int refInstance, int processorId)
      {
         if (processorId == 0)
         {
            return refInstance;
         }

         // A reference of 0 means no instance exists yet for this I/O type on this processor; a
         // non-zero reference is kept and only its channel count is updated to match the module.
         if (refInstance == 0)
         {
            //Only create an instance if there are some channels.
            if (totalChans > 0)
            {
               int slotNumber = Module.GetSlotNumber();
               var deviceInfo = GetIsaDeviceInfo(ioType, processorId);
               int refDevice = deviceInfo.RefDevice;

               refInstance = InstanceOfDevice.Create(refDevice, totalChans, GetIsaDataSet(processorId));
               InstanceOfOemParams.Create(refInstance, deviceInfo, slotNumber, GetIsaDataSet(processorId));
            }
         }
         else
         {
            InstanceOfDevice.SetNumChannels(totalChans, refInstance, GetIsaDataSet(processorId));
         }

         return refInstance;
      }
   }
}

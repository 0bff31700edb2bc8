#if !GATEWAY
using RtuAdmin.App.Framework;
using RtuAdmin.App.Modules;
using RtuAdmin.App.Properties;
using Icon = System.Drawing.Icon;

namespace RtuAdmin.App.G30SA
{
   public class G30ModuleInfo
   {
      private static readonly RTUModuleType[] IOCARDS = new[]
                                                           {
                                                           RTUModuleType.IOD_MX2,
                                                           RTUModuleType.IOD_MX3,
                                                           RTUModuleType.IOD_MX4
                                                        };
      private static readonly RTUModuleType[] POWERCARDS = new[]
                                                              {
                                                                 RTUModuleType.IOD_DCU,
                                                                 RTUModuleType.IOD_ACR,
                                                                 RTUModuleType.IOD_ACR_THD
                                                              };

      public static Icon GetIcon(RTUModuleType modType)
      {
         Icon memoryStream = null;

         switch (modType)
         {
            case RTUModuleType.IOD_MPU:
            case RTUModuleType.IOD_MPU_2:
            case RTUModuleType.IOD_MPU_3:
            case RTUModuleType.IOD_MBJ_MPU:
               memoryStream = Resources.g30Icon;
               break;

            case RTUModuleType.IOD_DCU:
            case RTUModuleType.IOD_ACR:
            case RTUModuleType.IOD_ACR_THD:
               memoryStream = Resources.PS11Icon;
               break;

            case RTUModuleType.IOD_MX2:
            case RTUModuleType.IOD_MX3:
            case RTUModuleType.IOD_MX4:
               memoryStream = Resources.MultiIOIcon;
               break;
         }

         if (memoryStream == null)
         {
            return null;
         }

         return new Icon(memoryStream, 16, 16);
      }

      public static bool IsCard(RTUModuleType modType)
      {
         return IsIOCard(modType) || IsPowerCard(modType) || modType == RTUModuleType.IOD_MBJ_MPU;
      }

      public static bool IsIOCard(Module mod)
      {
         return IsIOCard(mod.Type);
      }

      public static bool IsIOCard(RTUModuleType modType)
      {
         foreach (RTUModuleType t in IOCARDS)
         {
            if (modType == t)
            {
               return true;
            }
         }
         return false;
      }

      public static bool IsPowerCard(Module mod)
      {
         return IsPowerCard(mod.Type);
      }

      public static bool IsPowerCard(RTUModuleType modType)
      {
         foreach (RTUModuleType t in POWERCARDS)
         {
            if (modType == t)
            {
               return true;
            }
         }
         return false;
      }
   }
}
#endif

/*
 * Describes one protocol and decides where it may be used. On a port, it must share a category bit
 * with the port and must not be listed among the exclusions for that port's type. On an RTU, a
 * fixed set of protocol and RTU type pairs is refused.
 */
using System.Collections.Generic;
using System.Linq;
using RtuAdmin;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.Framework.Protocols;


namespace RtuAdmin.App.Protocols
{
  public class ProtocolData
  {
    /// <summary>
    /// Port types missing from this map exclude nothing, and a listed port type rejects only the
    /// protocols in its array.
    /// </summary>
    private readonly Dictionary<RTUPortType, RtuProtocolType[]> _excludedProtocols = new Dictionary<RTUPortType, RtuProtocolType[]>
        {
          { RTUPortType.EthernetPrimaryRS485, new [] { RtuProtocolType.NULL , RtuProtocolType.PT500}},
          { RTUPortType.RADIO, new [] {RtuProtocolType.NULL , RtuProtocolType.PT500, RtuProtocolType.KFG, RtuProtocolType.SMAR, RtuProtocolType.EPT}},
          { RTUPortType.SECONDARY, new [] {RtuProtocolType.PT500}},
          { RTUPortType.MASS_STORAGE, new [] {RtuProtocolType.HART}},
          { RTUPortType.RemoteIO, new [] {RtuProtocolType.HART}},
          { RTUPortType.UHF, new [] {RtuProtocolType.HART}},
        };


    public uint Categories;
    public bool PreInstalled;
    public ProtocolConfig ProtConfig;
    public string ProtocolDesc;
    public int ProtocolId;
    public string ProtocolName;
    public RtuProtocolType ProtocolType;


    public bool CanUseOnPort(IPortData port)
    {
      return CanUseInCategory(port.Category) &&
             !CannotUseProtocolOnPort(port);
    }


    private bool CannotUseProtocolOnPort(IPortData port)
    {
      return _excludedProtocols.ContainsKey(port.PortType) && _excludedProtocols[port.PortType].Any(x => x == ProtocolType);
    }


    private bool CanUseInCategory(PortCategory category)
    {
      // For example, Categories 0x5 and a mask of 0x4 share a bit, so the protocol is allowed; a
      // mask of 0x2 would give zero and reject it.
      long categoryMask = PortCategoryMask.From(category);
      var canUseInCategory = ((this.Categories & categoryMask) != 0);
      return canUseInCategory;
    }


    /// <summary>
    /// InterProcessor is refused on every RTU type, and noetic RTUs also refuse PPP, ER_BOOKMARK,
    /// SOE_CRSTATUS_BOOKMARK and ER_ON_OFF; everything else is allowed.
    /// </summary>
    public static bool CanUseOnRtu(RtuProtocolType rtuProtocolType, RtuTypes rtuType)
    {
      if (rtuProtocolType == RtuProtocolType.InterProcessor)
      {
        return false;
      }
      if (rtuType == RtuTypes.noetic)
      {
        if (rtuProtocolType == RtuProtocolType.PPP)
        {
          return false;
        }
        if (rtuProtocolType == RtuProtocolType.ER_BOOKMARK)
        {
          return false;
        }
        if (rtuProtocolType == RtuProtocolType.SOE_CRSTATUS_BOOKMARK)
        {
          return false;
        }
        if (rtuProtocolType == RtuProtocolType.ER_ON_OFF)
        {
          return false;
        }
      }
      return true;
    }
  }
}

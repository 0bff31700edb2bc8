using System;

namespace RtuAdmin.App.IsaGrafCs
{
  /// <summary>
  /// Stores device properties in an easy to use object
  /// </summary>
  public class IsaGrafDevice
  {
    public readonly int Attribute;
    public readonly DataDirection Direction;
    public readonly int Group;
    public readonly string LongName;
    public readonly string Name;

    /// <summary>This is the RefDefNum from the device definition</summary>
    public readonly int RefDefNum;
    /// <summary>RefDevice from the view</summary>
    public readonly int RefDevice;
    public readonly int RefOemParam;

    /// <summary>
    /// Only stores the values it is given; nothing is checked, and Name may be null, which would
    /// make ShortName fail.
    /// </summary>
    public IsaGrafDevice(int refDevice, int refDefNum, int refOemParam, DataDirection direction, int attribute, int group, string name, string longName)
    {
      RefDevice = refDevice;
      RefDefNum = refDefNum;
      RefOemParam = refOemParam;
      Direction = direction;
      Attribute = attribute;
      Group = group;
      Name = name;
      LongName = longName;
    }

    public String ShortName
    {
      // Throws if Name is shorter than 2 characters.
      get { return Name.Substring(0, 2); }
    }
  }
}

/*
 * Describes a run of Num points of one IoType starting at Index.
 */
namespace RtuAdmin.App.Framework
{
  public class ModulePointGroup
  {
    public int Index;
    public IoType IoType;
    public int Num;

    public ModulePointGroup()
    {
    }

    public ModulePointGroup(int index, int num, IoType ioType)
    {
      Index = index;
      Num = num;
      IoType = ioType;
    }

    public int MaxIndex
    {
      // Index 8, Num 4 covers 8 to 11; Num 0 yields Index - 1.
      get { return Index + Num - 1; }
    }
  }
}

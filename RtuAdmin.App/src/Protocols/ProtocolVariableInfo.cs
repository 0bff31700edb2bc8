/*
 * Describes one protocol's family of variable names, made of a prefix, an optional slave number, a
 * fixed-length type code and a point number, and matches symbols against it. IsThisProtocol parses
 * a name in that layout and checks the type code's reference type against the symbol's own. The
 * lookup methods map names or descriptors to entries of Types. The DNP subclass supplies its own
 * name validator and group, and widens AI and AO to two reference types when counting.
 */
using System;

using RtuAdmin;
using RtuAdmin.App;
using RtuAdmin.App.Framework;
using RtuAdmin.App.Framework.ModelLayer;
using RtuAdmin.App.IsaGrafCs;
using RtuAdmin.App.Isagraf;
using RtuAdmin.App.Upload;
using RtuAdmin.App.Migration;
using RtuAdmin.App.Migration.Migrators;
using RtuAdmin.Dictionary;
using RtuAdmin.Framework.Protocols;


namespace RtuAdmin.App.Protocols
{
  public class ProtocolVariableInfo
  {
    public string Name;
    public string Prefix;
    private readonly int PrefixLen;
    /// <summary>
    /// Prefix length plus type-code length, so a three-letter prefix with two-letter codes gives 5;
    /// the slave and point digits are not included.
    /// </summary>
    public int SymbolLen;
    public ProtocolTypeVarInfo[] Types;
    private readonly int TypeLen;
    private readonly IFormatValidator _nameFormatValidator;


    public ProtocolVariableInfo(string name, string prefix, int typeLen, ProtocolTypeVarInfo[] types, IFormatValidator nameFormatValidator)
    {
      this.Name = name;
      this.Prefix = prefix;
      this.PrefixLen = prefix.Length;
      this.TypeLen = typeLen;
      this.Types = types;
      _nameFormatValidator = nameFormatValidator;


      // Calculate total symbol length
      this.SymbolLen = PrefixLen + TypeLen;
    }


    /// <summary>
    /// Needs an exact Name match, unlike GetVarTypeIndex(string), which asks each descriptor's
    /// IsThisType; returns null when nothing matches.
    /// </summary>
    public ProtocolTypeVarInfo FindTypeVarInfo(string typeStr)
    {
      foreach (ProtocolTypeVarInfo info in this.Types)
        if (info.Name.Equals(typeStr))
          return info;
      return null;
    }


    public virtual int GetGroupId(IIsaGrafDataSet dataset)
    {
      int groupId = 0;
      if (dataset != null)
      {
        groupId = dataset.Groups.GeneralGroup;
      }

      return groupId;
    }

    /// <summary>
    /// Returns new group of the symbol
    /// </summary>
    public int GetGroupId(IsaGrafSymbol symbol)
    {
      int groupId = 0;
      if (symbol != null && symbol.IsaDataSet != null)
      {
        // Calls the virtual overload, so a DNPVariableInfo yields the DNP group here; a null
        // symbol or dataset gives 0.
        groupId = GetGroupId(symbol.IsaDataSet);
      }

      return groupId;
    }


    public virtual int[] GetRefDefTypes(ProtocolTypeVarInfo varInfo, IIsaGrafDataSet isaDataSet)
    {
      int[] types = null;
      // Matching is by Name, and a name absent from Types gives -1, which makes the indexing below
      // throw.
      int typeIndex = this.GetVarTypeIndex(varInfo);
      types = new int[1];
      types[0] = this.Types[typeIndex].RefDefType(isaDataSet);

      return types;
    }


    public ProtocolTypeVarInfo GetTypeVarInfo(IToolboxSymbol sym)
    {
      ProtocolTypeVarInfo info = null;
      if (sym != null)
      {
        string symName = sym.Name;
        if (this.IsThisProtocol(sym))
        {
          string varType = sym.GetVarType(this.Prefix);
          if (varType != null)
          {
            int varTypeIndex = this.GetVarTypeIndex(varType);
            if (varTypeIndex >= 0)
            {
              info = this.Types[varTypeIndex];
            }
          }
        }
      }

      return info;
    }


    public int GetVarTypeIndex(string varType)
    {
      for (int i = 0; i < this.Types.Length; i++)
      {
        if (this.Types[i].IsThisType(varType))
        {
          return i;
        }
      }
      return -1;
    }


    public virtual bool IsThisProtocol(IToolboxSymbol symbol, IsaGrafIoSymbol iosym)
    {
      return IsThisProtocol(symbol);
    }


    public virtual bool IsThisProtocol(IIsaGrafSymbolRow symbol)
    {
      string symName = symbol.Name;
      // The shortest acceptable name is prefix, type code and one point digit, e.g. 3 + 2 + 1 = 6.
      int minLen = PrefixLen + TypeLen + 1;
      bool isThisProtocol = false;

      try
      {
        if (!_nameFormatValidator.IsValid(symName))
        {
          return false;
        }

        // With prefix DNP and two-letter codes, "DNP12AI5" parses as slave 12, type AI and point
        // 5.
        if (symName.Length >= minLen)
        {
          if (symName.StartsWith(Prefix))
          {
            int j = PrefixLen;
            bool typeFound = false;

            // Digits right after the prefix are a slave number; a leading zero such as "012"
            // rejects the name, while a lone "0" is accepted.
            if (char.IsDigit(symName[PrefixLen]))
            {
              int k = PrefixLen;

              do
              {
                typeFound = !char.IsDigit(symName[k]);
                if (!typeFound)
                  k++;
              } while (!typeFound && k < symName.Length);

              string slaveStr = symName.Substring(PrefixLen, k - PrefixLen);
              if (slaveStr.StartsWith("0") && slaveStr.Length > 1) return false;

              j = k;
            }


            // If digits run to the end of the name, or too few characters remain, this Substring
            // throws and the catch returns false.
            string typeStr = symName.Substring(j, TypeLen);

            int varRefDefType = 0;
            typeFound = false;


            for (int i = 0; i < Types.Length; i++)
            {
              if (Types[i].IsThisType(typeStr))
              {
                varRefDefType = Types[i].RefDefType(symbol.IsaDataSet);
                // The code must map to the symbol's own reference type, except that for a DNP
                // prefix, codes starting with A also accept a symbol typed as the dataset's
                // IoPoint_R.
                if (varRefDefType == symbol.RefDefType)
                {
                  typeFound = true;
                } 
                else if ((Prefix.Equals("DNP") && typeStr.StartsWith("A")) && (symbol.RefDefType == symbol.IsaDataSet.IoPoint_R))
                {
                  typeFound = true;
                }

                if (typeFound)
                {
                  break;
                }
              }
            }


            if (typeFound)
            {
              string pointNum = symName.Substring(j + TypeLen);
              // Allows "5" and "0" but rejects "05"; an empty point number, possible when slave
              // digits are present, also passes.
              isThisProtocol = !pointNum.StartsWith("0") || !(pointNum.Length > 1);
            }
          }
        }
      }
      catch (Exception)
      {
        isThisProtocol = false;
      }

      return isThisProtocol;
    }

    private int GetVarTypeIndex(ProtocolTypeVarInfo varInfo)
    {
      for (int i = 0; i < Types.Length; i++)
      {
        if (Types[i].Name.Equals(varInfo.Name)) return i;
      }
      return -1;
    }
  }


  public class DNPVariableInfo : ProtocolVariableInfo
  {
    public DNPVariableInfo(string name, string prefix, int typeLen, ProtocolTypeVarInfo[] types) : base(name, prefix, typeLen, types, new Dnp3SymbolNameParser(new NullReport()))
    {
    }

    public int CountVariables(ProtocolTypeVarInfo varInfo, Rtu rtu, int processorid)
    {
      // Counts symbols with this prefix and type for the RTU's number and processor, passing every
      // reference type from GetRefDefTypes to the multi-symbol count.
      int plcIndex = rtu.Number.Value;
      IIsaGrafDataSet isaDataSet = rtu.IsaGraf.FindIsaDataSet(processorid);
      int[] types = this.GetRefDefTypes(varInfo, isaDataSet);

      string prefix = this.Prefix; 
      int num = rtu.IsaGraf.MultiSym.Count(prefix, plcIndex, varInfo, types, processorid);

      return num;
    }

    public override int GetGroupId(IIsaGrafDataSet dataset)
    {
      int groupId = 0;
      if (dataset != null)
      {
        groupId = dataset.Groups.DnpGroup;
      }

      return groupId;
    }

    public override int[] GetRefDefTypes(ProtocolTypeVarInfo varInfo, IIsaGrafDataSet isaDataSet)
    {
      int[] types = null;
      // AI and AO match either T56INT_R or T57INT_RW; every other name uses the single type from
      // the base class.
      if (varInfo.Name.Equals("AI") || varInfo.Name.Equals("AO"))
      {
        types = new int[2];
        types[0] = (int)RefDefTypes.T56INT_R;
        types[1] = (int)RefDefTypes.T57INT_RW;
      }
      else
      {
        types = base.GetRefDefTypes(varInfo, isaDataSet);
      }

      return types;
    }
  }
}

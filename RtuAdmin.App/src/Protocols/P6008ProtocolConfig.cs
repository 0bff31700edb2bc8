/*
 * Holds the P6008 protocol settings, a communication type and two pulse times, and writes them
 * into the RTU configuration text. Pulse times are kept as strings in seconds, while settings
 * dictionaries and the generated text use whole milliseconds. ProtParams lists the three parameter
 * names and defaults that Load and Store use, so Initialise must run before either of them.
 */
using System;
using System.Collections.Generic;
using RtuAdmin.App.Framework;
using RtuAdmin.Framework.Protocols;
using RtuAdmin.Framework.Protocols.SSH;


namespace RtuAdmin.App.Protocols
{

  public class P6008ProtocolConfig : ProtocolConfig
  {
    public P6008CommunicationType CommunicationType;
    /// <summary>
    /// Seconds, as text; for example "0.3" is written to the configuration as 300.
    /// </summary>
    public string ShortPulseTime = "0.3";
    public string LongPulseTime = "1.6";

    public P6008ProtocolConfig()
    {
      Initialise();
    }

    public P6008ProtocolConfig(Rtu rtu, Dictionary<string, string> settings)
    {
      // parse settings...
      if (settings.ContainsKey("type")) {
        // The stored value is parsed as a number and cast to the enum.
        CommunicationType = (P6008CommunicationType)Int32.Parse(settings["type"]);
      }
      if (settings.ContainsKey("shortPulseTime")) {
        // Converts milliseconds to seconds, so "300" becomes 0.3 and is stored as "0.3".
        decimal milliSecs = Decimal.Parse(settings["shortPulseTime"]) / 1000;
        ShortPulseTime = milliSecs.ToString("G");
      }
      if (settings.ContainsKey("longPulseTime")) {
        decimal milliSecs = Decimal.Parse(settings["longPulseTime"]) / 1000;
        LongPulseTime = milliSecs.ToString("G");
      }
      // Runs after parsing so the parameter defaults hold the parsed values.
      Initialise();
    }

    public override string GetConfigText(Rtu rtu, int processorId, object generic)
    {
      // Protocol slot 24 is fixed. Seconds go back to milliseconds rounded to whole numbers, so
      // "1.6" gives 1600.
      string text =
        "#Foxboro P6008 Configuration" +
        "\n" +
        "protocol[" + 24 + "].type = " + (int)CommunicationType +
        "\n" +
        "protocol[" + 24 + "].shortPulseTime = " + Math.Round(Convert.ToDecimal(ShortPulseTime) * 1000, 0) +
        "\n" +
        "protocol[" + 24 + "].longPulseTime = " + Math.Round(Convert.ToDecimal(LongPulseTime) * 1000, 0) +
        "\n\n";
      return text;
    }

    #region Helpers

    public void Initialise()
    {
      ProtParams = new ProtocolParam[3];
      ProtParams[0] = new ProtocolParam("CommunicationType", CommunicationType, "");
      ProtParams[1] = new ProtocolParam("ShortPulseTime", ShortPulseTime, "");
      ProtParams[2] = new ProtocolParam("LongPulseTime", LongPulseTime, "");
    }

    public override void Load(IProtocol prot)
    {
      // The default is passed as the enum's int value.
      string param = prot.GetParam(ProtParams[0].ParamName, (int)ProtParams[0].DefaultValue);
      try {
        // Enum.Parse accepts a member name or its number; if parsing fails, the current type is
        // kept.
        CommunicationType = (P6008CommunicationType)Enum.Parse(typeof(P6008CommunicationType), param);
      }
      catch {
      }
      param = prot.GetParam(ProtParams[1].ParamName, (string)ProtParams[1].DefaultValue);
      try {
        ShortPulseTime = param;
      }
      catch {
      }
      param = prot.GetParam(ProtParams[2].ParamName, (string)ProtParams[2].DefaultValue);
      try {
        LongPulseTime = param;
      }
      catch {
      }
    }

    public override void Store(IProtocol prot)
    {
      prot.SetParam(ProtParams[0].ParamName, CommunicationType);
      prot.SetParam(ProtParams[1].ParamName, ShortPulseTime);
      prot.SetParam(ProtParams[2].ParamName, LongPulseTime);
    }

    #endregion
  }
}

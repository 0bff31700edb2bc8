/*
 * Holds a port's type and the set of protocol numbers chosen for it. The list is unique and kept
 * in insertion order. Protocols exposes the same list as a comma-separated string, and setting
 * that string replaces the list. The copy constructor copies the protocols through that string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Framework.ModelLayer
{
   public class PortConfig : IPortConfig
   {
      public string PortType;
      private readonly ILogger _logger;

      public PortConfig(ILogger logger)
      {
         SelectedProtocols = new LinkedList<int>();
         _logger = logger;
      }

      protected PortConfig(PortConfig other, ILogger logger) : this(logger)
      {
         PortType = other.PortType;
         // Copying through the string gives the new config its own list rather than sharing the
         // other one's.
         Protocols = other.Protocols;
      }

      public LinkedList<int> SelectedProtocols { get; set; }

      #region IPortConfig Members

      public string Protocols
      {
         get
         {
            var strb = new StringBuilder();
            foreach (var protoEnum in SelectedProtocols)
               strb.Append(protoEnum + ",");
            // Numbers are joined with commas and the trailing comma is trimmed, so {3, 1} gives
            // "3,1" and an empty list gives "".
            return strb.ToString().TrimEnd(",".ToCharArray());
         }
         set
         {
            // Null leaves the list as it is, while any other string replaces it. An empty string
            // clears it and logs an error, because its single empty token does not parse.
            if (value == null)
               return;
            SelectedProtocols.Clear();
            string[] tokens = value.Split(",".ToCharArray());
            foreach (string token in tokens)
            {
               int protoEnum = 0;
               bool parsed = int.TryParse(token, out protoEnum);
               if (parsed)
               {
                  // Duplicates are dropped and first-seen order is kept, so "3,1,3" becomes {3,
                  // 1}.
                  if (!SelectedProtocols.Contains(protoEnum))
                     SelectedProtocols.AddLast(protoEnum);
               }
               else
               {
                  // Each token that does not parse, such as the empty token in "1,,2", logs the
                  // whole input string and is skipped.
                  _logger.Error("Error parsing protocols string '{0}'.", value);
               }
            }
         }
      }

      public void AddSelectedProtocol(RtuProtocolType protocol)
      {
         if (!SelectedProtocols.Contains((int) protocol))
            SelectedProtocols.AddLast((int) protocol);
      }

      public void EnableKingfisher()
      {
         // Kingfisher is added only as a fallback when no protocol is selected.
         if (SelectedProtocols.Count == 0)
            AddSelectedProtocol(RtuProtocolType.KINGFISHER);
      }

      #endregion
   }
}

/*
 * Wraps one captured comms buffer with its capture mode and free text, stamps the local time and
 * identifies the protocol through ProtocolFinder when constructed. In Error mode the constructor
 * peels nested protocol layers, joining the names and descriptions of each layer. Display strings
 * (hex dump, printable-character column, row offsets, message, direction, remarks, date and time)
 * are built on first read and cached in fields. The hex, alpha, offset and message strings are
 * rebuilt when the CommsAnalyzerWorkspace.Rules values they were built with change. The parser is
 * not kept: each Parser read asks ProtocolFinder.GetParser for it from the saved index and
 * ProtocolData.
 */
using System;
using Zalnemex.Protocols.Kf.KFPackets;
using RtuAdmin.App.Protocols.Parsers;

namespace RtuAdmin.App.Capture
{
    [Serializable]
    public class CapturePacket
    {
        /// <summary>
        /// The captured bytes as given, held by reference; null yields empty dumps and offsets.
        /// </summary>
        private readonly byte[] Data;
        /// <summary>
        /// Count of bytes the hex and alpha dumps walk through Data; outside nested Error-mode
        /// captures it equals Data.Length.
        /// </summary>
        private readonly int DataLength;
        private readonly KfCommsAnalyserDataArgs.DataMode Mode;
        /// <summary>
        /// Bytes of the innermost message identified, handed with parserIndex to
        /// ProtocolFinder.GetParser on every Parser read.
        /// </summary>
        private readonly byte[] ProtocolData;
        private readonly string Text = "";
        private readonly string textDescription;
        private readonly string textProtocol;
        /// <summary>
        /// Stored with ToBinary so FromBinary restores both the ticks and the DateTimeKind.
        /// </summary>
        private readonly long time;
        /// <summary>
        /// The fields from here to offsetFormat record the rule values each cached string was built
        /// with and are compared against the current rules to decide on a rebuild.
        /// </summary>
        private int alphaSpacing;
        private int bytesPerLineAlpha;
        private int bytesPerLineHex;
        private int bytesPerLineOffsets;
        private int hexSpacing;
        private bool lowercaseHex;
        private bool lowercaseHexOffsets;
        /// <summary>
        /// Stays -1 until a Find call assigns it; the constructor's loop treats a negative Find
        /// result as no match.
        /// </summary>
        private readonly int parserIndex = -1;
        private CaptureFileRules.FormatMode messageFormatMode;
        private CaptureFileRules.NumberFormat offsetFormat;
        private string textAlpha;
        private string textDate;
        private string textDirection;
        private string textHex;
        private string textMessage;
        private string textOffsets;
        private string textRemarks;
        private string textTime;

        public CapturePacket(byte[] data,
                             KfCommsAnalyserDataArgs.DataMode mode,
                             string text)
        {
            Data = data;
            Mode = mode;
            Text = text;
            time = DateTime.Now.ToBinary();
            DataLength = 0;
            textProtocol = "";
            textDescription = "";

            if (Data != null)
            {
                DataLength = Data.Length;
                ProtocolData = Data;

                // Error-mode data may carry one message inside another, so layers are matched
                // repeatedly instead of once.
                if (mode == KfCommsAnalyserDataArgs.DataMode.Error)
                {
                    var index = 0;
                    var localByteArray = ProtocolData;
                    var consumedLength = 0;
                    var length = 0;

                    // Each pass matches the current bytes, records the layer, then asks that
                    // parser for the enclosed message; the loop stops when Find returns a negative
                    // index or GetMessageBytes returns null.
                    while (index >= 0 && localByteArray != null)
                    {
                        index = ProtocolFinder.Find(localByteArray, true);

                        if (index >= 0)
                        {
                            // ProtocolData is kept equal to localByteArray, so the Parser property
                            // below parses the same bytes Find just matched.
                            parserIndex = index;
                            // The "\n+\n" separator goes only between layers, never before the
                            // first.
                            if (textProtocol != "")
                            {
                                textProtocol += "\n+\n";
                                textDescription += "\n+\n";
                            }
                            textProtocol += Parser.ProtocolName;
                            textDescription += Parser.GetDescription();
                            localByteArray = Parser.GetMessageBytes(ref length);
                            if (localByteArray != null)
                            {
                                consumedLength += length;
                                ProtocolData = localByteArray;
                            }
                        }
                    }

                    // Reference comparison: true only once at least one inner message was taken.
                    // Example: 20 captured bytes whose outer parser reports length 6 and returns
                    // 14 inner bytes, with no further match, give DataLength 6 + 14 = 20.
                    if (Data != ProtocolData)
                    {
                        DataLength = consumedLength + ProtocolData.Length;
                    }
                }
                else
                {
                    // Outside Error mode a single match is made with the flag false and no inner
                    // layers are looked for.
                    parserIndex = ProtocolFinder.Find(ProtocolData, false);
                    textProtocol += Parser.ProtocolName;
                    textDescription += Parser.GetDescription();
                }
            }
        }

        public string AlphaLines
        {
            get
            {
                if (textAlpha == null && Data == null)
                {
                    textAlpha = "";
                }
                else if (Data != null)
                {
                    // The cache is dropped when the line width or the effective spacing changes;
                    // the spacing is HexSpacing when UseHexSpacing is set, so both columns can
                    // break at the same places.
                    if (bytesPerLineAlpha != CommsAnalyzerWorkspace.Rules.BytesPerLine)
                    {
                        textAlpha = null;
                    }
                    else
                    {
                        var i = CommsAnalyzerWorkspace.Rules.UseHexSpacing
                                    ? CommsAnalyzerWorkspace.Rules.HexSpacing
                                    : CommsAnalyzerWorkspace.Rules.AlphaSpacing;

                        if (i != alphaSpacing)
                        {
                            textAlpha = null;
                        }
                    }
                }

                if (textAlpha == null)
                {
                    bytesPerLineAlpha = CommsAnalyzerWorkspace.Rules.BytesPerLine;
                    alphaSpacing = CommsAnalyzerWorkspace.Rules.UseHexSpacing
                                       ? CommsAnalyzerWorkspace.Rules.HexSpacing
                                       : CommsAnalyzerWorkspace.Rules.AlphaSpacing;

                    // Each set bit adds one space: bit 0 after every byte, bits 1 to 4 after every
                    // 2nd, 4th, 8th and 16th byte, and the spaces add up. With spacing 3, byte 1
                    // is followed by one space and byte 2 by two.
                    bool flag1 = ((alphaSpacing & 1) != 0);
                    bool flag2 = ((alphaSpacing & 2) != 0);
                    bool flag3 = ((alphaSpacing & 4) != 0);
                    bool flag4 = ((alphaSpacing & 8) != 0);
                    bool flag5 = ((alphaSpacing & 16) != 0);
                    textAlpha = "";
                    
                    var index = 0;
                    var i1 = 1;

                    while (index < DataLength)
                    {
                        // Bytes 32 to 122 (space to 'z') appear as their character; every other
                        // value, including 123 to 126, shows as '.'.
                        if (32 <= Data[index] && Data[index] <= 122)
                        {
                            textAlpha += (char) Data[index];
                        }
                        else
                        {
                            textAlpha += ".";
                        }

                        // i1 is the 1-based byte count, so a newline, in place of any spacing,
                        // follows every BytesPerLine-th byte; a BytesPerLine of 0 throws
                        // DivideByZeroException here.
                        if (i1%bytesPerLineAlpha == 0)
                        {
                            textAlpha += "\n";
                        }
                        else
                        {
                            if (flag1)
                            {
                                textAlpha += " ";
                            }

                            if (flag2 && (i1%2 == 0))
                            {
                                textAlpha += " ";
                            }

                            if (flag3 && (i1%4 == 0))
                            {
                                textAlpha += " ";
                            }

                            if (flag4 && (i1%8 == 0))
                            {
                                textAlpha += " ";
                            }

                            if (flag5 && (i1%16 == 0))
                            {
                                textAlpha += " ";
                            }
                        }

                        index++;
                        i1++;
                    }
                }

                return textAlpha;
            }
        }

        public string Date
        {
            get
            {
                if (textDate == null)
                {
                    // Built once with the current culture's short date pattern and not refreshed
                    // if the culture changes later.
                    textDate = DateTime.FromBinary(time).ToShortDateString();
                }

                return textDate;
            }
        }

        public string Direction
        {
            get
            {
                if (textDirection == null)
                {
                    // The direction is empty when there is no parser, no capturing RTU, or an RTU
                    // whose Number has no value; only otherwise is GetDirection called with that
                    // number.
                    if (Parser != null)
                    {
                        if (CommsAnalyzerWorkspace.CapturingRtu == null)
                        {
                            textDirection = "";
                        }
                        else if (!CommsAnalyzerWorkspace.CapturingRtu.Number.HasValue)
                        {
                            textDirection = "";
                        }
                    }

                    if (textDirection == null)
                    {
                        // Computed once and cached, so a later change of capturing RTU does not
                        // alter it.
                        textDirection = Parser == null
                                            ? ""
                                            : Parser.GetDirection(Mode, CommsAnalyzerWorkspace.CapturingRtu.Number.Value);
                    }
                }

                return textDirection;
            }
        }

        public string HexLines
        {
            get
            {
                // When Data is null the empty string is cached and the rule check below is skipped
                // on later reads.
                if (textHex == null)
                {
                    if (Data == null)
                    {
                        textHex = "";
                    }
                }
                else if (Data != null)
                {
                    // Rebuilt when line width, spacing or letter case in the rules differ from
                    // those used last time.
                    if (bytesPerLineHex != CommsAnalyzerWorkspace.Rules.BytesPerLine ||
                        hexSpacing != CommsAnalyzerWorkspace.Rules.HexSpacing ||
                        lowercaseHex != CommsAnalyzerWorkspace.Rules.LowercaseHex)
                    {
                        textHex = null;
                    }
                }

                if (textHex == null)
                {
                    bytesPerLineHex = CommsAnalyzerWorkspace.Rules.BytesPerLine;
                    hexSpacing = CommsAnalyzerWorkspace.Rules.HexSpacing;
                    lowercaseHex = CommsAnalyzerWorkspace.Rules.LowercaseHex;

                    var flag1 = ((hexSpacing & 1) != 0);
                    var flag2 = ((hexSpacing & 2) != 0);
                    var flag3 = ((hexSpacing & 4) != 0);
                    var flag4 = ((hexSpacing & 8) != 0);
                    var flag5 = ((hexSpacing & 16) != 0);
                    textHex = "";
                    // Each byte is two digits, e.g. 0x0A gives "0a" in lowercase and "0A"
                    // otherwise; spacing and line breaks follow the same bit rules as AlphaLines.
                    var format = lowercaseHex ? "x2" : "X2";
                    var i = 0;
                    var i1 = 1;

                    while (i < DataLength)
                    {
                        textHex += Data[i].ToString(format);

                        if (i1%bytesPerLineHex == 0)
                        {
                            textHex += "\n";
                        }
                        else
                        {
                            if (flag1)
                            {
                                textHex += " ";
                            }

                            if (flag2 && (i1%2 == 0))
                            {
                                textHex += " ";
                            }

                            if (flag3 && (i1%4 == 0))
                            {
                                textHex += " ";
                            }

                            if (flag4 && (i1%8 == 0))
                            {
                                textHex += " ";
                            }

                            if (flag5 && (i1%16 == 0))
                            {
                                textHex += " ";
                            }
                        }

                        i++;
                        i1++;
                    }
                }

                return textHex;
            }
        }

        public string Message
        {
            get
            {
                // The cache is keyed only on the format mode. The text is also built on first use,
                // whatever the mode.
                if (textMessage == null || messageFormatMode != CommsAnalyzerWorkspace.Rules.MessageFormatMode)
                {
                    messageFormatMode = CommsAnalyzerWorkspace.Rules.MessageFormatMode;
                    // Without a parser the text passed to the constructor is shown, otherwise the
                    // joined protocol descriptions.
                    textMessage = Parser == null ? Text : textDescription;

                    switch (messageFormatMode)
                    {
                        // Tab and TabAndNewLine both turn commas into tabs here; any other mode
                        // leaves the commas.
                        case CaptureFileRules.FormatMode.Tab:
                        case CaptureFileRules.FormatMode.TabAndNewLine:
                            textMessage = textMessage.Replace(',', '\t');
                            break;
                        case CaptureFileRules.FormatMode.NewLine:
                            textMessage = textMessage.Replace(',', '\n');
                            break;
                    }
                }

                return textMessage;
            }
        }

        public string Offsets
        {
            get
            {
                // When Data is null the cached empty string is returned from then on.
                if (textOffsets == null)
                {
                    if (Data == null)
                    {
                        textOffsets = "";
                    }
                }
                else if (Data != null)
                {
                    if ((bytesPerLineOffsets != CommsAnalyzerWorkspace.Rules.BytesPerLine) ||
                        (offsetFormat != CommsAnalyzerWorkspace.Rules.OffsetFormat) ||
                        (lowercaseHexOffsets != CommsAnalyzerWorkspace.Rules.LowercaseHex))
                    {
                        textOffsets = null;
                    }
                }

                if (textOffsets == null)
                {
                    bytesPerLineOffsets = CommsAnalyzerWorkspace.Rules.BytesPerLine;
                    offsetFormat = CommsAnalyzerWorkspace.Rules.OffsetFormat;
                    lowercaseHexOffsets = CommsAnalyzerWorkspace.Rules.LowercaseHex;

                    // Decimal offsets use "d"; otherwise hex in the configured case. The rules are
                    // read again here and match the values just cached.
                    var format = (CommsAnalyzerWorkspace.Rules.OffsetFormat == CaptureFileRules.NumberFormat.Decimal) ? "d" : CommsAnalyzerWorkspace.Rules.LowercaseHex ? "x" : "X";
                    
                    // One offset per dump row, starting at 0 and stepping by BytesPerLine while
                    // below DataLength. Example: 16 bytes per line and 40 bytes give "0\n10\n20"
                    // in hex or "0\n16\n32" in decimal; an empty packet still gives "0".
                    textOffsets = "0";

                    for (int i1 = bytesPerLineOffsets; i1 < DataLength; i1 += bytesPerLineOffsets)
                    {
                        textOffsets = textOffsets + "\n" + i1.ToString(format);
                    }
                }

                return textOffsets;
            }
        }

        public ProtocolParser Parser
        {
            get
            {
                // Resolved anew on each read, so a getter that reads Parser several times makes
                // several lookups.
                return ProtocolFinder.GetParser(parserIndex, ProtocolData);
            }
        }

        public string Protocol
        {
            // Built only in the constructor; nested layers appear as names joined by "\n+\n".
            get { return textProtocol; }
        }

        public string Remarks
        {
            get
            {
                if (textRemarks == null)
                {
                    textRemarks = Parser == null ? "" : Parser.Remarks;

                    // Error and Corrected captures get "Capture\nError" appended right after any
                    // parser remarks, with no separator.
                    if (Mode == KfCommsAnalyserDataArgs.DataMode.Error || Mode == KfCommsAnalyserDataArgs.DataMode.Corrected)
                    {
                        textRemarks += "Capture\nError";
                    }
                }

                return textRemarks;
            }
        }

        public string Time
        {
            get
            {
                if (textTime == null)
                {
                    // 24-hour clock with milliseconds, built once from the stored timestamp.
                    textTime = DateTime.FromBinary(time).ToString("HH:mm:ss.fff");
                }

                return textTime;
            }
        }
    }
}

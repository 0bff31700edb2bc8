/*
 * Finds a default map position from the computer's regional settings. GetLatLong builds a
 * CountryLocation and calls Fill, which parses the embedded text table into a dictionary keyed by
 * two-letter region code. It then looks up the current region's code in that dictionary. If the
 * code is present, its point replaces the stored _location. Otherwise the existing _location,
 * which starts as the default point, is returned. The static fields _found and _location hold
 * state shared across calls, and _found decides whether the table is parsed and searched at all.
 */
using System.Globalization;
using GMap.NET;

namespace RtuAdmin.App.Maps
{
    /// <summary>
    ///   CountryLocation is a derived dictionary type that performs lookups of lat/long points
    ///   based upon a country code. 
    /// </summary>
    [System.Serializable()]
    public class CountryLocation : System.Collections.Generic.Dictionary<string, PointLatLng>
    {
        /// <summary>
        /// Separator that Fill uses to split each record into its region code, latitude and
        /// longitude fields.
        /// </summary>
        private static readonly char[] COMMA = ",".ToCharArray();
        private static char[] NEWLINE = "\n".ToCharArray();
        /// <summary>
        /// Checked by GetLatLong before any parsing, so while it is false every call builds a new
        /// dictionary from _raw and searches it.
        /// </summary>
        private static bool _found = false;
        /// <summary>
        /// Returned unchanged when the current region code is not in the table. It is static, so a
        /// point stored by a successful lookup is kept for later calls.
        /// </summary>
        private static PointLatLng _location = new PointLatLng(-37.8000, 144.9500);
        /// <summary>
        /// Records have the form code,latitude,longitude and are separated by CRLF. Fill splits
        /// only on '\n', so every record except the last keeps a trailing '\r' on its longitude
        /// field. For example, "AD,42.5000,1.5000\r" splits into "AD", "42.5000" and "1.5000\r".
        /// Every code must appear only once, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private static string _raw = "AD,42.5000,1.5000\r\nAE,24.0000,54.0000\r\nAF,33.0000,65.0000\r\nAG,17.0500,-61.8000\r\nAI,18.2500,-63.1667\r\nAL,41.0000,20.0000\r\nAM,40.0000,45.0000\r\nAN,12.2500,-68.7500\r\nAO,-12.5000,18.5000\r\nAP,35.0000,105.0000\r\nAQ,-90.0000,0.0000\r\nAR,-34.0000,-64.0000\r\nAS,-14.3333,-170.0000\r\nAT,47.3333,13.3333\r\nAU,-27.0000,133.0000\r\nAW,12.5000,-69.9667\r\nAZ,40.5000,47.5000\r\nBA,44.0000,18.0000\r\nBB,13.1667,-59.5333\r\nBD,24.0000,90.0000\r\nBE,50.8333,4.0000\r\nBF,13.0000,-2.0000\r\nBG,43.0000,25.0000\r\nBH,26.0000,50.5500\r\nBI,-3.5000,30.0000\r\nBJ,9.5000,2.2500\r\nBM,32.3333,-64.7500\r\nBN,4.5000,114.6667\r\nBO,-17.0000,-65.0000\r\nBR,-10.0000,-55.0000\r\nBS,24.2500,-76.0000\r\nBT,27.5000,90.5000\r\nBV,-54.4333,3.4000\r\nBW,-22.0000,24.0000\r\nBY,53.0000,28.0000\r\nBZ,17.2500,-88.7500\r\nCA,60.0000,-95.0000\r\nCC,-12.5000,96.8333\r\nCD,0.0000,25.0000\r\nCF,7.0000,21.0000\r\nCG,-1.0000,15.0000\r\nCH,47.0000,8.0000\r\nCI,8.0000,-5.0000\r\nCK,-21.2333,-159.7667\r\nCL,-30.0000,-71.0000\r\nCM,6.0000,12.0000\r\nCN,35.0000,105.0000\r\nCO,4.0000,-72.0000\r\nCR,10.0000,-84.0000\r\nCU,21.5000,-80.0000\r\nCV,16.0000,-24.0000\r\nCX,-10.5000,105.6667\r\nCY,35.0000,33.0000\r\nCZ,49.7500,15.5000\r\nDE,51.0000,9.0000\r\nDJ,11.5000,43.0000\r\nDK,56.0000,10.0000\r\nDM,15.4167,-61.3333\r\nDO,19.0000,-70.6667\r\nDZ,28.0000,3.0000\r\nEC,-2.0000,-77.5000\r\nEE,59.0000,26.0000\r\nEG,27.0000,30.0000\r\nEH,24.5000,-13.0000\r\nER,15.0000,39.0000\r\nES,40.0000,-4.0000\r\nET,8.0000,38.0000\r\nEU,47.0000,8.0000\r\nFI,64.0000,26.0000\r\nFJ,-18.0000,175.0000\r\nFK,-51.7500,-59.0000\r\nFM,6.9167,158.2500\r\nFO,62.0000,-7.0000\r\nFR,46.0000,2.0000\r\nGA,-1.0000,11.7500\r\nGB,54.0000,-2.0000\r\nGD,12.1167,-61.6667\r\nGE,42.0000,43.5000\r\nGF,4.0000,-53.0000\r\nGH,8.0000,-2.0000\r\nGI,36.1833,-5.3667\r\nGL,72.0000,-40.0000\r\nGM,13.4667,-16.5667\r\nGN,11.0000,-10.0000\r\nGP,16.2500,-61.5833\r\nGQ,2.0000,10.0000\r\nGR,39.0000,22.0000\r\nGS,-54.5000,-37.0000\r\nGT,15.5000,-90.2500\r\nGU,13.4667,144.7833\r\nGW,12.0000,-15.0000\r\nGY,5.0000,-59.0000\r\nHK,22.2500,114.1667\r\nHM,-53.1000,72.5167\r\nHN,15.0000,-86.5000\r\nHR,45.1667,15.5000\r\nHT,19.0000,-72.4167\r\nHU,47.0000,20.0000\r\nID,-5.0000,120.0000\r\nIE,53.0000,-8.0000\r\nIL,31.5000,34.7500\r\nIN,20.0000,77.0000\r\nIO,-6.0000,71.5000\r\nIQ,33.0000,44.0000\r\nIR,32.0000,53.0000\r\nIS,65.0000,-18.0000\r\nIT,42.8333,12.8333\r\nJM,18.2500,-77.5000\r\nJO,31.0000,36.0000\r\nJP,36.0000,138.0000\r\nKE,1.0000,38.0000\r\nKG,41.0000,75.0000\r\nKH,13.0000,105.0000\r\nKI,1.4167,173.0000\r\nKM,-12.1667,44.2500\r\nKN,17.3333,-62.7500\r\nKP,40.0000,127.0000\r\nKR,37.0000,127.5000\r\nKW,29.3375,47.6581\r\nKY,19.5000,-80.5000\r\nKZ,48.0000,68.0000\r\nLA,18.0000,105.0000\r\nLB,33.8333,35.8333\r\nLC,13.8833,-61.1333\r\nLI,47.1667,9.5333\r\nLK,7.0000,81.0000\r\nLR,6.5000,-9.5000\r\nLS,-29.5000,28.5000\r\nLT,56.0000,24.0000\r\nLU,49.7500,6.1667\r\nLV,57.0000,25.0000\r\nLY,25.0000,17.0000\r\nMA,32.0000,-5.0000\r\nMC,43.7333,7.4000\r\nMD,47.0000,29.0000\r\nME,42.0000,19.0000\r\nMG,-20.0000,47.0000\r\nMH,9.0000,168.0000\r\nMK,41.8333,22.0000\r\nML,17.0000,-4.0000\r\nMM,22.0000,98.0000\r\nMN,46.0000,105.0000\r\nMO,22.1667,113.5500\r\nMP,15.2000,145.7500\r\nMQ,14.6667,-61.0000\r\nMR,20.0000,-12.0000\r\nMS,16.7500,-62.2000\r\nMT,35.8333,14.5833\r\nMU,-20.2833,57.5500\r\nMV,3.2500,73.0000\r\nMW,-13.5000,34.0000\r\nMX,23.0000,-102.0000\r\nMY,2.5000,112.5000\r\nMZ,-18.2500,35.0000\r\nNA,-22.0000,17.0000\r\nNC,-21.5000,165.5000\r\nNE,16.0000,8.0000\r\nNF,-29.0333,167.9500\r\nNG,10.0000,8.0000\r\nNI,13.0000,-85.0000\r\nNL,52.5000,5.7500\r\nNO,62.0000,10.0000\r\nNP,28.0000,84.0000\r\nNR,-0.5333,166.9167\r\nNU,-19.0333,-169.8667\r\nNZ,-41.0000,174.0000\r\nOM,21.0000,57.0000\r\nPA,9.0000,-80.0000\r\nPE,-10.0000,-76.0000\r\nPF,-15.0000,-140.0000\r\nPG,-6.0000,147.0000\r\nPH,13.0000,122.0000\r\nPK,30.0000,70.0000\r\nPL,52.0000,20.0000\r\nPM,46.8333,-56.3333\r\nPR,18.2500,-66.5000\r\nPS,32.0000,35.2500\r\nPT,39.5000,-8.0000\r\nPW,7.5000,134.5000\r\nPY,-23.0000,-58.0000\r\nQA,25.5000,51.2500\r\nRE,-21.1000,55.6000\r\nRO,46.0000,25.0000\r\nRS,44.0000,21.0000\r\nRU,60.0000,100.0000\r\nRW,-2.0000,30.0000\r\nSA,25.0000,45.0000\r\nSB,-8.0000,159.0000\r\nSC,-4.5833,55.6667\r\nSD,15.0000,30.0000\r\nSE,62.0000,15.0000\r\nSG,1.3667,103.8000\r\nSH,-15.9333,-5.7000\r\nSI,46.0000,15.0000\r\nSJ,78.0000,20.0000\r\nSK,48.6667,19.5000\r\nSL,8.5000,-11.5000\r\nSM,43.7667,12.4167\r\nSN,14.0000,-14.0000\r\nSO,10.0000,49.0000\r\nSR,4.0000,-56.0000\r\nST,1.0000,7.0000\r\nSV,13.8333,-88.9167\r\nSY,35.0000,38.0000\r\nSZ,-26.5000,31.5000\r\nTC,21.7500,-71.5833\r\nTD,15.0000,19.0000\r\nTF,-43.0000,67.0000\r\nTG,8.0000,1.1667\r\nTH,15.0000,100.0000\r\nTJ,39.0000,71.0000\r\nTK,-9.0000,-172.0000\r\nTM,40.0000,60.0000\r\nTN,34.0000,9.0000\r\nTO,-20.0000,-175.0000\r\nTR,39.0000,35.0000\r\nTT,11.0000,-61.0000\r\nTV,-8.0000,178.0000\r\nTW,23.5000,121.0000\r\nTZ,-6.0000,35.0000\r\nUA,49.0000,32.0000\r\nUG,1.0000,32.0000\r\nUM,19.2833,166.6000\r\nUS,38.0000,-97.0000\r\nUY,-33.0000,-56.0000\r\nUZ,41.0000,64.0000\r\nVA,41.9000,12.4500\r\nVC,13.2500,-61.2000\r\nVE,8.0000,-66.0000\r\nVG,18.5000,-64.5000\r\nVI,18.3333,-64.8333\r\nVN,16.0000,106.0000\r\nVU,-16.0000,167.0000\r\nWF,-13.3000,-176.2000\r\nWS,-13.5833,-172.3333\r\nYE,15.0000,48.0000\r\nYT,-12.8333,45.1667\r\nZA,-29.0000,24.0000\r\nZM,-15.0000,30.0000\r\nZW,-20.0000,30.0000";

        /// <summary>
        ///   Get the lat/long for the country code based upon Regional Settings.
        /// </summary>
        public static GMap.NET.PointLatLng GetLatLong()
        {
            // Only do the lookup/search if we don't know the values
            if (!_found)
            {
                // Create a new CountryLocation derived dictionary type object
                CountryLocation loc = new CountryLocation();

                // Parse the dictionary.
                loc.Fill();

                // Get the current regional setting region code
                string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;

                // Is the current region in the country list?
                if (loc.ContainsKey(region))
                {
                    // The region name comes from RegionInfo as an uppercase two-letter code, and
                    // the dictionary uses the default case-sensitive comparer, so it matches the
                    // uppercase keys in _raw. For example, a region of "NZ" stores (-41.0, 174.0).
                    // The ContainsKey check above keeps the indexer from throwing
                    // KeyNotFoundException for a region missing from the table.
                    _location = loc[region];
                }
            }

            // This is either the point just matched, a point stored by an earlier call, or the
            // initial default.
            return _location;
        }

        /// <summary>
        ///   Parse the country code dictionary.
        /// </summary>
        private void Fill()
        {
            // Split the text upon newline to get the three fields for each country code
            string[] locations = _raw.Split("\n".ToCharArray());

            // Loop through each location and split by the comma.
            foreach (string location in locations)
            {
                // Split the three fields
                string[] fields = location.Split(COMMA);
                // Any line that does not split into exactly three parts is skipped rather than
                // parsed. For example, an empty line gives one field and is ignored.
                if (fields.Length == 3)
                {
                    // Parse the lat and long
                    double lat = double.Parse(fields[1], CultureInfo.InvariantCulture);
                    // Parsing with the invariant culture reads '.' as the decimal point whatever
                    // the user's culture is. Without it, a culture that uses ',' for decimals
                    // would misread or reject these values. The trailing '\r' left by the newline
                    // split is accepted as trailing white space by the default number style. A
                    // field that is not a number makes double.Parse throw, which stops the fill.
                    double lon = double.Parse(fields[2], CultureInfo.InvariantCulture);

                    // Create a Lat/Long point
                    GMap.NET.PointLatLng pointLL = new GMap.NET.PointLatLng(lat, lon);

                    // Add the lat/Long with the region code - no duplicated code
                    this.Add(fields[0], pointLL);
                }
            }
        }
    }
}

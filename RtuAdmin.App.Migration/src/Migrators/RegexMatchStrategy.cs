/*
 * Pairs primary names with candidate names by comparing formatted forms. Each side's keys are
 * passed through its own IFormatter, and a primary whose formatted name equals a candidate's
 * formatted name is matched. For each match, onMatch receives the original primary and candidate
 * names, and both are removed from the dictionaries the caller passed in. Run returns whether at
 * least one match was made, and the integer values in the dictionaries are not read.
 */
using System;
using System.Collections.Generic;
using RtuAdmin.App.Framework;
using Zalnemex.Utilities.Logging;

namespace RtuAdmin.App.Migration.Migrators
{
    public class RegexMatchStrategy
    {
        readonly IDictionary< string, int > _lhsItems;
        readonly IDictionary< string, int > _rhsItems;
        readonly ILogger _logger;
        readonly IFormatter _lhsFormatter;
        readonly IFormatter _rhsFormatter;
        readonly Action< string, string > _onMatch;
        readonly IReport _report;

        public RegexMatchStrategy( 
            IDictionary< string, int > lhsItems,
            IDictionary< string, int > rhsItems,
            IFormatter lhsFormatter,
            IFormatter rhsFormatter,
            Action< string, string > onMatch,
            IReport report,
            ILogger logger )
        {
            _lhsItems = lhsItems; // primary folder names (used as a source).
            _rhsItems = rhsItems; // candidate folder names (used as a source).
            _logger = logger;
            _lhsFormatter = lhsFormatter;
            _rhsFormatter = rhsFormatter;
            _onMatch = onMatch;
            _report = report;
        }

        public bool Run()
        {
            bool foundMatch = false;

            // Both maps go from formatted name to original name. An empty map on either side means
            // no match can be made.
            IDictionary< string, string > matchingItems = Format( _rhsItems, _rhsFormatter );
            IDictionary< string, string > primaryFolderNames = Format( _lhsItems, _lhsFormatter );
            foreach ( string folderName in primaryFolderNames.Keys )
            { 
                if ( String.IsNullOrEmpty( folderName ) ) { continue; }

                // A formatted name that is itself one of the primary dictionary's original keys is
                // skipped. For example, if formatting leaves PLC1 unchanged, PLC1 is never matched
                // here.
                if ( _lhsItems.ContainsKey( folderName ) )
                {
                    continue;
                }

                if ( !matchingItems.ContainsKey( folderName ) ) { continue; }

                string primaryFolderName = primaryFolderNames[ folderName ];
                _logger.Debug( "Matching '{0}' to '{1}'.", primaryFolderName, folderName );
                _onMatch( primaryFolderName, matchingItems[ folderName ] );
                foundMatch = true;
                // The loop iterates the formatted copy, so removing entries from the caller's
                // dictionaries here does not disturb it.
                _lhsItems.Remove( primaryFolderName );
                _rhsItems.Remove( matchingItems[ folderName ] );
                matchingItems.Remove( folderName );
            }
            return foundMatch;
        }

        /// <summary>
        /// Names that format to an empty string are dropped. If two names format to the same
        /// string, the whole side is discarded: a formatter turning both A-1 and A_1 into A1 makes
        /// this return an empty map, and Run then finds nothing.
        /// </summary>
        IDictionary< string, string > Format( IDictionary< string, int > items, IFormatter formatter )
        {
            var formattedNames = new Dictionary< string, string >();
            foreach ( string name in items.Keys )
            {
                string formattedName = formatter.Format( name );
                if ( String.IsNullOrEmpty( formattedName ) ) { continue; }

                if ( formattedNames.ContainsKey( formattedName ) )
                {
                    _logger.Warn( "Folder names may not be sufficiently unique to match." );
                    return new Dictionary< string, string >();
                }
                formattedNames.Add( formattedName, name );
            }
            return formattedNames;
        }
    }
}

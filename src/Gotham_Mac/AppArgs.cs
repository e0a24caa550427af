/*
 * Recognizes process arguments that carry a printer choice and splits them into named fields.
 * AppArgs reads the process arguments once through NSProcessInfo and caches them, then
 * GetAppArgFor_hpprintercontrol scans them with argIsOurs. The AppArgChosenPrinter constructor
 * parses at once. After that, Name, MakeAndModel, URL and ClientID never change, and any key that
 * is absent stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Foundation;

namespace Gotham_Mac
{
    public class AppArgChosenPrinter
    {
        #region Class Members
        /// <summary>
        /// Marker text searched for in an argument; its length also sets where parsing of the
        /// parameters begins.
        /// </summary>
        private static string ChosenPrinterDomain="hpprintercontrol://";
        #endregion

        #region Static Methods
        /// <summary>
        /// Matches the marker anywhere in the string, not only at its start; a null argument throws
        /// from Contains rather than returning false.
        /// </summary>
        public static bool argIsOurs(string argURI)
        {
            var result = false;

            if (argURI.Contains(ChosenPrinterDomain))
            {
                result = true;
            }
            return result;
        }
        #endregion

        #region Constructor

        public AppArgChosenPrinter(string argURI)
        {
            ParseURI(argURI);
        }
        #endregion

        #region Accessors
        private string _Name;
        public string Name
        {
            get
            {
                return _Name;                
            }
        }
        private string _MakeAndModel;
        public string MakeAndModel
        {
            get
            {
                return _MakeAndModel;
            }
        }
        private string _URL;
        public string URL
        {
            get
            {
                return _URL;
            }
        }

        private string _ClientID;
        public string ClientID
        {
            get
            {
                return _ClientID;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a comma-separated summary of the fields that are set. Only Name has no leading
        /// separator, so with Name null and MakeAndModel "M" the result starts ", MakeAndModel=M",
        /// and with every field null it is empty.
        /// </summary>
        public string Description ()
        {
            string description = "";
            if (_Name != null)
            {
                description+="Name=" + Name;
            }
            if (_MakeAndModel!=null)
            {
                description += ", MakeAndModel="+MakeAndModel;
            }
            if (_URL != null)
            {
                description += ", DeviceUrl=" + URL;
            }
            if (_ClientID != null)
            {
                description += ", ClientID=" + ClientID;
            }

            return description;
        }

        #endregion

        #region Private Methods

        private void ParseURI(string argURI)
        {
            if (argIsOurs(argURI))
            {
                // Skips the marker plus one more character: for the 19-character marker, parsing
                // starts at index 20, and the rest is split on '&' into key=value pieces.
                int uriStart = ChosenPrinterDomain.Count() + 1;
                var allParams = argURI.Substring(uriStart).Split('&');
                _Name = ExtractValue(allParams, "Name=");
                _MakeAndModel = ExtractValue(allParams, "MakeAndModel=");
                _URL = ExtractValue(allParams, "DeviceUrl=");
                _ClientID = ExtractValue(allParams, "ClientID=");
            }
        }

        /// <summary>
        /// Scans every piece and keeps the value from the last piece that contains the prefix, so a
        /// repeated key resolves to its final occurrence; the prefix may sit anywhere within a
        /// piece.
        /// </summary>
        private string ExtractValue(string[] splitArgList,string prefixString)
        {
            string result = null;
            foreach (var splitArg in splitArgList)
            {
                if (splitArg.Contains(prefixString))
                {
                    // Everything after the first '=' is kept as the value; a missing key yields null.
                    var kvp = splitArg.Split(new[] { '=' }, 2);
                    if (kvp.Count() > 1)
                    {
                        result = kvp[1];
                    }
                }
            }
            return result;
        }

        #endregion

    }

    public static class AppArgs
    {

        #region Class Members
        /// <summary>
        /// Cached copy of the process arguments, filled on first use and never refreshed.
        /// </summary>
        private static List<string> gAppArgsList;
        #endregion

        #region Static Getters
        /// <summary>
        /// Returns the last matching argument, parsed, or null when none matches; earlier matches
        /// are parsed and discarded.
        /// </summary>
        public static AppArgChosenPrinter GetAppArgFor_hpprintercontrol()
        {
            AppArgChosenPrinter resultObj=null;
            var appArgList = AppArgsAsList();
            foreach (var arg in appArgList)
            {
                if (AppArgChosenPrinter.argIsOurs(arg))
                {
                    resultObj = new AppArgChosenPrinter(arg);
                }
            }
            return resultObj;
        }

        public static List<string> AppArgsAsList()
        {
            if (gAppArgsList==null)
            {
                gAppArgsList = (new NSProcessInfo()).Arguments.ToList();
            }
            return gAppArgsList;
        }

        #endregion

    }
}

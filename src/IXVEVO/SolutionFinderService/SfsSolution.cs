using SystemIO = System.IO;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

using IXVEVO.SolutionFinderService.Abstractions;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;

namespace IXVEVO.SolutionFinderService
{
    /// <summary>
    /// Sfs solution.
    /// </summary>
    public class SfsSolution : ISfsSolution
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the URI.
        /// </summary>
        /// <value>The URI.</value>
        public string Uri { get; set; }

        /// <summary>
        /// Gets or sets the type of the URI.
        /// </summary>
        /// <value>The type of the URI.</value>
        public string UriType { get; set; }

        /// <summary>
        /// Gets or sets the type of the solution.
        /// </summary>
        /// <value>The type of the solution.</value>
        public string SolutionType { get; set; }

        /// <summary>
        /// The language that solution finder is giving us. Not always what we requested.
        /// </summary>
        public string LanguageCode { get; set; }



        /// <summary>
        /// Initializes a new instance of the <see cref="IXVEVO.SolutionFinderService.SfsSolution"/> class.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="description">Description.</param>
        /// <param name="uri">URI.</param>
        /// <param name="uriType">URI type.</param>
        /// <param name="solutionType">Solution type.</param>
        /// <param name="languageCode">Language Code.</param>
        public SfsSolution(string title, string description, String uri, String uriType, String solutionType, String languageCode)
        {
            Title = title;
            Description = description;
            Uri = uri;
            UriType = uriType;
            SolutionType = solutionType;
            LanguageCode = languageCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IXVEVO.SolutionFinderService.SfsSolution"/> class.
        /// </summary>
        /// <param name="sfsResponse">Sfs response.</param>
        public SfsSolution(JObject sfsResponse)
        {
            // Missing keys cast to null; a null SolutionType then throws on the Equals below.
            SolutionType = (string)sfsResponse["SolutionType"];
            Uri = (string)sfsResponse["Uri"];
            UriType = (string)sfsResponse["UriType"];
            LanguageCode = (string)sfsResponse["lc"];

            // Only a found solution carries a title and description; other kinds get empty strings
            // rather than null.
            if (SolutionType.Equals("SolutionFound"))
            {
                Title = (string)sfsResponse["Title"];
                Description = (string)sfsResponse["Description"];
            }
            else
            {
                Title = string.Empty;
                Description = string.Empty;
            }
        }

        /// <summary>
        /// Launch the solution.
        /// </summary>
        /// <returns>true if the launch succeeded.</returns>
        public bool LaunchSolution(IHPLauncher launcher, ILogHelper logHelper = null)
        {
            bool launchSucceeded = false;
            try
            {
                if (logHelper != null)
                {
                    logHelper.LogInfo(LogLevel.Info, "sfsUriString: " + Uri);
                }

                System.Uri target;
                // Only absolute http or https links are launched; anything else, including null or
                // relative text, is refused before the launcher is called.
                if (!System.Uri.TryCreate(Uri, UriKind.Absolute, out target) ||
                    !(string.Equals(target.Scheme, System.Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) ||
                      string.Equals(target.Scheme, System.Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)))
                {
                    if (logHelper != null)
                    {
                        logHelper.LogError("sfsUriString is not an absolute http or https link: " + Uri);
                    }
                    return false;
                }

                // Passes the original string, not the parsed Uri, so the launcher receives exactly
                // what the service sent.
                launcher.Launch(Uri);

                launchSucceeded = true;
            }
            catch (Exception ex)
            {
                if (logHelper != null)
                {
                    logHelper.LogException(ex.Message, ex);
                }
            }

            return launchSucceeded;
        }
    }
}

// Stand-in for Unity's ad service (UnityEngine.Advertisements), not the service: no ad is fetched or shown.
// Show answers at once with the result that the viewer chose through the host.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        /// <summary>How the viewer ends the next ad; set by the host.</summary>
        public static ShowResult result = ShowResult.Failed;
        public static void Show(string placementId, ShowOptions options) => options.resultCallback(result);
    }
}

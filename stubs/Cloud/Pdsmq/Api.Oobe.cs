// Stand-in for the vendor's telemetry SDK (Pdsmq): the buttons the user clicks, kept as events like the others, and the
// user's opt-in, which pauses or resumes the events.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pdsmq
{
    public partial class Api
    {
        public Task ButtonClickedAsync(string appFlow, string screenPath, string screenName, string screenMode, string controlName, IDictionary<string, string> customParams = null, IDictionary<string, string> localContext = null)
        {
            var fields = new Dictionary<string, string>(localContext ?? new Dictionary<string, string>());
            foreach (var field in customParams ?? new Dictionary<string, string>())
            {
                fields[field.Key] = field.Value;
            }
            fields["app_flow"] = appFlow;
            fields["screen_path"] = screenPath;
            fields["screen_name"] = screenName;
            fields["screen_mode"] = screenMode;
            Record("ButtonClicked", controlName, fields);
            return Task.CompletedTask;
        }

        public Task SetUserOptInAsync(bool optIn)
        {
            IsPaused = !optIn;
            return Task.CompletedTask;
        }
    }
}

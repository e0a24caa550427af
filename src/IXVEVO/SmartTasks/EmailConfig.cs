/*
 * E-mail settings of a Smart Task: recipients in an observable collection, plus subject and
 * message.
 */
using System.Collections.ObjectModel;

namespace IXVEVO.SmartTasks
{
    public class EmailConfig
    {
        public ObservableCollection<string> Tos { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// One destination of a Smart Task (print, e-mail or a cloud repository), which sends the pages
    /// there on its own.
    /// </summary>
    public class ShortcutDestinations
    {
        private readonly Func<ShortcutDestinations, List<IHPFile>, Task<bool>> _send;

        public ShortcutDestinations(string destination, bool isSelected, bool doSendEmail, Func<ShortcutDestinations, List<IHPFile>, Task<bool>> send)
        {
            Destination = destination;
            IsSelected = isSelected;
            DoSendEmail = doSendEmail;
            _send = send;
        }

        /// <summary>
        /// DestinationListItemId.Print, DestinationListItemId.Email or the repository's type.
        /// </summary>
        public string Destination { get; }

        public bool IsSelected { get; }

        public bool DoSendEmail { get; }

        /// <summary>
        /// The repository's type; null for print and e-mail.
        /// </summary>
        public string CloudDestList => DoSendEmail || _send == null ? null : Destination;

        /// <summary>
        /// Why the last send failed.
        /// </summary>
        public SmartTaskConstants.ErrorStatusId Error { get; set; }

        public Task<bool> SendEmailToDestinationAsync(List<IHPFile> files)
        {
            return _send(this, files);
        }

        public Task<bool> SaveToDestinationAsync(List<IHPFile> files)
        {
            return _send(this, files);
        }
    }
}

using System;
using System.Net;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    /// <summary>
    /// The printer's administrator sign-in for this session: when the printer refuses an operation
    /// for want of its administrator password, ShowLogin asks the view for the user and password,
    /// and the operation runs again with them. What was typed is kept until the session is cleared.
    /// </summary>
    public class DeviceAuthenticationVm : BindableBase
    {
        private TaskCompletionSource<NetworkCredential> _request;
        private bool _showLogin;

        /// <summary>
        /// The printer that asks, as the sign-in shows it.
        /// </summary>
        public string Host { get; private set; }

        public string User { get; private set; } = "admin";

        public NetworkCredential Credential { get; private set; }

        /// <summary>
        /// True while the printer waits for its administrator sign-in.
        /// </summary>
        public bool ShowLogin
        {
            get { return _showLogin; }
            private set { SetProperty(ref _showLogin, value); }
        }

        /// <summary>
        /// Runs the operation with the session's sign-in. While it fails on a printer that has an
        /// administrator password, asks for the sign-in and runs it again with what was typed. Null
        /// when the user cancels the sign-in.
        /// </summary>
        public async Task<bool?> Run(string host, bool passwordSet, Func<NetworkCredential, Task<bool>> operation)
        {
            var done = await operation(Credential);
            while (!done && passwordSet)
            {
                Host = host;
                _request = new TaskCompletionSource<NetworkCredential>();
                ShowLogin = true;
                var credential = await _request.Task;
                if (credential == null)
                {
                    return null;
                }
                done = await operation(credential);
                Credential = done ? credential : null;
            }
            return done;
        }

        /// <summary>
        /// The user signs in with what was typed.
        /// </summary>
        public void Login(string user, string password)
        {
            User = user;
            ShowLogin = false;
            _request?.TrySetResult(new NetworkCredential(user, password));
        }

        public void Cancel()
        {
            ShowLogin = false;
            _request?.TrySetResult(null);
        }

        /// <summary>
        /// Forgets the sign-in, so the printer's next refusal asks again.
        /// </summary>
        public void ClearAuthenticationSession()
        {
            Credential = null;
        }
    }
}

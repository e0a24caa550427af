// Stand-in server for the vendor's web services and the printers' web pages: an HttpListener on
// http://127.0.0.1:8977/ (the address CommonConventionsPerServer.xml gives every service) and on
// http://127.0.0.1:80/ (where the code names port 80 itself). Each request goes to the service whose
// path prefix it starts with; every StandInService of this assembly is one. What the services keep lives
// as long as the server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace StandInServices
{
    public class StandInServer : IDisposable
    {
        public const string Address = "http://127.0.0.1:8977/";
        public const string PrinterAddress = "http://127.0.0.1:80/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly List<StandInService> _services;

        public StandInServer()
        {
            _services = typeof(StandInService).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(StandInService)) && !t.IsAbstract)
                .Select(t => (StandInService)Activator.CreateInstance(t))
                .OrderByDescending(s => s.Prefix.Length)
                .ToList();
        }

        public IEnumerable<string> Prefixes => _listener.Prefixes;

        /// <summary>
        /// The service of the type, as this server runs it.
        /// </summary>
        public T Service<T>() where T : StandInService
        {
            return _services.OfType<T>().Single();
        }

        public void Start()
        {
            _listener.Prefixes.Add(Address);
            _listener.Prefixes.Add(PrinterAddress);
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var port = context.Request.Url.Port;
            var service = _services.FirstOrDefault(s => s.Port == port && path.StartsWith(s.Prefix, StringComparison.OrdinalIgnoreCase));
            try
            {
                if (service == null)
                {
                    StandInService.Write(context.Response, 404, "text/plain", "No stand-in service at " + path);
                }
                else
                {
                    service.Handle(context.Request, context.Response, path.Substring(service.Prefix.Length));
                }
            }
            catch (Exception e)
            {
                StandInService.Write(context.Response, 500, "text/plain", e.Message);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }
}

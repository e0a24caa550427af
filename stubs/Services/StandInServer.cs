// Stand-in server for the vendor's web services and the printers' web pages: an HttpListener on
// http://127.0.0.1:8977/ (the address CommonConventionsPerServer.xml gives every service) and on
// http://127.0.0.1:80/ (where the code names port 80 itself). Each request goes to the service whose
// path prefix it starts with; every StandInService of this assembly is one. What the services keep lives
// as long as the server. Where port 80 can't be had (it wants root), the server answers on 8977 alone.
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
        private readonly HttpListener _printerListener = new HttpListener();
        private readonly List<StandInService> _services;

        public StandInServer()
        {
            _services = typeof(StandInService).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(StandInService)) && !t.IsAbstract)
                .Select(t => (StandInService)Activator.CreateInstance(t))
                .OrderByDescending(s => s.Prefix.Length)
                .ToList();
        }

        public IEnumerable<string> Prefixes => _listener.Prefixes.Concat(_printerListener.IsListening ? _printerListener.Prefixes : Enumerable.Empty<string>());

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
            _listener.Start();
            Task.Run(() => Listen(_listener));
            // A printer answers whatever host the request names (the EWS proxy names itself).
            _printerListener.Prefixes.Add(PrinterAddress.Replace("127.0.0.1", "+"));
            try
            {
                _printerListener.Start();
                Task.Run(() => Listen(_printerListener));
            }
            catch (HttpListenerException e)
            {
                Console.Error.WriteLine($"Stand-in services: no printer pages on {PrinterAddress} ({e.Message})");
            }
        }

        public void Dispose()
        {
            foreach (var listener in new[] { _listener, _printerListener })
            {
                if (listener.IsListening)
                {
                    listener.Stop();
                }
                listener.Close();
            }
        }

        private async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var port = context.Request.LocalEndPoint.Port;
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

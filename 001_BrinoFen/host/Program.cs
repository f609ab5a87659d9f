using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Threading;
using System.Web;

namespace BrinoFen.Host
{
    /// <summary>
    /// Does IIS's part for the service and no more: builds the host through ServiceFactory and
    /// opens it at the base address given on the command line.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            ServiceHost host = Open(new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:8080/"));
            Console.WriteLine("AdapterERService listening at " + host.BaseAddresses[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(Uri baseAddress)
        {
            ServiceHost host = new HostFactory().Create(baseAddress);
            foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
                endpoint.Behaviors.Add(new FunctionDispatchBehavior());
            host.Open();
            return host;
        }

        class HostFactory : ServiceFactory
        {
            public ServiceHost Create(Uri baseAddress)
            {
                return CreateServiceHost(typeof(AdapterERService), new[] { baseAddress });
            }
        }
    }

    /// <summary>
    /// Mono's WCF ignores the literal query values of a UriTemplate, so every request would land on
    /// the first operation; this picks the one whose HTTP method and literal query values (such as
    /// function=getlpuinfo) match the request, as .NET's WCF does.
    /// </summary>
    public class FunctionDispatchBehavior : WebHttpBehavior
    {
        protected override WebHttpDispatchOperationSelector GetOperationSelector(ServiceEndpoint endpoint)
        {
            return new FunctionOperationSelector(endpoint);
        }

        class FunctionOperationSelector : WebHttpDispatchOperationSelector
        {
            readonly ServiceEndpoint _endpoint;

            public FunctionOperationSelector(ServiceEndpoint endpoint) : base(endpoint)
            {
                _endpoint = endpoint;
            }

            protected override string SelectOperation(ref Message message, out bool uriMatched)
            {
                var http = (HttpRequestMessageProperty)message.Properties[HttpRequestMessageProperty.Name];
                var query = HttpUtility.ParseQueryString(message.Headers.To.Query);
                foreach (OperationDescription operation in _endpoint.Contract.Operations)
                {
                    var get = operation.SyncMethod.GetCustomAttributes(typeof(WebGetAttribute), false).OfType<WebGetAttribute>().FirstOrDefault();
                    var invoke = operation.SyncMethod.GetCustomAttributes(typeof(WebInvokeAttribute), false).OfType<WebInvokeAttribute>().FirstOrDefault();
                    string method = get != null ? "GET" : invoke.Method;
                    string template = get != null ? get.UriTemplate : invoke.UriTemplate;
                    bool literalsMatch = template.Substring(template.IndexOf('?') + 1).Split('&')
                        .Select(pair => pair.Split('='))
                        .Where(pair => !pair[1].StartsWith("{"))
                        .All(pair => string.Equals(query[pair[0]], pair[1], StringComparison.OrdinalIgnoreCase));
                    if (literalsMatch && string.Equals(http.Method, method, StringComparison.OrdinalIgnoreCase))
                    {
                        uriMatched = true;
                        return operation.Name;
                    }
                }
                uriMatched = false;
                return string.Empty;
            }
        }
    }
}

/*
 * Builds the web HTTP host for AdapterERService, with one endpoint at the base address itself.
 */
using System;

using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace BrinoFen
{
    public class ServiceFactory : WebServiceHostFactory
    {
        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            WebServiceHost host = new WebServiceHost(typeof(AdapterERService), baseAddresses);
            // Binding settings come from the configuration entry named mis, and construction fails
            // if that entry is missing.
            WebHttpBinding webBinding = new WebHttpBinding("mis");
            host.AddServiceEndpoint(typeof(IAdapterERService), webBinding, string.Empty);

            return host;
        }
    }
}

/*
 * Holds a fixed WCF configuration document for a routing service as a public static string.
 */
using System.Resources;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows.Forms;

namespace ManageableServicesConsole.UserControls
{
    public class Templates
    {
        /// <summary>
        /// Configures the routing service with three basicHttpBinding endpoints: datagram-router
        /// endpoints at the base address and at Notify, and a request-reply endpoint at TP. Its
        /// behavior points routing at the filter table named routingTable1, and the client and
        /// bindings sections are left empty.
        /// </summary>
        public static string RouterConfig = @"<configuration><system.serviceModel><services><service name='System.ServiceModel.Routing.RoutingService' behaviorConfiguration='extBehavior'><host><baseAddresses><add baseAddress='http://localhost/Router' /></baseAddresses></host><endpoint name='endpointRequest' address='' binding='basicHttpBinding' contract='System.ServiceModel.Routing.ISimplexDatagramRouter' /><endpoint name='endpointNotify' address='Notify' binding='basicHttpBinding' contract='System.ServiceModel.Routing.ISimplexDatagramRouter' /><endpoint name='endpointTP' address='TP' binding='basicHttpBinding' contract='System.ServiceModel.Routing.IRequestReplyRouter' /></service></services><client></client><bindings></bindings><behaviors><serviceBehaviors><behavior name='extBehavior'><routing filterTableName='routingTable1' /></behavior></serviceBehaviors></behaviors></system.serviceModel></configuration>";
    }
}

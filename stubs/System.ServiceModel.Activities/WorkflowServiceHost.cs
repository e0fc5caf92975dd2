// Stand-in for WF4's WorkflowServiceHost (System.ServiceModel.Activities). A host program is not
// rebuilt: it opens a real endpoint for the named contract, so that the service waits there, and
// runs no workflow; a call gets a fault that says so (see README.md).
using System;
using System.Activities;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml.Linq;

namespace System.ServiceModel.Activities
{
    public class WorkflowServiceHost : ServiceHostBase
    {
        public WorkflowServiceHost(WorkflowService serviceDefinition, params Uri[] baseAddresses)
        {
            this.InitializeDescription(new UriSchemeKeyedCollection(baseAddresses));
        }

        public WorkflowServiceHost(Activity activity, params Uri[] baseAddresses)
        {
            this.InitializeDescription(new UriSchemeKeyedCollection(baseAddresses));
        }

        /// <summary>
        /// An endpoint for the contract, at the address relative to the base address.
        /// </summary>
        public ServiceEndpoint AddServiceEndpoint(XName serviceContractName, Binding binding, string address, Uri listenUri = null, string behaviorConfigurationName = null)
        {
            var contract = ContractDescription.GetContract(typeof(IStandInContract));
            contract.Name = serviceContractName.LocalName;
            contract.Namespace = serviceContractName.NamespaceName;
            var endpoint = new ServiceEndpoint(contract, binding, new EndpointAddress(new Uri(this.BaseAddresses[0], address)));
            this.Description.Endpoints.Add(endpoint);
            return endpoint;
        }

        protected override ServiceDescription CreateDescription(out IDictionary<string, ContractDescription> implementedContracts)
        {
            implementedContracts = new Dictionary<string, ContractDescription>();
            var description = new ServiceDescription { ServiceType = typeof(StandInService), Name = "WorkflowService", Namespace = "http://tempuri.org/" };
            description.Behaviors.Add(new ServiceBehaviorAttribute { IncludeExceptionDetailInFaults = true });
            return description;
        }

        [ServiceContract]
        internal interface IStandInContract
        {
            [OperationContract(Action = "*", ReplyAction = "*")]
            Message Process(Message request);
        }

        internal class StandInService : IStandInContract
        {
            public Message Process(Message request)
            {
                throw new FaultException("This WorkflowServiceHost is a stand-in: it runs no workflow.");
            }
        }
    }
}

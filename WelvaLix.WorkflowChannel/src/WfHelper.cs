/*
 * Runs a workflow whose XAML is loaded from a database repository, as the handler of one WCF
 * request message, and turns the workflow's result into the reply message. GetQuery reads the
 * workflow name from the query string of the incoming address, and GetXamlFromRepository uses that
 * name to fetch the XAML text. The workflow gets a buffered copy of the request as its
 * "_inMessage" argument, and its reply is read back from the output named by OutArgumentName.
 * There are three ways to run it: CreateWorkflowApplication followed by EndRun for the
 * asynchronous path, Run for a blocking WorkflowApplication, and WorkflowInvoker for a single
 * blocking invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text;
using System.Activities;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Threading;
using System.Activities.XamlIntegration;
using System.Diagnostics;
using WelvaLix.EnterpriseVariables;
using Variable = WelvaLix.EnterpriseVariables.Variable;

namespace WelvaLix.WorkflowChannel
{
    public class WfHelper
    {
        /// <summary>
        /// Output name that EndRun, Run and WorkflowInvoker look up to find the reply. The fault
        /// text in EndRun names "_outMessage" literally, so that text does not follow if this field
        /// changes.
        /// </summary>
        public static string OutArgumentName = "_outMessage";

        /// <summary>
        /// Returns the address query as a dictionary whose keys are lowercased and whose values are
        /// kept as given. For example "?xaml=Order;Mode=x" becomes {"xaml":"Order", "mode":"x"}.
        /// </summary>
        private static Dictionary<string, string> GetQuery(Message message)
        {
            string query = string.Empty;

            // WCF service created using [ServiceContract]
            using (OperationContextScope scope = new OperationContextScope((OperationContext)null))
            {
                // Opening a scope with a null context and then reading the scope's nonpublic
                // fields gives the OperationContext that was current before this scope. That
                // context is the source of the "IncomingVia" address.
                BindingFlags bf = BindingFlags.Instance | BindingFlags.NonPublic;
                object originalScope = scope.GetType().GetField("originalScope", bf).GetValue(scope);
                if (originalScope != null)
                {
                    OperationContext originalContext = originalScope.GetType().GetField("originalContext", bf).GetValue(originalScope) as OperationContext;
                    if (originalContext != null && originalContext.IncomingMessageProperties.ContainsKey("IncomingVia"))
                    {
                        query = (originalContext.IncomingMessageProperties["IncomingVia"] as Uri).Query;
                        // Trim strips every '?' at either end, not only the leading one.
                        query = query.Trim(new char[] { '?' });
                    }
                }
            }

            // WCF service created using full manual "Activities" method, e.g. enabling remote WF
            if (string.IsNullOrEmpty(query))
            {
                // Fallback to the message's To header. WorkflowRequestChannel fills this header
                // through RemoteAddress.ApplyTo before it calls into this class.
                query = message.Headers.To.Query;
                query = query.Trim(new char[] { '?' });
            }

            if (string.IsNullOrEmpty(query)) throw new Exception("The uri.query is empty");

            // Both ';' and '&' separate pairs, and empty entries such as those from "a=1;;b=2" are
            // dropped.
            string[] aquery = query.Split(new char[] { ';', '&' }, StringSplitOptions.RemoveEmptyEntries);
            // Each pair must contain '='. A pair without one makes i[1] throw
            // IndexOutOfRangeException, and text after a second '=' is dropped, so "a=b=c" gives
            // "b". Keys that repeat without regard to case make ToDictionary throw
            // ArgumentException.
            Dictionary<string, string> dic = aquery.Select(x => x.Split('=')).ToDictionary(i => i[0].ToLower(), i => i[1]);
            if (!dic.ContainsKey("xaml")) throw new Exception("Missing 'xaml' value in the uri.query expression");
            return dic;
        }

        /// <summary>
        /// Builds, but does not start, a WorkflowApplication for the request. It returns null when
        /// the XAML loads to no activity, and the caller then starts it with BeginRun.
        /// </summary>
        public static WorkflowApplication CreateWorkflowApplication(Message message, string connectionString)
        {
            WorkflowApplication wfapp = null;
            Dictionary<string, string> dic = WfHelper.GetQuery(message);

            string name = dic.FirstOrDefault(k => k.Key.Equals("xaml")).Value;

            Message mcopy = null;
            // CreateBufferedCopy reads the original message, which can't be read a second time.
            // The copy is what the workflow receives.
            using (MessageBuffer messageBuffer = message.CreateBufferedCopy(int.MaxValue))
            {
                mcopy = messageBuffer.CreateMessage();
            }

            string content = WfHelper.GetXamlFromRepository(name, connectionString);

            Activity wf = null;
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(content)))
            {
                wf = ActivityXamlServices.Load(ms);
            }

            if (wf != null)
            { 
                Dictionary<string, object> diargs = new Dictionary<string, object>();
                diargs.Add("_inMessage", mcopy);

                wfapp = new WorkflowApplication(wf, diargs);
                // This Completed handler only traces the outputs. EndRun and Run replace it with
                // handlers that build the reply.
                wfapp.Extensions.Add(new ConsoleTrackingParticipant());
                wfapp.Idle = delegate(WorkflowApplicationIdleEventArgs args)
                {
                    Trace.WriteLine(string.Format("[{0}] Worfklow '{1}' Idle", args.InstanceId, name));
                };
                wfapp.Completed = delegate(WorkflowApplicationCompletedEventArgs args)
                {
                    Trace.WriteLine(string.Format("[{0}] Worfklow '{1}' Completed, state = {2}", args.InstanceId, name, args.CompletionState.ToString()));

                    if (args.Outputs != null && args.Outputs.Count > 0)
                    {
                        foreach (KeyValuePair<string, object> i in args.Outputs)
                        {
                            Trace.WriteLine(string.Format("  {0} = {1}", i.Key, (i.Value == null ? "(null)" : i.Value.ToString())));
                        }
                    }
                };
                wfapp.OnUnhandledException = delegate(WorkflowApplicationUnhandledExceptionEventArgs args)
                {
                    Trace.WriteLine(string.Format("[{0}] Worfklow '{1}' UnhandledException '{2}'", args.InstanceId, name, args.UnhandledException.Message));

                    // Terminate ends the instance, so Completed then fires with the Faulted state
                    // and a TerminationException, which the reply handlers turn into a fault
                    // message.
                    return UnhandledExceptionAction.Terminate;
                };
                wfapp.Aborted = delegate(WorkflowApplicationAbortedEventArgs args)
                {
                    Trace.WriteLine(string.Format("[{0}] Worfklow '{1}' Aborted, reason = {2}", args.InstanceId, name, args.Reason));
                };
            }

            return wfapp;
        }

        /// <summary>
        /// Finishes the asynchronous path started by WorkflowRequestChannel.BeginRequest. It finds
        /// the WorkflowApplication and the original request through nonpublic members of the async
        /// result and its AsyncState, and then blocks until the workflow completes.
        /// </summary>
        public static Message EndRun(IAsyncResult result)
        {
            ManualResetEvent wfc = new ManualResetEvent(false);
            Message requestMessage = null;

            BindingFlags bf = BindingFlags.Instance | BindingFlags.NonPublic;
            Type runAsyncResultType = typeof(WorkflowApplication).GetNestedType("RunAsyncResult", bf);
            WorkflowApplication wfapp = runAsyncResultType.BaseType.GetProperty("Instance", bf).GetValue(result, null) as WorkflowApplication;

            // The AsyncState must expose a nonpublic instance field named "Rpc" whose value is a
            // ProxyRpc. Its Request field is the request message, and that message supplies the
            // version and action for any fault reply.
            object proxyRpc = result.AsyncState.GetType().GetField("Rpc", bf).GetValue(result.AsyncState);
            Type proxyRpcType = Type.GetType("System.ServiceModel.Dispatcher.ProxyRpc, System.ServiceModel, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
            FieldInfo request = proxyRpcType.GetField("Request", bf);
            requestMessage = request.GetValue(proxyRpc) as Message;

            // Assigning this handler overwrites the tracing handler set in
            // CreateWorkflowApplication. Each fault reply uses the request action plus "Response"
            // as its action, so "urn:Get" becomes "urn:GetResponse".
            wfapp.Completed = delegate(WorkflowApplicationCompletedEventArgs args)
            {
                if (args.CompletionState == ActivityInstanceState.Faulted)       // unhandled exception
                {
                    requestMessage = Message.CreateMessage(requestMessage.Version,
                        MessageFault.CreateFault(new FaultCode("Workflow"), args.TerminationException.Message),
                        requestMessage.Headers.Action + "Response");
                }
                else if (args.CompletionState == ActivityInstanceState.Canceled)   // workflow has been canceled
                {
                    requestMessage = Message.CreateMessage(requestMessage.Version,
                        MessageFault.CreateFault(new FaultCode("Workflow"), "Workflow has been canceled"),
                        requestMessage.Headers.Action + "Response");
                }
                else if (args.CompletionState == ActivityInstanceState.Closed)          // workflow has been completed
                {
                    Trace.WriteLine(string.Format("[{0}] Workflow has been completed", wfapp.Id));

                    if (args.Outputs != null && args.Outputs.Count > 0 && args.Outputs.ContainsKey(WfHelper.OutArgumentName) && args.Outputs[WfHelper.OutArgumentName] != null)
                    {
                        requestMessage = args.Outputs[WfHelper.OutArgumentName] as Message;
                    }
                    else
                    {
                        requestMessage = Message.CreateMessage(requestMessage.Version,
                             MessageFault.CreateFault(new FaultCode("Workflow"), "Missing '_outMessage' argument"),
                             requestMessage.Headers.Action + "Response");
                    }
                }
                else
                {
                    // Any state other than Faulted, Canceled or Closed returns without setting the
                    // event, so the wait below continues.
                    return;
                }

                wfc.Set();
            };

            wfapp.EndRun(result);

            // This wait has no timeout. The call returns only once the handler above has set the
            // event.
            wfc.WaitOne();

            return requestMessage;
        }

        /// <summary>
        /// Runs the workflow and blocks until Completed sets the reply, or throws TimeoutException
        /// when the timeout passes first. Here a workflow that closes without "_outMessage" gets an
        /// empty reply whose action is the request action plus "Response".
        /// </summary>
        public static Message Run(WorkflowApplication wfa, TimeSpan timeout, Message request)
        {
            ManualResetEvent wfc = new ManualResetEvent(false);
            Message replyMessage = null;

            wfa.Completed = delegate(WorkflowApplicationCompletedEventArgs args)
            {
                if (args.CompletionState == ActivityInstanceState.Faulted)       // unhandled exception
                {
                    replyMessage = Message.CreateMessage(request.Version,
                        MessageFault.CreateFault(new FaultCode("Workflow"), args.TerminationException.Message),
                        request.Headers.Action + "Response");
                }
                else if (args.CompletionState == ActivityInstanceState.Canceled)   // workflow has been canceled
                {
                    replyMessage = Message.CreateMessage(request.Version,
                        MessageFault.CreateFault(new FaultCode("Workflow"), "Workflow has been canceled"),
                        request.Headers.Action + "Response");
                }
                else if (args.CompletionState == ActivityInstanceState.Closed)          // workflow has been completed
                {
                    Trace.WriteLine(string.Format("[{0}] Workflow has been completed", wfa.Id));

                    if (args.Outputs != null && args.Outputs.Count > 0 && args.Outputs.ContainsKey(WfHelper.OutArgumentName) && args.Outputs[WfHelper.OutArgumentName] != null)
                    {
                        replyMessage = args.Outputs[WfHelper.OutArgumentName] as Message;
                    }
                    else
                    {
                        replyMessage = Message.CreateMessage(request.Version,
                             request.Headers.Action + "Response");
                    }
                }
                else
                {
                    return;
                }

                wfc.Set();
            };
            
            // The timeout passed to Run covers only starting the workflow. Waiting for it to
            // complete is bounded by the WaitOne call below.
            wfa.Run(timeout);

            // WaitOne rejects a TimeSpan longer than Int32.MaxValue milliseconds, so
            // TimeSpan.MaxValue is mapped to an infinite wait.
            if (!wfc.WaitOne(timeout == TimeSpan.MaxValue ? Timeout.InfiniteTimeSpan : timeout))
                throw new TimeoutException(string.Format("[{0}] Workflow has not been completed within {1}", wfa.Id, timeout));

            return replyMessage;
        }

        /// <summary>
        /// Runs the workflow synchronously with WorkflowInvoker.Invoke, where the timeout covers
        /// the whole run. It returns null when the XAML loads to no activity. It also returns null
        /// when outputs exist but none named OutArgumentName holds a non-null Message.
        /// </summary>
        public static Message WorkflowInvoker(Message message, string connectionString, TimeSpan timeout)
        {
            Message resultMessage = null;

            Dictionary<string, string> dic = WfHelper.GetQuery(message);

            string name = dic.FirstOrDefault(k => k.Key.Equals("xaml")).Value;

            Message requestMessage = null;
            using (MessageBuffer messageBuffer = message.CreateBufferedCopy(int.MaxValue))
            {
                requestMessage = messageBuffer.CreateMessage();
            }

            string content = WfHelper.GetXamlFromRepository(name, connectionString);

            Activity wf = null;
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(content)))
            {
                wf = ActivityXamlServices.Load(ms);
            }

            if (wf != null)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                args.Add("_inMessage", requestMessage);

                // Invoke throws if the workflow faults or the timeout passes. No fault reply is
                // built here, unlike in Run and EndRun.
                IDictionary<string, object> wfResult = System.Activities.WorkflowInvoker.Invoke(wf, args, timeout);

                Trace.WriteLine(string.Format("WorkflowInvoker '{0}' has been completed", name));

                if (wfResult != null && wfResult.Count > 0)
                {
                    foreach (KeyValuePair<string, object> i in wfResult)
                    {
                        Trace.WriteLine(string.Format("  {0} = {1}", i.Key, (i.Value == null ? "(null)" : i.Value.ToString())));
                    }

                    if (wfResult.ContainsKey(OutArgumentName) && wfResult[OutArgumentName] != null)
                    {
                        resultMessage = wfResult[OutArgumentName] as Message;
                    }
                }
                else
                {
                    // An empty reply is built only when the workflow returns no outputs at all. It
                    // uses the original message's version with the request action plus "Response".
                    resultMessage = Message.CreateMessage(message.Version, message.Headers.Action + "Response");
                }
            }

            return resultMessage;
        }

        /// <summary>
        /// Looks up the workflow by name and returns its runtimeValue as the XAML text. It throws,
        /// after tracing the error, when no row matches or the text is null or empty.
        /// </summary>
        private static string GetXamlFromRepository(string name, string connectionString)
        {
            string content = null;

            using (RepositoryDataContext ctx = new RepositoryDataContext(connectionString))
            {
                // Only rows whose category equals 1 are searched, and names compare without regard
                // to case. When several rows match, FirstOrDefault takes the first one.
                Variable v = ctx.Variables.FirstOrDefault(x => x.category == 1 && string.Compare(x.name, name, true) == 0);

                if (v == null)
                {
                    string err = string.Format("Workflow '{0}' doesn't exist in the Repository", name);
                    Trace.WriteLine(err);

                    throw new Exception(err);
                }

                content = v.runtimeValue;

                if (string.IsNullOrEmpty(content))
                {
                    string err = string.Format("Workflow '{0}' is empty", name);
                    Trace.WriteLine(err);

                    throw new Exception(err);
                }
            }

            return content;
        }
    }
}

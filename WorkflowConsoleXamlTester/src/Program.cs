/*
 * Loads a XAML document from a named memory-mapped file and runs it in this console. When
 * IsWorkflowService finds a WorkflowService or Receive element, the document is hosted as a WCF
 * service on the first free local port; otherwise it runs as a plain workflow through
 * WorkflowApplication. Main decodes the bytes once, then loops: it starts the workflow or opens
 * the host, blocks on an AutoResetEvent that the completion, abort, close or fault handlers set,
 * and after Enter starts the same document again. GetContractName supplies the endpoint contract
 * on the service path, and DeserializeXamlString builds the hosted object. An exception ends the
 * inner loop, and after Enter the outer loop rereads the mapped file and starts over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.ServiceModel;
using System.ServiceModel.Activities;
using System.ServiceModel.Activities.Description;
using System.ServiceModel.Activities.Tracking;
using System.ServiceModel.Activities.Tracking.Configuration;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xaml;
using System.Activities;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Activities.XamlIntegration;
using System.Xml.Linq;
using System.Activities.Debugger;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Reflection;

namespace WorkflowConsoleXamlTester
{
    public class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Declared outside both loops so the finally block can close whichever host was opened
            // last.
            WorkflowServiceHost host = null;
            // The process id in the title tells several host windows apart.
            Console.Title = string.Format("Workflow host process {0}", Process.GetCurrentProcess().Id);

            // args[0] names the memory-mapped file and args[1] gives the number of bytes to read
            // from it; both must be present and non-empty.
            if (args == null || args.Length < 2 || string.IsNullOrEmpty(args[0]) || string.IsNullOrEmpty(args[1]))
                throw new ArgumentNullException("Missing xaml definition");

            // Sized once from args[1] and reused on every pass. For example, "4096" reads 4096
            // bytes from offset 0 of the view. Convert.ToInt32 runs outside the try, so a
            // non-numeric count ends the process.
            byte[] text = new byte[Convert.ToInt32(args[1])];
            while (true)
            {
                // Registered again on every outer pass. For a failed load other than the named
                // resources assembly, the handler takes the simple name before the first comma,
                // for example "Foo, Version=..." gives "Foo", and loads Foo.dll from a fixed
                // folder if it exists. Returning null lets the load fail as usual.
                AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                {
                    string name = e.Name.Split(',')[0].Trim();
                    if (name != "Microsoft.XmlNotepad.resources")
                    {
                        Trace.WriteLine(string.Format("ResolveInternalAssembly: missing = '{0}'", e.Name));
                        string dir = @"c:\temp\ManageableServicesConsole";
                        string path = dir + "\\" + name + ".dll";
                        if (File.Exists(path))
                        {
                            Trace.WriteLine(string.Format("ResolveInternalAssembly: loading '{0}'", path));
                            return Assembly.LoadFrom(path);
                        }
                    }
                    return null;
                };

                try
                {
                    // OpenExisting needs a map already created under this name by another process;
                    // if none exists, it throws and the catch below reports it.
                    using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(args[0].Trim()))
                    {
                        using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor())
                        {
                            // Copies exactly text.Length bytes from the start of the view; a view
                            // shorter than the buffer makes ReadArray throw.
                            accessor.ReadArray<byte>(0, text, 0, text.Length);
                        }
                    }

                    // Decoded as UTF-8, as the raw bytes are read by the plain workflow path. The
                    // XML readers below parse this string.
                    string xaml = Encoding.UTF8.GetString(text);
                    // Decided once per outer pass, so every repetition of the inner loop takes the
                    // same branch with the same document.
                    bool isWorkflowService = IsWorkflowService(xaml);

                    while (true)
                    {
                        // A new, unsignaled event on each repetition, so WaitOne below blocks
                        // until one of this repetition's handlers fires.
                        var syncEvent = new AutoResetEvent(false);

                        // Create and start the workflow application
                        if (!isWorkflowService)
                        {
                            Console.ForegroundColor = ConsoleColor.Yellow;
                            Console.WriteLine("Deserializing xaml (Creating activity) ...");
                            Console.ResetColor();

                            // Load xaml
                            Activity activity = null;
                            // The plain workflow is loaded from the raw bytes, which the XAML
                            // reader decodes as UTF-8 like the string above.
                            using (var ms = new MemoryStream(text))
                            {
                                activity = ActivityXamlServices.Load(ms);
                            }

                            Console.ForegroundColor = ConsoleColor.Yellow;
                            Console.WriteLine("Creating workflow application ...");
                            Console.ResetColor();

                            var application = new WorkflowApplication(activity);

                            Console.ForegroundColor = ConsoleColor.Yellow;
                            Console.WriteLine("Workflow instance is ready to run");
                            Console.ResetColor();

                            application.Completed = e =>
                            {
                                Console.ForegroundColor = ConsoleColor.Green;
                                Console.WriteLine("Worfklow Completed\r\n");
                                Console.ResetColor();
                                syncEvent.Set();
                            };

                            // Returning Terminate ends the instance, after which
                            // WorkflowApplication raises Completed, and that handler sets the
                            // event.
                            application.OnUnhandledException = e =>
                            {
                                Console.ForegroundColor = ConsoleColor.Red;
                                Console.WriteLine("UnhandledException\r\n" + e.UnhandledException.ToString());
                                Console.ResetColor();
                                return UnhandledExceptionAction.Terminate;
                            };

                            application.Aborted = e =>
                            {
                                Console.ForegroundColor = ConsoleColor.Blue;
                                Console.WriteLine("Worfklow Aborted\r\n" + e.Reason);
                                Console.ResetColor();
                                syncEvent.Set();
                            };

                            // Run returns at once while the workflow executes on another thread,
                            // which is why the wait below is needed.
                            application.Run();

                            Console.ForegroundColor = ConsoleColor.Yellow;
                            Console.WriteLine("Workflow is running ....\r\n");
                            Console.ResetColor();
                        }
                        else
                        {
                            // Find the first port of the range that is not listening
                            string strUri = null;
                            var properties = IPGlobalProperties.GetIPGlobalProperties();
                            IPEndPoint[] ipInfo = properties.GetActiveTcpListeners();
                            // Tried in order; for example, if 8981 and 8982 are listening, the
                            // service uses 8983. If all ten are busy, strUri stays null and the
                            // Uri constructor below throws, which the outer catch reports.
                            int[] rangeOfPorts = new int[] { 8981, 8982, 8983, 8984, 8985, 8986, 8987, 8988, 8989, 8990 };

                            for (int i = 0; i < rangeOfPorts.Length; i++)
                            {
                                // Only the port number is compared, so a listener on any local
                                // address marks that port as taken.
                                var ip = ipInfo.FirstOrDefault(p => p.Port == rangeOfPorts[i]);
                                if (ip == null)
                                {
                                    strUri = string.Format("http://localhost:{0}/Service", rangeOfPorts[i]);
                                    break;
                                }
                            }
                            // With no Receive in the document this is null, and reading LocalName
                            // throws; the outer catch reports that as well.
                            var name = GetContractName(xaml);
                            Console.WriteLine("ServiceContractName = {0}, namespace = {1}", name.LocalName, name.Namespace);

                            // xaml is a wf service
                            object deserializedObject = DeserializeXamlString(xaml);
                            // A document whose root is a WorkflowService loads as a
                            // WorkflowService object and is hosted as it is.
                            if (deserializedObject is WorkflowService)
                            {
                                var service = deserializedObject as WorkflowService;
                                host = new WorkflowServiceHost(service, new Uri(strUri));
                            }
                            else
                            {
                                // create a workflow service
                                ActivityBuilder theBuilder = deserializedObject as ActivityBuilder;
                                // A document with x:Class comes back as an ActivityBuilder from the
                                // builder reader, and its Implementation becomes the hosted body;
                                // any other document is the activity itself.
                                var theActivity = theBuilder != null ? theBuilder.Implementation : (Activity)deserializedObject;
                                host = new WorkflowServiceHost(theActivity, new Uri(strUri));
                            }
                            // Publishes service metadata over HTTP GET at the base address.
                            host.Description.Behaviors.Add(new ServiceMetadataBehavior { HttpGetEnabled = true });
                            // The empty relative address puts the BasicHttpBinding endpoint at the
                            // base URI, bound to the contract named by the Receive.
                            host.AddServiceEndpoint(name, new BasicHttpBinding(), "");

                            // On this path nothing else sets the event, so the wait below lasts
                            // until the host closes or faults.
                            host.Closed += (source, e) =>
                            {
                                Console.ForegroundColor = ConsoleColor.Red;
                                Console.WriteLine("Host has been closed");
                                Console.ResetColor();
                                syncEvent.Set();
                            };

                            host.Faulted += (source, e) =>
                            {
                                Console.ForegroundColor = ConsoleColor.Red;
                                Console.WriteLine("Host has been aborted");
                                Console.ResetColor();
                                syncEvent.Set();
                            };

                            // Unmatched messages are only printed; they do not end the wait.
                            host.UnknownMessageReceived += (source, e) =>
                            {
                                Console.ForegroundColor = ConsoleColor.Red;
                                Console.WriteLine(e.Message);
                                Console.ResetColor();
                            };

                            host.Open();

                            Console.ForegroundColor = ConsoleColor.Yellow;
                            Console.WriteLine("Service waiting at: " + strUri);
                            Console.ResetColor();
                        }

                        // Wait for the workflow to finish
                        syncEvent.WaitOne();

                        Console.ForegroundColor = ConsoleColor.Yellow;
                        Console.WriteLine("\r\nWorkflow has been completed. Please, press any key to repeat again or CtrlC to exit");
                        Console.ResetColor();
                        // Enter starts the next repetition with the same decoded document.
                        Console.ReadLine();
                    }
                }
                catch (Exception ex)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine(ex.Message);
                    Console.ResetColor();
                }
                finally
                {
                    // Keeps the error on screen until Enter, then closes any host before the outer
                    // loop rereads the mapped file.
                    Console.ReadLine();
                    if (host != null) host.Close();
                }
            }
        }

        /// <summary>
        /// Chains three readers over the same text. Line info is turned on because the debugger
        /// reader attaches source locations, and it also reads the text through its own
        /// StringReader. The builder reader then turns an x:Class document into an ActivityBuilder,
        /// and XamlServices.Load builds the object graph from the result.
        /// </summary>
        static object DeserializeXamlString(string text)
        {
            XamlXmlReaderSettings settings = new XamlXmlReaderSettings() { ProvideLineInfo = true };
            using (XamlXmlReader xamlXmlReader = new XamlXmlReader(XmlReader.Create(new StringReader(text)), settings))
            using (XamlDebuggerXmlReader xamlDebuggerXmlReader = new XamlDebuggerXmlReader(xamlXmlReader, new StringReader(text)))
            using (XamlReader xamlBuilderReader = ActivityXamlServices.CreateBuilderReader(xamlDebuggerXmlReader))
            {
                return XamlServices.Load(xamlBuilderReader);
            }
        }

        /// <summary>
        /// Matches element names in any namespace and stops at the first hit. For example, a plain
        /// Activity root with a nested Receive returns true. Read never moves onto attributes, so
        /// an attribute with either name does not count.
        /// </summary>
        static bool IsWorkflowService(string xaml)
        {
            using (var reader = XmlReader.Create(new StringReader(xaml)))
            {
                while (reader.Read())
                {
                    if (reader.LocalName == "WorkflowService")
                    {
                        return true;
                    }
                    else if (reader.LocalName == "Receive")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the contract name of the first Receive, resolving a prefixed value against the
        /// prefixes collected so far. Returns null when no Receive object appears.
        /// </summary>
        static XName GetContractName(string xaml)
        {
            // Prefixes are collected in document order before the Receive is reached. A prefix
            // declared again replaces the earlier declaration.
            Dictionary<string, string> namespaces = new Dictionary<string, string>();
            using (var reader = XmlReader.Create(new StringReader(xaml)))
            {
                // XamlXmlReader reports namespace declarations as separate nodes, which fills the
                // prefix map.
                XamlXmlReader xamlReader = new XamlXmlReader(reader);
                while (xamlReader.Read())
                {
                    if (xamlReader.Namespace != null)
                    {
                        namespaces[xamlReader.Namespace.Prefix] = xamlReader.Namespace.Namespace;
                    }
                    else if (xamlReader.Type != null && xamlReader.Type.UnderlyingType == typeof(Receive))
                    {
                        // Reads on to the end of the document, not only the Receive's own members,
                        // so the first ServiceContractName met after the Receive starts is used.
                        while (xamlReader.Read())
                        {
                            if (xamlReader.Member != null && xamlReader.Member.Name == "ServiceContractName")
                            {
                                // Moves from the member node to its content; only a plain string
                                // value is accepted.
                                xamlReader.Read();
                                if (xamlReader.NodeType == System.Xaml.XamlNodeType.Value && xamlReader.Value != null)
                                {
                                    string value = (string)xamlReader.Value;
                                    string[] parts = value.Split(new char[] { ':' }, 2);
                                    // Splits at the first colon only. For example, "c:IService"
                                    // with c declared as "urn:contracts" gives namespace
                                    // "urn:contracts" and local name "IService". A prefix that was
                                    // never declared makes the dictionary lookup throw. A value
                                    // without a colon is passed to XName.Get unchanged, which also
                                    // accepts the "{namespace}name" form.
                                    return XName.Get((parts.Length == 2) ? "{" + namespaces[parts[0]] + "}" + parts[1] : value);
                                }
                            }
                        }
                        // Reached only when the document ends without a usable ServiceContractName
                        // value after the Receive.
                        throw new XamlException("Receive activity doesn't have a ServiceContractName");
                    }
                }
            }
            // No Receive object in the document.
            return null;
        }
    }
}

/*
 * Tests the console's static variables API, This, against rows written into the repository. It
 * covers stored expressions, collection items, input checks, workflow execution, scope filtering
 * and type lookup. This keeps its connection and scopes in static properties, so the constructor
 * resets them before each test, and the tests that change the scopes rely on that reset.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Reflection;
using PrivoTo.MSCore.Services;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The console's variables API, PrivoTo.MSCore.Services.This, which reads the stored
    /// defaultValue through the given SQL.
    /// </summary>
    public class ConsoleServicesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every one. A null
        /// application scope with environment 0 is the scope the missing-row message shows as [*,
        /// 0].
        /// </summary>
        public ConsoleServicesTests()
        {
            This.ConnectionString = Repository.ConnectionString;
            This.ApplicationScope = null;
            This.EnvironmentScope = 0;
        }

        [Fact]
        public void Get_evaluates_the_stored_default_value()
        {
            Repository.AddVariable("cs.Answer", "Int32", "20 + 22");

            // The stored text 20 + 22 is evaluated, not returned, so the generic, the object and
            // the DataContext overloads all give 42.
            Assert.Equal(42, This.Get<int>("cs.Answer"));
            Assert.Equal(42, This.Get("cs.Answer"));
            using (var context = new DataContext(Repository.ConnectionString))
                Assert.Equal(42, This.Get(context, "cs.Answer"));
        }

        [Fact]
        public void GetItem_reads_one_item_of_a_collection()
        {
            // The default value is a VB collection initializer. GetItem takes a zero-based index,
            // so 1 gives y.
            Repository.AddVariable("cs.List", "System.Collections.Generic.List<System.String>", "New List(Of String) From {\"x\", \"y\"}");

            Assert.Equal("y", This.GetItem<string>("cs.List", 1));
        }

        [Fact]
        public void Get_with_inputs_takes_only_the_expression_result()
        {
            Repository.AddVariable("cs.Now", "Int32", "DateTime.MaxValue.Year");

            // An empty input dictionary is accepted for a plain expression, but any input, here
            // inp0, throws ArgumentException.
            Assert.Equal(9999, This.Get<int>("cs.Now", new Dictionary<string, object>()));
            Assert.Throws<ArgumentException>(() => This.Get<int>("cs.Now", new Dictionary<string, object> { { "inp0", 1 } }));
        }

        [Fact]
        public void Exec_runs_the_stored_workflow_with_its_inputs()
        {
            // Category 1 marks a stored workflow. Exec passes the dictionary as its in-arguments
            // and returns its out-arguments, so 3 and 4 give sum 7, and a null dictionary works
            // for a workflow that takes no inputs.
            Repository.AddVariable("cs.Add", "System.Collections.Generic.IDictionary<System.String, System.Object>", EnterpriseVariablesTests.AddWorkflow, category: 1);

            Assert.Equal(7, This.Exec("cs.Add", new Dictionary<string, object> { { "inp0", 3 }, { "inp1", 4 } })["sum"]);

            Repository.AddVariable("cs.Greet", "System.Collections.Generic.IDictionary<System.String, System.Object>", EnterpriseVariablesTests.GreetWorkflow, category: 1);
            Assert.Equal("Grüße aus Zürich", This.Exec("cs.Greet", null)["text"]);
        }

        [Fact]
        public void A_row_of_another_scope_is_not_found()
        {
            // The row belongs to App.Orders in environment 2. It is not found with the default
            // scopes, nor with only the application set; it is found only once both scopes match.
            Repository.AddVariable("cs.Scoped", "String", "\"scoped\"", applicationScope: "App.Orders", environmentScope: 2);

            Assert.Equal("Variable [*, 0]cs.Scoped doesn't exist in the repository", Assert.Throws<Exception>(() => This.Get("cs.Scoped")).Message);
            This.ApplicationScope = "App.Orders";
            Assert.Throws<Exception>(() => This.Get("cs.Scoped"));
            This.EnvironmentScope = 2;
            Assert.Equal("scoped", This.Get<string>("cs.Scoped"));
        }

        [Fact]
        public void The_row_of_the_own_scope_wins_over_the_wildcard_row()
        {
            // Both rows share a name, so each gets its own id; with an id, the second AddVariable
            // does not delete the first. With the scopes set to the second row's, both Get
            // overloads read that row's value.
            Repository.AddVariable("cs.Override", "String", "\"default\"", id: "00000000-0000-0000-0000-0000000000c1");
            Repository.AddVariable("cs.Override", "String", "\"orders\"", applicationScope: "App.Orders", environmentScope: 2, id: "ffffffff-0000-0000-0000-0000000000c1");
            This.ApplicationScope = "App.Orders";
            This.EnvironmentScope = 2;

            Assert.Equal("orders", This.Get("cs.Override"));
            Assert.Equal("orders", This.Get<string>("cs.Override", new Dictionary<string, object>()));
        }

        [Fact]
        public void A_type_is_found_past_an_assembly_whose_types_cannot_all_load()
        {
            // The console's own assembly holds types that need the WPF designer, which Mono lacks.
            Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XamlTesterLauncher.exe"));

            // GetType must still find a type by its full name in the launcher assembly loaded
            // above.
            Assert.Equal("XamlTesterLauncher.Program", VariablesHelper.GetType("XamlTesterLauncher.Program", true).FullName);
        }
    }
}

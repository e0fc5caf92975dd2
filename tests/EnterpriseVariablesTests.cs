/*
 * Tests EVar and EConfig reading and writing enterprise variables in the test repository. It
 * covers expression evaluation, collection items, runtime values and their refusals, workflow
 * execution, the stored row, and choosing between scopes. The two XAML constants are also used by
 * ConsoleServicesTests, which stores them as category 1 rows. Each test writes its own names
 * through Repository.AddVariable, which first deletes rows of that name, so reruns start from the
 * same rows.
 */
using System;
using System.Collections.Generic;
using WelvaLix.EnterpriseVariables;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The enterprise variables through EVar and EConfig on the self-hosted path (scope "*",
    /// environment 1).
    /// </summary>
    public class EnterpriseVariablesTests
    {
        /// <summary>
        /// xUnit creates a fresh instance for each test, so the connection is set again before
        /// every test.
        /// </summary>
        public EnterpriseVariablesTests()
        {
            // Under Mono, System.Web (which SetScope asks whether it is hosted) hides the
            // configuration file from ConfigurationManager, so the connection is given here.
            This.ConnectionString = Repository.ConnectionString;
        }

        /// <summary>
        /// The workflow takes two Int32 inputs, inp0 and inp1, and assigns their total to the
        /// output sum. Exec callers give the inputs by position or by these names.
        /// </summary>
        public const string AddWorkflow = @"<Activity x:Class=""Test.Add"" xmlns=""http://schemas.microsoft.com/netfx/2009/xaml/activities"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
  <x:Members>
    <x:Property Name=""inp0"" Type=""InArgument(x:Int32)"" />
    <x:Property Name=""inp1"" Type=""InArgument(x:Int32)"" />
    <x:Property Name=""sum"" Type=""OutArgument(x:Int32)"" />
  </x:Members>
  <Assign x:TypeArguments=""x:Int32"" To=""[sum]"" Value=""[inp0 + inp1]"" />
</Activity>";

        /// <summary>
        /// The workflow has no inputs and one String output, text, holding characters outside
        /// ASCII, so the test also checks that the text comes back unchanged.
        /// </summary>
        public const string GreetWorkflow = @"<Activity x:Class=""Test.Greet"" xmlns=""http://schemas.microsoft.com/netfx/2009/xaml/activities"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
  <x:Members>
    <x:Property Name=""text"" Type=""OutArgument(x:String)"" />
  </x:Members>
  <Assign x:TypeArguments=""x:String"" To=""[text]"" Value=""Grüße aus Zürich"" />
</Activity>";

        [Fact]
        public void GetValue_evaluates_the_stored_expression()
        {
            // Stored texts are VB expressions; & joins strings, so the second gives ABCdef.
            Repository.AddVariable("ev.Answer", "Int32", "40 + 2");
            Repository.AddVariable("ev.Text", "String", "\"abc\".ToUpper() & \"def\"");

            Assert.Equal(42, EVar.GetValue<int>("ev.Answer"));
            // The non-generic GetValue gives the result as a string, so the stored 40 + 2 comes
            // back as "42".
            Assert.Equal("42", EVar.GetValue("ev.Answer"));
            Assert.Equal("ABCdef", new EVar.Get<string> { Name = "ev.Text" }.Value);
        }

        [Fact]
        public void GetItem_reads_one_item_of_a_collection()
        {
            Repository.AddVariable("ev.List", "System.Collections.Generic.List<System.String>", "New List(Of String) From {\"a\", \"b\"}");

            // Indexes are zero-based: 1 gives b through EVar.GetItem and 0 gives a through
            // Get.Item.
            Assert.Equal("b", EVar.GetItem<string>("ev.List", 1));
            Assert.Equal("a", new EVar.Get<string> { Name = "ev.List" }.Item(0));
        }

        [Fact]
        public void SetValue_writes_the_runtime_value_that_GetValue_then_reads()
        {
            Repository.AddVariable("ev.Set", "Int32", "1");

            // SetValue stores the expression text itself in runtimeValue, and GetValue then
            // evaluates it. Getting 42 from 6 * 7, not 1, shows that the runtime value is read
            // rather than the default.
            EVar.SetValue<int>("ev.Set", "6 * 7");

            Assert.Equal(42, EVar.GetValue<int>("ev.Set"));
            Assert.Equal("6 * 7", Repository.Scalar("select runtimeValue from Variables where name = 'ev.Set'"));
        }

        [Fact]
        public void SetValue_refuses_a_readonly_row_another_category_and_the_wrong_type()
        {
            // A row with readonly true and a category 1 row with readonly null are refused with
            // the same message. A type argument other than the stored Int32 is refused as well,
            // and the stored runtimeValue stays 1.
            Repository.AddVariable("ev.ReadOnly", "Int32", "1", @readonly: true);
            Repository.AddVariable("ev.Workflow", "Int32", "1", category: 1, @readonly: null);
            Repository.AddVariable("ev.Typed", "Int32", "1");

            Assert.Equal("The variable is readonly", Assert.Throws<Exception>(() => EVar.SetValue<int>("ev.ReadOnly", "2")).Message);
            Assert.Equal("The variable is readonly", Assert.Throws<Exception>(() => EVar.SetValue<int>("ev.Workflow", "2")).Message);
            Assert.Equal("Wrong variable type", Assert.Throws<Exception>(() => EVar.SetValue<string>("ev.Typed", "\"2\"")).Message);
            Assert.Equal("1", Repository.Scalar("select runtimeValue from Variables where name = 'ev.Typed'"));
        }

        [Fact]
        public void Exec_runs_the_workflow_with_its_inputs()
        {
            Repository.AddVariable("ev.Add", "System.Collections.Generic.IDictionary<System.String, System.Object>", AddWorkflow);

            // Positional arguments fill inp0 and inp1 in order, so 2 and 3 give sum 5. A third
            // argument throws ArgumentException.
            Assert.Equal(5, EVar.Exec("ev.Add", 2, 3)["sum"]);
            // Inputs gives the arguments by name, so 10 and 20 give 30.
            var outputs = new EVar.Get<IDictionary<string, object>> { Name = "ev.Add", Inputs = new Dictionary<string, object> { { "inp0", 10 }, { "inp1", 20 } } }.Value;
            Assert.Equal(30, outputs["sum"]);
            Assert.Throws<ArgumentException>(() => EVar.Exec("ev.Add", 1, 2, 3));

            Repository.AddVariable("ev.Greet", "System.Collections.Generic.IDictionary<System.String, System.Object>", GreetWorkflow);
            Assert.Equal("Grüße aus Zürich", EVar.Exec("ev.Greet")["text"]);
        }

        [Fact]
        public void ExpressionText_and_Variable_give_the_stored_row()
        {
            Repository.AddVariable("ev.Row", "Int32", "40 + 2");

            // ExpressionText returns the stored text unevaluated, and Variable returns the row
            // itself, whose category 0 comes from AddVariable's default.
            var get = new EVar.Get<int> { Name = "ev.Row" };

            Assert.Equal("40 + 2", get.ExpressionText);
            Assert.Equal("ev.Row", get.Variable.name);
            Assert.Equal("Int32", get.Variable.variableType);
            Assert.Equal(0, get.Variable.category);
        }

        [Fact]
        public void A_missing_variable_names_its_scope()
        {
            // Nothing is stored under this name, and the message puts the self-hosted scope, [*,
            // 1], before the name.
            var error = Assert.Throws<Exception>(() => EVar.GetValue<int>("ev.Missing"));

            Assert.Equal("Variable [*, 1]ev.Missing doesn't exist in the repository", error.Message);
        }

        [Fact]
        public void The_row_of_the_own_environment_wins_and_another_applications_row_is_not_found()
        {
            // The two rows share a name, live in environments 0 and 1, and have separate ids so
            // both stay. The environment-1 row, the caller's own, is read. A row of another
            // application is not found at all, even in environment 1.
            Repository.AddVariable("ev.Scoped", "Int32", "0", environmentScope: 0, id: "00000000-0000-0000-0000-0000000000e1");
            Repository.AddVariable("ev.Scoped", "Int32", "1", environmentScope: 1, id: "ffffffff-0000-0000-0000-0000000000e1");
            Repository.AddVariable("ev.Other", "Int32", "2", applicationScope: "App.Other", environmentScope: 1);

            Assert.Equal(1, EVar.GetValue<int>("ev.Scoped"));
            Assert.Equal("1", EVar.GetValue("ev.Scoped"));
            Assert.Throws<Exception>(() => EVar.GetValue<int>("ev.Other"));
        }
    }
}

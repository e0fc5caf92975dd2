// Stands in for the part of the management console that starts the workflow XAML tester: it
// writes a workflow's XAML into a named shared-memory map and starts the tester with the map's
// name and size. On Mono a named map is visible only inside the process that made it, so the
// tester's Main runs in this process (see README.md).
using System;
using System.IO;
using System.IO.MemoryMappedFiles;

namespace XamlTesterLauncher
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: mono XamlTesterLauncher.exe FILE.xaml");
                return 1;
            }
            var xaml = File.ReadAllBytes(args[0]);
            var name = "XamlTester" + Guid.NewGuid().ToString("N");
            using (var map = MemoryMappedFile.CreateNew(name, xaml.Length))
            {
                using (var accessor = map.CreateViewAccessor())
                {
                    accessor.WriteArray(0, xaml, 0, xaml.Length);
                }
                var tester = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WorkflowConsoleXamlTester.exe");
                return AppDomain.CurrentDomain.ExecuteAssembly(tester, new[] { name, xaml.Length.ToString() });
            }
        }
    }
}

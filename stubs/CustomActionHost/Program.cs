// Stand-in for Windows Installer as the host of custom actions: it loads the custom-action assembly, makes a Session
// with the properties given on the command line, calls the named [CustomAction] method and prints the session log
// and the ActionResult. The exit code is 0 for Success, 1602 for UserExit and 1603 for Failure, as msiexec's.
//   mono CustomActionHost.exe <assembly.dll> <CustomAction> [PROPERTY=value ...]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;

namespace CustomActionHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: CustomActionHost <assembly.dll> <CustomAction> [PROPERTY=value ...]");
                return 1639;
            }

            var method = Assembly.LoadFrom(args[0]).GetExportedTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.GetCustomAttribute<CustomActionAttribute>() is CustomActionAttribute attribute
                                     && (attribute.Name ?? m.Name) == args[1]);
            if (method == null)
            {
                Console.Error.WriteLine($"No custom action {args[1]} in {args[0]}.");
                return 1603;
            }

            var properties = args.Skip(2).Select(x => x.Split(new[] { '=' }, 2))
                .ToDictionary(x => x[0], x => x.Length > 1 ? x[1] : string.Empty);
            var session = new Session(properties, Console.Out);

            var result = (ActionResult)method.Invoke(null, new object[] { session });
            Console.WriteLine($"ActionResult: {result}");
            return result == ActionResult.Success ? 0 : result == ActionResult.UserExit ? 1602 : 1603;
        }
    }
}

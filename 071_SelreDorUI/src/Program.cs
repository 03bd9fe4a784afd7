using Serilog;

namespace SelreDor.UI;

public class Program
{
    public static void Main(string[] args) => CreateHostBuilder(args).Build().Run();

    public static IHostBuilder CreateHostBuilder(string[] args) =>
        Host.CreateDefaultBuilder(args)
            .UseSerilog((context, logger) => logger.ReadFrom.Configuration(context.Configuration))
            // Static web assets (blazor.server.js, the parts' and Radzen's _content) are served from the build output in
            // every environment, as `dotnet run` starts it.
            .ConfigureWebHostDefaults(webBuilder => webBuilder.UseStaticWebAssets().UseStartup<Startup>());
}

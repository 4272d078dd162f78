using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Radzen;

namespace PWA.Client
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");

            builder.Services.AddHttpClient("PWA.ServerAPI", client => client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress))
                .AddHttpMessageHandler<BaseAddressAuthorizationMessageHandler>();

            // Supply HttpClient instances that include access tokens when making requests to the server project
            builder.Services.AddScoped(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("PWA.ServerAPI"));

            builder.Services.AddApiAuthorization();
            ConfigureServices(builder.Services);

            await builder.Build().RunAsync();
        }

        /// <summary>
        /// The services that the pages and dialogs inject, beside HttpClient and authentication.
        /// </summary>
        public static void ConfigureServices(IServiceCollection services)
        {
            services.AddLocalization();
            services.AddRadzenComponents();
            services.AddScoped<NotifierService>();
        }
    }
}

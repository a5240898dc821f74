using Renmevik.KeywordFilterLibrary;
using Renmevik.ViewModel.KeywordFilter;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;

using System;
using System.Linq;
using System.Reflection;

namespace KeywordFilterBlazor
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            // The app is mounted into the "#app" element and head content after the head tag.
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");

            // SERVICE POINT: the following service registration supplies the server
            // base address to the scoped instance of httpclient requested by various
            // components.
            builder.Services.AddScoped(sp => new HttpClient { 
                BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) 
            });

            // SERVICE POINT: rather then just creating these instances IMO and forwarding
            // to the KeywordFilter view model for course work, these services are 
            // registered here to show that they exist and are part of the views bailiwick,
            // not necessarily the KeywordFilter view model.  It would be relatively simple
            // to extract these and move them into the injection store of an anchestor.
            // While certainly one could convince themselves that providing services directly
            // from wwwroot directory is radical, same applied to the view model start-up
            // method.
            builder.Services.AddScoped<ISecurityTokenProvider, SecurityTokenProvider>();
            // Scoped services in WebAssembly live as long as the app, so these act as per-page
            // singletons.
            builder.Services.AddScoped<IKeywordFilterWSClient, DBContentServiceImp>();
            builder.Services.AddScoped<IKeywordFilterService, KeywordFilterServiceImp>();
            builder.Services.AddScoped<ISelectedKeywordContext, SelectedKeywordContextImp>();
            
            // SERVICE POINT: the following singleton registration exposes the
            // service provider itself to the services that request it.
            builder.Services.AddSingleton<IServiceProvider>(sp => sp);
            
            // SERVICE POINT: get resx localization going for the index component.
            builder.Services.AddLocalization();
            builder.Services.AddScoped<ILocalizer, ComponentLocalizer>();

            // SERVICE POINT: enable messages from JavaScript to use C# that can
            // be unit tested.
            builder.Services.AddScoped<LocalJsInterop>();

            // Falls back to a random Guid when no title attribute exists, so the version then
            // changes on every load.
            var version_str =
                typeof(Program).Assembly
                    .GetCustomAttributes(false)
                    .OfType<AssemblyTitleAttribute>()
                    .FirstOrDefault()?.Title
                ?? Guid.NewGuid().ToString();

            builder.Services.AddSingleton<Versioning>(_ => { return new Versioning(version_str); });

            var host = builder.Build();

            var nav_man = host.Services.GetRequiredService<NavigationManager>();
            // The culture is set from "lang" before RunAsync so components start with it; an
            // unknown culture name falls back to English, as a missing one does.
            var url_params = new URLParameters(nav_man.ToAbsoluteUri(nav_man.Uri));
            System.Globalization.CultureInfo culture_info;
            try
            {
                culture_info = new System.Globalization.CultureInfo(url_params.Language);
            }
            catch (System.Globalization.CultureNotFoundException)
            {
                culture_info = new System.Globalization.CultureInfo("en");
            }
            // The defaults cover threads created later, including those used by Task.Run in the
            // dispatcher.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture_info;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture_info;

            await host.RunAsync();
        }
    }
}

// Stand-in for the CMS, which can't be had here: only the startup base class, with what the
// library needs to run a site.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms
{
    /// <summary>
    /// The startup base class that a site's startup derives from.
    /// </summary>
    public abstract class CmsStartupBase
    {
        public virtual void ConfigureServices(IServiceCollection services)
        {
            // A URL helper per scope, so "~/" paths resolve outside a request.
            services.AddScoped<IUrlHelper>(provider => new UrlHelper(new ActionContext(
                new DefaultHttpContext { RequestServices = provider }, new RouteData(), new ActionDescriptor())));
        }

        public virtual void Configure(IApplicationBuilder app)
        {
            app.UseStaticFiles();
        }
    }
}

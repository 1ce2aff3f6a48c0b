// Plain stand-in of the game's server and build server: starts the web app and routes every request by its path.
using System.Text;

namespace GameServer
{
    public static class GameServerHost
    {
        /// <summary>
        /// Builds and starts the stand-in on url (e.g. http://127.0.0.1:5080) with a fresh state read
        /// from the data files; the state is the app's GameState service.
        /// </summary>
        public static WebApplication Start(string url)
        {
            return Start(new[] { "--urls", url });
        }

        internal static WebApplication Start(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(new GameState(Path.Combine(Path.GetDirectoryName(typeof(GameState).Assembly.Location), "Data")));
            var app = builder.Build();
            app.Run(Handle);
            app.Start();
            return app;
        }

        // The client sends absolute-form requests through the proxy setting; the host is ignored.
        static async Task Handle(HttpContext ctx)
        {
            var args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var q in ctx.Request.Query)
                args[q.Key] = q.Value.ToString();
            if (ctx.Request.HasFormContentType)
                foreach (var f in await ctx.Request.ReadFormAsync())
                    args[f.Key] = f.Value.ToString();

            var state = ctx.RequestServices.GetRequiredService<GameState>();
            string body;
            lock (state)
                body = state.Handle(ctx.Request.Path.Value.Trim('/'), args);

            if (body == null)
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            await ctx.Response.WriteAsync(body, Encoding.UTF8);
        }
    }
}

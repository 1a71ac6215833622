using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using WebSocketServer.Services;

namespace WebSocketServer
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            var server = new WebSocketSharp.Server.WebSocketServer("ws://localhost:8080");
            server.AddWebSocketService<EchoService>("/Echo");
            server.AddWebSocketService<DpiService>("/Dpi");
            server.AddWebSocketService<MouseTrackerService>("/MouseTracker");
            server.Start();
            Console.WriteLine("websocket-sharp listening on ws://localhost:8080");

            var handlers = new NetWebSocketHandlers();
            new WebHostBuilder()
                .UseKestrel()
                .UseUrls("http://localhost:8081")
                .Configure(app =>
                {
                    app.UseWebSockets();
                    app.Map("/Dpi", dpi => dpi.Run(async context =>
                        await handlers.HandleDpiRequest(await context.WebSockets.AcceptWebSocketAsync())));
                    app.Map("/MouseTracker", mouse => mouse.Run(async context =>
                        await handlers.HandleMouseTracker(await context.WebSockets.AcceptWebSocketAsync())));
                })
                .Build()
                .Run();
            server.Stop();
        }
    }
}

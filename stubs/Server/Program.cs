// Replacement for the UniNote server (not the real server): start-up on 127.0.0.1 (port from --port or appsettings.json),
// the routes (REST, websocket), the photo catalogue of the Unsplash replacement (small PNGs made from the photo id) and
// the update check. Tests start it in-process with ServerApp.Start(0) and read ServerApp.Address.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace UniNote.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = ServerApp.Start(args);
            Console.WriteLine("UniNote server replacement listening on " + ServerApp.Address(app));
            app.WaitForShutdown();
        }
    }

    public static class ServerApp
    {
        /// <summary>Starts the server on 127.0.0.1:port (0: a free port) with a fresh state from dataFile (default: seed.json beside it).</summary>
        public static WebApplication Start(int port, string dataFile = null) => Start(new string[0], port, dataFile);

        public static WebApplication Start(string[] args, int? port = null, string dataFile = null)
        {
            string dir = AppContext.BaseDirectory;
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = dir });
            builder.Logging.ClearProviders();
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
            var settings = builder.Configuration;
            int chosen = port ?? (int.TryParse(settings["port"], out int p) ? p : 5080);
            builder.WebHost.UseUrls("http://127.0.0.1:" + chosen);
            var state = State.Load(Path.Combine(dir, dataFile ?? settings["dataFile"] ?? "seed.json"), settings["appVersion"] ?? "1.0.0");

            var app = builder.Build();
            app.UseWebSockets();
            app.Map("/ws", ctx => Sockets.Handle(ctx, state));
            app.MapPost("/v1/entity/{**path}", (HttpContext ctx, string path) => Rest.Handle(ctx, state));
            app.MapGet("/photos", (int? count) =>
                Results.Text(J.Text(new JsonArray(state.photos.Take(Math.Max(0, count ?? 10)).Select(x => (JsonNode)new JsonObject
                {
                    ["id"] = x.id, ["description"] = x.description, ["width"] = x.width, ["height"] = x.height,
                }).ToArray())), "application/json"));
            app.MapGet("/photos/{id}", (string id, string size) =>
            {
                var photo = state.photos.Find(x => x.id == id);
                if (photo == null) return Results.NotFound();
                int scale = size switch { "small" => 20, "regular" => 10, "full" => 5, _ => 50 };
                uint h = State.Hash(id);
                return Results.Bytes(Png(photo.width / scale, photo.height / scale, (byte)h, (byte)(h >> 8), (byte)(h >> 16)), "image/png");
            });
            app.MapGet("/update/version.txt", () => Results.Text(state.appVersion));
            app.MapGet("/update/OrbProject_Setup.exe", () =>
                Results.Bytes(Encoding.ASCII.GetBytes("UniNote setup stand-in " + state.appVersion + "\n"), "application/octet-stream"));
            app.Start();
            return app;
        }

        /// <summary>http://127.0.0.1:PORT, the port actually bound.</summary>
        public static string Address(WebApplication app) => app.Urls.First();

        public static void Stop(WebApplication app)
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        /// <summary>A solid-colour RGB PNG: signature, IHDR, IDAT (zlib), IEND, each chunk with its CRC-32.</summary>
        public static byte[] Png(int width, int height, byte r, byte g, byte b)
        {
            var raw = new byte[height * (1 + 3 * width)];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = y * (1 + 3 * width) + 1 + 3 * x;
                    raw[i] = r; raw[i + 1] = g; raw[i + 2] = b;
                }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8; header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var word = new byte[4];
            BigEndian(word, 0, (uint)data.Length);
            png.Write(word);
            png.Write(typed);
            BigEndian(word, 0, Crc32(typed));
            png.Write(word);
        }

        static void BigEndian(byte[] to, int at, uint value)
        {
            to[at] = (byte)(value >> 24); to[at + 1] = (byte)(value >> 16); to[at + 2] = (byte)(value >> 8); to[at + 3] = (byte)value;
        }

        public static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte d in data)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}

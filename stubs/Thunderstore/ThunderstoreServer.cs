// Stand-in for Thunderstore, where the updater downloads BepInEx Valheim Full, which can't be reached from here.
//   Thunderstore PORT
// It serves a made-up BepInEx_Valheim_Full package over HTTP on 127.0.0.1:PORT, at the package's download path,
// laid out as the updater reads it: 369 core_lib DLLs (made-up bytes, not assemblies), a BepInEx.cfg with the
// console enabled, and checksums.sha256 of those DLLs in the folder where the README installs the updater.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Thunderstore
{
    public static class ThunderstoreServer
    {
        public const string DownloadPath = "/package/download/LANMEZA/BepInEx_Valheim_Full/1.0.2/";

        public static void Main(string[] args)
        {
            using (var listener = Serve(int.Parse(args[0])))
            {
                Console.WriteLine($"Serving http://127.0.0.1:{args[0]}{DownloadPath} until stopped (Ctrl+C).");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Serves the package on a background thread until the returned listener is closed.
        /// </summary>
        public static HttpListener Serve(int port)
        {
            var package = BuildPackage();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                    {
                        return;
                    }

                    using (var response = context.Response)
                    {
                        if (context.Request.Url.AbsolutePath == DownloadPath)
                        {
                            response.ContentType = "application/zip";
                            response.OutputStream.Write(package);
                        }
                        else
                        {
                            // Thunderstore serves every package at its own path; here any other
                            // path gets 404.
                            response.StatusCode = 404;
                        }
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>
        /// A Thunderstore package also holds manifest.json, icon.png and README.md; this zip holds
        /// only what the updater reads.
        /// </summary>
        private static byte[] BuildPackage()
        {
            var checksums = new StringBuilder();
            using (var zipStream = new MemoryStream())
            {
                using (var zip = new ZipArchive(zipStream, ZipArchiveMode.Create))
                {
                    for (int i = 1; i <= 369; i++)
                    {
                        var dllPath = $"BepInEx/core_lib/MadeUp.CoreLib{i:000}.dll";
                        var dll = Encoding.UTF8.GetBytes($"Made-up core_lib DLL number {i}");
                        Add(zip, dllPath, dll);
                        checksums.Append($"{Convert.ToHexStringLower(SHA256.HashData(dll))} ./{dllPath}\n");
                    }

                    Add(zip, "BepInEx/config/BepInEx.cfg", Encoding.UTF8.GetBytes("[Logging.Console]\r\n" +
                                                                                 "\r\n" +
                                                                                 "## Enables showing a console for log output.\r\n" +
                                                                                 "# Setting type: Boolean\r\n" +
                                                                                 "# Default value: false\r\n" +
                                                                                 "Enabled = true\r\n"));
                    Add(zip, "BepInEx/plugins/ValheimBepInExFullUpdater/checksums.sha256", Encoding.UTF8.GetBytes(checksums.ToString()));
                }

                return zipStream.ToArray();
            }
        }

        private static void Add(ZipArchive zip, string path, byte[] content)
        {
            using (var entry = zip.CreateEntry("BepInEx_Valheim_Full/" + path).Open())
            {
                entry.Write(content);
            }
        }
    }
}

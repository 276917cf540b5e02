// Stand-in for the 360° camera (a device that can't be had here): a small HTTP server on
// 127.0.0.1 that answers the Open Spherical Camera calls the client in 002_TordaNo makes.
// camera.takePicture starts a capture; its status is "inProgress" for the first polls, then
// "done" with results.fileUrl; GET on that URL returns a blank JPEG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Camera
{
    public sealed class CameraServer : IDisposable
    {
        /// <summary>
        /// A fixed count stands in for the capture time: polls one and two of an id answer
        /// inProgress and the third answers done, where a real camera reports done once its picture
        /// is saved.
        /// </summary>
        private const int PollsBeforeDone = 2;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, int> polls = new Dictionary<string, int>();
        private readonly HashSet<string> files = new HashSet<string>();
        private int nextId;

        public CameraServer(int port)
        {
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public int Port { get; }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                try { Answer(context); }
                finally { context.Response.Close(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            lock (polls)
            {
                if (context.Request.HttpMethod == "POST" && path == "/osc/commands/execute")
                    Execute(context.Response, body);
                else if (context.Request.HttpMethod == "POST" && path == "/osc/commands/status")
                    Status(context.Response, body);
                else if (context.Request.HttpMethod == "GET" && path.StartsWith("/files/") && files.Contains(path))
                    WritePicture(context.Response);
                else
                    WriteError(context.Response, 404, "unknownCommand", "Unknown path " + path);
            }
        }

        private void Execute(HttpListenerResponse response, string body)
        {
            JObject request = JObject.Parse(body);
            // Only camera.takePicture is served. Any other command, such as camera.setOptions,
            // which a real Open Spherical Camera accepts, gets a 400 error.
            if ((string)request["name"] != "camera.takePicture")
            {
                WriteError(response, 400, "unknownCommand", "Unknown command");
                return;
            }
            string id = (++nextId).ToString();
            polls[id] = 0;
            WriteJson(response, 200, new JObject { ["name"] = "camera.takePicture", ["state"] = "inProgress", ["id"] = id, ["progress"] = new JObject { ["completion"] = 0 } });
        }

        private void Status(HttpListenerResponse response, string body)
        {
            // The client sends the id with single quotes, which the lenient parser accepts.
            string id = (string)JObject.Parse(body)["id"];
            if (id == null || !polls.ContainsKey(id))
            {
                WriteError(response, 400, "invalidParameterValue", "Command id " + id + " does not exist");
                return;
            }
            if (++polls[id] <= PollsBeforeDone)
            {
                WriteJson(response, 200, new JObject { ["name"] = "camera.takePicture", ["state"] = "inProgress", ["id"] = id });
                return;
            }
            // For id 1 the file is /files/R0000001.JPG, and only paths added here are served by
            // GET.
            string file = "/files/R" + id.PadLeft(7, '0') + ".JPG";
            files.Add(file);
            WriteJson(response, 200, new JObject
            {
                ["name"] = "camera.takePicture",
                ["state"] = "done",
                ["results"] = new JObject { ["fileUrl"] = "http://127.0.0.1:" + Port + file }
            });
        }

        private static void WritePicture(HttpListenerResponse response)
        {
            // The picture is a blank white 64 by 32 JPEG, not a captured panorama.
            using (var bitmap = new Bitmap(64, 32))
            using (var buffer = new MemoryStream())
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.White);
                bitmap.Save(buffer, ImageFormat.Jpeg);
                response.ContentType = "image/jpeg";
                byte[] bytes = buffer.ToArray();
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        private static void WriteError(HttpListenerResponse response, int status, string code, string message)
        {
            WriteJson(response, status, new JObject { ["state"] = "error", ["error"] = new JObject { ["code"] = code, ["message"] = message } });
        }

        private static void WriteJson(HttpListenerResponse response, int status, JObject json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            response.StatusCode = status;
            response.ContentType = "application/json;charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }

    internal static class Program
    {
        // Usage: Camera.exe <port>; serves until the process is stopped.
        private static void Main(string[] args)
        {
            var server = new CameraServer(args.Length > 0 ? int.Parse(args[0]) : 8085);
            server.Start();
            Console.WriteLine("Camera stand-in listening on http://127.0.0.1:" + server.Port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

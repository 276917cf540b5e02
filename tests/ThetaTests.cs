/*
 * Exercises the theta client's picture calls against a CameraServer on a loopback port; xUnit
 * builds a new instance for each test, so each test gets its own server, disposed afterwards.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using Camera;
using TordaNo;
using Xunit;

namespace Tests
{
    public sealed class ThetaTests : IDisposable
    {
        private readonly CameraServer camera;
        private readonly theta client;

        public ThetaTests()
        {
            // Binding to port 0 lets the system choose a free port, which is read back and
            // released so CameraServer can listen on it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            camera = new CameraServer(port);
            camera.Start();
            client = new theta("user", "pass", "127.0.0.1:" + port);
        }

        public void Dispose() => camera.Dispose();

        [Fact]
        public async Task TakePicture_polls_until_the_file_url_is_ready()
        {
            string url = await client.TakePicture();

            Assert.StartsWith("http://127.0.0.1:" + camera.Port + "/files/", url);
        }

        [Fact]
        public async Task TakePicture1_then_TakePicture2_return_the_file_url()
        {
            var response = await client.TakePicture1();
            string url = await client.TakePicture2(response);

            Assert.EndsWith(".JPG", url);
        }

        [Fact]
        public async Task GetFilename_of_an_unknown_command_ends_with_an_empty_name()
        {
            var polling = Task.Run(() => client.GetFilename("99"));

            // Racing against a 10 second delay turns endless polling into a failed assertion
            // instead of a hung test run.
            Assert.Same(polling, await Task.WhenAny(polling, Task.Delay(10000)));
            Assert.Equal("", await polling);
        }

        [Fact]
        public async Task GetPicture_returns_the_picture_bytes()
        {
            string url = await client.TakePicture();

            var bytes = new MemoryStream();
            client.GetPicture(url).CopyTo(bytes);

            // 0xFF 0xD8 is the JPEG start-of-image marker, so only the first two bytes are
            // compared.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { bytes.ToArray()[0], bytes.ToArray()[1] });
        }

        [Fact]
        public void GetPicture_of_an_unknown_url_returns_the_error_body()
        {
            // The test expects GetPicture to return the error response body as a stream rather
            // than throw for a missing file.
            string body = new StreamReader(client.GetPicture("http://127.0.0.1:" + camera.Port + "/files/none.JPG")).ReadToEnd();

            Assert.Contains("\"error\"", body);
        }
    }
}

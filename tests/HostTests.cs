/*
 * Starts the host executable under mono on a free loopback port and checks over plain HTTP that
 * the function query parameter routes a GET to the clinic-info operation and a POST body to
 * home-call deletion. A TcpListener on port 0 is used only to learn a free port and is stopped
 * before the host is given that address. WaitForPort polls until the host accepts connections, and
 * Call sends one request and returns the whole body as text. The host process is killed in finally
 * whether or not the assertions pass.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;
using System.Text;
using Xunit;

namespace Tests
{
    [Collection("database")]
    public class HostTests
    {
        [Fact]
        public void EachFunctionReachesItsOwnOperationOverHttp()
        {
            // Port 0 asks the system for any free port; stopping the listener right away releases
            // it so the host can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string baseAddress = "http://127.0.0.1:" + port + "/";
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrinoFen.Host.exe");
            // The executable path is quoted so a base directory containing spaces stays one
            // argument, and the base address is the only argument the host receives.
            Process host = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + baseAddress) { UseShellExecute = false });
            try
            {
                WaitForPort(port);
                // The query carries the pass, the function name that picks the operation, and that
                // operation's id; the reply is raw XML whose root element names the response type.
                string lpu = Call("GET", baseAddress + "?pass=secret&function=getlpuinfo&id=3", null);
                Assert.StartsWith("<AdapterERServiceResponseLpuInfo", lpu);
                Assert.Contains("<Status>OK</Status>", lpu);
                Assert.Contains("Детская поликлиника № 3", lpu);

                // An unknown id answers NO with homeCallNotFound, which shows the XML body reached
                // the deletion operation.
                string deleted = Call("POST", baseAddress + "?pass=secret&function=deletehomecall",
                    "<DeleteHomeCallRequest xmlns=\"http://registry.example/er/integration/mis\"><Id>999-1</Id><RejectReason>x</RejectReason></DeleteHomeCallRequest>");
                Assert.StartsWith("<DeleteHomeCallResponse", deleted);
                Assert.Contains("<Status>NO</Status>", deleted);
                Assert.Contains("homeCallNotFound", deleted);
            }
            finally
            {
                host.Kill();
            }
        }

        static void WaitForPort(int port)
        {
            // The exception filter swallows refusals for attempts 0 through 99, 200 ms apart,
            // about 20 seconds in all; on attempt 100 the filter is false and the SocketException
            // escapes, failing the test.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException) when (attempt < 100)
                {
                    Thread.Sleep(200);
                }
            }
        }

        static string Call(string method, string url, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // Only a non-null body is written; a GET sends no content and no content type.
            if (body != null)
            {
                request.ContentType = "application/xml";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            // GetResponse throws WebException on an error status, so a failing reply ends the test
            // instead of being read.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }
    }
}

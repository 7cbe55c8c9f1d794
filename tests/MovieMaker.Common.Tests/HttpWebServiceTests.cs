/*
 * Drives HttpWebService against a local HttpListener that a background thread serves: /text, /xml
 * and /missing give fixed replies, /chunked sends the 20000-byte body without a length, and any
 * other path sends it with one. The tests check text and XML requests, null results with logged
 * errors on failure, downloads with progress, replacement and cancellation, and argument checks.
 * xUnit builds a new instance per test, so each test gets its own port and listener, closed in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using MovieMaker.Common.WebService;
using MovieMaker.LogFactory;
using Xunit;

namespace MovieMaker.Common.Tests
{
    /// <summary>
    /// Runs against an HttpListener of the test's own on 127.0.0.1.
    /// </summary>
    public sealed class HttpWebServiceTests : IDisposable
    {
        readonly HttpListener m_listener = new HttpListener();
        readonly string m_url;
        /// <summary>
        /// Casting to byte wraps, so the body repeats 0 to 255; for example, item 256 is 0.
        /// </summary>
        readonly byte[] m_body = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
        readonly RecordingLog m_log = new RecordingLog();
        readonly HttpWebService m_service;

        /// <summary>
        /// Binding a TcpListener to port 0 lets the system pick a free port, which is read and
        /// released before HttpListener takes it.
        /// </summary>
        public HttpWebServiceTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            m_url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            m_listener.Prefixes.Add(m_url);
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            m_service = new HttpWebService(m_log);
        }

        /// <summary>
        /// Runs until the listener is closed; GetContext then throws, and the loop returns.
        /// </summary>
        void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                var response = context.Response;
                byte[] body = m_body;
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/text": body = Encoding.UTF8.GetBytes("hello"); break;
                    case "/xml":
                        var stream = new MemoryStream();
                        new XmlSerializer(typeof(Sample)).Serialize(stream, new Sample { Name = "clip", Count = 2 });
                        body = stream.ToArray();
                        break;
                    case "/missing": response.StatusCode = 404; body = new byte[0]; break;
                }
                // A content length lets the client work out a percentage; /chunked leaves it out.
                if (context.Request.Url.AbsolutePath == "/chunked")
                    response.SendChunked = true;
                else
                    response.ContentLength64 = body.Length;
                // Write failures are ignored, since a cancelled download can close the connection
                // before the body is sent.
                try { response.OutputStream.Write(body, 0, body.Length); }
                catch (Exception) { }
                response.Close();
            }
        }

        /// <summary>
        /// Closing the listener ends Serve and frees the port.
        /// </summary>
        public void Dispose()
        {
            m_listener.Close();
        }

        [Fact]
        public async Task RequestsTextAndXml()
        {
            Assert.Equal("hello", await m_service.RequestAsync(m_url + "text", 10000));
            Assert.Equal("clip", (await m_service.RequestAsync<Sample>(m_url + "xml", 10000)).Name);
            // An empty or blank URL is expected to give null rather than throw.
            Assert.Null(await m_service.RequestAsync("", 10000));
            Assert.Null(await m_service.RequestAsync<Sample>(" ", 10000));
        }

        [Fact]
        public async Task FailingRequestGivesNullAndLogsError()
        {
            Assert.Null(await m_service.RequestAsync(m_url + "missing", 10000));
            Assert.Null(await m_service.RequestAsync<Sample>(m_url + "missing", 10000));
            // Each of the two failed requests logs one error.
            Assert.Equal(2, m_log.Types.Count(t => t == LogType.Error));
        }

        [Fact]
        public async Task DownloadsReplaceTargetOnlyWhenAskedAndReportFullProgress()
        {
            using (var dir = new TempDir())
            {
                var progress = new List<int>();
                string target = dir.File("movie.bin", "old");
                // The progress callback gets a total and a percentage; the existing "old" target
                // is expected to be replaced by the full body.
                Assert.True(await m_service.RequestDownLoadAsync(m_url + "file", target, (total, p) => progress.Add(p), null, null));
                Assert.Equal(m_body, File.ReadAllBytes(target));
                // The last chunk is counted before the closing report, so both say 100.
                Assert.Equal(new[] { 100, 100 }, progress.Skip(progress.Count - 2));

                progress.Clear();
                string other = dir.File("other.bin");
                Assert.True(await m_service.DownloadAsync(m_url + "file", other, (total, p) => progress.Add(p), null));
                Assert.Equal(m_body, File.ReadAllBytes(other));
                Assert.Equal(100, progress.Last());
                // Only movie.bin and other.bin remain, so no temporary download file is left
                // behind.
                Assert.Equal(2, Directory.GetFiles(dir.Path).Length);

                var errors = new List<Exception>();
                string kept = dir.File("kept.bin", "old");
                // With the last argument false, the existing target is kept, the call fails, and
                // the error callback gets one exception.
                Assert.False(await m_service.RequestDownLoadAsync(m_url + "file", kept, null, errors.Add, null, false));
                Assert.Single(errors);
                Assert.Equal("old", File.ReadAllText(kept));

                // Without a content length the download is complete when the body ends.
                string chunked = dir.File("chunked.bin");
                Assert.True(await m_service.DownloadAsync(m_url + "chunked", chunked, null, null));
                Assert.Equal(m_body, File.ReadAllBytes(chunked));
            }
        }

        [Fact]
        public async Task CancelledOrFailedDownloadGivesFalseAndLeavesNoTempFile()
        {
            using (var dir = new TempDir())
            {
                var source = new CancellationTokenSource();
                // The progress callback cancels on the first report, so each download stops part
                // way.
                Assert.False(await m_service.RequestDownLoadAsync(m_url + "file", dir.File("a.bin"), (t, p) => source.Cancel(), null, source));
                var token = new CancellationTokenSource();
                Assert.False(await m_service.DownloadAsync(m_url + "file", dir.File("b.bin"), (t, p) => token.Cancel(), null, token.Token));
                Assert.Empty(Directory.GetFiles(dir.Path));

                // The target is a folder, so the finished file cannot be moved there.
                var errors = new List<Exception>();
                Assert.False(await m_service.DownloadAsync(m_url + "file", Directory.CreateDirectory(dir.File("c.bin")).FullName, null, errors.Add));
                Assert.Single(errors);
                Assert.Empty(Directory.GetFiles(dir.Path));
            }
        }

        [Fact]
        public async Task BadDownloadArgumentsThrow()
        {
            await Assert.ThrowsAsync<ArgumentNullException>(() => m_service.RequestDownLoadAsync("", "a.bin", null, null, null));
            await Assert.ThrowsAsync<ArgumentNullException>(() => m_service.RequestDownLoadAsync(m_url, " ", null, null, null));
            // An empty URL or a blank path gives ArgumentNullException; a path without an
            // extension gives ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => m_service.RequestDownLoadAsync(m_url, "noextension", null, null, null));
        }
    }
}

/*
 * Performs HTTP GETs for the application. RequestAsync returns a response body as text or as an
 * XML-deserialized object. RequestDownLoadAsync and DownloadAsync stream a file into a temporary
 * file beside the target, then hand it to FileSystem.ReNameFile. All work runs on background
 * tasks; failures are logged through the injected ILog and returned as null or false rather than
 * thrown, apart from RequestDownLoadAsync's argument checks. DownloadAsync splits its work across
 * DownloadFile, DownloadFileByStream and ReadAndWriterStream, and accepts the file only if the
 * byte count matches the declared length.
 */
using MovieMaker.Common.Utls;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace MovieMaker.Common.WebService
{
    public class HttpWebService : IWebService
    {
        private const int REQUEST_CONTINUETIMEOUT = 1000;
        private ILog m_logger;


        public HttpWebService(ILog in_logger)
        {
            // ServicePointManager settings are static, so constructing this service changes the
            // connection limit and 100-Continue behavior for HttpWebRequests across the whole
            // process.
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;
            // 关闭100状态检查
            System.Net.ServicePointManager.Expect100Continue = false;
            m_logger = in_logger;

        }

        /// <summary>
        /// 初始Response
        /// </summary>
        /// <param name="address">地址</param>
        /// <param name="timeout">超时时间</param>
        WebResponse InitializeResponse(string address, int timeout)
        {
            // Each request is a plain GET with no proxy and no redirect following. timeout, in
            // milliseconds, bounds both the wait for the response and each later read of the body,
            // and KeepAlive false closes the connection after use.
            var request = WebRequest.CreateHttp(address);
            request.ContinueTimeout = REQUEST_CONTINUETIMEOUT;

            request.AllowAutoRedirect = false;
            request.ReadWriteTimeout = timeout;
            request.Proxy = null;
            request.Method = "GET";
            request.Timeout = timeout;
            request.KeepAlive = false;

            return request.GetResponse();
        }


        public Task<string> RequestAsync(string address, int timeout)
        {
            // A blank address returns a completed task holding null without touching the network.
            if (string.IsNullOrWhiteSpace(address))
            {
                return Task.FromResult<string>(null);
            }

            return Task.Factory.StartNew(() =>
            {
                try
                {
                    using (var response = InitializeResponse(address, timeout))
                    using (var stream = response.GetResponseStream())
                    using (var read = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                    {
                        // The body is always decoded as UTF-8, whatever charset the response
                        // declares.
                        return read.ReadToEnd();
                    }
                }
                catch (Exception ex)
                {
                    m_logger.Log(LogType.Error, ex.StackTrace, ex);
                    return null;
                }
            });
        }


        public Task<T> RequestAsync<T>(string address, int timeout) where T : class
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return Task.FromResult<T>(null);
            }

            return Task.Factory.StartNew(() =>
            {
                try
                {
                    using (var response = InitializeResponse(address, timeout))
                    using (var stream = response.GetResponseStream())
                    {
                        if (stream == null)
                        {
                            return null;
                        }

                        // The body must be XML matching T's XmlSerializer layout; a mismatch
                        // throws, and the catch logs it and turns it into null.
                        var serializer = new XmlSerializer(typeof(T));
                        return serializer.Deserialize(stream) as T;
                    }
                }
                catch (Exception ex)
                {
                    m_logger.Log(LogType.Error, ex.StackTrace, ex);
                    return null;
                }
            });
        }

        /// <summary>
        /// 请求文件下载
        /// </summary>
        /// <param name="address">下载地址</param>
        /// <param name="localPath">存储路径</param>
        /// <param name="reportProgressEvent">下载进度</param>
        /// <param name="downLoadErrorEvent">下载错误</param>
        /// <param name="cancellationTokenSource">取消下载</param>
        /// <param name="deleteExists">是否删除已存在的文件</param>
        public Task<bool> RequestDownLoadAsync(string address, string localPath, Action<int, int> reportProgressEvent, Action<Exception> downLoadErrorEvent, CancellationTokenSource cancellationTokenSource, bool deleteExists = true)
        {
            // Argument errors are thrown synchronously, before any task exists. localPath must
            // carry an extension, e.g. movie.mp4, or an ArgumentException is raised.
            if (string.IsNullOrWhiteSpace(address))
            {
                throw new ArgumentNullException(nameof(address));
            }
            if (string.IsNullOrWhiteSpace(localPath))
            {
                throw new ArgumentNullException(nameof(localPath));
            }

            if (!Path.HasExtension(localPath))
            {
                throw new ArgumentException(nameof(localPath));
            }

            if (cancellationTokenSource == null)
            {
                // Without a caller-supplied source the token can never be cancelled, so the
                // download runs to its end or its first error.
                cancellationTokenSource = new CancellationTokenSource();
            }

            return Task.Factory.StartNew(() =>
            {
                string tempPath = string.Empty;
                try
                {
                    m_logger.Log(LogType.Info, "Start downloading", null);
                    CancellationToken cancellationToken = cancellationTokenSource.Token;
                    // Data goes to a uniquely named .temp file in the target's folder, so an
                    // existing target stays untouched until the download has finished.
                    var fileName = $@"Temp{Guid.NewGuid()}.temp";
                    tempPath = Path.Combine(Path.GetDirectoryName(localPath), fileName);
                    var httpWebRequest = WebRequest.Create(address) as HttpWebRequest;
                    var httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse;
                    using (Stream webStream = httpWebRequest.GetResponse().GetResponseStream())
                    {
                        using (var writer = new FileStream(tempPath, FileMode.Create))
                        {
                            int totalLength = (int)httpWebResponse.ContentLength;
                            m_logger.Log(LogType.Info, string.Format("leng:{0}", totalLength), null);
                            double downloadedLength = 0;
                            var bytes = new byte[6144];
                            int size = webStream.Read(bytes, 0, bytes.Length);
                            while (size > 0)
                            {
                                // Cancellation is checked before each chunk is written; the
                                // resulting OperationCanceledException lands in the catch below
                                // like any other error.
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    m_logger.Log(LogType.Info, "Cancel Download", null);
                                    cancellationToken.ThrowIfCancellationRequested();
                                }
                                writer.Write(bytes, 0, size);
                                downloadedLength += size;
                                size = webStream.Read(bytes, 0, bytes.Length);
                                // Percent is bytes so far over ContentLength, e.g. 3072 of 6144
                                // bytes gives 50.
                                int nowProgress = (int)((downloadedLength / httpWebResponse.ContentLength) * 100);
                                // 下载中
                                reportProgressEvent?.Invoke(totalLength, nowProgress);


                            }
                            // A final 100 is reported once the stream ends.
                            reportProgressEvent?.Invoke(totalLength, 100);


                        }
                    }
                    m_logger.Log(LogType.Info, "Download complete", null);
                    // With deleteExists false, an existing target is left in place for
                    // FileSystem.ReNameFile to deal with.
                    if (deleteExists && File.Exists(localPath))
                    {
                        File.Delete(localPath);
                    }

                    FileSystem.ReNameFile(tempPath, localPath, m_logger);
                    return true;
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The temp file is removed on any failure; errors from that cleanup are
                        // swallowed so the original exception is still logged.
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                    }
                    catch
                    {

                    }
                    // Cancellation returns false without calling downLoadErrorEvent; every other
                    // error is reported to it.
                    if (!(ex is OperationCanceledException))
                    {
                        downLoadErrorEvent?.Invoke(ex);
                    }
                    m_logger.Log(LogType.Error, ex.StackTrace, ex);
                    return false;
                }

            }, cancellationTokenSource.Token);
        }

        public Task<bool> DownloadAsync(string address, string localFile, Action<int, int> progressAction, Action<Exception> errorAction)
        {
            // Overload that cannot be cancelled.
            return DownloadAsync(address, localFile, progressAction, errorAction, CancellationToken.None);
        }
        public Task<bool> DownloadAsync(string address, string localFile, Action<int, int> progressAction, Action<Exception> errorAction, CancellationToken token)
        {
            return Task.Run(() =>
            {
                bool result = false;
                m_logger.Log(LogType.Info, "Start downloading", null);
                // For a bare file name GetDirectoryName returns an empty string, so the temp file
                // is created relative to the working directory.
                string tempFilePath = Path.Combine(Path.GetDirectoryName(localFile), $@"Temp{Guid.NewGuid()}.temp");
                try
                {
                    result = DownloadFile(address, tempFilePath, progressAction, token);
                    // A short download, where fewer bytes arrived than declared, returns false and
                    // is never renamed.
                    if (result)
                    {
                        // 下载成功
                        FileSystem.ReNameFile(tempFilePath, localFile, m_logger);
                    }
                }
                catch (Exception ex)
                {
                    // Here cancellation is caught like any other error, so errorAction also
                    // receives the OperationCanceledException.
                    errorAction?.Invoke(ex);
                    m_logger.Log(LogType.Error, ex.StackTrace, ex);
                    result = false;
                }
                finally
                {
                    // On every outcome the finally block removes the temp file if it still exists,
                    // so a failed or short download leaves nothing behind.
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }
                }
                m_logger.Log(LogType.Info, $"Download complete:{result}", null);
                return result;
            }, token);
        }

        private bool DownloadFile(string address, string localFile, Action<int, int> progressAction, CancellationToken token)
        {
            bool result = false;
            var request = WebRequest.CreateHttp(address);
            using (var response = request.GetResponse())
            {
                long totalByteLength = response.ContentLength;
                long downloadedLength = 0;
                using (Stream responseStream = response.GetResponseStream())
                {
                    downloadedLength = DownloadFileByStream(responseStream, totalByteLength, localFile, progressAction, token);
                }
                result = ValidateDownloadComplete(totalByteLength, downloadedLength);
            }
            return result;
        }

        private long DownloadFileByStream(Stream responseStream, long totalByteLength, string localFile, Action<int, int> progressAction, CancellationToken token)
        {
            int byteLength = 6144;// 6 * 1024;
            long downloadedLength = 0;
            using (FileStream fileStream = new FileStream(localFile, FileMode.Create))
            {
                downloadedLength = ReadAndWriterStream(responseStream, fileStream, totalByteLength, byteLength, progressAction, token);
            }
            return downloadedLength;
        }

        private long ReadAndWriterStream(Stream responseStream, FileStream fileStream, long totalByteLength, int byteLength, Action<int, int> progressAction, CancellationToken token)
        {
            int readLength;
            long totalRead = 0;
            byte[] buffer = new byte[byteLength];
            // The loop ends on the read that returns 0 bytes, after writing nothing and reporting
            // the final percent once more. For example, 10000 bytes read as 6144, 3856 and 0
            // report 61, 100 and 100.
            do
            {
                // The token is checked before every read, so cancellation takes effect within one
                // 6144-byte chunk.
                token.ThrowIfCancellationRequested();
                readLength = responseStream.Read(buffer, 0, byteLength);
                fileStream.Write(buffer, 0, readLength);
                totalRead += readLength;
                int percent = (int)(((double)totalRead / (double)totalByteLength) * 100);
                progressAction?.Invoke((int)totalByteLength, percent);
            }
            while (readLength > 0);
            return totalRead;
        }


        private bool ValidateDownloadComplete(long totalBytesLength, long downloadFileBytesLength)
        {
            // A response without a content length (-1) is complete when its stream ends.
            return (totalBytesLength < 0 || totalBytesLength == downloadFileBytesLength);
        }


    }
}

/*
 * An asynchronous contract for fetching text or typed results from an address within a timeout,
 * and for downloading files with progress and error callbacks and optional cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MovieMaker.Common.WebService
{
    public interface IWebService
    {
        Task<string> RequestAsync(string address, int timeout);
        Task<T> RequestAsync<T>(string address, int timeout) where T : class;
        /// <summary>
        /// When deleteExists is omitted it is true. Cancellation comes from the source that the
        /// caller passes in.
        /// </summary>
        Task<bool> RequestDownLoadAsync(string address, string localPath, Action<int, int> reportProcessEvent, Action<Exception> downLoadErrorEvent, CancellationTokenSource cancellationTokenSource, bool deleteExists = true);
        Task<bool> DownloadAsync(string address, string localFile, Action<int, int> progressAction, Action<Exception> errorAction);
        Task<bool> DownloadAsync(string address, string localFile, Action<int, int> progressAction, Action<Exception> errorAction, CancellationToken token);

    }
}

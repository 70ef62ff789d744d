/*
 * Tests DownloadManager with the test class as its DownloadNotify: Completed and Failed record the
 * DocModel passed back and signal an event the tests wait on, while progress reports are ignored.
 */
using System;
using System.IO;
using System.Threading;
using ObveNia;
using Xunit;

namespace ObveNia.Tests
{
    // 文件服务器：.ci/run 启动的 python3 -m http.server，目录 tests/ObveNia.Tests/fileserver
    public class DownloadTests : DownloadNotify
    {
        /// <summary>
        /// Last objects reported through Completed and Failed.
        /// </summary>
        Object completed, failed;
        AutoResetEvent done = new AutoResetEvent(false);

        void DownloadNotify.ProgressChanged(Object obj) { }
        void DownloadNotify.Completed(Object obj) { completed = obj; done.Set(); }
        void DownloadNotify.Failed(Object obj) { failed = obj; done.Set(); }

        [Fact]
        public void GetFileDownloadsOnceThenUsesLocalCopy()
        {
            // The local copy is deleted first so the first request must really download.
            String local = Path.GetFullPath(Path.Combine(AppConfig.CurrentDirectory, "upload/order1.pdf"));
            File.Delete(local);
            DocModel doc = new DocModel { savePath = "upload/order1.pdf" };
            DownloadManager.getInstance().getFile(new DownloadModel { file = doc, DownNotify = this });
            // Waits up to ten seconds for a callback.
            Assert.True(done.WaitOne(10000));
            Assert.Same(doc, completed);
            // On completion savePath is rewritten from the server path to the local file.
            Assert.Equal(local, doc.savePath);
            Assert.Equal("served by the file server\n", File.ReadAllText(local));

            // The file now exists locally, so Completed fires before getFile returns and no wait
            // is needed.
            DocModel again = new DocModel { savePath = "upload/order1.pdf" };
            DownloadManager.getInstance().getFile(new DownloadModel { file = again, DownNotify = this });
            Assert.Same(again, completed);
            Assert.Equal(100, again.DownProgress);
        }

        [Fact]
        public void GetFileFailsWithoutPathOrServedFile()
        {
            // A DocModel with no path fails synchronously.
            DocModel doc = new DocModel();
            DownloadManager.getInstance().getFile(new DownloadModel { file = doc, DownNotify = this });
            Assert.Same(doc, failed);

            // The earlier failure left the event set without anyone waiting, so it is cleared
            // before the next wait.
            done.Reset();
            File.Delete(Path.Combine(AppConfig.CurrentDirectory, "upload/missing.pdf"));
            DocModel missing = new DocModel { savePath = "upload/missing.pdf" };
            DownloadManager.getInstance().getFile(new DownloadModel { file = missing, DownNotify = this });
            Assert.True(done.WaitOne(10000));
            Assert.Same(missing, failed);
            // A failed download leaves no file behind.
            Assert.False(File.Exists(missing.savePath));
        }
    }
}

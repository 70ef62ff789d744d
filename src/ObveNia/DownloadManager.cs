/*
 * Downloads server-side documents to matching local paths with WebClient and reports progress,
 * completion and failure through the DownloadNotify carried in each DownloadModel. A single shared
 * instance keeps a path-keyed table so the same path is not downloaded twice, and FilePrinter
 * registers paths in that same table. getFile maps the stored server path to a URL and a local
 * file, returns at once if that file already exists, and otherwise starts an asynchronous download
 * whose events arrive on the handlers below.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;

namespace ObveNia
{
    /// <summary>
    /// Every callback receives the DocModel (m.file), not the DownloadModel that wraps it.
    /// </summary>
    public interface DownloadNotify  
    {
        void ProgressChanged(Object obj);
        void Completed(Object obj);
        void Failed(Object obj);
    }
    /// <summary>
    /// Passed to WebClient as UserState, so each event handler gets back both the document and the
    /// callback to notify.
    /// </summary>
    public class DownloadModel
    {
        public DocModel file;
        public DownloadNotify DownNotify;
    } 

   public class DownloadManager
    {
        static DownloadManager fileManager;

        /// <summary>
        /// Keys are paths and values are the models that registered them; nothing in this class
        /// removes an entry, so once added, hasFile stays true for that path.
        /// </summary>
        Hashtable downList = new Hashtable();

        private DownloadManager()
        {
        }

        public static DownloadManager getInstance()
        {
            // Locking on the type object means two threads making the first call cannot both
            // create an instance.
            lock (typeof(DownloadManager))
            {
                if (fileManager == null)
                {
                    fileManager = new DownloadManager();
                }
            }

            return fileManager;
        }

        public bool hasFile(String path)
        {
            if (downList.ContainsKey(path))
            {
                return true;
            }
            return false;
        }

        public bool addFile(String path, Object obj)
        {
            // The check comes first because Hashtable.Add throws on a duplicate key; a duplicate
            // leaves the existing entry in place and returns false.
            if ( hasFile(path))
            {
                return false;
            }
            downList.Add(path, obj);
            return true;
        }

        public void getFile(Object obj)
        {
            DownloadModel m = obj as DownloadModel;
            if ( m == null)
            {
                return;
            }
            DocModel file =m.file;
            if ( file != null && file.savePath != null )
            {
                String SaveFileUrl = AppConfig.getServerFile2UrlPath(file.savePath);
                String SaveFile = System.IO.Path.GetFullPath(AppConfig.getUrlPath2LocalPath(SaveFileUrl));
                // savePath is overwritten with the full local path, so later callbacks and callers
                // see the file on disk rather than the server path.
                file.savePath = SaveFile;
                if (File.Exists(SaveFile))
                {
                    // An existing file counts as complete: progress is set to 100 and Completed
                    // fires synchronously, with no download.
                    file.DownProgress = 100;
                    if (m.DownNotify != null)
                    {
                        m.DownNotify.Completed(m.file);
                    }
                    return;
                }
                else
                {
                    file.DownProgress = 0;
                    String dirname = System.IO.Path.GetDirectoryName(SaveFile);
                    if (!Directory.Exists(dirname))
                    {
                        Directory.CreateDirectory(dirname);
                    }
                    try
                    {
                        // The lock makes the duplicate check and the registration one atomic step
                        // among concurrent getFile calls, keyed by the local path.
                        lock (this)
                        {
                            if (hasFile(file.savePath) == false)
                            {
                                WebClient downLoadFile = new WebClient();
                                Uri downUri = new Uri(SaveFileUrl);
                                
                                downLoadFile.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                                downLoadFile.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                                // DownloadFileAsync returns immediately; m is passed as the user
                                // state that the handlers cast back.
                                downLoadFile.DownloadFileAsync(downUri, SaveFile,m);
                                addFile(file.savePath,m);
                            }
                        }
                    }
                    catch
                    {
                        // Exceptions raised while starting the download, such as a malformed URL,
                        // are reported through Failed instead of propagating.
                        client_DownloadFileFailed(m);
                    }
                }
            }else{
                // A null file or savePath also goes to Failed, which then passes a possibly null
                // file to the callback.
                client_DownloadFileFailed(m);
            }   
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadModel m = (DownloadModel)e.UserState;
            m.file.DownProgress = e.ProgressPercentage;
            if (m.DownNotify != null)
            {
                m.DownNotify.ProgressChanged(m.file);
            }
        }

        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            DownloadModel m = (DownloadModel)e.UserState;
            ((WebClient)sender).Dispose();
            if (e.Error != null || e.Cancelled)
            {
                // The partial file is deleted on error or cancel, so a later File.Exists check
                // does not treat it as a finished download.
                File.Delete(m.file.savePath);
                client_DownloadFileFailed(m);
                return;
            }
            if ( m.DownNotify != null )
            {
                m.DownNotify.Completed(m.file);
            }
        }

        void client_DownloadFileFailed(Object obj)
        {
            DownloadModel m = (DownloadModel)obj;
            if (m.DownNotify != null)
            {
                m.DownNotify.Failed(m.file);
            }
        }
    }
}

/*
 * Keeps download tasks in the local SQLite store and transfers each file over HTTP on a background
 * task, resuming from the bytes already on disk. Download works out the starting offset and
 * progress and inserts or updates the task's row. If asked to start, it hands off to Transfer,
 * which requests the rest of the file and appends it. Transfer then keeps updating the same
 * DownloadFile's size, progress, speed and status, and saves the row when the size is known and
 * again when it ends. Setting Status to Stop from another thread halts the loop after the current
 * read.
 */
using DALVABEX.Model;
using DataAccessService.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Status = DALVABEX.Model.DownloadFile.DownloadStatus;

namespace DALVABEX.Control
{
    /// <summary>
    /// 下载任务：断点续传，任务保存在本地库
    /// </summary>
    public class DownloadControl
    {
        SqliteService _sqliteService = new SqliteService();

        /// <summary>
        /// 本地库中未完成的下载任务
        /// </summary>
        public List<DownloadFile> GetResumeTasks()
        {
            // Status is stored as a long, so the enum is cast to match the column; Stop and Error
            // rows come back along with Downloading ones.
            return GsWeb.Query<DownloadFile>("select * from DownloadFile where Status<>@status", "@status", (long)Status.Complete);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="file">下载任务</param>
        /// <param name="isResume">任务已在本地库中（上次未完成），从已写入的部分续传</param>
        /// <param name="start">立即开始传输；否则只登记任务，保持原状态</param>
        public void Download(DownloadFile file, bool isResume, bool start)
        {
            string path = Path.Combine(file.SavePath, file.FileName);
            // Only a resumed task counts the file already on disk, so a new task starts at 0 and
            // Transfer recreates the file. Example: 12 MB on disk of a 30 MB file gives done
            // 12582912 and progress 40.
            long done = isResume && File.Exists(path) ? new FileInfo(path).Length : 0;
            // The size guard avoids dividing by zero when the size is still unknown (0); Transfer
            // fills it in from the response.
            if (file.FileSize > 0) file.ProgressValue = done * 100.0 / file.FileSize;
            if (start) file.Status = (long)Status.Downloading;
            // A new task first removes any stored row with the same DataId, so adding a scene
            // again does not leave two rows.
            if (!isResume) _sqliteService.DeleteItem("DownloadFile", "DataId", file.DataId.ToString());
            Save(file, isResume);
            // The transfer runs on a thread-pool task, so Download returns at once; failures are
            // caught in Transfer and end as Error status instead of reaching the caller.
            if (start) Task.Run(() => Transfer(file, path, done));
        }

        private void Transfer(DownloadFile file, string path, long done)
        {
            try
            {
                var request = GsWeb.Create(file.Url, AppConstant.CookieContainer);
                // Asks only for the bytes from offset done to the end.
                if (done > 0) request.AddRange(done);
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    //服务器不支持续传时从头写入
                    if (response.StatusCode != HttpStatusCode.PartialContent) done = 0;
                    // Example: 12 MB already written and a 206 reply with ContentLength 18 MB
                    // gives FileSize 30 MB; a 200 reply resets done, so FileSize is the full
                    // length.
                    file.FileSize = done + response.ContentLength;
                    // The total size is saved before any data arrives, so a later resume can
                    // compute progress from the file length.
                    Save(file, true);
                    // The folder is created before the FileStream opens the file inside it.
                    Directory.CreateDirectory(file.SavePath);
                    using (var input = response.GetResponseStream())
                    using (var output = new FileStream(path, done > 0 ? FileMode.Append : FileMode.Create))
                    {
                        byte[] buffer = new byte[64 * 1024];
                        var watch = Stopwatch.StartNew();
                        long lastBytes = done;
                        int read;
                        // Status is checked before every read; a stop leaves the partial file on
                        // disk for a later resume.
                        while (file.Status != (long)Status.Stop && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            done += read;
                            file.ProgressValue = file.FileSize > 0 ? done * 100.0 / file.FileSize : 0;
                            // Speed is sampled about once a second from the bytes since the last
                            // sample. Example: 5 MB in 1.25 s gives 5120 / 1.25 = 4096 KB/s.
                            if (watch.ElapsedMilliseconds >= 1000)
                            {
                                //下载速度 KB/s
                                file.Speed = (done - lastBytes) / 1024.0 / watch.Elapsed.TotalSeconds;
                                lastBytes = done;
                                watch.Restart();
                            }
                        }
                    }
                }
                file.Speed = 0;
                // A stopped transfer keeps Stop and its partial progress; only a transfer that
                // reaches the end of the stream is marked Complete at 100.
                if (file.Status != (long)Status.Stop)
                {
                    file.ProgressValue = 100;
                    file.Status = (long)Status.Complete;
                }
            }
            catch (Exception ex)
            {
                // Any failure, network or file, ends as Error with the partial file kept, so
                // resuming with isResume continues from its length.
                Console.WriteLine(ex.Message);
                file.Speed = 0;
                file.Status = (long)Status.Error;
            }
            // Runs after completion, stop or error alike, so the stored status always matches the
            // last state.
            Save(file, true);
        }

        /// <summary>
        /// 保存任务到本地库
        /// </summary>
        private void Save(DownloadFile file, bool exists)
        {
            // Callers pass true when the row is already stored; it is then updated by DataId,
            // otherwise a new row is inserted.
            if (exists)
                _sqliteService.UpdateItem(file, "DataId", file.DataId.ToString());
            else
                _sqliteService.AddItem(file, null);
        }
    }
}

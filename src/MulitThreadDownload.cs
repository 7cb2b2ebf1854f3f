/*
 * Downloads one remote media part to savePath by splitting its byte length into MaxThNum
 * contiguous ranges, each fetched by its own background thread. Start launches a per-second
 * throttle reset loop and a setup thread. The setup thread resolves and probes candidate URLs,
 * which also sets fileSize, then checks for an already finished file and for disk space before
 * spawning range workers. Each worker fetches its range in chunks of PublicConfig.DLength MB into
 * .tmp files and merges them into its own .avt file, and the last worker to finish merges every
 * .avt into savePath. Callers poll the public flags and Progress, and Stop closes streams and
 * aborts workers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Mode;
using Common;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Collections.Specialized;
using System.Reflection;
using RestSharp;
using System.Net.Security;
namespace Dal {
    public class MulitThreadDownload {
        public delegate void System_Delegate_FilterURL(List<string> tempUrl,List<string> downUrls);
        /// <summary>
        /// Status flags read by the caller; isPause is also checked by every worker loop and
        /// response writer, so setting it makes them return.
        /// </summary>
        public bool isPause = false;
        public bool isMerge = false;
        public bool isError = false;
        public bool isComplete = false;
        public bool isExit = false;
        /// <summary>
        /// Added to by each response writer as bytes are written and reduced again when a chunk
        /// attempt is retried, so Progress reflects only bytes of the current attempts.
        /// </summary>
        public long allDownloadSize = 0;
        /// <summary>
        /// Stays 0 until FilterURL reads the Content-Length of the first probed URL.
        /// </summary>
        public long fileSize = 0;
        public int partIndex = 0;
        public string errorMsg = "";
        Random r = new Random();
        JJDownInfo dInfo = new JJDownInfo();
        string savePath = "";
        string logPath = "";
        List<string> tmpPaths = new List<string>();
        List<Thread> Threads = new List<Thread>();
        List<string> Urls=new List<string>();
        /// <summary>
        /// Read once at construction; both the range split in ScanDownloadSize and the completion
        /// count in ThreadFinished depend on this same value.
        /// </summary>
        readonly int MaxThNum = PublicConfig.MaxDownThreadNum;
        int FinishedThreadNum = 0;
        object lockObj = new object();
        /// <summary>
        /// The response writer blocks while this exceeds 350 * 1024, and DateScanDownloadSize
        /// resets it to 0 every second.
        /// </summary>
        long stopTime = 0;
        /// <summary>
        /// Every stream opened by DownloadRange is kept here so Stop can close them, which makes
        /// pending writes in the response writers throw and return.
        /// </summary>
        List<FileStream> fss = new List<FileStream>();
        public float Progress{
            get{
                // Percentage of bytes written, for example 25 MB of 100 MB gives 25; either size
                // being 0 gives 0.
                if(allDownloadSize==0){
                    return 0;
                }
                if(fileSize==0){
                    return 0;
                }
                return (float)allDownloadSize/(float)fileSize*100;
            }
        }
        public MulitThreadDownload(string _savePath,JJDownInfo DInfo,int _partIndex=0){
            this.dInfo = DInfo;
            this.savePath = _savePath;
            this.logPath = PublicConfig.LogDir+"New_下载日志_"+new FileInfo(_savePath).Name+".log";
            this.partIndex = _partIndex;
            // Raises the per-host connection limit so the parallel range requests to one host are
            // not queued behind each other.
            System.Net.ServicePointManager.DefaultConnectionLimit = 1024;
        }
        private void Log(string o){
            // Logging failures are swallowed so a log problem never interrupts a download.
            try{
                File.AppendAllText(logPath, DateTime.Now.ToString("[yy-M-d H:m:s] ")+o+"\r\n");
            }catch{}
        }
        public void Start(){
            Log("Start" + savePath);
            // Both threads are background threads, so Start returns at once and the process can
            // exit without waiting for them.
            Thread th = new Thread(DateScanDownloadSize);
            th.IsBackground = true;
            th.Start();
            Thread th2 = new Thread(ScanDownloadSize);
            th2.IsBackground = true;
            th2.Start();
        }
        public void Stop() {
            try {
                for (int i = 0; i < fss.Count; i++) {
                    try {
                        fss[i].Close();
                    }catch{}
                }
                for (int i = 0; i < Threads.Count; i++) {
                    try {
                        // Any exception from aborting one thread is ignored so the remaining
                        // threads are still handled.
                        Threads[i].Abort();
                    }catch{}
                }
            } catch {
            } finally {
                // Runs even if closing or aborting throws, so the flags always end in the stopped
                // state.
                isPause = true;
                isExit = true;
            }
        }
        private static void SetAllowUnsafeHeaderParsing20(object target, object name, object value) {
            // Reads WebHeaderCollection's non-public InnerCollection through reflection and sets
            // the value there directly; nothing happens if the property is not found.
            PropertyInfo pInfo = typeof(WebHeaderCollection).GetProperty("InnerCollection", BindingFlags.Instance | BindingFlags.NonPublic);
            if (pInfo != null) {
                NameValueCollection InnerCollection = pInfo.GetValue(target, null) as NameValueCollection;
                InnerCollection[(string)name] = (string)value;
            }
        }
        private void DateScanDownloadSize(){
            // Resets the shared byte counter every second; the response writers compare it with
            // NewMaxSpeed, which turns the cap into a per-second rate.
            while(!PublicVar.IsExit){
                try{
                    Thread.Sleep(1000);
                    this.stopTime = 0;
                    PublicVar.DownLength = 0;
                }catch{}
            }
        }
        private void ScanDownloadSize(){
            fileSize = 0;
            // Blocks until at least one URL is usable; as a side effect FilterURL sets fileSize.
            Urls = GetUrls();
            StringBuilder sb = new StringBuilder();
            foreach (string v in Urls){
                sb.Append(v+"\r\n");
            }
            Log("Urls:\r\n"+sb.ToString());
            FileInfo fi = new FileInfo(savePath);
            // A file already on disk with the remote length is treated as finished and nothing is
            // downloaded.
            if (fi.Exists && fi.Length == fileSize) {
                allDownloadSize = fileSize;
                Thread.Sleep(1100);
                isComplete=true;
                isExit=true;
                Log("文件已完成");
                return;
            }
            if (Urls.Count==0){
                errorMsg="当前下载资源已失效，请重新下载！<br><br>";
                this.isError = true;
                Stop();
                isPause = true;
                Log("当前下载资源已失效，请重新下载！<br><br>");
                return;
            }
            if (NewC.GetHardDiskFreeSpace(savePath) < fileSize) {
                errorMsg=Language.GetMsg("磁盘空间不足,请清理后再试.<br><br>");
                this.isError = true;
                Stop();
                Log(errorMsg);
                isPause = true;
                return;
            }
            Log(string.Format("MaxThNum={0}", MaxThNum));
            string tempPath = NewC.GetTempFilePath(dInfo.Pinfo);
            // Example: fileSize 1000 and MaxThNum 3 give eachSize 333 and endSize 1, so the
            // inclusive ranges are 0–332, 333–665 and 666–1000, the last taking the remainder.
            long eachSize = fileSize/MaxThNum;
            long endSize = fileSize%MaxThNum;
            for(int i=0;i<MaxThNum;i++){
                // tmpPaths is filled in thread index order, which is the order ThreadFinished
                // later merges in.
                string tmpFile = string.Format("{0}_{1}.avt", tempPath, i);
                tmpPaths.Add(tmpFile);
                List<long> ls = new List<long>();
                ls.Add(i * eachSize);
                if (MaxThNum-1 == i) {
                    ls.Add((i*eachSize)+eachSize + endSize);
                } else {
                    ls.Add(i*eachSize + eachSize-1);
                }
                long[] dArg = new long[]{ls[0],ls[1]};
                Log(string.Format("{0} => {1}", ls[0], ls[1]));
                Thread th = new Thread(BeginDownload);
                th.IsBackground = true;
                Threads.Add(th);
                // A parameterized thread takes a single object, so the file name and the start/end
                // pair travel together in an object array.
                th.Start(new object[]{tmpFile,dArg});
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Sends a GET with a 5 second timeout to each URL; the first entry sets fileSize if it is
        /// still 0, only URLs whose Content-Length equals fileSize are added to downUrls, and any
        /// URL whose request throws is silently dropped.
        /// </summary>
        private void FilterURL(List<string> tempUrl,List<string> downUrls){
            foreach (string v in tempUrl){
                try {
                    HttpWebRequest Httpreq = (HttpWebRequest)WebRequest.Create(v);
                    Httpreq.Timeout = 5000;
                    Httpreq.ReadWriteTimeout = 5000;
                    Httpreq.Referer="https://www.bilibili.com/video/av"+dInfo.Pinfo.Av;
                    Httpreq.UserAgent = PublicConfig.HTTP_UserAgent;
                    HttpWebResponse HttpWResp=(HttpWebResponse)Httpreq.GetResponse();
                    if (tempUrl.IndexOf(v) == 0 && fileSize == 0) {
                        fileSize = HttpWResp.ContentLength;
                    }
                    if (HttpWResp.ContentLength == fileSize) {
                        downUrls.Add(v);
                    }
                   Httpreq.Abort();
                   HttpWResp.Close();
                } catch{}
            }
        }
        private List<string> GetUrls(){
            try {
                int i=0;
                BiliDownInfo downInfo;
                List<string> tempUrl;
                List<string> downUrls;
                while (true) {
                    downInfo=null;
                    // The counter i is not reset by the outer loop, so each call makes at most ten
                    // info fetches, sleeping a second after each empty result.
                    while ((downInfo == null || downInfo.Durls.Count == 0) && i++ < 10) {
                        downInfo = Bilibili.GetDownInfo(dInfo.Pinfo, dInfo.Have1080P&&dInfo.Is1080P);
                        // For this download type, when several entries exist and the first carries
                        // combined video and audio, only the last entry is kept, and partIndex
                        // then indexes into that single-entry list.
                        if (dInfo.Type == DownType.单P伪_新 && downInfo.Durls.Count > 1 && downInfo.Durls[0].VideoAndAudio) {
                            DownInfoDurl d = downInfo.Durls[downInfo.Durls.Count - 1];
                            downInfo.Durls = new List<DownInfoDurl>();
                            downInfo.Durls.Add(d);
                        }
                        if (downInfo.Durls.Count == 0) {
                            Thread.Sleep(1000);
                        }
                    }
                    tempUrl = new List<string>();
                    downUrls = new List<string>();
                    List<string> tempUrl2 = new List<string>();
                    foreach (string url in downInfo.Durls[partIndex].Urls) {
                        // Hosts containing "upos" are moved to the end, so another host is probed
                        // first and its Content-Length decides fileSize.
                        if (new Uri(url).Host.ToLower().Contains("upos")) {
                            tempUrl2.Add(url);
                        } else {
                            tempUrl.Add(url);
                        }
                    }
                    foreach (string url in tempUrl2) {
                        tempUrl.Add(url);
                    }
                    System_Delegate_FilterURL del = new System_Delegate_FilterURL(this.FilterURL);
                    // 调用委托
                    del(tempUrl,downUrls);
                    // When nothing passes the probe the previously cached list is reused; if that
                    // is empty too, the loop waits five seconds and resolves again.
                    if (downUrls.Count == 0) {
                        downUrls = this.Urls;
                    } else {
                        this.Urls = downUrls;
                    }
                    if (downUrls.Count!=0){
                        break;
                    }
                    Thread.Sleep(5000);
                }
                System.Diagnostics.Debug.WriteLine("最终视频URL=" + downUrls[0]);
                return downUrls;
            } catch {
                // Any exception during resolution falls back to the last cached URL list.
                return this.Urls;
            }
        }
        private void BeginDownload(object o){
            String fileName=(o as object[])[0] as string;
            long[] indexs = (o as object[])[1] as long[];
            // The range is inclusive, so this is one less than the number of bytes in it.
            long eachDowload = indexs[1] - indexs[0];
            long remain = eachDowload;
            // Chunk size in bytes, for example DLength 2 gives 2,097,152.
            long cutOut = (long)(PublicConfig.DLength * 1024 * 1024);
            List<string> partFiles = new List<string>();
            while (remain > 0) {
                if (isPause) {
                    Stop();
                    return;
                }
                // Trace with range 0–332 and cutOut 100: chunks are 0–99, 100–199, 200–299, then
                // etime 399 is clamped to 332 giving 300–332, and remain drops below 0, ending the
                // loop.
                long etime = eachDowload - remain + cutOut + indexs[0] - 1;
                if (etime >= indexs[1] - 1) {
                    etime = indexs[1];
                }
                long[] range = new long[]{eachDowload - remain + indexs[0], etime};
                remain -= cutOut;
                // The chunk's range is part of the file name, so an existing part of the right
                // size is reused by DownloadRange instead of being fetched again.
                string partFile = string.Format("{0}_{1}-{2}.tmp", fileName.Replace(".avt", ""), range[0], range[1]);
                partFiles.Add(partFile);
                // URLs are resolved and probed again before every chunk.
                if (!DownloadRange(GetUrls(), partFile, range)) {
                    this.errorMsg="下载出现错误,请重新下载视频.<br><br>";
                    if (!isPause) {
                        this.isError = true;
                    }
                    Stop();
                    isPause = true;
                    Log(fileName + " -> 线程结束");
                    return;
                }
            }
            // Chunk files are concatenated in fetch order into this thread's .avt before the
            // finish is counted.
            NormalMerge(fileName, partFiles);
            ThreadFinished();
        }
        private bool DownloadRange(List<string> urls, string fileName, long[] range) {
            try {
                long downloaded = 0;
                NewC.CheckDownloadDir(fileName);
                if (urls.Count == 0) {
                    Log("Urls.Count==0");
                    return false;
                }
                if (isPause) return false;
                long eachDowload = range[1] - range[0];
                int errNum = 0;
                while (downloaded < eachDowload) {
                    // Removes the bytes counted by the previous failed attempt so they are not
                    // counted twice.
                    allDownloadSize -= downloaded;
                    downloaded = 0;
                    FileInfo fi = new FileInfo(fileName);
                    // An inclusive range 0–99 holds 100 bytes, hence the + 1 in the size check.
                    if (fi.Exists && fi.Length == eachDowload + 1) {
                        allDownloadSize += fi.Length;
                        Log(fileName + " -> 已存在");
                        return true;
                    }
                    // FileMode.Create truncates any partial chunk, so each attempt restarts the
                    // chunk from its first byte.
                    FileStream fs = new FileStream(fileName, FileMode.Create);
                    fss.Add(fs);
                    RestClient client = new RestClient(urls[0]){ReadWriteTimeout = 15000, Timeout = 15000, UserAgent = "Mozilla/5.0"};
                    RestRequest request = new RestRequest(Method.GET);
                    request.AddHeader("Referer", "https://www.bilibili.com/video/av" + dInfo.Pinfo.Av);
                    request.AddHeader("Range", "bytes=" + range[0] + "-" + range[1]);
                    // Streams the body in 10 KB reads straight into the chunk file instead of
                    // buffering the response.
                    request.ResponseWriter = (stream) => {
                        int size = 10240;
                        byte[] buff = new byte[size];
                        int readSize = stream.Read(buff, 0, size);
                        while (readSize > 0) {
                            if (this.isPause) return;
                            if (PublicConfig.NewMaxSpeed > 0) {
                                // When a limit in MB per second is set, waits until DownloadLength
                                // is reset by the per-second loop, then counts the read.
                                while (PublicVar.DownLength > PublicConfig.NewMaxSpeed * 1024f * 1024f) {
                                    Thread.Sleep(100);
                                }
                                PublicVar.DownLength += readSize;
                            }
                            while (this.stopTime > 350 * 1024) {
                                Thread.Sleep(100);
                            }
                            try {
                                fs.Write(buff, 0, readSize);
                            } catch {
                                return;
                            }
                            this.allDownloadSize += readSize;
                            downloaded += readSize;
                            readSize = stream.Read(buff, 0, size);
                        }
                    };
                    client.Execute(request);
                    fs.Close();
                    if (isPause) return false;
                    // Either the inclusive byte count or one less is accepted as a complete chunk.
                    if (downloaded == eachDowload + 1 || downloaded == eachDowload) {
                        Log(fileName + " -> 完成");
                        return true;
                    }
                    // After MaxDownloadErrorNum retries the chunk fails and BeginDownload stops
                    // the whole download.
                    if (!(errNum++ < PublicConfig.MaxDownloadErrorNum)) {
                        Log(string.Format("{0} 下载失败,已重试{1}次", fileName, PublicConfig.MaxDownloadErrorNum));
                        return false;
                    }
                    // Moves the failing URL to the end so the next attempt uses the next URL.
                    string url = urls[0];
                    urls.Remove(url);
                    urls.Add(url);
                    Thread.Sleep(1000);
                }
                // Reached only when an attempt wrote more than eachDowload + 1 bytes; the method
                // then returns false.
                Log(string.Format("{0} 下载写入结束,重试{1}/{2}", fileName, errNum, PublicConfig.MaxDownloadErrorNum));
                if (errNum % 5 == 0) {
                    urls = GetUrls();
                    Log("重新获取URL");
                }
            } catch {
            }
            return false;
        }
        private void ThreadFinished(){
            Log("线程下载完成");
            // The lock makes the increment and the check one step, so only the thread that brings
            // the count to MaxThNum performs the final merge.
            lock (lockObj) {
                this.FinishedThreadNum++;
                if (this.FinishedThreadNum == MaxThNum) {
                    NormalMerge(savePath, tmpPaths);
                    this.isComplete = true;
                    this.isExit = true;
                    Log("合并完成");
                }
            }
        }
        /// <summary>
        /// Concatenates the sources into path in list order, deleting each source after it is
        /// copied.
        /// </summary>
        private void NormalMerge(string path, List<string> paths) {
            NewC.CheckDownloadDir(path);
            FileInfo fi = new FileInfo(path);
            if (!fi.Directory.Exists) fi.Directory.Create();
            Stream Fm = new FileStream(path, FileMode.Create);
            using (BinaryWriter Wm = new BinaryWriter(Fm)) {
                foreach (string v in paths) {
                    // A source that cannot be opened is retried every second after a forced
                    // collection, until it opens or the global exit flag is set, in which case
                    // that source is skipped.
                    while (!PublicVar.IsExit) {
                        try {
                            using (FileStream Fr = new FileStream(v, FileMode.Open)) {
                                using (BinaryReader Rr = new BinaryReader(Fr)) {
                                    // Each source is read whole into memory in one call.
                                    Wm.Write(Rr.ReadBytes((int)Fr.Length));
                                    Rr.Close();
                                }
                                Fr.Close();
                            }
                            try {
                                File.Delete(v);
                            } catch (Exception e) {
                                Log("Merge:ERROR - " + e.Message.ToString() + ",Path=" + v);
                            }
                            break;
                        } catch (Exception e) {
                            GC.Collect(); GC.Collect();
                            Thread.Sleep(1000);
                            Log("Merge:ERROR - " + e.Message.ToString() + ",Path=" + v);
                        }
                    }
                }
                Wm.Close();
                Log(path + " -> 完成");
            }
        }
    }
}

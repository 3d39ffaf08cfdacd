/*
 * Main window that shows online peers, shared files, search results, transfer tasks, a log and
 * editable settings, and turns background notifications into list updates. The share and task
 * callbacks may arrive on other threads, so each one passes its work to RunOnWindowThread, which
 * queues it onto the window thread with BeginInvoke. A clock timer drives the periodic refresh:
 * each tick advances the second counter, redraws active peers, drains pending log entries and
 * updates task progress in place. Task rows keep their Task in Tag, so ShowTasks rebuilds the rows
 * while UpdateTaskItems only rewrites cells. Settings are read from and written to renbeRoConfig,
 * and applying them pushes port, buffer and peer changes to the running services before the form
 * reloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Dalrarel.Tools;
using Dalrarel.renbeRo.Core;
using Dalrarel.renbeRo.Core.ActivePeers;
using Dalrarel.renbeRo.Core.SharePublish;
using Dalrarel.renbeRo.Core.Tasks;
using Dalrarel.renbeRo.Tools;

using Task = Dalrarel.renbeRo.Core.Tasks.Task;

namespace Dalrarel.renbeRo.UI
{
    /// <summary>
    /// 主窗口：在线用户、我的共享、搜索、传输任务、日志和设置
    /// </summary>
    partial class MainForm : Form, ISharePublishObserver, ITaskObserver
    {
        /// <summary>
        /// 日志列表最多显示的条数
        /// </summary>
        const int MAX_LOG_ITEMS = 1000;

        /// <summary>
        /// Supplies the address and ports shown in the status bar, and receives new ports when the
        /// settings change.
        /// </summary>
        Xare xare;
        /// <summary>
        /// Fills peerGrid on every tick and opens the property dialog for the selected row.
        /// </summary>
        ActivePeerHelper activePeerHelper;
        /// <summary>
        /// Last task list delivered by OnTaskStatusChanged. It is replaced whole and never edited
        /// here, and it is only assigned inside a delegate that runs on the window thread.
        /// </summary>
        List<Task> tasks = new List<Task>();

        /// <summary>
        /// 窗口打开后经过的秒数
        /// </summary>
        int second = 0;

        /// <summary>
        /// InitializeComponent must run first, because ActivePeerHelper takes peerGrid and
        /// LoadSettings fills controls that it creates. Observers are registered later, in
        /// MainForm_Load.
        /// </summary>
        internal MainForm(Xare xare)
        {
            this.xare = xare;
            InitializeComponent();
            activePeerHelper = new ActivePeerHelper(peerGrid);
            LoadSettings();
            ShowStatus();
        }

        #region 窗口事件
        private void MainForm_Load(object sender, EventArgs e)
        {
            //窗口句柄创建后才能接收其他线程的通知
            ShareManager.TheShareManager.AddObserver(this);
            TransferService.TheTransferService.HookObserver(this);
            // The timer starts after both observers are hooked.
            clockTimer.Start();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops the periodic refresh so that no further ticks run once closing has begun.
            clockTimer.Stop();
        }

        private void mainTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            //列表在隐藏时被刷新过的，重新布局一次才能显示出列标题（Mono）
            foreach (Control control in mainTab.SelectedTab.Controls)
            {
                ListView list = control as ListView;
                if (list != null)
                {
                    list.BeginUpdate();
                    list.EndUpdate();
                }
            }
        }

        private void clockTimer_Tick(object sender, EventArgs e)
        {
            // second goes up by one on each tick and is passed to ShowActivePeers as the current
            // count.
            second++;
            activePeerHelper.ShowActivePeers(second);
            ShowLogs();
            UpdateTaskItems();
            peersStatusLabel.Text = string.Format("在线用户: {0}", ActivePeerService.TheActivePeerService.PeersCount);
        }

        /// <summary>
        /// 把其他线程的调用转到窗口线程上执行
        /// </summary>
        private void RunOnWindowThread(MethodInvoker method)
        {
            // BeginInvoke cannot marshal without a handle, and after disposal the controls are
            // gone, so such calls are dropped rather than queued. A notification that arrives at
            // that point is lost.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            try
            {
                // BeginInvoke returns at once, so the notifying thread never waits for the window.
                // The delegate runs later on the window thread.
                BeginInvoke(method);
            }
            catch (InvalidOperationException)
            {   //窗口正在关闭
            }
        }

        private void ShowMessage(string text)
        {
            messageStatusLabel.Text = text;
        }

        private void ShowStatus()
        {
            addressStatusLabel.Text = string.Format("地址: {0}  UDP端口: {1}  TCP端口: {2}",
                xare.IPAddress, xare.UDPPort, xare.TCPPort);
        }

        #endregion

        #region 在线用户
        private void peerPropertyButton_Click(object sender, EventArgs e)
        {
            activePeerHelper.ShowPeerProperty();
        }

        private void peerGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 when the header is double-clicked, and there is no peer to show then.
            if (e.RowIndex >= 0)
            {
                activePeerHelper.ShowPeerProperty();
            }
        }
        #endregion

        #region 我的共享
        public void OnShareEntityUpdated(List<ShareEntity> shares)
        {
            // ShowShares reads shares when the queued delegate runs, not at the moment of this
            // call.
            RunOnWindowThread(delegate { ShowShares(shares); });
        }

        /// <summary>
        /// Rebuilds every row from scratch with the name, the size formatted in bytes, and the file
        /// hash. The count label shows shares.Count, including zero.
        /// </summary>
        private void ShowShares(List<ShareEntity> shares)
        {
            shareList.BeginUpdate();
            shareList.Items.Clear();
            foreach (ShareEntity se in shares)
            {
                ListViewItem item = new ListViewItem(se.EntityInfo.Name);
                item.SubItems.Add(MathFormat.SmartFormat(se.EntityInfo.Length, "B"));
                item.SubItems.Add(se.FileHash);
                shareList.Items.Add(item);
            }
            shareList.EndUpdate();
            shareCountLabel.Text = string.Format("共享文件: {0}个", shares.Count);
        }

        private void addShareButton_Click(object sender, EventArgs e)
        {
            if (openShareFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            // Files are handled one at a time, so a refused file shows a warning and the loop goes
            // on with the rest.
            foreach (string file in openShareFileDialog.FileNames)
            {
                bool fileExisted;
                // A true result means adding has started. A false result is split by fileExisted
                // into a name clash or any other refusal.
                if (ShareManager.TheShareManager.AddShareFile(file, out fileExisted))
                {
                    ShowMessage(string.Format("正在添加共享文件: {0}", Path.GetFileName(file)));
                }
                else if (fileExisted)
                {
                    MessageBox.Show(this, string.Format("共享目录中已经有同名的文件: {0}", Path.GetFileName(file)),
                        "添加共享文件", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(this, string.Format("不能共享文件: {0}\n(文件不存在、是临时文件或大于20M)", Path.GetFileName(file)),
                        "添加共享文件", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
        #endregion

        #region 搜索
        private void searchButton_Click(object sender, EventArgs e)
        {
            string keywords = keywordsText.Text.Trim();
            if (keywords.Length == 0)
            {
                MessageBox.Show(this, "请输入搜索的关键字。", "搜索", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // SearchPoint values combine as flags. For example, checking name and comment gives
            // FileName | StreamComment, and checking nothing falls back to FileName alone.
            SearchPoint point = 0;
            if (searchNameCheck.Checked)
            {
                point |= SearchPoint.FileName;
            }
            if (searchKeywordsCheck.Checked)
            {
                point |= SearchPoint.StreamKeywords;
            }
            if (searchCommentCheck.Checked)
            {
                point |= SearchPoint.StreamComment;
            }
            if (point == 0)
            {
                point = SearchPoint.FileName;
            }
            int count = ShareManager.TheShareManager.Search(point, keywords, string.Empty);
            // The count returned by Search is shown as the number of online peers that were asked.
            ShowMessage(string.Format("已向{0}个在线用户发出搜索请求: {1}", count, keywords));
        }

        public void OnReceivePublishChanged(List<PublishInformation> pubInfos)
        {
            RunOnWindowThread(delegate { ShowResults(pubInfos); });
        }

        /// <summary>
        /// Rebuilds the result list. Each row's Tag holds the PublishID, which SelectedPublishIDs
        /// reads back for download and removal.
        /// </summary>
        private void ShowResults(List<PublishInformation> pubInfos)
        {
            resultList.BeginUpdate();
            resultList.Items.Clear();
            foreach (PublishInformation pi in pubInfos)
            {
                ListViewItem item = new ListViewItem(pi.Publish.Name);
                item.SubItems.Add(MathFormat.SmartFormat(pi.Publish.Size, "B"));
                // All peers offering the item share one cell, joined with ", ". For example, two
                // peers give "ip1, ip2".
                item.SubItems.Add(string.Join(", ", pi.Peers.ConvertAll(p => p.IP)));
                item.SubItems.Add(pi.Publish.Description);
                item.SubItems.Add(pi.ReceivedTime.ToString("HH:mm:ss"));
                item.Tag = pi.PublishID;
                resultList.Items.Add(item);
            }
            resultList.EndUpdate();
        }

        /// <summary>
        /// Returns a new list, so the download and remove loops iterate over this list rather than
        /// over resultList.SelectedItems.
        /// </summary>
        private List<string> SelectedPublishIDs()
        {
            List<string> ids = new List<string>();
            foreach (ListViewItem item in resultList.SelectedItems)
            {
                ids.Add((string)item.Tag);
            }
            return ids;
        }

        private void downloadButton_Click(object sender, EventArgs e)
        {
            foreach (string id in SelectedPublishIDs())
            {
                PublishInformation pi = ShareManager.TheShareManager.FindPublishInformation(id);
                // An ID whose publish can no longer be found is skipped without a message, because
                // its name is needed for the messages below.
                if (pi == null)
                {
                    continue;
                }
                if (ShareManager.TheShareManager.StartDownload(id))
                {
                    ShowMessage(string.Format("已添加下载任务: {0}", pi.Publish.Name));
                }
                else
                {
                    MessageBox.Show(this, string.Format("不能下载: {0}", pi.Publish.Name), "下载",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void removeResultButton_Click(object sender, EventArgs e)
        {
            foreach (string id in SelectedPublishIDs())
            {
                // Nothing here touches resultList. Only ShowResults redraws it, and ShowResults is
                // reached through OnReceivePublishChanged.
                ShareManager.TheShareManager.RemovePublish(id);
            }
        }

        private void clearResultsButton_Click(object sender, EventArgs e)
        {
            // Clears every PublishType value in turn, so a new enum member is covered without
            // changing this loop.
            foreach (PublishType type in Enum.GetValues(typeof(PublishType)))
            {
                ShareManager.TheShareManager.ClearPublish(type);
            }
        }
        #endregion

        #region 传输任务
        public void OnTaskStatusChanged(List<Task> tasks, Task task, TaskEvent tEvent)
        {
            RunOnWindowThread(delegate
            {
                // The field is replaced inside the delegate, so it is only ever written on the
                // window thread.
                this.tasks = tasks;
                ShowTasks();
                // task can be null, so the completion message needs both the right event and a
                // task.
                if (tEvent == TaskEvent.TaskCompleted && task != null)
                {
                    ShowMessage(string.Format("下载完成: {0}", task.FileName));
                }
            });
        }

        /// <summary>
        /// Builds each row from the name and the size plus four empty cells for progress, speed,
        /// time left and status, which UpdateTaskItems fills straight away. Later ticks and
        /// deletion read the Task stored in Tag.
        /// </summary>
        private void ShowTasks()
        {
            taskList.BeginUpdate();
            taskList.Items.Clear();
            foreach (Task task in tasks)
            {
                ListViewItem item = new ListViewItem(task.FileName);
                item.SubItems.AddRange(new string[] { MathFormat.SmartFormat(task.FileSize, "B"), "", "", "", "" });
                item.Tag = task;
                taskList.Items.Add(item);
            }
            taskList.EndUpdate();
            UpdateTaskItems();
        }

        /// <summary>
        /// 更新任务的进度、速度和剩余时间
        /// </summary>
        private void UpdateTaskItems()
        {
            foreach (ListViewItem item in taskList.Items)
            {
                Task task = (Task)item.Tag;
                bool completed = task.Status == TaskStatus.Completed;
                // Progress is 100 when the task is completed, and otherwise Finished over FileSize
                // as a percentage. For example, 512 of 2048 gives 25. A size of zero or less gives
                // 0 instead of an infinite or NaN percentage.
                double progress = completed ? 100 : (task.FileSize > 0 ? task.Finished * 100.0 / task.FileSize : 0);
                double speed = task.Speed;
                string leftTime = "--";
                // Time left is shown only while downloading at a positive speed. A span of one day
                // or more becomes a fixed label, and anything shorter becomes
                // hours:minutes:seconds; for example, 1 h 5 min 3 s gives 01:05:03.
                if (!completed && speed > 0)
                {
                    TimeSpan left = task.LeftTime;
                    leftTime = left.TotalDays >= 1 ? "> 1天"
                        : string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
                }
                SetSubItem(item, 2, MathFormat.Format(progress, 1) + "%");
                SetSubItem(item, 3, completed ? "--" : MathFormat.Format(speed / 1024, 1) + " KB/s");
                SetSubItem(item, 4, leftTime);
                SetSubItem(item, 5, completed ? "已完成" : "下载中");
            }
        }

        /// <summary>
        /// Writes only when the text differs, so a tick that changes nothing leaves the cell
        /// untouched.
        /// </summary>
        private static void SetSubItem(ListViewItem item, int index, string text)
        {
            if (item.SubItems[index].Text != text)
            {
                item.SubItems[index].Text = text;
            }
        }

        private void deleteTaskButton_Click(object sender, EventArgs e)
        {
            if (taskList.SelectedItems.Count == 0)
            {
                return;
            }
            if (MessageBox.Show(this, "确定要删除选中的任务吗？", "删除任务", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            foreach (ListViewItem item in taskList.SelectedItems)
            {
                // The rows are not removed here. taskList changes only when ShowTasks runs after a
                // new list arrives through OnTaskStatusChanged.
                TransferService.TheTransferService.DeleteTask(((Task)item.Tag).FileHash, true);
            }
        }
        #endregion

        #region 日志
        private void ShowLogs()
        {
            // Drains every pending entry, stopping when Fetch returns null. The early return skips
            // BeginUpdate when nothing is pending.
            LogEntity log = RenbeRoLog.Fetch();
            if (log == null)
            {
                return;
            }
            logList.BeginUpdate();
            for (; log != null; log = RenbeRoLog.Fetch())
            {
                ListViewItem item = new ListViewItem(log.Time.ToString("HH:mm:ss"));
                item.SubItems.Add(log.Module.ToString());
                item.SubItems.Add(LogTypeText(log.Type));
                item.SubItems.Add(log.Text);
                item.Tag = log;
                // Inserting at index 0 puts the newest entry on top, so within one batch the last
                // entry fetched ends up first.
                logList.Items.Insert(0, item);
            }
            // Removing from the end drops the oldest rows and keeps at most MAX_LOG_ITEMS.
            while (logList.Items.Count > MAX_LOG_ITEMS)
            {
                logList.Items.RemoveAt(logList.Items.Count - 1);
            }
            logList.EndUpdate();
        }

        /// <summary>
        /// Known types get display text, and any other value falls back to its enum name.
        /// </summary>
        private static string LogTypeText(LogType type)
        {
            switch (type)
            {
                case LogType.Debug:
                    return "调试";
                case LogType.Hint:
                    return "提示";
                case LogType.Error:
                    return "错误";
                default:
                    return type.ToString();
            }
        }

        private void logList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection, the detail box keeps its previous text.
            if (logList.SelectedItems.Count > 0)
            {
                LogEntity log = (LogEntity)logList.SelectedItems[0].Tag;
                logDetailText.Text = log.Text + Environment.NewLine + log.DetailInformation;
            }
        }
        #endregion

        #region 设置
        private static void SetNumeric(NumericUpDown numeric, int value)
        {
            // Passes the value through GT.EnsureRange with the control's own Minimum and Maximum
            // before assigning it, because NumericUpDown rejects a Value outside that range.
            numeric.Value = GT.EnsureRange(value, (int)numeric.Minimum, (int)numeric.Maximum);
        }

        /// <summary>
        /// Called by the constructor and again after applying. It shows whatever config holds now,
        /// and config is disposed when the using block ends.
        /// </summary>
        private void LoadSettings()
        {
            using (renbeRoConfig config = new renbeRoConfig())
            {
                peerNameText.Text = config.PeerName;
                customNameText.Text = config.CustomName;
                SetNumeric(udpPortNumeric, config.UDPPort);
                SetNumeric(tcpPortNumeric, config.TCPPort);
                upnpCheck.Checked = config.EnableUPNP;
                SetNumeric(receiveBufferNumeric, config.ReciveBufferMBytes);
                SetNumeric(sendBufferNumeric, config.SendBufferMBytes);
                shareFolderText.Text = config.ShareFolder;
                downloadFolderText.Text = config.DownloadFolder;
            }
        }

        private void applySettingsButton_Click(object sender, EventArgs e)
        {
            // Only an empty or all-whitespace name is rejected. The untrimmed text is what gets
            // saved.
            if (peerNameText.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "请输入用户名。", "设置", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                peerNameText.Focus();
                return;
            }
            string peerName, customName;
            int udp, tcp, recvMB, sendMB;
            using (renbeRoConfig config = new renbeRoConfig())
            {
                config.PeerName = peerNameText.Text;
                config.CustomName = customNameText.Text;
                config.UDPPort = (int)udpPortNumeric.Value;
                config.TCPPort = (int)tcpPortNumeric.Value;
                config.EnableUPNP = upnpCheck.Checked;
                config.ReciveBufferMBytes = (int)receiveBufferNumeric.Value;
                config.SendBufferMBytes = (int)sendBufferNumeric.Value;

                // Values are read back from config while it is still open, so the service calls
                // after the block use config's values.
                peerName = config.PeerName;
                customName = config.CustomName;
                udp = config.UDPPort;
                tcp = config.TCPPort;
                recvMB = config.ReciveBufferMBytes;
                sendMB = config.SendBufferMBytes;
            }

            // New ports are applied only when they differ from the ones xare is using now.
            if (udp != xare.UDPPort || tcp != xare.TCPPort)
            {
                xare.ApplyNewPorts(udp, tcp);
            }
            // Buffers and peer information are always pushed, even when they have not changed.
            TransferService.TheTransferService.UpdateBuffer(recvMB, sendMB);
            ActivePeerService.TheActivePeerService.UpdateMyPeerInformation(peerName, customName, udp, tcp);

            // Reloading shows the stored values, and ShowStatus picks up the address and ports
            // from xare.
            LoadSettings();
            ShowStatus();
            ShowMessage("设置已保存并生效");
        }
        #endregion
    }
}

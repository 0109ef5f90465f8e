/*
 * Shows a progress dialog for a list of named steps. The constructor builds a bar and a status
 * label, CurrentProcessItem moves the bar to a named step, and CompleteLoading ends the dialog.
 * Both public entry points marshal onto the UI thread with Invoke, so worker threads may call them
 * directly. SetupUI gives the bar and label their Name strings, and UpdateProgress later looks
 * them up by those names.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AlroRo
{
    public class LoadingForm : Form
    {
        /// <summary>
        /// Only read when processItems is null or empty; the constructor seeds it from the messages
        /// argument, else from processItems.
        /// </summary>
        private string[] loadingMessages;
        public string[] LoadingMessages
        {
            get { return loadingMessages; }
            set { loadingMessages = value; }
        }
        private string[] processItems;
        private Action onCompleteCallback;
        /// <summary>
        /// Holds the result of the last CurrentProcessItem lookup, or -1 when that value was not in
        /// processItems.
        /// </summary>
        private int currentProcessIndex = 0;
        private IContainer components = null;

        public LoadingForm(string[] processItems, string[] messages = null, Action completeCallback = null)
        {
            InitializeComponent();
            this.processItems = processItems;
            // Falls back to processItems, then to an empty array, so loadingMessages is never null
            // after construction.
            this.loadingMessages = messages ?? processItems ?? new string[0];
            this.onCompleteCallback = completeCallback;
            // This call must come after the loadingMessages assignment because SetupUI reads
            // loadingMessages[0]. It must also come after InitializeComponent so that its title
            // and size replace the designer values.
            SetupUI();
        }
        public Action OnCompleteCallback
        {
            get { return onCompleteCallback; }
            set { onCompleteCallback = value; }
        }

        // 更新当前处理项
        public string CurrentProcessItem
        {
            set
            {
                if (this.InvokeRequired)
                {
                    // Invoke blocks the calling thread until the UI thread has run this setter
                    // again.
                    this.Invoke(new Action<string>(val => CurrentProcessItem = val), value);
                }
                else
                {
                    if (processItems != null && processItems.Length > 0)
                    {
                        // Array.IndexOf matches with Equals and returns the first hit, so
                        // duplicate names always resolve to their first position. An unknown name
                        // leaves the bar and label unchanged.
                        currentProcessIndex = Array.IndexOf(processItems, value);
                        if (currentProcessIndex >= 0)
                        {
                            UpdateProgress();
                        }
                    }
                }
            }
        }

        private void SetupUI()
        {
            try
            {
                this.Text = "相机配置，请稍后...";
                this.Size = new Size(400, 200);
                this.StartPosition = FormStartPosition.CenterScreen;

                ProgressBar progressBar = new ProgressBar();
                progressBar.Name = "progressBar";
                progressBar.Minimum = 0;
                progressBar.Maximum = 100;
                progressBar.Value = 0;
                progressBar.Size = new Size(350, 30);
                progressBar.Location = new Point(25, 70);
                this.Controls.Add(progressBar);

                Label label = new Label();
                label.Name = "statusLabel";
                // With no messages or process items this array is empty and indexing throws; the catch
                // below swallows it, leaving the form without a status label.
                label.Text = loadingMessages[0];
                label.AutoSize = true;
                label.Location = new Point(25, 40);
                this.Controls.Add(label);
            }
            catch { /* ignore UI setup errors */ }
        }

        public void CompleteLoading(string[] failedItems = null)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => CompleteLoading(failedItems)));
                return;
            }

            // 如果存在失败项，显示（简要）提示并延迟关闭
                if (failedItems != null && failedItems.Length > 0)
                {
                // 将失败项追加到一个新的 Label 上
                Label failLabel = new Label();
                failLabel.Text = "以下项处理失败: " + string.Join(", ", failedItems);
                failLabel.AutoSize = true;
                failLabel.Location = new Point(25, 120);
                this.Controls.Add(failLabel);

                // A WinForms Timer ticks on the UI thread, so the callback and Close run there and
                // the failure text stays visible for 3 seconds. Stopping the timer first keeps it
                // from ticking again. In both branches the callback runs before Close.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                    timer.Interval = 3000;
                    timer.Tick += (s, e) =>
                    {
                        timer.Stop();
                        onCompleteCallback?.Invoke();
                        this.Close();
                    };
                    timer.Start();
                }
                else
                {
                    onCompleteCallback?.Invoke();
                    this.Close();
                }
        }

        private void UpdateProgress()
        {
            try
            {
                // If SetupUI failed, a missing control makes this lookup return null, and the
                // exception that follows is swallowed by the catch below.
                ProgressBar bar = (ProgressBar)this.Controls["progressBar"];
                Label label = (Label)this.Controls["statusLabel"];

                if (processItems != null && processItems.Length > 0)
                {
                    // The current step counts as done. With 4 items, index 1 gives (1+1)*100.0/4 =
                    // 50, and the last index gives 100, which matches Maximum. With 3 items, index
                    // 0 gives 33.33, truncated to 33.
                    int newProgress = (int)((currentProcessIndex + 1) * 100.0 / processItems.Length);
                    bar.Value = newProgress;
                    label.Text = "正在配置相机：" + processItems[currentProcessIndex];
                    return;
                }

                if (loadingMessages != null && loadingMessages.Length > 0)
                {
                    // Maps the bar value onto message slots. With value 50 and 4 messages, each
                    // slot spans 25, so the index is 2. Value 100 gives 4, which Math.Min clamps
                    // to 3.
                    int index = (int)(bar.Value / (100.0 / loadingMessages.Length));
                    index = Math.Min(index, loadingMessages.Length - 1);
                    label.Text = loadingMessages[index];
                }
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LoadingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 200);
            this.Name = "LoadingForm";
            this.Text = "LoadingForm";
            this.ResumeLayout(false);
        }
    }
}

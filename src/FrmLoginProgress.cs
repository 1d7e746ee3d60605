/*
 * Shows a short modal countdown: a one-second timer updates a status label for three ticks and
 * then closes the form, while a faster timer advances a progress bar. Both timers start only when
 * the form is first shown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Trident;
using NnmMessaging.Util.Translate;

namespace XrtConfigurationTool
{
    public class FrmLoginProgress : Form
    {
        /// <summary>
        /// Sets both the number of one-second ticks and the point at which the form closes itself.
        /// </summary>
        private const int MAX_WAIT_TIME_SECONDS = 3;
        private int timerIterationCount = 0;

        private int progressCount = 0;

        private IContainer components;
        private ProgressBar progressBar;
        private GroupBox groupBox1;
        private Label lblStatus;
        private Timer timer;
        private Timer timerProgress;

        public FrmLoginProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starting in Shown rather than Load keeps the countdown from running before the form is
        /// visible.
        /// </summary>
        private void FrmLoginProgress_Shown(object sender, EventArgs e)
        {
            timer.Start();
            timerProgress.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            timerIterationCount++;

            // Tick 1 leaves 2 and uses the plural text, tick 2 leaves 1 and uses the singular
            // text, and tick 3 leaves 0, which clears the label.
            int timeRemaining = MAX_WAIT_TIME_SECONDS - timerIterationCount;

            StringBuilder sb = new StringBuilder();
            if (timeRemaining == 1)
                sb.AppendFormat(Translator.Lang.GetString("@FrmLoginProgress_KEY_2"), timeRemaining);
            else if (timeRemaining > 0)
                sb.AppendFormat(Translator.Lang.GetString("@FrmLoginProgress_KEY_1"), timeRemaining);

            lblStatus.Text = sb.ToString();

            Application.DoEvents();

            // Both timers are stopped before Close so that no further Tick events reach a closing
            // form.
            if (timerIterationCount == MAX_WAIT_TIME_SECONDS)
            {
                timer.Stop();
                timerProgress.Stop();
                Close();
            }
        }

        /// <summary>
        /// Runs every 300 ms and adds 10 each time; once progressCount passes progressBar.Maximum
        /// the bar stays where it is.
        /// </summary>
        private void timerProgress_Tick(object sender, EventArgs e)
        {
            progressCount += 10;

            if (progressCount <= progressBar.Maximum)
                progressBar.Value = progressCount;
        }

        private void FrmLoginProgress_Load(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmLoginProgress));
            progressBar = new ProgressBar();
            groupBox1 = new GroupBox();
            lblStatus = new Label();
            timer = new Timer(components);
            timerProgress = new Timer(components);
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // progressBar
            // 
            resources.ApplyResources(progressBar, "progressBar");
            progressBar.Name = "progressBar";
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(lblStatus);
            groupBox1.Controls.Add(progressBar);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // lblStatus
            // 
            resources.ApplyResources(lblStatus, "lblStatus");
            lblStatus.Name = "lblStatus";
            // 
            // timer
            // 
            timer.Interval = 1000;
            timer.Tick += new EventHandler(timer_Tick);
            // 
            // timerProgress
            // 
            timerProgress.Interval = 300;
            timerProgress.Tick += new EventHandler(timerProgress_Tick);
            // 
            // FrmLoginProgress
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            ControlBox = false;
            Controls.Add(groupBox1);
            Name = "FrmLoginProgress";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new EventHandler(FrmLoginProgress_Load);
            Shown += new EventHandler(FrmLoginProgress_Shown);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
        }
    }
}

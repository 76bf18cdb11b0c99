using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace FennoTo
{
    public partial class PrVersionForm : Form
    {
        private Mutex m_runningMutex;

        [DllImport("user32.dll")]
        private static extern int GetKeyState(int nVirtKey);

        public PrVersionForm()
        {
            InitializeComponent();
            buttonCancel.Text = Properties.Resources.閉じる;
            // A second instance surfaces as an exception from the constructor, so callers must
            // catch it rather than expect a form.
            if (mf_CanExecute() == false)
            {
                throw new Exception("既に起動しています。");
            }
        }

        private void PrVersionForm_Load(object sender, EventArgs e)
        {

            try
            {
                this.Text = Properties.Resources.バージョン情報;
                label1.Text = Properties.Resources.アプリ名;
                var info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                labelVersion.Text = "Version " + info.ProductVersion;
                labelCopyright.Text = "(c)2014-2015 Example Soft,Inc. / Sample Works Corp.";

                StringBuilder tip = new StringBuilder();
                string name = License.Common.GetRegisterUserName();
                string key = License.Common.GetExpiryCountOrRegKey();
                string desc = License.Common.GetRegistrationDesc();
                // The user-name line is added only when the name is neither "-" nor the other
                // fixed value checked here.
                if (name != "-" && name != "MN00-abcd")
                {
                    tip.AppendLine(desc + name);
                }
                // Trial mode shows the value from GetExpiryCountOrRegKey bare, while registered
                // mode prefixes it with the localized serial number label.
                if (License.Common.IsTrialMode())
                    tip.AppendLine(key);
                else
                    tip.AppendLine(string.Format("{0}：{1}", Properties.Resources.シリアル番号, key));
                lblSerial.Text = tip.ToString();

                try
                {
                    // If any control extends past the client rectangle on any side, the form
                    // switches to AutoSize and the loop stops. If every control fits, the fixed
                    // dialog size is kept.
                    foreach (Control con in Controls)
                    {
                        if (con.Left >= ClientRectangle.Left)
                            if (ClientRectangle.Right >= con.Left + con.Width)
                                if (con.Top >= ClientRectangle.Top)
                                    if (ClientRectangle.Bottom >= con.Top + con.Height)
                                        continue;
                        this.AutoSize = true; break;

                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                var msg = "バージョン情報の取得中に致命的なエラーを検出しました。\r\n" + ex.Message;
                MessageBox.Show(msg, Properties.Resources.バージョン情報, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (!License.Common.IsTrialMode())
            {
                // GetKeyState sets bit 0x8000 while a key is down. ANDing the three results keeps
                // that bit only when left Shift, left Ctrl and left Alt are all held.
                bool shift = (0x8000 == (0x8000 & GetKeyState((int)Keys.LShiftKey) & GetKeyState((int)Keys.LControlKey) & GetKeyState((int)Keys.LMenu)));
                if (shift && DialogResult.OK == MessageBox.Show(this, "シリアル登録をクリアしますか？", this.ProductName, MessageBoxButtons.OKCancel))
                {
                    License.Common.ClearRegistrationInfo();
                }
            }
            this.Close();
        }

        private bool mf_CanExecute()
        {
            const string MUTEX_NAME = @"JUSTPrintOptimizerVersionForm_Mutex";
            bool bResult = true;
            bool bRet = false;

            // If the mutex already existed (createdNew false) the form refuses to open. Otherwise
            // WaitOne(0) tries to take ownership without waiting, and failure closes the handle so
            // FormClosed has nothing to release.
            m_runningMutex = new Mutex(false, MUTEX_NAME, out bResult);

            if (bResult == false)
                bRet = false;
            else
                bRet = m_runningMutex.WaitOne(0, false);
            if (bRet == false)
            {
                m_runningMutex.Close();
                m_runningMutex = null;
            }
            return bRet;
        }

        private void PrVersionForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_runningMutex != null)
            {
                m_runningMutex.Close();
                m_runningMutex = null;
            }
        }

        private void PrVersionForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.F1)
            {
                // For an executable at C:\App\FennoTo.exe, this opens C:\App\FennoTo.chm.
                var fn = Path.ChangeExtension(Application.ExecutablePath, "chm");
                Help.ShowHelp(null, fn);
            }
        }

        #region ウィンドウ破棄前に実行される処理

        /// <summary>ウィンドウ破棄前に実行される処理</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}

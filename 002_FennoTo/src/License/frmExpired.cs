/*
 * Dialog shown when the trial period has ended, or, after SetRemainString, as a warning that shows
 * the remaining days in black. Buy opens the purchase page, Register opens frmLicense and closes
 * this dialog with OK if licensing succeeds, and F1 opens the help file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FennoTo.License
{
    public partial class frmExpired : Form
    {
        /// <summary>
        /// The designer's Japanese texts are replaced with the localized resource strings.
        /// </summary>
        public frmExpired()
        {
            InitializeComponent();
            this.Text = Properties.Resources.有効期間が終了しました;
            label1.Text = Properties.Resources.体験版の有効期間が終了しました;
            btnBuy.Text = Properties.Resources.製品版の購入サイト;
            btnRegister.Text = Properties.Resources.製品版へ移行;
            btnExit.Text = Properties.Resources.閉じる;
        }

        /// <summary>
        /// 購入サイトへ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBuy_Click(object sender, EventArgs e)
        {
            Common.OpenURL(Properties.Resources.URLBuyHP);
        }
        /// <summary>
        /// 製品版の移行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRegister_Click(object sender, EventArgs e)
        {
            using(frmLicense frm = new frmLicense())
            {
                // Only a successful license dialog closes this form with OK; a cancelled one
                // leaves it open.
                if (System.Windows.Forms.DialogResult.OK == frm.ShowDialog(this))
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
            
        }

        /// <summary>
        /// 警告を出す
        /// </summary>
        /// <param name="inString"></param>
        public void SetRemainString(string inString)
        {
            // Reuses the expired dialog as a reminder: the given text becomes the title and the
            // first line, followed by the purchase note.
            this.Text = inString;
            label1.Text = string.Format("{0}\r\n{1}", inString, Properties.Resources.製品版をご購入頂く事で体験版の制限が解除されます);
            label1.ForeColor = Color.Black;
        }

        private void frmExpired_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.F1)
            {
                // The help file is expected next to the executable, with the same name and a .chm
                // extension.
                string path = System.IO.Path.ChangeExtension(Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, path);
            }
        }
    }
}

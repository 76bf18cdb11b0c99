/*
 * Checks a typed serial key on the client, rewrites it into a canonical form and saves it before
 * asking for its registration status. The OK handler strips hyphens and rejects short input. It
 * then passes the rest to CheckKey, which maps look-alike letters through ValidateNumber and hands
 * the rebuilt key back by reference. Only a key that passes is stored in
 * Settings.PerMachine.RegistrationNo, and Common.GetRegisteredStatus then decides the outcome. The
 * dialog closes with OK only on a status other than reject, warning or nouser.
 */
using System;
using System.Windows.Forms;

namespace FennoTo.License
{
    public partial class frmLicense : Form
    {
        /// <summary>
        /// Counts failed attempts in this dialog instance; from the sixth failure on, the text box
        /// no longer gets focus back.
        /// </summary>
        int mFailCount = 0;
        System.Reflection.AssemblyTitleAttribute asmttl;

        public frmLicense()
        {
            InitializeComponent();

            asmttl = (System.Reflection.AssemblyTitleAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyTitleAttribute));
        }

        private void textLicenseKey_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void frmLicense_Load(object sender, EventArgs e)
        {
            textLicenseKey.Height = 36;

            Text = string.Format("{0} {1}", Properties.Resources.アプリ名, Properties.Resources.製品版へ移行);

            label1.Text = string.Format(Properties.Resources.Xを製品版に移行する為, Properties.Resources.アプリ名);
            label2.Text = Properties.Resources.アルファベットのOと数字の0は自動判別します;
            label3.Text = Properties.Resources.シリアル番号;

            // An empty resource hides the registration button and shifts Cancel from 158 to 338
            // and OK from 65 to 245 pixels, so the pair fills the gap.
            if (Properties.Resources.ユーザー登録サイトへ == "")
            {
                // ユーザー登録サイトへ の表示なし
                btnRegPage.Visible = false;

                // キャンセルを中央へ移動
                btnCancel.Left += 180;
                btnOK.Left += 180;
            }
            else
            {
                btnRegPage.Text = Properties.Resources.ユーザー登録サイトへ;
            }

            btnCancel.Text = Properties.Resources.キャンセル;
            btnOK.Text = Properties.Resources.認証;
        }

        private void frmLicense_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        private void btnRegPage_Click(object sender, EventArgs e)
        {
            Common.OpenURL(Settings.PerMachine.RegisterURL);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string key = textLicenseKey.Text.Replace("-", "").Trim();

            // A key reading "DEFAULT" once hyphens are removed returns with no message and leaves
            // the dialog open.
            if (key.Trim() == "DEFAULT")
                return;

            string tmpKey = key;
            int keyLen = 14;
            if (key.Length < keyLen)
            {
                // The message reports keyLen + 1, that is 15, the length including the hyphen
                // position of the mask.
                string msg = string.Format(Properties.Resources.短い製品シリアル番号が指定されました, keyLen + 1);
                MessageBox.Show(this, msg, ProductName);
                textLicenseKey.Focus();
                return;
            }

            bool bSuccess = false;
            string status = "";
            string errorCode = "";

            // On success tmpKey holds the canonical form rather than the typed text, and that form
            // is stored. It stays stored even when the status check below turns the result into a
            // failure.
            bSuccess = CheckKey(ref tmpKey);
            if (bSuccess)
            {
                Settings.PerMachine.RegistrationNo = tmpKey;
                status = Common.GetRegisteredStatus(out errorCode);
                if (status == "reject" || status == "warning")
                    bSuccess = false;
            }

            if (bSuccess)
            {
                // For nouser the dialog stays open: the message is shown and the registration
                // button is clicked in code; an empty message resource skips both steps.
                if (status == "nouser")
                {
                    string msg = Properties.Resources.このシリアル番号でのユーザー登録が行なわれていません;
                    if (msg != "")
                    {
                        MessageBox.Show(this, msg, asmttl.Title);
                        btnRegPage.PerformClick();
                    }
                }
                else
                {
                    MessageBox.Show(this, Properties.Resources.製品シリアル番号を登録しました, FennoTo.Properties.Resources.アプリ名);
                    DialogResult = DialogResult.OK;
                }
            }
            else
            {
                // When CheckKey itself fails, errorCode is still empty, so the message carries no
                // code.
                string errMsg = string.Format(Properties.Resources.製品シリアル番号の確認ができませんでした, errorCode);
                MessageBox.Show(this, errMsg, ProductName);
                mFailCount++;
                if (mFailCount <= 5)
                    textLicenseKey.Focus();
            }

        }

        /// <summary>
        /// Accepts exactly 14 characters: a 4-letter product code, a 3-digit version, one extra
        /// character and two 3-digit numbers. For example, the numbers "o28" and "O38" become 28
        /// and 38, which meet the SMPW rule as multiples of 14 and 19. Zero is refused even though
        /// it divides evenly.
        /// </summary>
        private static bool CheckKey(ref string key)
        {
            bool retB = false;

            if (key.Length != 14)
                return retB;

            string productCode = key.Substring(0, 4).ToUpper();
            int versionNo = JalsaLia.Extensions.ToIntDef(ValidateNumber(key.Substring(4, 3)), -1);
            string add1 = key.Substring(7, 1);
            string no1 = ValidateNumber(key.Substring(8, 3));
            string no2 = ValidateNumber(key.Substring(11, 3));

            int iBase1 = 0;
            int iBase2 = 0;
            retB = int.TryParse(no1, out iBase1) && int.TryParse(no2, out iBase2) && iBase1 != 0 && iBase2 != 0;
            if(retB)
            {
                retB = productCode.Equals("SMPW") && versionNo >= 0 && versionNo <= 999 && (add1[0] == '0' || add1[0] >= 'A' && add1[0] <= 'Z') &&
                    iBase1 % 14 == 0 && iBase2 % 19 == 0;

                // RCFW needs version exactly 117 and multiples of 13 and 23, and it also allows a
                // lowercase extra character.
                if (!retB)
                    retB = productCode.Equals("RCFW") && versionNo == 117 && (add1[0] == '0' || add1[0] >= 'A' && add1[0] <= 'Z' || add1[0] >= 'a' && add1[0] <= 'z') &&
                        iBase1 % 13 == 0 && iBase2 % 23 == 0;

                // 0 は、 O にしておく
                if (retB && add1[0] == '0')
                    add1 = "O";

                // The rebuilt key has the uppercased product code, the version padded to three
                // digits, the substituted digits and a hyphen after the eighth character.
                if (retB)
                    key = productCode + versionNo.ToString("000") + add1 + '-' + no1 + no2;
            }

            return retB;
        }

        private static string ValidateNumber(string inValue)
        {
            // o O は 0、l は 1、g q は 9 に置き換える
            string retB = inValue.Replace('o', '0').Replace('O', '0').Replace('l', '1').Replace('g', '9').Replace('q', '9');
            return retB;
        }

        private void frmLicense_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in the designer, so F1 reaches this handler even while the text
            // box has focus; the help file sits beside the executable with a .chm extension.
            if (e.KeyData == Keys.F1)
            {
                string helpPath = System.IO.Path.ChangeExtension(Application.ExecutablePath, "chm");
                Help.ShowHelp(null, helpPath);    // ヘルプ呼び出し

            }
        }

    }
}

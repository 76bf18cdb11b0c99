using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FennoTo.License
{
    partial class frmLicense
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLicense));
            this.label1 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.textLicenseKey = new System.Windows.Forms.MaskedTextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.btnRegPage = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(419, 58);
            this.label1.TabIndex = 9;
            this.label1.Text = "$(AppName)を製品版に移行する為、製品シリアル番号を入力して認証を行なってください。\r\nまた、ユーザー登録がお済みでない場合は、[ユーザー登録サイトへ]をクリックし、事前にユ" +
                "ーザー登録をお済ませください。";
            // 
            // btnOK
            // 
            this.btnOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnOK.Location = new System.Drawing.Point(65, 158);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 36);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "認証";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // textLicenseKey
            // 
            this.textLicenseKey.Font = new System.Drawing.Font("ＭＳ ゴシック", 19F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textLicenseKey.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.textLicenseKey.Location = new System.Drawing.Point(130, 70);
            this.textLicenseKey.Mask = "AAAAAAAA-AAAAAA";
            this.textLicenseKey.Name = "textLicenseKey";
            this.textLicenseKey.PromptChar = ' ';
            this.textLicenseKey.Size = new System.Drawing.Size(243, 33);
            this.textLicenseKey.TabIndex = 5;
            this.textLicenseKey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textLicenseKey_KeyPress);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnCancel.Location = new System.Drawing.Point(158, 158);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 36);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "キャンセル";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(125, 106);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(311, 40);
            this.label2.TabIndex = 8;
            this.label2.Text = "※アルファベットのO(オー)と数字の0(ゼロ)は自動判別します。\r\n\u3000\u3000どちらの文" +
                "字を使用されても登録に支障はありません。";
            // 
            // btnRegPage
            // 
            this.btnRegPage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnRegPage.Location = new System.Drawing.Point(262, 158);
            this.btnRegPage.Name = "btnRegPage";
            this.btnRegPage.Size = new System.Drawing.Size(132, 36);
            this.btnRegPage.TabIndex = 10;
            this.btnRegPage.Text = "ユーザー登録サイトへ";
            this.btnRegPage.Click += new System.EventHandler(this.btnRegPage_Click);
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("MS UI Gothic", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label3.Location = new System.Drawing.Point(11, 77);
            this.label3.Name = "label3";
            this.label3.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label3.Size = new System.Drawing.Size(104, 19);
            this.label3.TabIndex = 11;
            this.label3.Text = "シリアル番号";
            // 
            // frmLicense
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(445, 212);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnRegPage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.textLicenseKey);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmLicense";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "$(AppName) 製品版へ移行";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmLicense_FormClosing);
            this.Load += new System.EventHandler(this.frmLicense_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmLicense_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.MaskedTextBox textLicenseKey;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnRegPage;
        private System.Windows.Forms.Label label3;
    }

}

using System;

namespace FennoTo
{
    class DlgPairingFailed : System.Windows.Forms.Form
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label LblMessage;
        private System.Windows.Forms.Button BtnRetry;
        private System.Windows.Forms.Button BtnConfirm;
        private System.Windows.Forms.Button BtnClose;

        public DlgPairingFailed(String password)
        {
            this.InitializeComponent();
            this.Text = Properties.Resources.自動接続;
            this.BtnRetry.Text = Properties.Resources.もう一度接続する;
            this.BtnConfirm.Text = Properties.Resources.手動接続の方法を確認する;
            this.BtnClose.Text = Properties.Resources.閉じる;
            // 項目
            LblMessage.Text = String.Format(Properties.Resources.接続できませんでした, password);
        }

        private void BtnRetry_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Retry;
        }

        private void BtnConfirm_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgPairingFailed));
            LblMessage = new System.Windows.Forms.Label();
            BtnRetry = new System.Windows.Forms.Button();
            BtnConfirm = new System.Windows.Forms.Button();
            BtnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LblMessage
            // 
            LblMessage.AutoSize = true;
            LblMessage.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            LblMessage.Location = new System.Drawing.Point(43, 24);
            LblMessage.Name = "LblMessage";
            LblMessage.Size = new System.Drawing.Size(141, 15);
            LblMessage.TabIndex = 0;
            LblMessage.Text = "接続できませんでした。";
            // 
            // BtnRetry
            // 
            BtnRetry.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            BtnRetry.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            BtnRetry.Location = new System.Drawing.Point(16, 161);
            BtnRetry.Name = "BtnRetry";
            BtnRetry.Size = new System.Drawing.Size(154, 35);
            BtnRetry.TabIndex = 1;
            BtnRetry.Text = "もう一度自動接続する";
            BtnRetry.UseVisualStyleBackColor = true;
            BtnRetry.Click += new System.EventHandler(BtnRetry_Click);
            // 
            // BtnConfirm
            // 
            BtnConfirm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            BtnConfirm.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            BtnConfirm.Location = new System.Drawing.Point(188, 161);
            BtnConfirm.Name = "BtnConfirm";
            BtnConfirm.Size = new System.Drawing.Size(187, 35);
            BtnConfirm.TabIndex = 2;
            BtnConfirm.Text = "手動接続の方法を確認する";
            BtnConfirm.UseVisualStyleBackColor = true;
            BtnConfirm.Click += new System.EventHandler(BtnConfirm_Click);
            // 
            // BtnClose
            // 
            BtnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            BtnClose.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            BtnClose.Location = new System.Drawing.Point(391, 161);
            BtnClose.Name = "BtnClose";
            BtnClose.Size = new System.Drawing.Size(75, 35);
            BtnClose.TabIndex = 3;
            BtnClose.Text = "閉じる";
            BtnClose.UseVisualStyleBackColor = true;
            BtnClose.Click += new System.EventHandler(BtnClose_Click);
            // 
            // DlgPairingFailed
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(478, 208);
            this.Controls.Add(BtnClose);
            this.Controls.Add(BtnConfirm);
            this.Controls.Add(BtnRetry);
            this.Controls.Add(LblMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgPairingFailed";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "自動接続（ペアリング）";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}

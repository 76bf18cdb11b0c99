namespace FennoTo
{
  partial class DlgCaptMovieInfo
  {
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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

    #region Windows フォーム デザイナで生成されたコード

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgCaptMovieInfo));
      this.BtnClose = new System.Windows.Forms.Button();
      this.BtnCaptMovie = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // BtnClose
      // 
      this.BtnClose.BackColor = System.Drawing.SystemColors.Control;
      this.BtnClose.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.BtnClose.ForeColor = System.Drawing.SystemColors.ControlText;
      this.BtnClose.Location = new System.Drawing.Point(168, 158);
      this.BtnClose.Name = "BtnClose";
      this.BtnClose.Size = new System.Drawing.Size(107, 36);
      this.BtnClose.TabIndex = 11;
      this.BtnClose.Text = "閉じる";
      this.BtnClose.UseVisualStyleBackColor = false;
      this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
      // 
      // BtnCaptMovie
      // 
      this.BtnCaptMovie.BackColor = System.Drawing.SystemColors.Control;
      this.BtnCaptMovie.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.BtnCaptMovie.ForeColor = System.Drawing.SystemColors.ControlText;
      this.BtnCaptMovie.Location = new System.Drawing.Point(96, 97);
      this.BtnCaptMovie.Name = "BtnCaptMovie";
      this.BtnCaptMovie.Size = new System.Drawing.Size(249, 36);
      this.BtnCaptMovie.TabIndex = 12;
      this.BtnCaptMovie.Text = "動画でベストショット！のサイトへ";
      this.BtnCaptMovie.UseVisualStyleBackColor = false;
      this.BtnCaptMovie.Click += new System.EventHandler(this.BtnCaptMovie_Click);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.label1.Location = new System.Drawing.Point(39, 31);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(353, 16);
      this.label1.TabIndex = 13;
      this.label1.Text = "この機能を利用するには「動画でベストショット！」が";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this.label2.Location = new System.Drawing.Point(93, 57);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(268, 16);
      this.label2.TabIndex = 14;
      this.label2.Text = "インストールされている必要があります。";
      // 
      // DlgCaptMovieInfo
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.ClientSize = new System.Drawing.Size(440, 206);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.BtnCaptMovie);
      this.Controls.Add(this.BtnClose);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DlgCaptMovieInfo";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "動画でベストショット！";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Button BtnClose;
    private System.Windows.Forms.Button BtnCaptMovie;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
  }
}

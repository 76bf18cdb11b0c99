/*
 * Dialog shown when the movie capture tool is not installed. One button opens the tool's web page
 * with the default handler, and the other closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace FennoTo
{
  public partial class DlgCaptMovieInfo : Form
  {
    public DlgCaptMovieInfo()
    {
      InitializeComponent();
    }

    private void BtnClose_Click(object sender, EventArgs e)
    {
      Close();
    }

    private void BtnCaptMovie_Click(object sender, EventArgs e)
    {
      System.Diagnostics.Process.Start("http://www.melvofen.example/bestshot/connect_cd17.html");
    }
  }
}

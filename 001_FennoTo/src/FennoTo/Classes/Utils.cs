/*
 * Static helpers that run an action only after a password dialog accepts, measure the distance
 * between two points and collect files by several wildcard patterns.
 */
namespace FennoTo.Classes
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;

    public class Utils
    {
        public static void DoAfterCheckPassword(bool isProtected, Action acceptCallback)
        {
            // Unprotected actions run at once. Otherwise the setup dialog is shown when
            // CheckPassword accepts an empty string, and the password dialog is shown when it does
            // not. The callback runs only if the shown dialog returns true.
            if (isProtected)
            {
                if (AppInfoManager.Params.CheckPassword(""))
                {
                    var dlgSetup = new DlgPasswordSetup();
                    dlgSetup.ShowDialog();
                    if (dlgSetup.DialogResult == true)
                    {
                        acceptCallback();
                    }
                }
                else
                {
                    var dlg = new DlgPassword();
                    dlg.ShowDialog();
                    if (dlg.DialogResult == true)
                    {
                        acceptCallback();
                    }
                }
            }
            else
            {
                acceptCallback();
            }
        }

        public static double Distance(Point point1, Point point2)
        {
            // Euclidean distance: (0,0) and (3,4) give 5.
            return Math.Sqrt(Math.Pow(point1.X - point2.X, 2) + Math.Pow(point1.Y - point2.Y, 2));
        }

        public static string[] GetFiles(string path, string patterns)
        {
            // Patterns are separated by single spaces, such as "*.jpg *.png", and each one
            // searches all subdirectories. A file matching two patterns appears twice, and sorting
            // interleaves the matches of all patterns.
            string[] pttns = patterns.Split(' ');
            string[] ret = new string[0];
            foreach (string pttn in pttns)
            {
                string[] files = Directory.GetFiles(path, pttn, SearchOption.AllDirectories);
                ret = files.Concat(ret).ToArray();
            }
            Array.Sort(ret);
            return ret;
        }
    }
}

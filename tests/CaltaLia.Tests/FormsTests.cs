/*
 * Each named form is built by reflection, shown, and has its message queue pumped once, after
 * which its icon and caption are checked. It joins the registry collection, so it never runs
 * alongside the other tests that use the registry.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace CaltaLia.Tests
{
    // The WinForms forms (version, licence, expired, pairing failed, capture tool) are created
    // with their resources and shown: a missing resource throws here.
    [Collection("registry")]
    public class FormsTests
    {
        [Theory]
        [InlineData("FennoTo.PrVersionForm")]
        [InlineData("FennoTo.License.frmLicense")]
        [InlineData("FennoTo.License.frmExpired")]
        [InlineData("FennoTo.DlgCaptMovieInfo")]
        [InlineData("FennoTo.DlgPairingFailed", "abc123")]
        public void FormShowsWithItsResources(string typeName, params object[] args)
        {
            // Passing true makes GetType throw for a name not in the assembly, so a mistyped
            // InlineData fails instead of passing null on.
            var type = typeof(FennoTo.License.Common).Assembly.GetType(typeName, true);
            // NonPublic also reaches constructors that are not public. args holds the rest of the
            // InlineData row: DlgPairingFailed gets "abc123", and the other forms get an empty
            // array, which picks their parameterless constructor.
            using (var form = (Form)Activator.CreateInstance(type, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, args, null))
            {
                form.Show();
                // DoEvents lets the messages queued by Show run before the checks.
                Application.DoEvents();
                Assert.NotNull(form.Icon);
                Assert.False(string.IsNullOrEmpty(form.Text));
                form.Close();
            }
        }
    }
}

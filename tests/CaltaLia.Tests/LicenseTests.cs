using System;
using System.Reflection;
using FennoTo.License;
using Xunit;

namespace CaltaLia.Tests
{
    // The licence and trial rules that the licence, expired and version forms rest on. They share
    // the registry (Mono keeps it under ~/.mono/registry), so they run one at a time.
    [Collection("registry")]
    public class LicenseTests
    {
        static bool CheckKey(string key)
        {
            var m = typeof(frmLicense).GetMethod("CheckKey", BindingFlags.NonPublic | BindingFlags.Static);
            var args = new object[] { key };
            return (bool)m.Invoke(null, args);
        }

        [Theory]
        [InlineData("")]
        [InlineData("SMPW1000")]                  // short
        [InlineData("SMPW100A02803800")]          // long
        [InlineData("XXXX100A028038")]            // unknown product
        [InlineData("SMPW100A000038")]            // zero number
        [InlineData("SMPW100A029038")]            // not a multiple
        [InlineData("SMPW1x0A028038")]            // version not a number
        [InlineData("RCFW116A026046")]            // RCFW needs one version
        public void MalformedKeysAreRefused(string key)
        {
            Assert.False(CheckKey(key));
        }

        [Fact]
        public void TrialCountsDownFromFirstStartAndExpires()
        {
            Settings.PerMachine.UserName = "";
            Settings.PerMachine.PrevID = "";
            Assert.True(Common.IsTrialMode());
            // First start: the clock starts now.
            Assert.Equal("残り15日", Common.GetExpiryCountOrRegKey());
            Assert.False(string.IsNullOrEmpty(Settings.PerMachine.PrevID));
            Assert.False(Common.IsExpired());

            Settings.PerMachine.PrevID = DateTime.Now.AddDays(-10).ToFileTime().ToString();
            Assert.Equal("体験版の有効期間はあと5日です", Common.GetRemainDayStr());

            Settings.PerMachine.PrevID = DateTime.Now.AddDays(-16).ToFileTime().ToString();
            Assert.True(Common.IsExpired());
            Assert.Equal("期限切れ", Common.GetExpiryCountOrRegKey());

            // A stamp that cannot be read counts as expired.
            Settings.PerMachine.PrevID = "garbage";
            Assert.True(Common.IsExpired());
        }
    }
}

using System;
using System.IO;
using JalsaLia;
using Xunit;

namespace FennoTo.Tests
{
    // The JalsaLia helpers that exports, imports and the saved tokens rest on.
    public class JalsaLiaTests
    {
        [Fact]
        public void ValidFilePathNumbersNamesThatAreTaken()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "photo.jpg");
                Assert.Equal(file, file.ValidFilePath());

                File.WriteAllText(file, "");
                Assert.Equal(Path.Combine(dir, "photo(1).jpg"), file.ValidFilePath());

                File.WriteAllText(Path.Combine(dir, "photo(1).jpg"), "");
                Assert.Equal(Path.Combine(dir, "photo(2).jpg"), Common.ValidFilePath(file));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void EncryptedTextComesBackOnlyWithItsKey()
        {
            string secret = "S=s1:U=1:トークン";
            string encrypted = Common.EncryptString(secret, "password-1");
            Assert.NotEqual(secret, encrypted);
            Assert.Equal(secret, Common.DecryptString(encrypted, "password-1"));
            Assert.Equal("", Common.EncryptString("", "password-1"));

            // A wrong key or a text that was never encrypted throws: the callers then use the
            // saved text as it is.
            Assert.ThrowsAny<Exception>(() => Common.DecryptString(encrypted, "password-2"));
            Assert.ThrowsAny<Exception>(() => Common.DecryptString(secret, "password-1"));
        }
    }
}

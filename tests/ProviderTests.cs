/*
 * Tests check the provider's AES helpers. The instance decrypt reached through Exports.GetClass
 * returns the expected text for the matching key and an empty string for another key. The static
 * transform builders round-trip, and an empty IV behaves like sixteen NUL characters. The
 * password-based byte methods round-trip and throw on a wrong password.
 */
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace PelteRen.Tests
{
    public class ProviderTests
    {
        [Fact]
        public void HostDecryptsOnlyWithTheSecretKey()
        {
            Exports.GetClass(out IProvider provider);
            const string encrypted = "aVZxH1y0VEFV21/mS7+sayBwFrVpcmTvEMyWR0l9MFS4eHdGpZ8kpD7Tu+bAZULk";

            Assert.Equal("user=sa;password=1234 비밀번호", provider.DecryptAES256("SECRET_KEY_PLACEHOLDER", encrypted));
            // A wrong key gives an empty string, not an exception.
            Assert.Equal("", provider.DecryptAES256("wrong", encrypted));
        }

        [Fact]
        public void TransformsRoundTripAndEmptyIvIsAllZero()
        {
            const string key = "0123456789abcdef0123456789abcdef";
            var plain = Encoding.UTF8.GetBytes("key and iv transforms");

            var cipher = Transform(Provider.AesEnryptTransfrom(key, "iv_of_16_bytes__"), plain);
            Assert.Equal(plain, Transform(Provider.AesDecryptTransfrom(key, "iv_of_16_bytes__"), cipher));

            var zeroIvCipher = Transform(Provider.AesEnryptTransfrom(key, ""), plain);
            // Matching the cipher from an explicit sixteen-NUL IV shows an empty IV is filled with
            // zeros.
            Assert.Equal(Transform(Provider.AesEnryptTransfrom(key, new string('\0', 16)), plain), zeroIvCipher);
            Assert.Equal(plain, Transform(Provider.AesDecryptTransfrom(key, ""), zeroIvCipher));
        }

        [Fact]
        public void PasswordBasedBytesRoundTripAndRejectTheWrongPassword()
        {
            var plain = Encoding.UTF8.GetBytes("password based bytes");
            var cipher = Provider.EncryptAES256(plain, "right password");

            Assert.Equal(plain, Provider.DecryptAES256(cipher, "right password"));
            // Unlike the string overload, a wrong password here throws.
            Assert.Throws<CryptographicException>(() => Provider.DecryptAES256(cipher, "wrong password"));
        }

        static byte[] Transform(ICryptoTransform transform, byte[] input)
        {
            // One TransformFinalBlock call handles the whole input, padding included.
            return transform.TransformFinalBlock(input, 0, input.Length);
        }
    }
}

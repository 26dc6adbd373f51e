// Stand-in for PCLCrypto: SHA-1 hashing over System.Security.Cryptography.
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum HashAlgorithm
    {
        Sha1
    }

    public interface IHashAlgorithmProvider
    {
        byte[] HashData(byte[] data);
    }

    public interface IHashAlgorithmProviderFactory
    {
        IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm);
    }

    public static class WinRTCrypto
    {
        public static IHashAlgorithmProviderFactory HashAlgorithmProvider { get; } = new Sha1ProviderFactory();

        // Sha1 is the only algorithm the enum holds.
        class Sha1ProviderFactory : IHashAlgorithmProviderFactory, IHashAlgorithmProvider
        {
            public IHashAlgorithmProvider OpenAlgorithm(HashAlgorithm algorithm)
            {
                // The argument is ignored; PCLCrypto returns a provider for whichever algorithm is
                // asked for.
                return this;
            }

            public byte[] HashData(byte[] data)
            {
                using (var sha1 = SHA1.Create())
                {
                    return sha1.ComputeHash(data);
                }
            }
        }
    }
}

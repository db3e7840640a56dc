// Stand-in for the licence client's crypto settings: holds the public key the program sets at start.
namespace MelsaRa.License.ClientLib.Crypto
{
    public static class CryptoClient
    {
        public static string PK { get; set; }
    }
}

// Stand-in for the Avest token's key: a fixed HMAC-SHA256 key shared by the token stand-in, which
// signs with it, and the stand-in bank server, which checks signatures with it.
using System.Security.Cryptography;
using System.Text;

namespace Avest.bee.base_
{
    public static class StandInKey
    {
        private static readonly byte[] key = Encoding.ASCII.GetBytes("AxLDD2 stand-in token key");

        public static byte[] Sign(byte[] data)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(data);
            }
        }
    }
}

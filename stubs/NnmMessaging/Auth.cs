// Stand-in for the maker's NnmMessaging library: login credentials and the two protocol
// encodings of the XRT handshake (TEA over the challenge code, byte shift over passwords).
using System;
using System.Text;
using NnmMessaging.Util;

namespace NnmMessaging.auth
{
    public class UserArgs
    {
        public string Username { get; set; }
        public string EncryptedPasswordLegacy { get; set; }
        public string EncryptedPassword { get; set; }
    }

    public enum RoleEncodingType { PLAIN, BYTE_SHIFT }

    public class NtiUserRoleI18N
    {
        public string Username { get; set; }
        public RoleEncodingType EncodeType { get; set; }
        public UserRole.UserRolesEnum UserType { get; set; }
        public string EncryptedPassword { get; set; }
    }

    public class NtiUserRoleFileI18N
    {
        public NtiList<NtiUserRoleI18N> UserRoles { get; set; } = new NtiList<NtiUserRoleI18N>();
    }

    /// <summary>Password encoding of the login: each byte shifted up by SHIFT, written as hex.</summary>
    public static class ByteShift
    {
        public const int SHIFT = 7;

        public static string EncryptPasswordAscii(string password)
        {
            return Shift(Encoding.ASCII.GetBytes(password ?? ""));
        }

        public static string EncryptPasswordUtf8(string password)
        {
            return Shift(Encoding.UTF8.GetBytes(password ?? ""));
        }

        private static string Shift(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                sb.Append(((byte)(b + SHIFT)).ToString("X2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>The Tiny Encryption Algorithm (32 cycles) in 8-byte blocks under the handshake key.</summary>
    public class Tea
    {
        private static readonly uint[] Key = { 0x58525420, 0x43686C6E, 0x67204B65, 0x79303031 };
        private const uint Delta = 0x9E3779B9;

        public byte[] Encrypt(byte[] data)
        {
            byte[] result = new byte[(data.Length + 7) / 8 * 8];
            Array.Copy(data, result, data.Length);
            for (int i = 0; i < result.Length; i += 8)
            {
                uint v0 = BitConverter.ToUInt32(result, i), v1 = BitConverter.ToUInt32(result, i + 4), sum = 0;
                for (int n = 0; n < 32; n++)
                {
                    sum += Delta;
                    v0 += ((v1 << 4) + Key[0]) ^ (v1 + sum) ^ ((v1 >> 5) + Key[1]);
                    v1 += ((v0 << 4) + Key[2]) ^ (v0 + sum) ^ ((v0 >> 5) + Key[3]);
                }
                BitConverter.GetBytes(v0).CopyTo(result, i);
                BitConverter.GetBytes(v1).CopyTo(result, i + 4);
            }
            return result;
        }
    }
}

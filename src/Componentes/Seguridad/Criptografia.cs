using System;
using System.Security.Cryptography;
using System.Text;

namespace Dalrazo.Rf.Componentes.Seguridad
{
    /// <summary>
    /// Passwords kept in configuration are encrypted with a key taken from the user name:
    /// AES-256 in CBC mode with PKCS7 padding, whose key and IV are derived with PBKDF2
    /// (RFC 2898, HMAC-SHA1, 10000 iterations) from the UTF-8 user name and a random 16-byte salt.
    /// The stored text is the Base64 of the salt followed by the ciphertext.
    /// </summary>
    public static class Criptografia
    {
        private const int LongitudSal = 16;
        private const int Iteraciones = 10000;

        public static string Desencriptar(string p_usuario, string p_textoCifrado)
        {
            byte[] v_datos = Convert.FromBase64String(p_textoCifrado);
            byte[] v_sal = new byte[LongitudSal];
            Array.Copy(v_datos, v_sal, LongitudSal);

            using (var v_derivacion = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(p_usuario), v_sal, Iteraciones))
            using (var v_aes = Aes.Create())
            {
                v_aes.Mode = CipherMode.CBC;
                v_aes.Padding = PaddingMode.PKCS7;
                v_aes.Key = v_derivacion.GetBytes(32);
                v_aes.IV = v_derivacion.GetBytes(16);
                using (var v_descifrador = v_aes.CreateDecryptor())
                {
                    byte[] v_claro = v_descifrador.TransformFinalBlock(v_datos, LongitudSal, v_datos.Length - LongitudSal);
                    return Encoding.UTF8.GetString(v_claro);
                }
            }
        }
    }
}

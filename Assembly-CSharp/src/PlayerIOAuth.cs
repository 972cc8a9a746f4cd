/*
 * Builds an auth token of the form "seconds:hex": the current Unix time in whole seconds, then the
 * lowercase hex HMAC-SHA1 of "seconds:userId", keyed with the UTF-8 bytes of the shared secret.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class PlayerIOAuth 
{
    public static string Create(string userId, string sharedSecret)
    {
        var timestamp = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(sharedSecret));
        byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(timestamp + ":" + userId));
        return timestamp + ":" + HexString(hash);
    }

    static string HexString(byte[] bytes)
    {
        return BitConverter.ToString(bytes).Replace("-", String.Empty).ToLowerInvariant();
    } 
}

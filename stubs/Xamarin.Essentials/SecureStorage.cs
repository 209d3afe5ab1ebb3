// Stand-in for Xamarin.Essentials.SecureStorage: as on Android, the values are encrypted with AES and
// kept apart from the preferences (securestorage.json in the device's data folder), with the key that
// Android's KeyStore would hold kept in the device's own file (keystore.bin).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.StandIn;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object locker = new object();

        public static Task<string> GetAsync(string key)
        {
            lock (locker)
            {
                if (!Load(out _).TryGetValue(key, out var value))
                    return Task.FromResult<string>(null);
                var data = Convert.FromBase64String(value);
                var iv = new byte[16];
                Array.Copy(data, iv, iv.Length);
                using (var aes = Key())
                using (var decryptor = aes.CreateDecryptor(aes.Key, iv))
                    return Task.FromResult(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length)));
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            lock (locker)
            {
                var values = Load(out var path);
                using (var aes = Key())
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(value);
                    var data = new List<byte>(aes.IV);
                    data.AddRange(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                    values[key] = Convert.ToBase64String(data.ToArray());
                }
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
            return Task.CompletedTask;
        }

        // The device's key, made on first use; a new IV is drawn for every value.
        static Aes Key()
        {
            var path = Path.Combine(DeviceState.DataDirectory, "keystore.bin");
            var aes = Aes.Create();
            if (File.Exists(path))
                aes.Key = File.ReadAllBytes(path);
            else
                File.WriteAllBytes(path, aes.Key);
            aes.GenerateIV();
            return aes;
        }

        static Dictionary<string, string> Load(out string path)
        {
            path = Path.Combine(DeviceState.DataDirectory, "securestorage.json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }
    }
}

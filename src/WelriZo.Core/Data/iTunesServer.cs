/*
 * Checks for a newer app release by fetching the iTunes lookup JSON for an app id, deserializing
 * it off the calling thread, and comparing the first result's version with the running one.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace WelriZo.Core.Data
{
    public class iTunesServer
    {
        /// <summary>
        /// JSON nulls are skipped instead of assigned, leaving those properties at their defaults.
        /// </summary>
        private readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        [DataContract]
        private class AppResults
        {
            [DataMember(Name = "results")]
            public AppInfo[] Results { get; set; }
        }
        [DataContract]
        private class AppInfo
        {
            [DataMember(Name = "version")]
            public string Version { get; set; }
        }
        /// <summary>
        /// Runs the parse inside Task.Factory.StartNew so the awaiting caller is not blocked by
        /// deserialization.
        /// </summary>
        Task<T> Deserialize<T>(string json)
        {
            return Task.Factory.StartNew(() =>
                                         JsonConvert.DeserializeObject<T>(json, _settings));
        }

        public async Task<bool> IsUpdateAvailable (string appVersion, string appId)
        {
            using var client = new HttpClient(new ModernHttpClient.AFNetworkHandler());
            var json = await client.GetStringAsync("http://itunes.apple.com/lookup?id=" + appId);
            var info = await Deserialize<AppResults>(json);
            // First throws if results is empty. Version compares numeric parts, so app "1.2"
            // against latest "1.10" returns true because 2 < 10.
            var latestVersion = new Version(info.Results.First().Version);
            return (new Version(appVersion) < latestVersion);
        }
    }
}

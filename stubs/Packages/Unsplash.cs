// Replacement for UnsplashExplorerForUnity (not the package): photo listing and download by real HTTP to the
// address set in UnsplashExplorer.apiUrl (the server replacement serves /photos and /photos/{id}).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace UnsplashExplorerForUnity
{
    public enum UnsplashPhotoSize { Thumb, Small, Regular, Full }

    [Serializable]
    public class UnsplashPhoto
    {
        public string id;
    }

    public static class UnsplashExplorer
    {
        /// <summary>The photo service's address, without a trailing slash (a setting).</summary>
        public static string apiUrl = "";
        internal static readonly HttpClient http = new HttpClient();

        /// <summary>A page of photos: GET {apiUrl}/photos?count=n.</summary>
        public static async Task<List<UnsplashPhoto>> ListPhotosAsync(int count)
        {
            string body = await http.GetStringAsync(apiUrl + "/photos?count=" + count);
            return JsonConvert.DeserializeObject<List<UnsplashPhoto>>(body);
        }
    }

    public class UnsplashDownloader
    {
        /// <summary>GET {apiUrl}/photos/{id}?size=..., read into a Texture2D.</summary>
        public async Task<Texture2D> DownloadPhotoAsync(UnsplashPhoto photo, IProgress<float> progress, UnsplashPhotoSize size)
        {
            byte[] bytes = await UnsplashExplorer.http.GetByteArrayAsync(UnsplashExplorer.apiUrl + "/photos/" + Uri.EscapeDataString(photo.id) + "?size=" + size.ToString().ToLowerInvariant());
            var texture = new Texture2D(2, 2) { name = photo.id };
            if (!texture.LoadImage(bytes)) throw new FormatException("Not an image: photo " + photo.id);
            progress?.Report(1f);
            return texture;
        }
    }

    public static class TaskExtensions
    {
        public static Task LogExceptions(this Task task) =>
            task.ContinueWith(t => Debug.LogException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
    }
}

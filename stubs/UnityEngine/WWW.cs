// Stand-in of Unity's WWW and WWWForm: the request runs at once in the constructor; honours WWW_REDIRECT (engine stand-in; see README)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}

	public class WWW : CustomYieldInstruction {
		/// <summary>
		/// Requests fail after three seconds here; Unity's WWW has no such fixed timeout.
		/// </summary>
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }       // null on success
		public string text => Encoding.UTF8.GetString(bytes);
		public bool isDone => true;
		public override bool keepWaiting => false;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form) {
			try {
				Fetch(Redirect(url), form);
			} catch (Exception e) {
				error = (e as AggregateException)?.InnerException?.Message ?? e.Message;
				bytes = new byte[0];
			}
		}

		// WWW_REDIRECT takes the place of the scheme and host; path and query are kept
		static string Redirect(string url) {
			string to = Environment.GetEnvironmentVariable("WWW_REDIRECT");
			if (string.IsNullOrEmpty(to)) return url;
			int s = url.IndexOf("://", StringComparison.Ordinal);
			int p = s < 0 ? -1 : url.IndexOfAny(new[] { '/', '?', '#' }, s + 3);
			return to.TrimEnd('/') + (s < 0 ? "/" + url.TrimStart('/') : p < 0 ? "" : url.Substring(p));
		}

		void Fetch(string target, WWWForm form) {
			if (target.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
				string path = Uri.UnescapeDataString(target.Substring(7).Split('?', '#')[0]);
				if (!File.Exists(path)) { error = "Couldn't open file " + path; return; }
				bytes = File.ReadAllBytes(path);
				return;
			}
			var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, target);
			if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
			using (HttpResponseMessage resp = http.Send(req)) {
				bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
		}

		// keeps the image's bytes; a PNG gives the texture its size
		public void LoadImageIntoTexture(Texture2D texture) {
			if (texture == null || error != null) return;
			// A JPEG, which Unity would decode and size too, leaves the texture's width and height
			// unchanged here.
			texture.data = bytes;
			byte[] b = bytes;
			if (b.Length >= 24 && b[0] == 137 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') {
				texture.width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
				texture.height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
			}
		}
	}
}

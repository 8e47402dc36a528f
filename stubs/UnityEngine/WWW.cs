// Stand-in for the engine's WWW: nothing leaves this machine. A folder named by GAME_WEB_DIR stands in for the web
// servers: a request for http://HOST/PATH (or https) finishes at once with the text of the file HOST/PATH under it.
// With no such folder or file it finishes at once with an error and no text. Forms are not sent; WWWForm holds nothing.
using System;
using System.IO;

namespace UnityEngine {
	public sealed class WWW : CustomYieldInstruction {
		public WWW(string url) {
			this.url = url;
			string webDir = Environment.GetEnvironmentVariable("GAME_WEB_DIR");
			Uri uri;
			if (string.IsNullOrEmpty(webDir) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return;
			string file = Path.Combine(webDir, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
			if (File.Exists(file)) _body = File.ReadAllText(file);
		}
		public WWW(string url, WWWForm form) : this(url) { }

		private readonly string _body;

		public string url { get; }
		public string error => _body == null ? "Nothing answers " + url + " here: no file for it under GAME_WEB_DIR" : null;
		public string text => _body ?? "";
		public override bool keepWaiting => false;
	}

	public sealed class WWWForm {
		public void AddField(string fieldName, string value) { }
	}
}

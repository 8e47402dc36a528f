// Stand-in for the engine's WWW: nothing leaves this machine, so every request finishes at once with an error and no
// text. WWWForm only holds its fields.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class WWW : CustomYieldInstruction {
		public WWW(string url) { this.url = url; }
		public WWW(string url, WWWForm form) : this(url) { }

		public string url { get; }
		public bool isDone => true;
		public string error => "The network is not reachable from this stand-in: " + url;
		public string text => "";
		public byte[] bytes => new byte[0];
		public override bool keepWaiting => false;
	}

	public sealed class WWWForm {
		private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) => _fields[fieldName] = value;
		public void AddField(string fieldName, int value) => _fields[fieldName] = value.ToString();
	}
}

// Stand-in for the engine's WWW: nothing leaves this machine, so every request finishes at once with an error and no
// text. WWWForm holds nothing.
namespace UnityEngine {
	public sealed class WWW : CustomYieldInstruction {
		public WWW(string url) { this.url = url; }
		public WWW(string url, WWWForm form) : this(url) { }

		public string url { get; }
		public string error => "The network is not reachable from this stand-in: " + url;
		public string text => "";
		public override bool keepWaiting => false;
	}

	public sealed class WWWForm {
		public void AddField(string fieldName, string value) { }
	}
}

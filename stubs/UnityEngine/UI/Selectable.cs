// Stand-in for the engine's Selectable and Button: they hold nothing and take no pointer or navigation input.
namespace UnityEngine.UI {
	public class Selectable : Behaviour { }

	public class Button : Selectable { }
}

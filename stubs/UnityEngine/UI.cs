// Stand-in for the UnityEngine.UI module, which the game's files import but do not use.
namespace UnityEngine.UI {
	internal static class Module {
	}
}

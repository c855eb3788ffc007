// Stands in for Unity's engine (UnityEngine.UI, UnityEngine.EventSystems): plain: keeps the state it is given
// and draws nothing.
namespace UnityEngine.EventSystems
{
	public partial class UIBehaviour : MonoBehaviour
	{
	}
}

namespace UnityEngine.UI
{
	public partial class Graphic : EventSystems.UIBehaviour
	{
	}

	public partial class Text : Graphic
	{
		public string text = "";
	}
}

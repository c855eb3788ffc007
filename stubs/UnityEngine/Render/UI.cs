// Stands in for Unity's engine (UnityEngine.UI, UnityEngine.EventSystems): plain: keeps the state it is given
// and draws nothing.
namespace UnityEngine.EventSystems
{
	public partial class UIBehaviour : MonoBehaviour
	{
	}

	public partial class EventSystem : UIBehaviour
	{
		public static EventSystem current;
	}
}

namespace UnityEngine.UI
{
	public partial class Graphic : EventSystems.UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
	}

	public partial class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
	}
}

/*
 * Holds a color's four float channels in a serializable class; Set copies them in from a
 * UnityEngine.Color and ToColor rebuilds one from them.
 */
namespace GenericUtilities{
    [System.Serializable]
	public class SerializableColor{
		
		private float r;
		private float g;
		private float b;
		private float a;
		
		public SerializableColor(){

		}
		
		public void Set(UnityEngine.Color c){
			r = c.r;
			g = c.g;
			b = c.b;
			a = c.a;
		}

		/// <summary>
		/// Converts to color class.
		/// </summary>
		/// <returns>The color.</returns>
		public UnityEngine.Color ToColor(){
			return new UnityEngine.Color(r,g,b,a);
		}

	}
}

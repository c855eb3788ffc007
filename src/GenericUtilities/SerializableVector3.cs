namespace GenericUtilities{
	/// <summary>
	/// Stores the three components as plain floats; without Set, ToVector3 returns Vector3.zero.
	/// </summary>
	[System.Serializable]
	public class SerializableVector3{
		
		private float x;
		private float y;
		private float z;



		public 	SerializableVector3(){

		}
		
		
		/// <summary>
		/// Set the specified v.
		/// </summary>
		/// <param name="v">V.</param>
		public void Set(UnityEngine.Vector3 v){
			// Copies by value, so later changes to the source vector are not reflected here.
			this.x = v.x;
			this.y = v.y;
			this.z = v.z;
		}

		
		
		/// <summary>
		/// Converts to vector3 class.
		/// </summary>
		/// <returns>The vector3.</returns>
		public UnityEngine.Vector3 ToVector3(){
			return new UnityEngine.Vector3( this.x ,this.y ,this.z );
		}

	}
}

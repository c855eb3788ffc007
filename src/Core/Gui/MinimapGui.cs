/*
 * Shows the minimap at full size in a reusable interface that is hidden when closed. On the first
 * open, a view of the minimap is made and shown in mapTexture. Each frame, the view follows the
 * camera's watched ground point, and it is destroyed with the interface.
 */
using UnityEngine;

/// <summary>
/// The map interface: the minimap seen full size, through a view of its own on the minimap.
/// </summary>
public class MinimapGui : GameInterface {

	public static MinimapGui self;

	public UITexture mapTexture;
	private Camera mapView;

	public static MinimapGui create( GamePlayManager.PlayerEntity ownerPlayerEntity ){
		if( self == null ){
			self = NGUITools.AddChild( GameOptions.Self.GuiRoot, Resources.Load("MinimapGui") as GameObject ).GetComponent<MinimapGui>();
		}else{
			self.gameObject.SetActive( true );
		}
		self.ownerPlayerEntity = ownerPlayerEntity;
		self.interfaceType = GameInterfaceTypes.Map;
		if( self.mapView == null && Minimap.Self != null && self.mapTexture != null ){
			// The view is 640 pixels high and as wide as the texture's aspect ratio requires; for
			// example, a ratio of 1.5 gives 960 by 640.
			self.mapView = Minimap.Self.createView( Mathf.FloorToInt( 640 * self.mapTexture.aspectRatio ), 640 );
			self.mapTexture.mainTexture = self.mapView.targetTexture;
		}
		return self;
	}

	void Update(){
		if( mapView != null && CameraController.Self != null ){
			mapView.transform.localPosition = Minimap.Self.worldToMinimapPoint( CameraController.Self.groundWatchedPoint );
		}
	}

	public override void closeInterface(){
		base.closeInterface();
		gameObject.SetActive( false );
	}

	void OnDestroy(){
		if( mapView != null ){
			Destroy( mapView.gameObject );
		}
	}
}

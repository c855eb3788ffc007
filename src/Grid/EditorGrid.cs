/*
 * Wraps a Grid as an editor snapping plane whose normal lies on the X, Y or Z axis picked by
 * currentMode, and draws an IMGUI window for its settings. Each refreshPoint call rotates the grid
 * for the mode and angle, asks EditorGui.Self.RaycastPlane for the hit on that plane, and snaps
 * the hit in grid-local space. It then moves the grid itself to the input point on a coarser step.
 * fixedCoordinate, edited in the window, pins the plane on the mode axis. In 2D mode a
 * non-positive cellWidth takes the place of snapOnGrid as the off switch.
 */
using UnityEngine;

public class EditorGrid {
	
	private Grid grid;
	private string[] modeNames = new string[] {"X", "Y", "Z" };
	/// <summary>
	/// Index of the fixed axis (0 X, 1 Y, 2 Z), used directly as a Vector3 index in refreshPoint,
	/// so it must stay within 0..2.
	/// </summary>
	public int currentMode = 1;
	public bool snapOnGrid = false;
	public bool validPosition = false;
	public Vector3 position = new Vector3(0f, 0f, 0f);
	public Rect windowRect;
	/// <summary>
	/// World coordinate of the plane on the currentMode axis, changed by keys 1 and 2, the +/-
	/// buttons, the text field and "to selection".
	/// </summary>
	private float fixedCoordinate;
	public float angle = 0f;
	
	private bool twoDmode = false;

    public EditorGrid()
    {
        grid = new Grid(600, 1, 10, true, new Color(0.5f, 0.5f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 0.5f, 1f));
        windowRect = new Rect(0, Screen.height - 130, 250, 130);
        cellWidth = 1;
    }
	
	public void set2Dmode(bool enabled)
    {
        twoDmode = enabled;
        if (twoDmode)
        {
            // refreshPoint snaps only while cellWidth > 0, so -1 leaves snapping off in 2D mode;
            // mode 2 fixes the Z axis.
            cellWidth = -1f;
            currentMode = 2;
        }
        else
            cellWidth = 1f;
       
    }
	
	public Vector3 direction {
		get {
			switch (currentMode) {
			case 0:
				return new Vector3 (1, 0, 0);
			case 1:
				return new Vector3 (0, 1, 0);
			case 2:
				return new Vector3 (0, 0, 1);
			}
			return Vector3.zero;
		}
	}
	
	/// <summary>
	/// Ones on the two in-plane axes and zero on the fixed axis, e.g. mode 1 gives (1, 0, 1).
	/// </summary>
	public Vector3 axis {
		get {
			switch (currentMode) {
			case 0:
				return new Vector3 (0, 1, 1);
			case 1:
				return new Vector3 (1, 0, 1);
			case 2:
				return new Vector3 (1, 1, 0);
			}
			return Vector3.zero;
		}
	}
	
	public float cellWidth {
		get {
			return grid.cellWidth;
		}
		set {
			grid.cellWidth = value;
			grid.Resize ();
		}
	}
	
	public Vector3 offset
    {
		get { 
			return grid.offset;
		}
	}

	public int macroCellWidth
    {
		get { return grid.macroCellPass; }
		set
        {
			grid.macroCellPass = value;
			grid.Resize ();
		}
	}
	
	public bool enabled()
    {
		return snapOnGrid;
	}
	
	public bool mouseHover()
    {
		// GUI rects have their origin at the top left, while Input.mousePosition starts at the
		// bottom left, so y is flipped.
		Vector2 mousePos = new Vector2 (Input.mousePosition.x, Screen.height - Input.mousePosition.y);               
		if (windowRect.Contains (mousePos))
			return true;
		return false;
	}
	
	public Vector3 inverseTransformPosition(Vector3 p)
    {
		return grid.inverseTransformPosition (p);
	}

    public Vector3 transformPosition(Vector3 p)
    {
        return grid.transformPosition(p);
    }
	
	/// <summary>
	/// Returns -Vector3.one with validPosition false when the plane is missed.
	/// </summary>
	public Vector3 refreshPoint(Vector3 _position)
    {
		Vector3 targetPoint = _position;
		
		switch (currentMode) {
		case 0:
                grid.rotation = Quaternion.Euler(angle, 0, 90);
			    break;
		case 1:
                grid.rotation = Quaternion.Euler(0, angle, 0);
			    break;
		case 2:
                grid.rotation = Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, angle, 0);
			    break;
		}

		// Local up of the grid is the plane normal; with angle 0 it lies on the currentMode axis.
		Vector3 normal = grid.rotation * Vector3.up;
		
		Vector3 cp = EditorGui.Self.RaycastPlane (grid.position, normal);
		// A miss comes back as Vector3.one * float.MinValue; a hit is relative to grid.position,
		// hence the addition.
		if (cp != Vector3.one * float.MinValue) {
			targetPoint = grid.position + cp;
		} else {
			validPosition = false;
			return -Vector3.one;
		}
		
		Vector3 constraintVector = Vector3.one;
		constraintVector [currentMode] = 0;
		
		if (grid.cellWidth > 0)
        {
			targetPoint = grid.inverseTransformPosition (targetPoint);
			// In local space the plane is XZ, so the (1, 0, 1) mask snaps only the in-plane
			// coordinates.
			position = Vector3Extension.SnapToGrid(targetPoint, grid.cellWidth, grid.offset, new Vector3(1, 0, 1));
			position = grid.transformPosition (position);
		} else {
			position = targetPoint;
		}
		
		Vector3 r = Vector3.zero;
		
		// E.g. mode 1, fixedCoordinate 2, position (3, 0.7, 4) gives r = (3, 2, 4).
		r [currentMode] = fixedCoordinate;
		r [(currentMode + 1) % 3] = position [(currentMode + 1) % 3];
		r [(currentMode + 2) % 3] = position [(currentMode + 2) % 3];
		
		// The grid follows the input point on a step of cellWidth * macroCellPass and keeps its
		// mode coordinate at fixedCoordinate; position ends up as the grid's position.
		_position = grid.inverseTransformPosition (_position);
		_position = Vector3Extension.SnapToGrid (_position, grid.cellWidth * grid.macroCellPass, grid.offset, new Vector3 (1, 0, 1));
		_position = grid.transformPosition (_position);
		_position [currentMode] = fixedCoordinate;
		grid.position = _position;
		position = grid.position;
		
		validPosition = true;
		
		return r;
	}
	
	public void setVisible(bool visible)
    {
		grid.SetVisible (visible);
	}
	
	public void onGui()
    {
		windowRect = GUI.Window (742, windowRect, window, new GUIContent ("Grid", "Grid"));
	}
	
	public void toggle()
    {
        if (!twoDmode)
            snapOnGrid = !snapOnGrid;
        else
        {
            if (cellWidth > 0)
                cellWidth = -1f;
            else
                cellWidth = 1f;
        }

	}
	
	private void window(int id)
    {
		
		GUILayout.BeginHorizontal ();
		GUILayout.Label ("Enabled (Key: G)");
		
        bool enabled = (!twoDmode && snapOnGrid) || (twoDmode && cellWidth > 0);
		
		if (GUILayout.Button (enabled ? "True" : "False")) {
			toggle ();	
		}
		
		GUILayout.EndHorizontal();
		
		if (enabled) {
			
            if(!twoDmode)
            {
			    GUILayout.BeginHorizontal ();
			    currentMode = GUILayout.Toolbar (currentMode, modeNames);
			    GUILayout.EndHorizontal ();

                // Height matches the rows drawn: 130 with the axis toolbar, 100 without it, 50
                // when disabled.
                windowRect = new Rect (windowRect.x, Screen.height - 130, 250f, 130f);
            }
            else
                windowRect = new Rect(windowRect.x, Screen.height - 100, 250f, 100f);
			
			// OnGUI runs several events per frame while GetKeyDown stays true all frame, so
			// checking only during Repaint counts each press once.
			if (Event.current.type == EventType.Repaint && Input.GetKeyDown (KeyCode.Alpha1)) {
				fixedCoordinate += cellWidth;
			}
			if (Event.current.type == EventType.Repaint && Input.GetKeyDown (KeyCode.Alpha2)) {
				fixedCoordinate -= cellWidth;
			}
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Position");
			if (GUILayout.Button ("+"))
				fixedCoordinate += cellWidth;
			
			// Text that fails to parse is ignored and the previous value is kept.
			string fixedTempStr = GUILayout.TextField (fixedCoordinate.ToString ("0.0###"), GUILayout.Width (30));
			try {
				float fixedTemp = float.Parse (fixedTempStr);
				if (fixedTemp != fixedCoordinate)
					fixedCoordinate = fixedTemp;
			} catch {
			}
			
			if (GUILayout.Button ("-"))
				fixedCoordinate -= cellWidth;
			
			GUILayout.Label ("Rotation");
			
			string angleTempStr = GUILayout.TextField (angle.ToString("0.0###"), GUILayout.Width(30));
			try {
				float angleTemp = float.Parse(angleTempStr);
				if(angleTemp != angle)
                    angle = angleTemp;
			}
			catch{}

			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal ();
			
			if (GUILayout.Button ("to selection")) {
				if (EditorGui.Self.selectedObject != null) {
					// Moves the plane onto the selected object's coordinate on the current axis.
					fixedCoordinate = EditorGui.Self.selectedObject.transform.position [currentMode];
				}
			}
			
			GUILayout.Label ("              Cell size");
			string tempStr = GUILayout.TextField (grid.cellWidth.ToString("0.0###"), GUILayout.Width (30));
			try {
				float v = float.Parse (tempStr);
				// Goes through the setter so the grid is resized; 0 or a negative value turns
				// snapping off in refreshPoint.
				if (v != grid.cellWidth)
					cellWidth = v;
			} catch {
			}
			
			GUILayout.EndHorizontal ();
			
		} else {
			windowRect = new Rect (windowRect.x, Screen.height - 50, 250f, 50f);
		}
	}
}

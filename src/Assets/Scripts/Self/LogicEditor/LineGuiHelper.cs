using UnityEngine;

public static class LineGuiHelper {
	/// <summary>
	/// A single 1x3 texture is shared by all coloured draw calls and rewritten with the new colour
	/// on each call.
	/// </summary>
	static Texture2D _coloredLineTexture = null;
	static Color _coloredLineColor;
    public static float scale;
    public static Vector2 offset = Vector2.zero;

	public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Color color) {
		DrawLine(lineStart, lineEnd, color, 1);
	}
	public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Color color, int thickness) {
		createColorLineTexture(color);

        DrawLineStretched(lineStart, lineEnd, _coloredLineTexture, thickness);
    }
    public static void createColorLineTexture(Color color) {
        if(_coloredLineTexture == null)
            _coloredLineTexture = new Texture2D(1, 3);

        _coloredLineColor = color;
        // The top and bottom rows are fully opaque, and the middle row keeps the colour's own
        // alpha.
        _coloredLineTexture.SetPixel(0, 0, new Color(_coloredLineColor.r, _coloredLineColor.g, _coloredLineColor.b, 1.0f));
        _coloredLineTexture.SetPixel(0, 1, _coloredLineColor);
        _coloredLineTexture.SetPixel(0, 2, new Color(_coloredLineColor.r, _coloredLineColor.g, _coloredLineColor.b, 1.0f));
        _coloredLineTexture.wrapMode = TextureWrapMode.Repeat;
        _coloredLineTexture.Apply();
        _coloredLineTexture.filterMode = FilterMode.Bilinear;
    }
    
    public static void DrawLineStretched(Vector2 lineStart, Vector2 lineEnd, Texture2D texture, int thickness) {

        // avoid drawing lines not visible to the screen
        // they become VERY bad as soon as too big numbers appear
        Vector2 p = GUIUtility.GUIToScreenPoint(lineStart);
        // If either end is more than 10 px off screen, the whole line is skipped, even when part
        // of it would be visible.
        if(p.x < -10.0f || p.x > Screen.width + 10 || p.y < -10.0f || p.y > Screen.height + 10) {
            return;
        }

        p = GUIUtility.GUIToScreenPoint(lineEnd);
        if(p.x < -10.0f || p.x > Screen.width + 10 || p.y < -10.0f || p.y > Screen.height + 10) {
            return;
        }

        // Calculate angle of rotation
        Vector2 delta = lineEnd - lineStart;

        // Atan only covers -90..90 degrees, so 180 is added when dx < 0. For example, delta (-1,
        // 1) gives -45 + 180 = 135. When dx = 0, the division gives infinity and Atan returns ±90.
        float a = Mathf.Rad2Deg * Mathf.Atan(delta.y / delta.x);
        if(delta.x < 0) {
            a += 180.0f;
        }

        if(thickness < 1)
            thickness = 1;

        // Middle line (the lineStart to lineEnd)
        int offsetCenter = (int)Mathf.Floor(thickness / 2.0f);

        // The matrix is saved so the rotation can be undone afterwards.
        Matrix4x4 matrixBeforeRotate = GUI.matrix;

        // Rotate the GUI, then draw a rectangle
        GUIUtility.RotateAroundPivot(a, GUI.matrix.MultiplyPoint(lineStart));

        // The rect is one unit longer than the segment, so adjacent segments overlap by one.
        Rect lineRect = new Rect(lineStart.x, lineStart.y - offsetCenter, delta.magnitude + 1, thickness);
        GUI.DrawTexture(lineRect, texture);

        // Reset rotation
        GUI.matrix = matrixBeforeRotate;
    }

    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Texture2D texture) {
        DrawLine(lineStart, lineEnd, texture, 1);
    }

    /// <summary>
    /// Draws a line inside a GUI...
    /// </summary>
    /// <remarks>
    /// Save and restore your GUI.matrix before calling if you need to continue with other matrices
    /// </remarks>
    /// <param name="lineStart">World Space Coordinates where the line should start</param>
    /// <param name="lineEnd">World Space Coordinates where the line will end</param>
    public static void DrawLine(Vector2 lineStart, Vector2 lineEnd, Texture2D texture, int thickness) {

        // Calculate angle of rotation
        Vector2 delta = lineEnd - lineStart;
        float a = Mathf.Rad2Deg * Mathf.Atan(delta.y / delta.x);
        if(delta.x < 0) {
            a += 180.0f;
        }

        // Start the GUI at the specified start point and rotate around this start point
        // Must have odd thickness because otherwise the lines don't look straight... 
        if(thickness < 1)
            thickness = 1;
        // thickness / 2 is integer division before Ceil, so thickness 3 gives 1.
        int widthOfBlank = (int)Mathf.Ceil(thickness / 2);

        Rect lineRectPosition = new Rect(
                lineStart.x,
                lineStart.y - widthOfBlank,
                Vector2.Distance(lineStart, lineEnd),
                thickness
                );

        // Rotate the rect first, then draw the texture
        GUIUtility.RotateAroundPivot(a, lineStart);
        

        GUI.BeginGroup(lineRectPosition);


        int width = Mathf.RoundToInt(lineRectPosition.width);
        int height = Mathf.RoundToInt(lineRectPosition.height);
		
		// Tiles the texture across the rect, and the group clips the last partial tiles.
		for(int iy = 0; iy < height; iy += texture.height)
			for(int ix = 0; ix < width; ix += texture.width)
				GUI.DrawTexture(new Rect(ix, iy, texture.width, texture.height), texture);
		
        GUI.EndGroup();

        // Reset rotation
        GUIUtility.RotateAroundPivot(-a, lineStart);
    }

	public static void DrawSpline(Vector2[] _vertex, int numOfSegments, Color color, int thickness=1, bool dotted=false) {
		createColorLineTexture(color);
		DrawSpline(_vertex, numOfSegments, _coloredLineTexture, thickness, dotted);
	}
	/// <summary>
	/// numOfSegments is the number of sample points, giving one fewer segment, and must be at least
	/// 2. Time runs from 0 to 1 inclusive, so 5 points sample at 0, 0.25, 0.5, 0.75 and 1.
	/// </summary>
	public static void DrawSpline(Vector2[] _vertex, int numOfSegments, Texture2D texture, int thickness=1, bool dotted=false) {
		CRSpline spline = new CRSpline();
		
        Vector2[] vertex = new Vector2[numOfSegments];

        vertex[0] = _vertex[0];
        for(int c=0;c<numOfSegments;c++) {
			float time = (float)c/(float)(numOfSegments-1);
			Vector2 pos = spline.Interp2D(_vertex, time);
			vertex[c] = pos;
		}
		
		for(int i=0;i<vertex.Length-1;i++) {
			// Dotted mode draws segments in pairs: 0 and 1 are drawn, 2 and 3 skipped, 4 and 5
			// drawn.
			if(!dotted || (dotted && i/2 % 2 == 0))
				DrawLineStretched(vertex[i], vertex[i+1], texture, thickness );
		}
	}

	public static void DrawBez(Vector2 start, Vector2 end, Vector3 mid1, Vector2 mid2, int numOfSegments, Color color, int thickness=1, bool dotted=false) {
		createColorLineTexture(color);
		DrawBez(start, end, mid1, mid2, numOfSegments, _coloredLineTexture, thickness, dotted);
	}
	/// <summary>
	/// Uses the same sampling and dotting as DrawSpline, but along a cubic Bezier curve.
	/// </summary>
	public static void DrawBez(Vector2 start, Vector2 end, Vector3 mid1, Vector2 mid2, int numOfSegments, Texture2D texture, int thickness=1, bool dotted=false) {
		CubicBez bez = new CubicBez(start, end, mid1, mid2);
		
		Vector2[] vertex = new Vector2[numOfSegments];
		
		for(int c=0;c<numOfSegments;c++) {
			float time = (float)c/(float)(numOfSegments-1);
			Vector2 pos = (Vector2)bez.Interp(time);
			vertex[c] = pos;
		}
		
		for(int i=0;i<vertex.Length-1;i++) {
			if(!dotted || (dotted && i/2 % 2 == 0))
			DrawLineStretched(vertex[i], vertex[i+1], texture, thickness );
		}
	}

}

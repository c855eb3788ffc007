/*
 * Draws rolling line plots of values pushed in by other code, using one LineRenderer per named
 * line and a dedicated camera. Each line keeps a ring buffer of linesPoints values. addValueToLine
 * writes at the ring's write index, and FixedUpdate redraws every line from oldest to newest
 * across the camera's horizontal world extent. Self is set in Awake, and lines can only be added
 * after Start has created the dictionary and measured the camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineDebugger : MonoBehaviour {

	protected static LineDebugger _self;

	public float globalWidth=0.5f;
	public Vector3 resetPosition = new Vector3(-1000,0,0);
	
	public float minWX,maxWX;

   	public Camera myLinesCamera;

	public int linesPoints=256;
	

	public bool active = true;

	/// <summary>
	/// Per-plot state: values is the ring buffer, and lastValue is the next slot to write, which is
	/// also the oldest sample.
	/// </summary>
	public class line
	{
		public LineRenderer lineRenderer;
		public Color color;
		public float[] values;
		public int lastValue;
		public float yScale=1f;
	}

	//storage of the lines
	Dictionary<string, line>    lines;


	public static LineDebugger Self
	{
		get
		{
			return _self;
		}
	}

	void Awake() 
	{
		_self = this;
	}

	// Use this for initialization
	void Start () 
	{	
		lines = new Dictionary<string, line>();
		transform.position = resetPosition;
		myLinesCamera.transform.position = resetPosition + new Vector3(0, 0, -1);
		// The world x values at the left and right viewport edges bound the plot horizontally.
		minWX = myLinesCamera.ViewportToWorldPoint(new Vector3(0, 0, myLinesCamera.nearClipPlane)).x;
		maxWX = myLinesCamera.ViewportToWorldPoint(new Vector3(1, 1, myLinesCamera.nearClipPlane)).x;
	}

	

	void FixedUpdate(){

		// When inactive, the camera is disabled and no redraws happen; reactivating enables it
		// again.
		if (!active) {
			if(myLinesCamera.enabled){
				myLinesCamera.enabled = false;
			}
			return;
		}else{
			if(!myLinesCamera.enabled){
				myLinesCamera.enabled = true;
			}
		}

		//for every existent line
		foreach(KeyValuePair<string, LineDebugger.line> entry in lines){

			LineDebugger.line curLine = entry.Value;
			// Reading starts at the oldest slot and wraps, so the newest value lands at the
			// rightmost point. Example with 256 points: step is (maxWX - minWX) / 256, and point i
			// sits at minWX + i * step.
			int crpos = curLine.lastValue;


			for(int i =0;i<curLine.values.Length;i++){
				float step = (maxWX - minWX)/this.linesPoints;
				Vector3 pos = new Vector3( minWX + i*step , curLine.values[crpos]*curLine.yScale , 0);
				curLine.lineRenderer.SetPosition(i,pos);
				crpos++;
				if(crpos>=this.linesPoints){
					crpos = 0;
				}
			}

		}
		


	}

	/// <summary>
	/// Adds a line.
	/// </summary>
	/// <returns>The new index.</returns>
	public int addNewLine(string _name,Color _color,float _yscale,float _default){
	

		line newLine = new line();
		newLine.color = _color;
		newLine.values = new float[linesPoints];
		newLine.yScale=_yscale;
		GameObject obj = new GameObject("Line_"+_name );
		obj.transform.position = resetPosition;
		obj.transform.parent = this.transform;
		obj.layer = GameOptions.lineDebuggerLayer;
		LineRenderer lineRenderer = obj.AddComponent< LineRenderer >();
		Material mat = Resources.Load("LineDebugger_MAT",typeof(Material)) as Material;
		lineRenderer.material = mat;
		lineRenderer.material.SetColor("_Color",_color);
		lineRenderer.SetWidth(globalWidth,globalWidth);
		lineRenderer.SetVertexCount(linesPoints);
		
		//default cleaning
		for(int i=0;i<linesPoints;i++){
			newLine.values[i] = _default;
		}
		// With the write index on the last slot, the first value goes there and the index wraps to
		// 0; drawing then starts at slot 0 and puts that value at the right edge.
		newLine.lastValue = linesPoints-1;
		newLine.lineRenderer = lineRenderer;
		LineDebugger.line tLine=null;
		this.lines.TryGetValue(_name,out tLine);
		
		// A duplicate name returns -1 instead of replacing the existing line.
		if(tLine!=null){
			Debug.Log("LINEDEBUGGER: Line "+_name +" already registered!");
			return -1;
		}
		this.lines.Add(_name,newLine);
		// The returned index is the new line's position by count.
		return lines.Count -1;
	}

    /// <summary>
    /// Adds the threshold.
    /// </summary>
    /// <param name="_lineName">Line name.</param>
    /// <param name="_value">Value.</param>
	public void addThresholdToLine(string _lineName,float _value){


	}


	/// <summary>
	/// Adds the value to line.
	/// </summary>
	/// <param name="_lineName">Line name.</param>
	/// <param name="_value">Value.</param>
	public void addValueToLine(string _lineName,float _value){
		//find the line
		LineDebugger.line curLine = null;		
		bool result = this.lines.TryGetValue(_lineName, out curLine);
		// Unknown names are logged and the value is dropped.
		if (curLine == null) {
			Debug.Log("LINEDEBUGGER: line not found " + _lineName);
			return;		
		}
		curLine.values[curLine.lastValue] = _value+1 ;
		curLine.lastValue++;
		if(curLine.lastValue >= linesPoints){
			curLine.lastValue = 0;
		}
	}

}

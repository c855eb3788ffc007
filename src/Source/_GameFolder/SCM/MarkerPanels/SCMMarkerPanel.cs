using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Grid of slots navigated with a controller marker. Slots are stored row-major, so index = y *
/// columns + x.
/// </summary>
public class SCMMarkerPanel : MonoBehaviour
{
    public bool useSourceMarker = false;

    public bool orderedChildren = false;
    public int defaultX;
    public int defaultY;
    public UIWidget marker;
    protected UIWidget moveSrcMarker;
    protected GameObject[] slots;
    public GameObject selectedSlot;
    
    public OnOutOfBounds outOfBoundsLeft;
    public OnOutOfBounds outOfBoundsRight;
    public OnOutOfBounds outOfBoundsTop;
    public OnOutOfBounds outOfBoundsBottom;
    
    protected PlayerController ownerPlayerController;
    /// <summary>
    /// Format "row:col.col,row:col". For example, "0:1.2,3:0" marks columns 1 and 2 of row 0 and
    /// column 0 of row 3 as holes.
    /// </summary>
    public string missingRowCols;
    public int rows;
    public int columns;

    private Dictionary<int, List<int>> missingRowColsArray = new Dictionary<int, List<int>>();

    private int selectedX = 0;
    private int selectedY = 0;
    
    private float lastInput;

    public bool disablePanelInput = false;

    public enum MarkerPositionEnabling
    {
	DefaultPosition,
	OldPosition,
	NewPosition
    }

    public delegate bool OnOutOfBounds();

    public void setPanelOwner(PlayerController newOwner)
    {
	ownerPlayerController = newOwner;
    }

    public PlayerController getPanelOwner()
    {
	return ownerPlayerController;
    }

    // Refreshes the marker display
    public void refreshSelection()
    {
	bool soundEffect = true;
	// A step past an edge first asks the matching callback. A null or false result mutes the blip.
	// The selection then steps back inside.
	if (selectedX < 0)
	{
	    if (outOfBoundsLeft == null || !outOfBoundsLeft())
	    {
		soundEffect = false;
	    }
	    moveSelection(SelectionMovement.Right); // Brings back to 0
	}
	else if (selectedX >= columns)
	{
	    if (outOfBoundsRight == null || !outOfBoundsRight())
	    {
		soundEffect = false;
	    }

	    moveSelection(SelectionMovement.Left); // Brings back to columns - 1
	}
	else if (selectedY < 0)
	{
	    if (outOfBoundsTop == null || !outOfBoundsTop())
	    {
		soundEffect = false;
	    }

	    moveSelection(SelectionMovement.Down); // Brings back to 0
	}
	else if (selectedY >= rows)
	{
	    if (outOfBoundsBottom == null || !outOfBoundsBottom())
	    {
		soundEffect = false;
	    }

	    moveSelection(SelectionMovement.Up); // Brings back to rows - 1
	}
	else
	    updateSelection();


	if (soundEffect)
	    EvilAudioManager.Self.PlaySFX("GLOBAL", "blip", EvilAudioManager.LoopType.NoLoop);

	// Clamping still applies when the step back skipped over holes and landed outside the grid.
	selectedX = Mathf.Clamp(selectedX, 0, columns - 1);
	selectedY = Mathf.Clamp(selectedY, 0, rows - 1);
    }
    

    private enum SelectionMovement
    {
	Down,
	Up,
	Left,
	Right
    }
    
    public void disableMarker()
    {
	marker.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// OldPosition keeps the current selectedX and selectedY.
    /// </summary>
    public void enableMarker(MarkerPositionEnabling positioning = MarkerPositionEnabling.DefaultPosition, int setPositionX = 0, int setPositionY = 0)
    {
	if (positioning == MarkerPositionEnabling.DefaultPosition)
	{
	    selectedX = defaultX;
	    selectedY = defaultY;
	}
	else if (positioning == MarkerPositionEnabling.NewPosition)
	{
	    selectedX = setPositionX;
	    selectedY = setPositionY;
	}

	// Resetting lastInput starts the 0.2 s repeat delay, so the input that enabled the marker
	// doesn't also move it.
	lastInput = Time.time;
	marker.gameObject.SetActive(true);
	updateSelection();
    }


    public bool isMarkerEnabled()
    {
	return marker.gameObject.activeSelf;
    }

    public int[] getMarkerPosition()
    {
	return new int[2] { selectedX, selectedY };
    }
    
    private void moveSelection(SelectionMovement movement)
    {
	// Keeps stepping while the cell is a hole, so the marker never rests on a null slot inside the
	// grid.
	do
	{
	    switch(movement)
	    {
		case SelectionMovement.Down: selectedY++; break;
		case SelectionMovement.Up: selectedY--; break;
		case SelectionMovement.Right: selectedX++; break;
		case SelectionMovement.Left: selectedX--; break;
	    }
	} while (missingRowColsArray.ContainsKey(selectedY) && missingRowColsArray[selectedY].Contains(selectedX));
    }



    
    void Update()
    {
	
	if (disablePanelInput == true)
		return;
		
        if(ownerPlayerController.isUsingController) // Controller
	{
	    if (moveSrcMarker == null && useSourceMarker)
	    {
		// The source marker is created lazily as a half-transparent copy of the marker.
		moveSrcMarker = NGUITools.AddChild(marker.transform.parent.gameObject, marker.gameObject).GetComponent<UIWidget>();
		moveSrcMarker.color = new Color(1f, 1f, 1f, 0.5f);
	    }

	    if (isMarkerEnabled())
	    {
		// 0.2 s between moves with a 0.1 axis dead zone. Horizontal wins, and vertical is read
		// only when horizontal is idle.
		if (Time.time - lastInput > 0.2f)
		{
		    float horizontalAxis = ownerPlayerController.inputPlayer.GetAxis("Menu Horizontal");

		    if (Mathf.Abs(horizontalAxis) > 0.1f)
		    {

			if (Mathf.Sign(horizontalAxis) > 0)
			{
			    moveSelection(SelectionMovement.Right);
			    refreshSelection();
			    lastInput = Time.time;
			}
			else
			{
			    moveSelection(SelectionMovement.Left);

			    refreshSelection();
			    lastInput = Time.time;
			}
		    }
		    else
		    {

			float verticalAxis = ownerPlayerController.inputPlayer.GetAxis("Menu Vertical");

			if (Mathf.Abs(verticalAxis) > 0.1f)
			{
			    // Positive vertical moves Up, which decreases Y, so row 0 is the top row.
			    if (Mathf.Sign(verticalAxis) > 0)
			    {
				moveSelection(SelectionMovement.Up);
				refreshSelection();
				lastInput = Time.time;
			    }
			    else
			    {
				moveSelection(SelectionMovement.Down);
				refreshSelection();
				lastInput = Time.time;
			    }
			}


		    }
		}
		
		int rowStart= selectedY * columns;
		int selectedIndex= rowStart+selectedX;

		// An empty grid has no slot to index.
		if (rows* columns!=0)
		    onMarked(slots[selectedIndex]);

	    }
	} else
	    onHover(UICamera.hoveredObject);
    }

	protected virtual void onMarked(GameObject go)
	{
	}

	protected virtual void onHover(GameObject go)
	{
	}

    public void updateSelection()
    {
	if(slots!=null)
	{
	    selectedSlot = slots[selectedY * columns + selectedX];
	    if (selectedSlot == null)
		Debug.LogError("LELS");
	    marker.transform.position = selectedSlot.transform.position;
	}
	
	if (moveSrcMarker!=null)
	{
	    updateSelectionMarker();
	}
	
	if (ownerPlayerController.isUsingKeyboard)
	{
	    disableMarker();
	}
    }

    public virtual void updateSelectionMarker()
    {

    }

    protected void initializePanel(PlayerController _ownerPlayer)
    {
        ownerPlayerController = _ownerPlayer;
	
	if(orderedChildren)
	{
	    // Holes are parsed only in ordered mode. In unordered mode they are derived from missing
	    // children.
	    if (!StringExt.IsNullOrEmpty(missingRowCols))
	    {

		string[] rowColsArray = missingRowCols.Split(new string[] { "," }, System.StringSplitOptions.None);


		for (int i=0; i < rowColsArray.Length; i++)
		{
		    string[] colsconverter = rowColsArray[i].Split(new string[] { ":" }, System.StringSplitOptions.None);
		    int row = int.Parse(colsconverter[0]);
		    missingRowColsArray.Add(row, new List<int>());

		    string[] cols = colsconverter[1].Split(new string[] { "." }, System.StringSplitOptions.None);
		    for (int j = 0; j < cols.Length; j++)
		    {
			missingRowColsArray[row].Add( int.Parse(cols[j]));
		    }
		}

	    }
	    slots = new GameObject[ rows * columns];
	    for (int j=0; j< rows; j++)
	    {
		for (int i=0; i<columns; i++)
		{
		    int arrayPosition = (j * columns) + i;
		    if (missingRowColsArray.ContainsKey(j) && missingRowColsArray[j].Contains(i))
		    {
			slots[arrayPosition] = null;
		    }
		    else
		    {
			// Child order must match grid positions. Each non-hole cell takes the child at its own
			// index.
			slots[arrayPosition] = transform.GetChild(arrayPosition).gameObject;
			
		    }
		}
	    }

	}
	else
	{
	    slots = new GameObject[rows * columns];
	    for (int j = 0; j < rows; j++)
	    {
		for (int i = 0; i < columns; i++)
		{
		    int arrayPosition = (j * columns) + i;

		    // Children are found by name. For example, the child for x=1, y=1 in a 3-column grid
		    // is named "4".
		    Transform t = transform.FindChild(arrayPosition.ToString());

		    if (t == null)
		    {
			slots[arrayPosition] = null;
			if (missingRowColsArray.ContainsKey(j))
			{
			    missingRowColsArray[j].Add(i);
			}
			else
			{
			    missingRowColsArray.Add(j, new List<int>() { i });
			}
		    }
		    else
		    {
			slots[arrayPosition] = t.gameObject;
		    }
		}
	    }
	}
	selectedX = defaultX;
	selectedY = defaultY;
	
	updateSelection();
    }
	
	
	
	
}

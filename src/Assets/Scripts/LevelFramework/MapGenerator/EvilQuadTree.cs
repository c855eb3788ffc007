using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//Squared node rectangle, storing:
//sub-node references
//overlapping objects references
public class EQTNode
{
    // The rectangle this node stands for
    public Rect nodeRect;
    // Node hierarchy
    public EQTNode parent;
    // Child nodes
    public EQTNode[] children = new EQTNode[4];
    // A list of all interactable elements in this node
    public List<EQTElement> elements = new List<EQTElement>();
    // Visible states
    public bool visible = false;
    /// <summary>
    /// Set only when an element is stored at depth 0; only such nodes send enter/exit messages.
    /// </summary>
    public bool final = false;

    // Constructors
    public EQTNode(Rect r)
    {
        this.nodeRect = r;
        this.parent = null;
    }
    public EQTNode(EQTNode parentNode, Rect r)
    {
        this.parent = parentNode;
        this.nodeRect = r;
    }

    public bool isFinal()
    {
        return this.final;
    }

    /*
     * Fit the quadTree element in this node
     */
    public void fitInNode(EQTElement elem, int depth)
    {
        //assure the element fits in little box
        if (!nodeRect.Contains(new Vector2(elem.position.x, elem.position.z)))
        {
            // An element outside this node is dropped without notice; the root is padded so
            // registered static elements fall inside it.
            return;
        }

        if (depth == 0)
        {
            elements.Add(elem);
            final = true;
            return;
        }

        //4 sub boxes
        //__________
        //|          |
        //|00     10 |
        //|          |
        //|01     11 |
        //|__________|

        int dimOfFallback = -1; //this variable keeps track of which child node the element is more likely to belong to, in case it does not belong to any.

        //check it against 4 subboxes, and add to them if fit
        for (int i = 0; i < 4; i++)
        {
            if (children[i] == null)
            {
                //subRect needs to be: 4 centered small rect

                //extend rectangle a little to assure contact
                Rect extendedRectangle;

                // i maps to (x, y) as 0→(0,0), 1→(0,1), 2→(1,0), 3→(1,1). Each half gets 0.01
                // extra: for a 10-wide node the children start at offsets 0 and 5.01, each 5.01
                // wide, so no gap is left between them.
                int x = i / 2;
                int y = i % 2;

                float oldX = nodeRect.x;
                float oldY = nodeRect.y;
                float newWidth = (nodeRect.width / 2) + 0.01f;
                float newHeight = (nodeRect.height / 2) + 0.01f;

                extendedRectangle = new Rect(oldX + newWidth * x, oldY + newHeight * y, newWidth, newHeight);

                // A child is created only if it holds the element, or as child 3 when none exists
                // yet, so the fallback below always has a target.
                if (extendedRectangle.Contains(new Vector2(elem.position.x, elem.position.z)) ||
                    (i == 3 && dimOfFallback == -1))
                {
                    //create new child node with the extended rect, so the child contains everything it needs
                    children[i] = new EQTNode(this, extendedRectangle);
                    dimOfFallback = i;
                }
            }
            else
            {
                // Remembers the last existing child as fallback.
                dimOfFallback = i;
            }

            if (children[i] != null && children[i].nodeRect.Contains(new Vector2(elem.position.x, elem.position.z)))
            {
                // Stops at the first containing child, so each element is stored in exactly one
                // leaf.
                children[i].fitInNode(elem, --depth);
                break;
            }

            // Reached only when no child contains the point; the element goes to the last existing
            // or created child.
            if (i == 3)
            {
                //if it still hasn't fit in any of the four children, fall back to the best candidate node.
                children[dimOfFallback].fitInNode(elem, --depth);
            }
        }
    }
}

public class EvilQuadTree
{

    // vertical tree depth
    public int quadTreeLevels;

    // square area size
    // area bounds
    private float xMin = float.MaxValue;
    /// <summary>
    /// Bounds start inverted so the first static element replaces them.
    /// </summary>
    private float yMin = float.MaxValue;
    private float xMax = float.MinValue;
    private float yMax = float.MinValue;
    private float width;
    private float height;

    // tree bounding box
    private Rect treeBounds;
    // tree node that contains all other nodes
    private EQTNode rootNode;

    private Rect clipArea = new Rect();
    private Rect oldClipArea = new Rect(float.NegativeInfinity, float.NegativeInfinity, float.PositiveInfinity, float.PositiveInfinity);
    // element register
    public List<EQTElement> elements = new List<EQTElement>();

    //debug mode
    private bool debugMode = false;

    public EvilQuadTree(int treeDepth)
    {
        quadTreeLevels = treeDepth;
        Console.registerCommand("qtree", (string command, string param, string[] parArray) =>
        {
            string[] parts = param.Split(' ');
            switch (parts[0])
            {
                case "debug":
                {
                    if (parts.Length != 2)
                    {
                        Console.log("wrong usage. Use <qtree debug [on|off]>");
                        break;
                    }

                    this.debugMode = parts[1] == "on";

                    if (this.debugMode)
                    {
                        Console.log("debug mode is on");
                    }
                    else
                    {
                        Console.log("debug mode is off");
                    }
                }
                break;
            }
        }, "qtree debug [on|off]");
    }

    public Rect getClipArea()
    {
        return this.clipArea;
    }

    /*
     * Register an object containing an exact position in the world.
     */

    public void registerElement(EQTElement element)
    {
        elements.Add(element);

        if (element.staticObject)
        {
            // Each static element adds 0.5 on every side.
            xMin = Mathf.Min(xMin, element.position.x - 0.5f);
            yMin = Mathf.Min(yMin, element.position.z - 0.5f);
            xMax = Mathf.Max(xMax, element.position.x + 0.5f);
            yMax = Mathf.Max(yMax, element.position.z + 0.5f);
        }

        width = xMax - xMin;
        height = yMax - yMin;

        // align to square
        if (width > height)
        {
            // E.g. width 10, height 4: height becomes 10 and yMin moves down 3, centring the
            // content in a square.
            float offset = (width - height);
            height = width;
            yMin -= offset / 2;
        }
        else
        {
            float offset = (height - width);
            width = height;
            xMin -= offset / 2;
        }
    }

    /*
     * Generates a simple QuadTree Grid from the registered elements
     */
    public void generateTree()
    {
        // Adds 10% margin on each side: a 10-wide square gives a 12-wide root starting 1 before
        // xMin.
        treeBounds = new Rect(xMin - (width * 0.1f), yMin - (height * 0.1f), width * 1.2f, height * 1.2f);

        rootNode = new EQTNode(treeBounds);
        //in this level, loop through elements
        foreach (EQTElement element in elements)
        {
            rootNode.fitInNode(element, this.quadTreeLevels);
        }

        // The register is emptied, so a later generateTree sees only elements registered after
        // this call.
        elements.Clear();
    }

    public void setClipArea(Rect area)
    {
        // Only the previous area is kept; calling this twice between updates means nodes visible
        // only in the first area are never visited and get no exit message.
        oldClipArea = clipArea;
        clipArea = area;
    }

    public void updateTree()
    {
        sendNodeMessages(rootNode);

        if (debugMode)
        {
            debugDraw();

            _drawRect(clipArea, Color.green);
        }
    }

    public void debugDraw()
    {
        drawNodes(rootNode);
    }


    public void drawNodes(EQTNode node)
    {
        _drawRect(node.nodeRect, Color.red);

        foreach (EQTNode child in node.children)
        {
            if (child != null)
            {
                drawNodes(child);

            }
        }
    }

    /*
     * Called only when quitting a map. It destroys all objects in pool (badly)
     */
    public void destroyTreeElements()
    {
        _destroyTreeElements(rootNode);
    }
    private void _destroyTreeElements(EQTNode node)
    {
        if (node == null)
            return;
        foreach (EQTElement element in node.elements)
        {
            // tell element to execute destruction methods 
            element.OnExitArea();
        }
        foreach (EQTNode child in node.children)
        {
            if (child != null)
                _destroyTreeElements(child);
        }
    }

    /*
     * Recursively send start/stop messages to node
     */
    public void sendNodeMessages(EQTNode node)
    {

        if (node == null) return;




        //do stuff if it's the final node: send start/end messages
        if (node.isFinal())
        {
            // Enter fires on the first update a leaf overlaps the area; exit only if it overlapped
            // the previous area and is still marked visible.
            bool wasVisible = node.nodeRect.Overlaps(oldClipArea);
            bool isVisible = node.nodeRect.Overlaps(clipArea);
            if (isVisible)
            {
                if (!node.visible)
                {
                    foreach (EQTElement element in node.elements)
                    {
                        // tell element to execute start methods 
                        element.OnEnterArea();
                    }

                    node.visible = true;
                }
            }
            else if (wasVisible)
            {
                if (node.visible)
                {
                    foreach (EQTElement element in node.elements)
                    {
                        // tell element to execute destruction methods 
                        element.OnExitArea();
                    }
                    node.visible = false;

                }
            }
        }

        //recursion criteria
        if (node.children.Length > 0)
        {
            foreach (EQTNode child in node.children)
            {
                if (child == null)
                    continue;
                bool wasVisible = child.nodeRect.Overlaps(oldClipArea);
                bool isVisible = child.nodeRect.Overlaps(clipArea);
                // Subtrees touching neither area are skipped and keep their visible state.
                if (wasVisible || isVisible)
                {
                    sendNodeMessages(child);
                }
            }
        }
    }

    // draw rectangle functions, in case it is useful
    public void _drawRect(Rect r, Color rectColor)
    {
        Debug.DrawLine(new Vector3(r.x, 0, r.y), new Vector3(r.x + r.width, 0, r.y), rectColor);
        Debug.DrawLine(new Vector3(r.x + r.width, 0, r.y), new Vector3(r.x + r.width, 0, r.y + r.height), rectColor);
        Debug.DrawLine(new Vector3(r.x + r.width, 0, r.y + r.height), new Vector3(r.x, 0, r.y + r.height), rectColor);
        Debug.DrawLine(new Vector3(r.x, 0, r.y + r.height), new Vector3(r.x, 0, r.y), rectColor);
    }
    public void _drawRect(Rect r)
    {
        _drawRect(r, Color.green);
    }
}

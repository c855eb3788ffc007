/*
 * Works out pixel heights for state and subgraph panels in the graph view, and tints blocks in
 * alternating colors.
 */
using System.Linq;
using UnityEngine;

public class LEStateDiagram
{
    public const int HEADER_SIZE = 22;

    public LEStateDiagram() {
    }

    public delegate void onSocketClicked(LESocket clickedSocket);

    protected static int blkcounter = 0;

    /// <summary>
    /// The height is the sum of the block heights plus the header and 2 pixels, so an empty state
    /// is 24 high.
    /// </summary>
    public static int getPanelSize( LEState sta )
    {
        int panelHeight = 0;

        foreach (LEBlock blk in sta.blocks)
        {
            panelHeight += getBlockSize( blk );
        }

        panelHeight += HEADER_SIZE + 2;

        return panelHeight;
    }

    /// <summary>
    /// One 16-pixel row for each socket on the longer side plus 16 and the header; 3 inputs and 1
    /// output give 3*16+16+24 = 88.
    /// </summary>
    public static int getPanelSize( LESubGraph sta )
    {
        int maxCount = Mathf.Max(sta.inSockets.Count, sta.outSockets.Count);

        int panelHeight = maxCount * 16 + 16;

        panelHeight += HEADER_SIZE + 2;

        return panelHeight;
    }

    /// <summary>
    /// Only In and Out sockets are counted. With 2 in, 1 out and a three-line stringInfo, the
    /// header is 16+32 = 48 and the result is 8+24+48 = 80.
    /// </summary>
    public static int getBlockSize( LEBlock blk )
    {
        int inCount = 0;
        int outCount = 0;
        int maxCount = 0;

        foreach (string key in blk.sockets.Keys)
        {
            switch (blk.sockets[key].mode )
            {
                case LESocketMode.In: inCount++; break;
                case LESocketMode.Out: outCount++ ; break;
            }
        }

        if (inCount >  outCount)
        {
            maxCount = inCount;
        }
        else
        {
            maxCount = outCount;
        }

        int header = 16 + (16 * maxCount);
        int body = 8 + (8 * ( blk.stringInfo().Split('\n').Length ) ) + header;

        return body;
    }

    /// <summary>
    /// blkcounter is static and only ever goes up, so the color alternates on successive calls
    /// across all panels.
    /// </summary>
    protected static void setBlockColor()
    {
        if (blkcounter % 2 == 0)
        { 
            GUI.color = new Color( 0.4f, 0.5f, 0.9f);
        }
        else
        {
            GUI.color = new Color( 0.6f, 0.5f, 0.8f);
        }
        blkcounter++;
    }


}

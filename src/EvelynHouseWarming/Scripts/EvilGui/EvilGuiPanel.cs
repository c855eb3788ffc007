/*
 * Builds and maintains a nine-slice panel as one flat mesh. The four corners keep the border size,
 * while the edge strips and the center are tiled with whole copies of the texture's middle region,
 * plus one clipped copy at the end. The create overloads make a GameObject with a mesh filter and
 * renderer, attach the panel, apply the Generic skin, lay it out and register it under an optional
 * parent. onStateChange and onSkinChange copy the texture, material, color and border size from
 * actualState, mark the material for reapplication and call refresh. onComponentChange rebuilds
 * the whole mesh through drawPlane, and setColor and getColor work through the renderer material's
 * "_Color" property.
 */
using UnityEngine;

/// <summary>
/// Panel
/// </summary>
public class EvilGuiPanel : EvilGuiComponent
{
    /// <summary>
    /// the image we'll use.  Should probably be a sprite soon.
    /// </summary>
    public Texture2D guiSkin;

    /// <summary>
    /// The material given to the renderer on the first draw after a skin or state change; drawPlane
    /// then sets its "_Diffuse" texture and "_Color" tint.
    /// </summary>
    public Material guiMaterial;
        

    /// <summary>
    /// size of the texture array
    /// </summary>
    protected int texture_size_x;
    /// <summary>
    /// Together with texture_size_x, the pixel size of guiSkin, kept from the last non-null
    /// texture; drawPlane divides by these for the UV border and the tile ratio.
    /// </summary>
    protected int texture_size_y;

    /// <summary>
    /// size of plane using a 9-plane system
    /// </summary>
    public int borderSize = 64;

    /// <summary>
    /// Tint written to the material's "_Color"; it comes from the state or skin, or from setColor,
    /// until the next state or skin change overwrites it.
    /// </summary>
    private Color newColor;


    /// <summary>
    /// While true, the next drawPlane assigns guiMaterial and sets its texture and color; it is
    /// then cleared, so later redraws only replace the geometry.
    /// </summary>
    private bool firstTime = true;

    /// <summary>
    /// Create a gui panel game object and attach it to the parent
    /// </summary>
    /// <param name='name'>
    /// name of this object
    /// </param>
    /// <param name='w'>
    /// width
    /// </param>
    /// <param name='h'>
    /// height
    /// </param>
    public static EvilGuiPanel create(string name,float x,float y, float w, float h)
    {
        return create(name,x,y,w,h,null, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
    }

    public static EvilGuiPanel create(string name,float x,float y, float w, float h,EvilGuiComponent parentComponent)
    {
        return create(name,x,y,w,h,parentComponent, EvilGuiComponent.Align.Top,EvilGuiComponent.Align.Left);
    }

    public static EvilGuiPanel create(string name,float x,float y, float w, float h,EvilGuiComponent parentComponent, EvilGuiComponent.Align verticalAlign, EvilGuiComponent.Align horizontalAlign)
    {
        EvilGui gui = EvilGui.instance();

        GameObject newComponent_GameObject = new GameObject();
        // The mesh filter and renderer are added before the panel component, so the GetComponent
        // calls in drawPlane, setColor and getColor find them.
        newComponent_GameObject.AddComponent<MeshFilter>();
        newComponent_GameObject.AddComponent<MeshRenderer>();

        EvilGuiPanel newComponent = newComponent_GameObject.AddComponent<EvilGuiPanel>();
        newComponent.setName(name);
        newComponent.setSkin("Generic");
        newComponent.InitGui(x,y,w,h, verticalAlign, horizontalAlign);			
        newComponent.evilgui = gui;
        newComponent.attachTransform = newComponent.transform;
        // The shorter overloads pass a null parent and top-left alignment.
        newComponent.register(parentComponent);
        return newComponent;
    }

    public override void onStateChange(EvilGuiComponent.GuiState state)
    {
        guiSkin = actualState.backGroundTexture;
        guiMaterial = actualState.backGroundMaterial;
        newColor = actualState.backGroundColor;
        borderSize = actualState.backGroundBorderSize;
        // Without a texture, the previous pixel sizes stay in use.
        if(guiSkin != null)
        {
            texture_size_x = guiSkin.width;
            texture_size_y = guiSkin.height;		
        }
        base.onStateChange(state);
        // firstTime is reset after the base handler runs, so the next drawPlane reapplies the
        // material, texture and color from the new state.
        firstTime = true;
        refresh();
    }
	
    public override void onSkinChange(string skinName)
    {
        // Same copying as onStateChange, but without calling the base handler.
        guiSkin = actualState.backGroundTexture;
        guiMaterial = actualState.backGroundMaterial;
        newColor = actualState.backGroundColor;
        borderSize = actualState.backGroundBorderSize;
        if(guiSkin)
        {
            texture_size_x = guiSkin.width;
            texture_size_y = guiSkin.height;		
        }
        firstTime = true;
        refresh();
    }

    private void Start()
    {
    }

    /// <summary>
    /// Draws a plane given x,y,w,h
    /// The actual location is set on the gui camera in pixel space
    /// </summary>
    /// <param name='_x'>
    /// _x.
    /// </param>
    /// <param name='_y'>
    /// _y.
    /// </param>
    /// <param name='_w'>
    /// _w.
    /// </param>
    /// <param name='_h'>
    /// _h.
    /// </param>
    public void drawPlane(int _x, int _y, int _w, int _h)
    {
        guiCamera.orthographicSize = 100.1f;

        // The panel is never narrower or shorter than two borders, so the interior sizes and tile
        // ratios below are not negative; with a border of 64, a requested width of 100 becomes
        // 128, leaving an interior of 0 and no horizontal tiles.
        _w = Mathf.Max(_w,actualState.backGroundBorderSize*2);
        _h = Mathf.Max(_h,actualState.backGroundBorderSize*2);

        Vector3[] vertices;
        Color32[] colors;
        Vector2[] uv;
        int[] triangles;

        // pixel locations of the four corners in Game World Coords
        Vector3 c_c0 = Map2D(0,0);
        Vector3 c_c1 = Map2D(_w, _h);
        // The interior of the panel and of the texture, each with both borders removed;
        // subtracting c_c0 below turns these positions and the far corner into sizes.
        Vector3 c_border = Map2D(_w - borderSize * 2, _h - borderSize * 2);
        Vector3 c_texture = Map2D(texture_size_x - borderSize * 2, texture_size_y - borderSize * 2);

        // Calculate sizes for the 9 plane
        // Each texture side is stretched if the required panel size is larger
        // There will be a middle texture if _w > texture_size_x - border or _h > texture_size_y - border which will have its uv clipped if the overlap is fractional
        Vector3 c_panel = c_c1 - c_c0;
        Vector3 c_border_xy = c_border - c_c0;
        Vector3 c_texture_xy = c_texture - c_c0;

        // Clip to the math of the pixels
        float border_x = c_panel.x * borderSize / _w;        
        float border_z = c_panel.z * borderSize / _h;
        // Border as a fraction of the texture: 64 of 256 pixels is 0.25, so the corners sample u
        // from 0 to 0.25 and from 0.75 to 1.
        float border_uv_x = (float)borderSize / (float)texture_size_x;
        float border_uv_y = (float)borderSize / (float)texture_size_y;

        // texture to panel ratio
        float x_ratio = c_border_xy.x / c_texture_xy.x;
        int x_quad_count = (int)(Mathf.Abs(Mathf.Ceil(x_ratio)));
        float x_overlap = Mathf.Floor(x_ratio);
        float x_fraction = x_ratio - x_overlap;

        // The same split along z, for the vertical strips and the center rows.
        float z_ratio = c_border_xy.z / c_texture_xy.z;
        int z_quad_count = (int)(Mathf.Abs(Mathf.Ceil(z_ratio)));
        float z_overlap = Mathf.Floor(z_ratio);
        float z_fraction = z_ratio - z_overlap;

        // cleanup
        vertices = null;
        uv = null;

        // Vertex layout: 16 corner-grid vertices, 8 per horizontal tile (top and bottom strip), 8
        // per vertical tile (left and right strip) and 4 per center cell; 3 horizontal and 2
        // vertical tiles give 16+24+16+24 = 80.
        try
        {
            vertices = new Vector3[16+8*x_quad_count + 8*z_quad_count + 4*x_quad_count*z_quad_count];
            uv = new Vector2[16+8*x_quad_count + 8*z_quad_count + 4*x_quad_count*z_quad_count];			
        } catch {
            Debug.LogError(string.Empty);
        }

        // A 4x4 grid in the XZ plane with y at 0: columns at 0, border_x, width minus border_x and
        // width, and rows at the matching offsets along z.
        vertices[0] = new Vector3(0, 0,0);
        vertices[1] = new Vector3(0 + border_x,0,0);
        vertices[2] = new Vector3(c_panel.x - border_x,0,0);
        vertices[3] = new Vector3(c_panel.x,0,0);

        vertices[4] = new Vector3(0,0,0 + border_z);
        vertices[5] = new Vector3(0 + border_x,0,0 + border_z);
        vertices[6] = new Vector3(c_panel.x - border_x,0,0 + border_z);
        vertices[7] = new Vector3(c_panel.x,0,0 + border_z);

        vertices[8] = new Vector3(0,0,c_panel.z-border_z);
        vertices[9] = new Vector3(0 + border_x,0,c_panel.z - border_z);
        vertices[10] = new Vector3(c_panel.x - border_x,0,c_panel.z - border_z);
        vertices[11] = new Vector3(c_panel.x,0,c_panel.z - border_z);

        vertices[12] = new Vector3(0,0,c_panel.z);
        vertices[13] = new Vector3(0 + border_x,0,c_panel.z);
        vertices[14] = new Vector3(c_panel.x - border_x,0,c_panel.z);
        vertices[15] = new Vector3(c_panel.x,0,c_panel.z);

        // The UVs mirror the grid, so each corner quad shows exactly the border-sized corner of
        // the texture.
        uv[0] = new Vector2(0,0);
        uv[1] = new Vector2(border_uv_x,0);
        uv[2] = new Vector2(1- border_uv_x,0);
        uv[3] = new Vector2(1,0);

        uv[4] = new Vector2(0,border_uv_y);
        uv[5] = new Vector2(border_uv_x,border_uv_y);
        uv[6] = new Vector2(1- border_uv_x,border_uv_y);
        uv[7] = new Vector2(1,border_uv_y);

        uv[8] = new Vector2(0,1-border_uv_y);
        uv[9] = new Vector2(border_uv_x,1-border_uv_y);
        uv[10] = new Vector2(1- border_uv_x,1-border_uv_y);
        uv[11] = new Vector2(1,1-border_uv_y);

        uv[12] = new Vector2(0,1);
        uv[13] = new Vector2(border_uv_x,1);
        uv[14] = new Vector2(1- border_uv_x,1);
        uv[15] = new Vector2(1,1);

        // Six indices per quad: 24 for the four corners, 12 per horizontal or vertical tile (two
        // quads each) and 6 per center cell; 3 and 2 tiles give 24+36+24+36 = 120.
        triangles = new int[24+12*x_quad_count + 12*z_quad_count + 6*x_quad_count*z_quad_count];
        // Only the corner cells (0,1,5,4), (2,3,7,6), (8,9,13,12) and (10,11,15,14) are filled,
        // each as two triangles with the same winding; the grid's other cells are left to the
        // tiles.
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 5;
        triangles[3] = 0;
        triangles[4] = 5;
        triangles[5] = 4;

        triangles[6] = 2;
        triangles[7] = 3;
        triangles[8] = 7;
        triangles[9] = 2;
        triangles[10] = 7;
        triangles[11] = 6;

        triangles[12] = 8;
        triangles[13] = 9;
        triangles[14] = 13;
        triangles[15] = 8;
        triangles[16] = 13;
        triangles[17] = 12;

        triangles[18] = 10;
        triangles[19] = 11;
        triangles[20] = 15;
        triangles[21] = 10;
        triangles[22] = 15;
        triangles[23] = 14;

        // display those horizontal crossbars
        // the first part of the array is the 4 corners									
        for(int i = 0; i<x_quad_count;i++)
        {
            // Each tile has its own vertices rather than sharing the grid's, so its UVs can
            // restart at border_uv_x at every repeat.
            int v_base = 16 + i*8;
            int t_base = 24 + i*12;
            float ufraction = x_fraction;
            // Only the last tile is clipped, and only when the ratio was not a whole number.
            if (i < (x_quad_count-1) || 
                (i == (x_quad_count-1) && x_fraction == 0))
            {
                ufraction = 1;	
            }
            // Tiles step by c_texture.x from the left border; vertices 0-3 form the tile on the
            // z=0 strip and vertices 4-7 the tile on the far strip.
            vertices[v_base+0] = new Vector3(border_x + c_texture.x * i,0, 0);
            vertices[v_base+1] = new Vector3(border_x + c_texture.x * i + c_texture.x * ufraction, 0,0);

            vertices[v_base+2] = new Vector3(border_x + c_texture.x * i,0,border_z );
            vertices[v_base+3] = new Vector3(border_x + c_texture.x * i + c_texture.x * ufraction,0,border_z );
            vertices[v_base+4] = new Vector3(border_x + c_texture.x * i,0,c_panel.z - border_z);
            vertices[v_base+5] = new Vector3(border_x + c_texture.x * i + c_texture.x * ufraction,0,c_panel.z - border_z);

            vertices[v_base+6] = new Vector3(border_x + c_texture.x * i,0, c_panel.z);
            vertices[v_base+7] = new Vector3(border_x + c_texture.x * i + c_texture.x * ufraction, 0,c_panel.z );

            // A partial tile samples the same fraction of the texture middle instead of squeezing
            // all of it in: a ufraction of 0.125 reads u from border_uv_x up to an eighth of the
            // middle's width beyond it.
            float uvMaxX = 1 - border_uv_x*2;
            uv[v_base+0] = new Vector2(border_uv_x,0);
            uv[v_base+1] = new Vector2(border_uv_x + uvMaxX*ufraction,0);
            uv[v_base+2] = new Vector2(border_uv_x,border_uv_y);
            uv[v_base+3] = new Vector2(border_uv_x + uvMaxX*ufraction,border_uv_y);

            uv[v_base+4] = new Vector2(border_uv_x,1-border_uv_y);
            uv[v_base+5] = new Vector2(border_uv_x + uvMaxX*ufraction,1-border_uv_y);
            uv[v_base+6] = new Vector2(border_uv_x ,1);
            uv[v_base+7] = new Vector2(border_uv_x +uvMaxX*ufraction ,1);

            triangles[t_base+0] = v_base;
            triangles[t_base+1] = v_base+1;
            triangles[t_base+2] = v_base+3;
            triangles[t_base+3] = v_base;
            triangles[t_base+4] = v_base+3;
            triangles[t_base+5] = v_base+2;

            triangles[t_base+6] = v_base+4;
            triangles[t_base+7] = v_base+5;
            triangles[t_base+8] = v_base+7;
            triangles[t_base+9] = v_base+4;
            triangles[t_base+10] = v_base+7;
            triangles[t_base+11] = v_base+6;

        }
        // display the vertical crossbars
        // the second part of the array is set here								
        // starts at 0,0 and goes along the vertical edge
        for(int i = 0; i<z_quad_count;i++)
        {
            // The vertical tiles follow all the horizontal ones, in both the vertex array and the
            // triangle array.
            int v_base = 16 + x_quad_count*8 + i*8;
            int t_base = 24 + x_quad_count*12 + i*12;
            float vfraction = z_fraction;

            if (v_base >= vertices.Length) continue;
            if (i < (z_quad_count-1) || (i == (z_quad_count-1) && z_fraction == 0))
            {
                vfraction = 1;	
            }
            // a sidebar at y=0
            vertices[v_base+0] = new Vector3(0,0,border_z + c_texture.z * i);
            vertices[v_base+1] = new Vector3(border_x,0,border_z + c_texture.z * i);

            vertices[v_base+2] = new Vector3(0,0,border_z + c_texture.z * i + c_texture.z * vfraction);
            vertices[v_base+3] = new Vector3(border_x ,0, border_z + c_texture.z * i + c_texture.z * vfraction);

            // a sidebar at panel.width
            vertices[v_base+4] = new Vector3(c_panel.x - border_x,0,border_z + c_texture.z * i);
            vertices[v_base+5] = new Vector3(c_panel.x,0, border_z + c_texture.z * i);

            vertices[v_base+6] = new Vector3(c_panel.x- border_x,0,border_z + c_texture.z * i + c_texture.z * vfraction);
            vertices[v_base+7] = new Vector3(c_panel.x,0, border_z + c_texture.z * i + c_texture.z * vfraction);

            float uvMaxY = 1 - border_uv_y*2;
            // The left strip samples u from 0 to border_uv_x and the right strip from 1 minus
            // border_uv_x to 1; v advances over the texture middle in the same way u does for the
            // horizontal tiles.
            uv[v_base+0] = new Vector2(0,border_uv_y);
            uv[v_base+1] = new Vector2(border_uv_x,border_uv_y);
            uv[v_base+2] = new Vector2(0,border_uv_y + uvMaxY*vfraction);
            uv[v_base+3] = new Vector2(border_uv_x , border_uv_y + uvMaxY*vfraction);

            uv[v_base+4] = new Vector2(1-border_uv_x,border_uv_y);
            uv[v_base+5] = new Vector2(1,border_uv_y);
            uv[v_base+6] = new Vector2(1-border_uv_x,border_uv_y + uvMaxY*vfraction);
            uv[v_base+7] = new Vector2(1,border_uv_y + uvMaxY*vfraction);

            triangles[t_base+0] = v_base;
            triangles[t_base+1] = v_base+1;
            triangles[t_base+2] = v_base+3;
            triangles[t_base+3] = v_base;
            triangles[t_base+4] = v_base+3;
            triangles[t_base+5] = v_base+2;

            triangles[t_base+6] = v_base+4;
            triangles[t_base+7] = v_base+5;
            triangles[t_base+8] = v_base+7;
            triangles[t_base+9] = v_base+4;
            triangles[t_base+10] = v_base+7;
            triangles[t_base+11] = v_base+6;

        }
        // display the center panel
        // third portion of the array: inner vertices
        for(int j = 0; j < x_quad_count; j++)
        {
            for(int i = 0; i<z_quad_count;i++)
            {
                // Center cells come last, column by column: cell (j, i) starts after j full
                // columns of z_quad_count cells, 4 vertices and 6 indices each.
                int v_base = 16 + x_quad_count*8 + z_quad_count*8 + j*z_quad_count*4 + i*4;
                // locate the triangles list in relation to the vertex list
                int t_base = 24 + x_quad_count*12 + z_quad_count*12 + j * z_quad_count * 6 + i*6;

                // fractional part of the center texture
                float vfraction = z_fraction;
                float ufraction = x_fraction;

                // only the last one uses the fraction, all others use the whole texture
                if (i < (z_quad_count-1) || (i == (z_quad_count-1) && z_fraction == 0))
                {
                    vfraction = 1;	
                }
                if (j < (x_quad_count-1) || (j == (x_quad_count-1) && x_fraction == 0))
                {
                    ufraction = 1;	
                }
                // set vertex locations relative to the other vertices
                vertices[v_base+0] = new Vector3(border_x + c_texture.x * j, 0, border_z + c_texture.z * i);
                vertices[v_base+1] = new Vector3(border_x + c_texture.x * j + c_texture.x * ufraction, 0, border_z + c_texture.z * i);

                vertices[v_base+2] = new Vector3(border_x + c_texture.x * j,0, border_z + c_texture.z * i  + c_texture.z * vfraction );
                vertices[v_base+3] = new Vector3(border_x + c_texture.x * j + c_texture.x * ufraction, 0,border_z + c_texture.z * i +c_texture.z * vfraction );							

                // determine the uv
                float uvMaxX = 1 - border_uv_x*2;
                float uvMaxY = 1 - border_uv_y*2;
                uv[v_base+0] = new Vector2(border_uv_x,border_uv_y);
                uv[v_base+1] = new Vector2(border_uv_x + uvMaxX*ufraction,border_uv_y);
                uv[v_base+2] = new Vector2(border_uv_x,border_uv_y + uvMaxY*vfraction);
                uv[v_base+3] = new Vector2(border_uv_x + uvMaxX*ufraction,border_uv_y + uvMaxY*vfraction);


                triangles[t_base+0] = v_base;
                triangles[t_base+1] = v_base+1;
                triangles[t_base+2] = v_base+3;
                triangles[t_base+3] = v_base;
                triangles[t_base+4] = v_base+3;
                triangles[t_base+5] = v_base+2;
            }
        }

        // Every vertex color is white, so the visible tint comes from the material's "_Color".
        colors = new Color32[vertices.Length];
        for(int i = 0; i < vertices.Length; i++) {
            colors[i] = (Color32)Color.white;
        }

        Mesh _plane = GetComponent<MeshFilter>().mesh;
        // Clearing first keeps the old triangle list from pointing past the end of a new, shorter
        // vertex array while the arrays are replaced one by one.
        _plane.Clear();
        _plane.vertices = vertices;
        _plane.colors32 = colors;
        _plane.uv = uv;
        _plane.triangles = triangles;

        if(firstTime)
        {
            // The material and texture are only assigned here; setColor can change the tint
            // between rebuilds.
            GetComponent<Renderer>().material = guiMaterial;
            GetComponent<Renderer>().material.SetTexture("_Diffuse",guiSkin);
            GetComponent<Renderer>().material.SetColor("_Color",newColor);
            firstTime = false;
        }

        // now expand the ortho size out to the default
        guiCamera.orthographicSize = 100;
    }

    public override void onComponentChange()
    {
        // Every component change rebuilds the whole mesh at the resolved size.
        drawPlane(rx,ry,rw,rh);
    }

    public override void setColor (Color _color)
    {
        newColor = _color;
        // The color also goes into newColor, so a reapplication on a later first draw keeps it.
        GetComponent<Renderer>().material.SetColor("_Color",newColor);
    }

    public override Color getColor ()
    {
        // Reads the material instead of newColor, so it reports the tint actually set on the
        // renderer.
        if(GetComponent<Renderer>() == null || GetComponent<Renderer>().material == null)
        {
            return Color.yellow;
        }
        return GetComponent<Renderer>().material.GetColor("_Color");
    }
}

/*
 * Shows a 3D character inside an NGUI texture by rendering it off-screen into a RenderTexture.
 * Awake claims the lowest free slot in the static openPortraits map and builds a disabled
 * orthographic camera whose height depends on that slot. Changing character or linking a preset
 * clears the ready flag, and the next LateUpdate runs init to spawn and prepare the character
 * under the camera. Every LateUpdate then renders the camera by hand, and OnDestroy releases the
 * slot, the character, the texture and the camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUICharacterPortrait : MonoBehaviour
{
    public delegate void OnInitComplete(GUICharacterPortrait portrait);

    private static Dictionary<int, GUICharacterPortrait> openPortraits = new Dictionary<int, GUICharacterPortrait>();

    private string _character = string.Empty;
    public string character {
        get
        {
            return _character;
        }
        set
        {
            // Setting the same name only re-places an existing unit. A new name frees the old unit
            // and clears equipment, so init rebuilds the unit on the next frame.
            if (_character == value)
            {
                if (gameUnit != null)
                    setupPosition();
                
                return;
            }
            _character = value;
            _init = false;
            freeGameUnit();
            equipment = null;
        }
    }
    public bool isAnimatedPausedGui;
    public CharacterPreset.Equipment equipment;

    private UIWidget widget;
    private Camera portraitCamera;
    public GameUnit gameUnit;
    [HideInInspector]
    public CharacterPortraitAnimator characterAnimator;
    public RenderTexture rTexture;
    private Shader shader;
    public OnInitComplete onInitComplete;

    private CharacterPreset characterPreset;

    private CharacterPortraitAnimator.CharacterExpression currentExpression;
    private bool isDialogPortrait;

    public void linkCharacterPreset(CharacterPreset character)
    {
        characterPreset = character;
        _init = false;
    }

    public void setCharacterDialogExpression(CharacterPortraitAnimator.CharacterExpression expression)
    {
        currentExpression = expression;
        isDialogPortrait = true;
    }

    /// <summary>
    /// Starts true, so nothing is spawned until character or a linked preset clears it.
    /// </summary>
    private bool _init = true;

    private int pos;
	void Awake () {
        // Takes the lowest unused slot: with slots 0 and 2 taken, pos becomes 1.
        for (pos = 0; openPortraits.ContainsKey(pos); pos++)
        {
        }
        openPortraits.Add(pos, this);

        Material m =  (Material)Resources.Load("PortraitMaterial");
        shader = m.shader;
        widget = gameObject.GetComponent<UITexture>();
        rTexture = new RenderTexture(1024, 1024, 16);
        widget.mainTexture = rTexture;
        GameObject go = new GameObject("PORTRAIT_CAMERA");
        portraitCamera = go.AddComponent<Camera>();
        portraitCamera.targetTexture = rTexture;
        portraitCamera.backgroundColor = new Color(0, 0, 0, 0);
        // Slot 1 places its camera at y = 1004. Cameras sit 4 units apart, while orthographicSize
        // 1.5 gives a view 3 units high.
        portraitCamera.transform.position = new Vector3(0, 1000 + pos * 4, 0);
        float ratio = widget.width / ((float)widget.height);
        portraitCamera.farClipPlane = 2;
        // The viewport height shrinks by the widget's aspect ratio: a 200×100 widget gives ratio
        // 2, so only the lower half of the square texture is drawn.
        portraitCamera.rect = new Rect(0, 0, 1.0f, 1.0f / ratio);
        portraitCamera.orthographicSize = 1.5f;
        portraitCamera.orthographic = true;
        // Disabled so the camera renders only through RenderWithShader in LateUpdate.
        portraitCamera.enabled = false;//very important
    }

    public void init()
    {
        if (_init) return;
        // Set before any check, so an empty character or a failed spawn is not retried until
        // character or the linked preset changes.
        _init = true;
        if (gameUnit != null)
            freeGameUnit();
        if (character.IsNullOrEmpty())
            return;
        gameUnit = GameUnitFactory.instantiateGameUnit(character, Vector3.zero, Quaternion.identity);
        if (gameUnit == null) return;
        gameUnit.gameObject.name = character;
        GenericController[] genCons = gameUnit.connector.GetComponents<GenericController>();
        foreach (GenericController con in genCons)
        {
            con._OnDestroy();
            DestroyImmediate(con);
        }
        gameUnit.gameObject.GetComponent<CharacterPrefab>().setShouldNotBeNpcMarker();
        CharacterPreset preset = gameUnit.gameObject.GetComponent<CharacterPreset>();
        preset.Start();//manually call start so the character is setup properly in edit mode
        
        // A linked preset supplies both look and equipment and then gets disableItemsForDialog;
        // otherwise only the equipment field is applied.
        if (characterPreset != null)
        {
            if (characterPreset != null)
            {
                preset.preset = characterPreset.preset;
                preset.equipment = characterPreset.equipment;
                preset.disableItemsForDialog();
            }
        }
        else
        {
            preset.equipment = equipment;
        }
        preset.refresh();

        gameUnit.gameObject.transform.parent = portraitCamera.transform;
        setupPosition();
        // PerspectiveScaleFixer is removed because its Update and LateUpdate would keep rewriting
        // scales on this object or its Sprite child.
        PerspectiveScaleFixer scaler = gameUnit.gameObject.GetComponent<PerspectiveScaleFixer>();
        if (scaler != null)
        {
            Destroy(scaler);
        }

        GamePlayManager.charsToStopInDialogs.Remove(gameUnit.gameObject.GetComponent<CharacterController>());

        // Negative X and Z flip the model on both axes. setupPosition has already placed it one
        // unit in front of the camera, inside the far plane of 2.
        gameUnit.gameObject.transform.localScale = new Vector3(-1, 1, -1);
        characterAnimator = gameUnit.gameObject.AddComponent<CharacterPortraitAnimator>();
        characterAnimator.isAnimatedPausedGui = isAnimatedPausedGui;
        characterAnimator.setExpression(currentExpression, isDialogPortrait);

        if (onInitComplete != null)
            onInitComplete(this);
    }

    private void setupPosition()
    {
        gameUnit.gameObject.transform.localPosition = Vector3.forward - Vector3.up * 1.2f;
    }

    void LateUpdate()
    {
        if (!_init)
        {
            init();
        }
        // Renders every frame using the shader taken from PortraitMaterial.
        portraitCamera.RenderWithShader(shader, string.Empty);
    }

    void OnDestroy()
    {
        openPortraits.Remove(pos);
        free();
    }

    private void free()
    {
        freeGameUnit();
        if (rTexture != null)
        {
            DestroyObject(rTexture);
        }
        if (portraitCamera != null)
        {
            DestroyObject(portraitCamera.gameObject);
        }
    }

    private void freeGameUnit()
    {
        if (characterAnimator != null)
        {
            DestroyImmediate(characterAnimator);
        }

        // The unit is detached from the camera before it goes back to the factory and the resource
        // manager and is destroyed. gameUnit is cleared even when connector is null.
        if (gameUnit != null && gameUnit.connector != null)
        {
            gameUnit.gameObject.transform.parent = null;
            GameUnitFactory.freeGameUnit(gameUnit);
            ResourceManager.freeGameObject(gameUnit.gameObject);
            DestroyImmediate(gameUnit.gameObject);
        }
        gameUnit = null;
    }
}

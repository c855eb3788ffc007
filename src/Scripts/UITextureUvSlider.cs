/*
 * Plays a flipbook on the sibling UITexture by shifting its uvRect by one rect width or height
 * each time more than frameTime has passed. It uses the gameplay or interface clock, chosen by
 * isOnInterfaceTime. Frame 0 is shown again on enable when playOnEnable is set, and on pool
 * activation. Playback either loops or stops at the last frame.
 */
using UnityEngine;

public class UITextureUvSlider : MonoBehaviour
{
    public bool isOnInterfaceTime;
    public bool isVertical;
    public bool reverseScrollDirection;
    public bool playOnEnable;
    public int numberOfFrames;
    private float lastFrame;
    public float frameTime;
    private int frame;
    public bool manuallySlided;
    public bool oneShotSlide;
    private UITexture texture;

    void Start()
    {
        var pooled = GetComponent<PooledObjectControllerBehaviour>();
        if (pooled == null)
            return;

        // The restart on activation is wired only when a pooled controller is present.
        pooled.onActivation += onObjectActivated;
    }

    void OnEnable()
    {
        if (!playOnEnable)
            return;

        frame = 0;
        setFrame(frame);
        
    }

    void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        frame = 0;
        setFrame(frame);
    }

    void Update()
    {
        // && binds before ||, so manuallySlided always stops updates, while a pause stops only
        // animations on the gameplay clock.
        if (GamePlayManager.gamePaused && !isOnInterfaceTime || manuallySlided)
            return;

        float currentTme;
        if (isOnInterfaceTime)
            currentTme = EvilTimer.time(1);
        else
            currentTme = EvilTimer.time(0);

        // lastFrame is set inside setFrame, so a manual setFrame call also restarts the interval.
        if (currentTme - lastFrame <= frameTime)
            return;

        // At the last frame, a looping slider returns to 0. A one-shot slider with playOnEnable
        // deactivates the object. A one-shot slider without it holds the last frame.
        if (frame + 1 >= numberOfFrames)
        {
            if (!oneShotSlide)
                frame = 0;
            else if (playOnEnable)
                gameObject.SetActive(false);
        }
        else
        {
            frame++;
        }
        setFrame(frame);
    }
    public void setFrame(int switchToFrame)
    {
        getTexture();

        if (reverseScrollDirection)
            switchToFrame = -switchToFrame;

        if (isVertical)
        {
            // The offset is the frame number times the current rect size. A width of 0.25 gives
            // frame 2 an x offset of 0.5, or -0.5 when reversed.
            texture.uvRect = new Rect(0, switchToFrame * texture.uvRect.height, 1, texture.uvRect.height);
        }
        else
        {
            texture.uvRect = new Rect(switchToFrame * texture.uvRect.width, 0, texture.uvRect.width, 1);
        }
        if (isOnInterfaceTime)
            lastFrame = EvilTimer.time(1);
        else
            lastFrame = EvilTimer.time(0);

    }

    void getTexture()
    {
        // The UITexture is looked up on first use and cached.
        if(texture == null)
        texture = this.GetComponent<UITexture>();
    }
}

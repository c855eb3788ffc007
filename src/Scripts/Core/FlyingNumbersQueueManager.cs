/*
 * Releases queued floating texts above a character one at a time, with separate info and auxiliary
 * queues, each on its own timer. When a queue is empty, its delay resets to the option value;
 * while it holds items, the delay can only shrink, down to 1/(count*1.5) seconds, so long queues
 * drain faster. It hooks into pool activation to refetch the character, and clears both queues on
 * deactivation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlyingNumbersQueueManager : MonoBehaviour
{
    float lastInfoTime = 0;
    float lastAuxTime = 0;

    public Queue<FlyingText> infoQueue = new Queue<FlyingText>();
    public Queue<FlyingText> auxQueue = new Queue<FlyingText>();

    CharacterController character;

    public class FlyingText
    {
        public string text;
        public Color color;

        public FlyingText(string _text, Color _color)
        {
            text = _text;
            color = _color;
        }
    }

    // Use this for initialization
    void Start()
    {
        PooledObjectControllerBehaviour pocb = GetComponent<PooledObjectControllerBehaviour>();
        pocb.onActivation += onObjectActivated;
        pocb.onDeactivation += onObjectDeactivated;

        // The first spawn is handled by hand, since the activation event is only subscribed at
        // this point.
        onObjectActivated(pocb);
    }

    void onObjectDeactivated(PooledObjectControllerBehaviour myself)
    {
        infoQueue.Clear();
        auxQueue.Clear();
    }

    void onObjectActivated(PooledObjectControllerBehaviour myself)
    {
        character = GetComponent<CharacterController>();
    }

    float normalizedTimeForMsgPutput = 1;
    float normalizedInfoDelay;
    float normalizedAuxDelay;

    // Update is called once per frame
    void Update()
    {
        // Nothing is shown until a CharacterController is found on this object.
        if(character == null)
        {
            return;
        }
        if (infoQueue.Count != 0 && infoQueue.Peek() != null)
        {
            // With 4 items queued, 1/(4*1.5) gives about 0.17 s, used only if that is below the
            // current delay. A null at the head counts as empty and stays queued.
            normalizedInfoDelay = Mathf.Min(normalizedTimeForMsgPutput / (infoQueue.Count * 1.5f), normalizedInfoDelay);
            if (EvilTimer.time() - lastInfoTime > normalizedInfoDelay)
            {
                lastInfoTime = EvilTimer.time();
                FlyingText t = infoQueue.Dequeue();
                FlyingNumbersGui.createInfo(character, t.text, t.color);
            }
        }
        else
        {
            normalizedInfoDelay = GameOptions.Self.infoQueueDelay;
        }
        if (auxQueue.Count != 0 && auxQueue.Peek() != null)
        {
            normalizedAuxDelay = Mathf.Min(normalizedTimeForMsgPutput / (auxQueue.Count * 1.5f), normalizedAuxDelay);
            if (EvilTimer.time() - lastAuxTime > normalizedAuxDelay)
            {
                lastAuxTime = EvilTimer.time();
                FlyingText t = auxQueue.Dequeue();

                FlyingNumbersGui.createAuxiliary(character, t.text, t.color);
            }
        }
        else
        {
            normalizedAuxDelay = GameOptions.Self.auxQueueDelay;
        }
    }
}
